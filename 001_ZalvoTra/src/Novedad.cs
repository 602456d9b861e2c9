/*
 * Describes a news item received from the API. Its category is one of the string constants below,
 * and the item carries an extra JSON payload in Datos that GetDatos and GetDato read.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class Novedad
	{
		/// <summary>
		/// These category values are compared against Categoria. For example, items in
		/// INFORME_ALUMNO are kept by NotificacionDao.Get even when they are more than a month old.
		/// </summary>
		public const string AGENDA = "agenda";
		public const string MATERIAL_DOCENTE = "material_docente";
		public const string AVISODECOBRANZA = "avisodecobranza";
		public const string ANOTACION = "anotacion";
		public const string ATRASO = "atraso";
		public const string INASISTENCIADIARIA = "inasistenciadiaria";
		public const string INASISTENCIAHORADETALLE = "inasistenciahoradetalle";
		public const string INASISTENCIAHORAACUMULADA = "inasistenciahoraacumulada";
		public const string INFORME_ALUMNO = "informe_alumno";
		public const string ENFERMERIA = "enfermeria";

		public Novedad()
		{
		}

		[JsonProperty(PropertyName = "id")]
		public string Id { get; set; }

		[JsonProperty(PropertyName = "created_at")]
		public DateTime CreatedAt { get; set; }

		/// <summary>
		/// Campo de fecha ISO 8601 generado por los DTS. No tiene zona horaria, pero se asume que está en hora local (es conversión directa del el datetime PAIS MADRE (ESPAÑA))
		/// </summary>
		[JsonProperty(PropertyName = "dts")]
		public string dts { get; set; }

		[JsonProperty(PropertyName = "updated_at")]
		public string Updated_at { get; set; }

		[JsonProperty(PropertyName = "leido")]
		public bool Leido { get; set; }

		[JsonProperty(PropertyName = "categoria")]
		public string Categoria { get; set; }

		[JsonProperty(PropertyName = "accion")]
		public string Accion { get; set; }

		/// <summary>
		/// This field and PendienteDeNotificar are ignored by Json.NET, so they are never filled
		/// from the API JSON and must be set separately.
		/// </summary>
		[JsonIgnore]
		public string Datos { get; set; }

		[JsonIgnore]
		public bool PendienteDeNotificar { get; set; }

		public class NotificacionParaUI
		{
			public string Titulo { get; set; }
			public string Subtitulo1 { get; set; }
			public string Subtitulo2 { get; set; }
			public string RutaImagen { get; set; }
			public string NombreAlumno { get; set; }
		}

        /// <summary>
        /// Returns null when Datos is null or is not a valid JSON object, because the parse
        /// exception is caught.
        /// </summary>
        public JObject GetDatos(){
            try
            {
                return JObject.Parse(Datos);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns an empty string when Datos cannot be parsed. It returns null when the key is
        /// absent, because json[key] is then null and the resulting exception is caught. For
        /// example, with Datos = {"a":1}, GetDato("a") gives "1" and GetDato("b") gives null.
        /// </summary>
        public string GetDato(string key){
            try{
                JObject json = GetDatos();
                if(json != null){
                    return json[key].ToString();
                }else{
                    return string.Empty;
                }
            }catch(Exception){
                return null;
            }
        }
    }
}
