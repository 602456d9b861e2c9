/*
 * Describes a device linked to the account. It maps the API's JSON fields and is also stored in
 * SQLite, keyed by device_token.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace ZalvoTra
{
	public class DispositivosAsociados
	{
		public DispositivosAsociados() { 
		}

		/// <summary>
		/// Because the token is the key, MiCuentaDao.InsertOrUpdate replaces the stored device with
		/// the same token.
		/// </summary>
		[PrimaryKey]
		[JsonProperty(PropertyName ="device_token")]
		public string device_token { get; set; }

		[JsonProperty(PropertyName ="os")]
		public string os { get; set; }

		[JsonProperty(PropertyName ="updated_at")]
		public DateTime? updated_at { get; set; }

		[JsonProperty(PropertyName ="last_conn")]
		public DateTime last_conn { get; set; }

		[JsonProperty(PropertyName ="nombre_disp")]
		public string nombre_disp { get; set; }

		/// <summary>
		/// This nested display type is not a table column.
		/// </summary>
		public class NotificacionParaUI
		{
			public string Titulo { get; set; }
			public string Subtitulo1 { get; set; }
			public string Subtitulo2 { get; set; }
			public string RutaImagen { get; set; }
		}
	}
}
