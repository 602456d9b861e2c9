/*
 * Builds a SQLite-net row keyed by Id from a JSON token plus three integers the caller supplies.
 * The constructor reads id, nombres, email, celular, cant_fam and nombrecompleto. Each read is
 * wrapped so that a failed cast leaves a default instead of aborting the whole object.
 */
#pragma warning disable 1591, 660, 661
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class RelFam
	{
		public const string JSON_ID = "id";
		public const string JSON_CREATED_AT = "created_at";
		public const string JSON_UPDATED_AT = "updated_at";
		public const string JSON_NOMBRES = "nombres";
		public const string JSON_AP_PATERNO = "appaterno";
		public const string JSON_AP_MATERNO = "apmaterno";
		public const string JSON_NOMBRE_COMPLETO = "nombrecompleto";
		public const string JSON_EMAIL = "email";
		public const string JSON_ID_NACIONAL = "idnacional";
		public const string JSON_INACTIVO = "inactivo";
		public const string JSON_DEUDA = "deuda";
		public const string JSON_FECHA_DEUDA = "fechadeuda";
		public const string JSON_FECHA_NACIMIENTO = "fechanacimiento";
		public const string JSON_NACIONALIDAD = "nacionalidad";
		public const string JSON_ESTADO_CIVIL = "estadocivil";
		public const string JSON_RELIGION = "religion";
		public const string JSON_PROFESION = "profesion";
		public const string JSON_NIVEL_ESTUDIOS = "nivelestudios";
		public const string JSON_EMPRESA = "empresa";
		public const string JSON_CARGO = "cargo";
		public const string JSON_TELEFONO_PROFESIONAL = "telefonoprofesional";
		public const string JSON_FAX_PROFESIONAL = "cargoprofesional";
		public const string JSON_DIRECCION_PROFESIONAL = "direccionprofesional";
		public const string JSON_DIRECCION = "direccion";
		public const string JSON_COMUNA = "comuna";
		public const string JSON_COD_POSTAL = "codpostal";
		public const string JSON_CIUDAD = "ciudad";
		public const string JSON_TELEFONO = "telefono";
		public const string JSON_CELULAR = "celular";
		public const string JSON_FAX = "fax";
		public const string JSON_DIRECCION_EC = "direccionec";
		public const string JSON_COMUNA_EC = "comunaec";
		public const string JSON_COD_POSTAL_EC = "codpostalec";
		public const string JSON_CIUDAD_EC = "ciudadec";
		public const string JSON_DTS = "dts";
		public const string JSON_FOTO = "foto";
		public const string JSON_PREFIJO = "prefijo";
		public const string JSON_EMAIL_PROFESIONAL = "emailprofesional";
		public const string JSON_SEXO = "sexo";
		public const string JSON_CANT_FAM = "cant_fam";
		
		public RelFam() {
			
		}
		
		/// <summary>
		/// Nombres, Email and Celular fall back to an empty string only when the cast throws; an
		/// absent key gives null instead. If id is missing or not an integer, Id stays 0.
		/// </summary>
		public RelFam(JToken jsonRelFam, int apoCuenta, int apoAcademico, int tipoRelFam) 
		{
			try{Id = (int)jsonRelFam[JSON_ID];}catch (Exception e){}
			try{Nombres = (string)jsonRelFam[JSON_NOMBRES];}catch{Nombres = "";}
			try{Email = (string)jsonRelFam[JSON_EMAIL];}catch{Email = "";}
			try{Celular = (string)jsonRelFam[JSON_CELULAR];}catch{Celular = "";}
			try{CantFam = (int)jsonRelFam[JSON_CANT_FAM];}catch{}
			try{ApoCuenta = apoCuenta;}catch{}
			try{ApoAcademico = apoAcademico;}catch{}
			try{TipoRelFam = tipoRelFam;}catch{}
			try{NombreCompleto = (string)jsonRelFam[JSON_NOMBRE_COMPLETO];}catch{}
		}
		
		[PrimaryKey]
		public int Id {
			get;
			set;
		}
		
		public string Nombres{
			get;
			set;
		}
		
		public String Email{
			get;
			set;
		}
		
		public String Celular{
			get;
			set;
		}
		
		/// <summary>
		/// Read from cant_fam, and left at 0 when that key is absent or not an integer.
		/// </summary>
		public int CantFam {
			get;
			set;
		}
		
		/// <summary>
		/// ApoCuenta, ApoAcademico and TipoRelFam are set from constructor arguments alone and are
		/// stored unchanged; no JSON key feeds them.
		/// </summary>
		public int ApoCuenta {
			get;
			set;
		}
		
		public int ApoAcademico {
			get;
			set;
		}
		
		public int TipoRelFam {
			get;
			set;
		}
		
		/// <summary>
		/// Taken directly from nombrecompleto rather than built from Nombres; a missing key leaves
		/// it null.
		/// </summary>
		public string NombreCompleto {
			get;
			set;
		}
	}
}
