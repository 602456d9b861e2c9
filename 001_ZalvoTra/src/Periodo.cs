/*
 * Extends PeriodoBase with fields read from a JSON token. Nombre is assigned in the constructor
 * but not declared here, so it comes from the base class. Dates and timestamps stay as the raw
 * strings the JSON carries.
 */
#pragma warning disable 1591, 660, 661
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class Periodo: PeriodoBase
	{		
		public const string JSON_NUMERO = "numero";
		public const string JSON_ID_NIVEL = "idnivel";
		public const string JSON_CREATED_AT = "created_at";
		public const string JSON_UPDATED_AT = "updated_at";
		public const string JSON_NOMBRE = "nombre";
		public const string JSON_FECHA_INICIO = "fechainicio";
		public const string JSON_FECHA_TERMINO = "fechatermino";
		public const string JSON_DTS = "dts";
		
		public const int NUMERO_ERROR = -10000;
		
		public Periodo() {}

		/// <summary>
		/// Nothing here is guarded: a missing or non-integer numero or idnivel makes the int cast
		/// throw out of the constructor, while missing string keys just give null.
		/// </summary>
		public Periodo(JToken json)
		{
			Numero = (int)json[JSON_NUMERO];
			IdNivel = (int)json[JSON_ID_NIVEL];
			CreatedeAt = (string)json[JSON_CREATED_AT];
			UpdatedAt = (string)json[JSON_UPDATED_AT];
			Nombre = (string)json[JSON_NOMBRE];
			FechaInicio = (string)json[JSON_FECHA_INICIO];
			FechaTermino = (string)json[JSON_FECHA_TERMINO];
			Dts = (string)json[JSON_DTS];
		}

		public int Numero	{
			get;
			set;
		}

		public int IdNivel	{
			get;
			set;
		}

		public string CreatedeAt	{
			get;
			set;
		}

		public string UpdatedAt	{
			get;
			set;
		}

		public string FechaInicio	{
			get;
			set;
		}

		public string FechaTermino	{
			get;
			set;
		}

		public string Dts	{
			get;
			set;
		}
	}
}
