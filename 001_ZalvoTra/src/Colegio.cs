/*
 * Holds one school's record, built from a JSON token and stored as a SQLite-net row keyed by Id.
 * The JSON constructor reads one key at a time. Integer and bool reads sit in try blocks because
 * casting a missing or non-numeric token throws; the catch leaves the property at its default.
 * Plain string reads of an absent key simply yield null. The string constants name JSON keys,
 * while the constructor writes a few keys inline instead, such as extracurriculares_condor and
 * zona_horaria.
 */
#pragma warning disable 1591, 660, 661
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class Colegio
	{
		public const string JSON_ID = "id";
		public const string JSON_CREATED_AT = "created_at";
		public const string JSON_UPDATED_AT = "updated_at";
		public const string JSON_CIUDAD = "ciudad";
		public const string JSON_CODIGO_POSTAL = "codigopostal";
		public const string JSON_PAIS = "pais";
		public const string JSON_COMUNA = "comuna";
		public const string JSON_ID_CORPORACION = "idcorporacion";
		public const string JSON_CORPORACION_NOMBRE = "corporacionnombre";
		public const string JSON_DIRECCION = "direccion";
		public const string JSON_NOMBRE = "nombre";
		public const string JSON_RAZON_SOCIAL = "razonsocial";
		public const string JSON_REGION = "region";
		public const string JSON_ROL = "rol";
		public const string JSON_RUT = "rut";
		public const string JSON_LOGO = "logo";
		public const string JSON_DTS = "dts";
		public const string JSON_ACTIVO = "activo";
		public const string JSON_ID_PLANTILLA = "idplantilla";
		public const string JSON_MAIL_ADMIN = "mailadmin";
		public const string JSON_VERSION_ST = "versionst";
		public const string JSON_PUBLICA_NOTICIA = "publica_noticia";
		public const string JSON_URL_NOTICIA = "url_noticia";
		public const string JSON_MODPWD = "modpwd";
		public const string JSON_MODGOOGLEUSER = "modgoogleuser";
		

		/// <summary>
		/// SQLite-net creates rows through this parameterless constructor, and Logo starts as an
		/// empty string rather than null.
		/// </summary>
		public Colegio() {
			Logo = "";
		}

		public Colegio(JToken jsonColegio) {
			try{Id = (int)jsonColegio[JSON_ID];}catch{}
			Nombre = (string)jsonColegio[JSON_NOMBRE];
			// The empty-string fallback only applies when the cast throws, for example when logo
			// holds an object or array; an absent key returns null without throwing, so Logo can
			// still end up null.
			try{Logo = (string)jsonColegio[JSON_LOGO];}catch{Logo = "";}
			try{Extracurriculares = (int)jsonColegio["extracurriculares_condor"];}catch{}
			try{NovedadesMobile = (bool)jsonColegio["envia_novedades_mobile"];}catch{}
			Pais = (string)jsonColegio[JSON_PAIS];
			Ciudad = (string)jsonColegio[JSON_CIUDAD];
			try{PublicaNoticia = (bool)jsonColegio[JSON_PUBLICA_NOTICIA];}catch{}
			try{UrlNoticia = (string)jsonColegio[JSON_URL_NOTICIA];}catch{}
			try{Modpwd = (int)jsonColegio[JSON_MODPWD];}catch{}
			try{ModGoogleUser = (int)jsonColegio[JSON_MODGOOGLEUSER];}catch{}
			try{ZonaHoraria = (string)jsonColegio["zona_horaria"];}catch{}
		}

		[PrimaryKey]
		public int Id {
			get;
			set;
		}

		public string Nombre {
			get;
			set;
		}

		public string Logo {
			get;
			set;
		}
		
		public int Extracurriculares {
			get;
			set;
		}

		public bool NovedadesMobile {
			get;
			set;
		}
		public string Pais {
			get;
			set;
		}
		
		public string Ciudad{
			get;
			set;
		}

		public bool PublicaNoticia{
			get;
			set;
		}

		public string UrlNoticia{
			get;
			set;
		}
		public int Modpwd{
			get;
			set;
		}

		public int ModGoogleUser{
			get;
			set;
		}
		public string ZonaHoraria{
			get;
			set;
		}


	}
}
