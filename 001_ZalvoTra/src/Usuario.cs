/*
 * Holds an account built from a JSON token and stored as a SQLite-net row keyed by Login, together
 * with a Seleccionada flag the caller passes in. The constructor guards most reads with try blocks
 * that substitute a default, so one absent numeric key does not abort it. Unguarded string reads
 * give null for absent keys. Three helper methods interpret the stored integers: whether a session
 * may start, which person id applies and whether Tipo is 1.
 */
#pragma warning disable 1591, 660, 661
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class Usuario
	{
		public const string JSON_LOGIN = "login";
		public const string JSON_UUID = "uuid";
		public const string JSON_PASSWORD = "password";
		public const string JSON_ROL = "rol";
		public const string JSON_CODIGOPAIS = "codigopais";
		public const string JSON_TIPO = "tipo";
		public const string JSON_IDRELFAMILIAR = "idrelfamiliar";
		public const string JSON_IDALUMNO = "idalumno";
		public const string JSON_IDPROFESOR = "idprofesor";
		public const string JSON_INACTIVO = "inactivo";
		public const string JSON_MOTIVOINACTIVACION = "motivoinactivacion";
		public const string JSON_IDIOMAPREFERIDO = "idiomapreferido";
		public const string JSON_EMAIL = "email";
		public const string JSON_IDENTIFICADOR = "identificador";
		public const string JSON_IDNACIONAL = "idnacional";
		public const string JSON_IDINTERNETCOLEGIO = "idintranetcolegio";
		public const string JSON_NOMBRECOLEGIO = "nombrecolegio";
		public const string JSON_ACTIVOCOLEGIO = "activocolegio";
		public const string JSON_DESACTIVAPUBCOLEGIO = "desactiva_pubcolegio";
		public const string JSON_IDEF = "idef";

		/// <summary>
		/// Starts Uuid and LogoColegioURL as empty strings for rows that SQLite-net creates through
		/// this constructor.
		/// </summary>
		public Usuario()
		{
			Uuid = "";
			LogoColegioURL = "";
		}
		
		public Usuario(JToken json, bool seleccionada, bool isEFFM = false)
		{
			// SQLite.Net no soporta la creación de tablas con primary keys nulas, por lo que hay que poner "" en caso de error.
			try{Login = isEFFM ? (string)json[JSON_LOGIN] + ((int)json[JSON_IDINTERNETCOLEGIO]).ToString() : (string)json[JSON_LOGIN];}catch{Login = "";}
			// LoginReal keeps the login exactly as received, while Login may carry the appended
			// number. For example, login ana with idintranetcolegio 12 and isEFFM true gives Login
			// ana12 and LoginReal ana. If the cast throws, LoginReal copies Login.
			try{LoginReal = (string)json[JSON_LOGIN];}catch{LoginReal = Login;}
			try{Uuid = (string)json[JSON_UUID];}catch(Exception e){Uuid = "";}
			Password = (string)json[JSON_PASSWORD];
			Rol = (string)json[JSON_ROL];
			CodigoPais = (string)json[JSON_CODIGOPAIS];
			// Tipo becomes -1 when tipo is missing or not an integer, and GetIdPersona then treats
			// it like any value other than 2.
			try{Tipo = (int)json[JSON_TIPO];}catch(Exception e){Tipo = -1;}
			try{IdRelFamiliar = (int)json[JSON_IDRELFAMILIAR];}catch(Exception e){}
			try{IdAlumno = (int)json[JSON_IDALUMNO];}catch(Exception e){}
			try{IdProfesor = (int)json[JSON_IDPROFESOR];}catch(Exception e){}
			try{Inactivo = (int)json[JSON_INACTIVO];}catch(Exception e){}
			try{MotivoInactivacion = (string)json[JSON_MOTIVOINACTIVACION];}catch(Exception e){}
			IdiomaPreferido = (string)json[JSON_IDIOMAPREFERIDO];
			Email = (string)json[JSON_EMAIL];
			Identificador = (string)json[JSON_IDENTIFICADOR];
			IdNacional = (string)json[JSON_IDNACIONAL];
			try{IdIntranetColegio = (int)json[JSON_IDINTERNETCOLEGIO];}catch(Exception e){}
			NombreColegio = (string)json[JSON_NOMBRECOLEGIO];
			try{LogoColegioURL = (string)json["src_logo_colegio"];}catch{LogoColegioURL = "";}
			try{ActivoColegio = (int)json[JSON_ACTIVOCOLEGIO];}catch(Exception e){}
			try{DesactivaPub = (int)json[JSON_DESACTIVAPUBCOLEGIO];}catch(Exception e){}
			try{IdEF = (int)json[JSON_IDEF];}catch(Exception e){}
			Seleccionada = seleccionada;
		}

		[PrimaryKey]
		public string Login {
			get;
			set;
		}

		public string LoginReal {
			get;
			set;
		}

		public string Uuid {
			get;
			set;
		}

		public string Password {
			get;
			set;
		}

		public string Rol {
			get;
			set;
		}

		public string CodigoPais {
			get;
			set;
		}

		public int Tipo {
			get;
			set;
		}

		public int IdRelFamiliar {
			get;
			set;
		}

		public int IdAlumno {
			get;
			set;
		}

		public int IdProfesor {
			get;
			set;
		}

		public int Inactivo {
			get;
			set;
		}

		public string MotivoInactivacion {
			get;
			set;
		}

		public string IdiomaPreferido {
			get;
			set;
		}

		public string Email {
			get;
			set;
		}

		public string Identificador {
			get;
			set;
		}

		public string IdNacional {
			get;
			set;
		}

		public int IdIntranetColegio {
			get;
			set;
		}

		public string NombreColegio {
			get;
			set;
		}

		public string LogoColegioURL {
			get;
			set;
		}
		
		public int ActivoColegio	{
			get;
			set;
		}
		
		public int DesactivaPub {
			get;
			set;
		}

		/// <summary>
		/// Not set by either constructor, so it stays null until assigned.
		/// </summary>
		public string IdiomaSeleccionado {
			get;
			set;
		}

		public bool Seleccionada {
			get;
			set;
		}
		
		public int IdEF {
			get;
			set;
		}
		
		/// <summary>
		/// All three conditions must hold. Because ActivoColegio defaults to 0, an account whose
		/// JSON lacked activocolegio cannot start a session.
		/// </summary>
		public bool PuedeIniciarSesion() {
			return Inactivo == 0 && ActivoColegio == 1 && DesactivaPub == 0;
		}

		/// <summary>
		/// Tipo 2 selects IdAlumno; every other value, including the -1 fallback, selects
		/// IdRelFamiliar.
		/// </summary>
		public int GetIdPersona() {
			return Tipo != 2 ? IdRelFamiliar : IdAlumno;
		}

		public bool IsRelFam() {
			return Tipo == 1;
		}
		
		/// <summary>
		/// Joins Login, LoginReal (labelled LoginAux), Uuid and Password into one line; null values
		/// appear as empty text.
		/// </summary>
		public override string ToString() {
			return "Login: " + Login + ", LoginAux: " + LoginReal + ", Uuid: " + Uuid + ", Password: " + Password;
		}
	}
}
