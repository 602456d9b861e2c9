/*
 * Models a classmate record that puts a student, the mother and the father on one flat row, stored
 * in SQLite under AlumId and filled from a JSON object. The string constants are the JSON key
 * names, and the JObject constructor reads a subset of them one field at a time, each in its own
 * try/catch, so a bad value falls back to a default instead of stopping the remaining reads. The
 * parameterless constructor leaves every field at null or 0. getNombreCompletoOrdenado only joins
 * name parts already on the instance, so it reflects whatever the constructor or later code
 * stored.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class Companeros
	{
		//Campos de listas de companeros
		public const string JSON_ALUM_ID = "alum_id";
		/// <summary>
		/// Each alum_ constant is a key name in the incoming JSON; the constructor reads only some
		/// of them, and any property whose key it does not read keeps its default.
		/// </summary>
		public const string JSON_ALUM_ID_NACIONAL = "alum_idnacional";
		public const string JSON_ALUM_NOMBRES = "alum_nombres";
		public const string JSON_ALUM_AP_PATERNO = "alum_appaterno";
		public const string JSON_ALUM_AP_MATERNO = "alum_apmaterno";
		public const string JSON_ALUM_NOMBRE_COMPLETO = "alum_nombrecompleto";
		public const string JSON_ALUM_TELEFONO  = "alum_telefono";
		public const string JSON_ALUM_CELULAR = "alum_celular"; 
		public const string JSON_ALUM_FECHA_NACIMIENTO = "alum_fechanacimiento"; 
		public const string JSON_ALUM_DIRECCION = "alum_direccion"; 
		public const string JSON_ALUM_COMUNA  = "alum_comuna";
		public const string JSON_ALUM_EMAIL  = "alum_email";
		public const string JSON_ALUM_CURSO = "alum_curso"; 
		public const string JSON_ALUM_NIVEL_NUMERO = "alum_nivelnumero"; 
		public const string JSON_ALUM_ID_APO_CUENTAS = "alum_idapocuentas";
		public const string JSON_ALUM_ID_APO_ACADEMICO = "alum_idapoacademico"; 
		public const string JSON_ALUM_NACIDO_EN = "alum_nacidoen"; 
		public const string JSON_ALUM_NACIONALIDAD = "alum_nacionalidad"; 
		public const string JSON_ALUM_SECTOR_DOMICILIO = "alum_sectordomicilio"; 
		public const string JSON_ALUM_CODIGO_POSTAL = "alum_codpostal";
		public const string JSON_ALUM_RELIGION = "alum_religion";
		public const string JSON_ALUM_FOTO = "alum_foto";
		public const string JSON_ALUM_CIUDAD = "alum_ciudad";
		public const string JSON_ALUM_NUMERO_MATRICULA = "alum_numeromatricula";
		public const string JSON_ALUM_SEXO = "alum_sexo";
		public const string JSON_ALUM_GRUPO = "alum_grupo";
		public const string JSON_ALUM_VIVE_CON = "alum_vivecon";

		//Campos de apoderado madre
		public const string JSON_MADRE_ID = "madre_id";
		/// <summary>
		/// The madre_ and padre_ groups match one to one apart from the prefix, and the constructor
		/// reads the same ten fields for each parent.
		/// </summary>
		public const string JSON_MADRE_TIPO_APODERADO = "madre_tipoapoderado";
		public const string JSON_MADRE_NOMBRES  = "madre_nombres";
		public const string JSON_MADRE_AP_PATERNO = "madre_appaterno";
		public const string JSON_MADRE_AP_MATERNO = "madre_apmaterno";
		public const string JSON_MADRE_NOMBRE_COMPLETO = "madre_nombrecompleto"; 
		public const string JSON_MADRE_EMAIL = "madre_email"; 
		public const string JSON_MADRE_ID_NACIONAL = "madre_idnacional"; 
		public const string JSON_MADRE_INACTIVO = "madre_inactivo"; 
		public const string JSON_MADRE_DEUDA = "madre_deuda"; 
		public const string JSON_MADRE_FECHA_DEUDA = "madre_fechadeuda"; 
		public const string JSON_MADRE_FECHA_NACIMIENTO = "madre_fechanacimiento";
		public const string JSON_MADRE_NACIONALIDAD = "madre_nacionalidad";
		public const string JSON_MADRE_ESTADO_CIVIL = "madre_estadocivil";
		public const string JSON_MADRE_RELIGION = "madre_religion";
		public const string JSON_MADRE_PROFESION = "madre_profesion";
		public const string JSON_MADRE_NIVEL_ESTUDIOS = "madre_nivelestudios";
		public const string JSON_MADRE_EMPRESA = "madre_empresa";
		public const string JSON_MADRE_CARGO = "madre_cargo";
		public const string JSON_MADRE_TELEFONO_PROFESIONAL = "madre_telefonoprofesional";
		public const string JSON_MADRE_FAX_PROFESIONAL = "madre_faxprofesional";
		public const string JSON_MADRE_DIRECCION_PROFESIONAL = "madre_direccionprofesional";
		public const string JSON_MADRE_DIRECCION = "madre_direccion";
		public const string JSON_MADRE_COMUNA = "madre_comuna";
		public const string JSON_MADRE_COD_POSTAL = "madre_codpostal";
		public const string JSON_MADRE_CIUDAD = "madre_ciudad";
		public const string JSON_MADRE_TELEFONO = "madre_telefono";
		public const string JSON_MADRE_CELULAR = "madre_celular";
		public const string JSON_MADRE_FAX = "madre_fax";
		public const string JSON_MADRE_DIRECCION_EC = "madre_direccionec";
		public const string JSON_MADRE_COMUNA_EC = "madre_comunaec";
		public const string JSON_MADRE_COD_POSTAL_EC = "madre_codpostalec";
		public const string JSON_MADRE_CIUDAD_EC = "madre_ciudadec";
		public const string JSON_MADRE_FOTO = "madre_foto";
		public const string JSON_MADRE_PREFIJO = "madre_prefijo";
		public const string JSON_MADRE_EMAIL_PROFESIONAL = "madre_emailprofesional";
		public const string JSON_MADRE_SEXO = "madre_sexo";

		//Campos de apoderado padre
		public const string JSON_PADRE_ID = "padre_id";
		public const string JSON_PADRE_TIPO_APODERADO = "padre_tipoapoderado";
		public const string JSON_PADRE_NOMBRES  = "padre_nombres";
		public const string JSON_PADRE_AP_PATERNO = "padre_appaterno";
		public const string JSON_PADRE_AP_MATERNO = "padre_apmaterno";
		public const string JSON_PADRE_NOMBRE_COMPLETO = "padre_nombrecompleto"; 
		public const string JSON_PADRE_EMAIL = "padre_email"; 
		public const string JSON_PADRE_ID_NACIONAL = "padre_idnacional"; 
		public const string JSON_PADRE_INACTIVO = "padre_inactivo"; 
		public const string JSON_PADRE_DEUDA = "padre_deuda"; 
		public const string JSON_PADRE_FECHA_DEUDA = "padre_fechadeuda"; 
		public const string JSON_PADRE_FECHA_NACIMIENTO = "padre_fechanacimiento";
		public const string JSON_PADRE_NACIONALIDAD = "padre_nacionalidad";
		public const string JSON_PADRE_ESTADO_CIVIL = "padre_estadocivil";
		public const string JSON_PADRE_RELIGION = "padre_religion";
		public const string JSON_PADRE_PROFESION = "padre_profesion";
		public const string JSON_PADRE_NIVEL_ESTUDIOS = "padre_nivelestudios";
		public const string JSON_PADRE_EMPRESA = "padre_empresa";
		public const string JSON_PADRE_CARGO = "padre_cargo";
		public const string JSON_PADRE_TELEFONO_PROFESIONAL = "padre_telefonoprofesional";
		public const string JSON_PADRE_FAX_PROFESIONAL = "padre_faxprofesional";
		public const string JSON_PADRE_DIRECCION_PROFESIONAL = "padre_direccionprofesional";
		public const string JSON_PADRE_DIRECCION = "padre_direccion";
		public const string JSON_PADRE_COMUNA = "padre_comuna";
		public const string JSON_PADRE_COD_POSTAL = "padre_codpostal";
		public const string JSON_PADRE_CIUDAD = "padre_ciudad";
		public const string JSON_PADRE_TELEFONO = "padre_telefono";
		public const string JSON_PADRE_CELULAR = "padre_celular";
		public const string JSON_PADRE_FAX = "padre_fax";
		public const string JSON_PADRE_DIRECCION_EC = "padre_direccionec";
		public const string JSON_PADRE_COMUNA_EC = "padre_comunaec";
		public const string JSON_PADRE_COD_POSTAL_EC = "padre_codpostalec";
		public const string JSON_PADRE_CIUDAD_EC = "padre_ciudadec";
		public const string JSON_PADRE_FOTO = "padre_foto";
		public const string JSON_PADRE_PREFIJO = "padre_prefijo";
		public const string JSON_PADRE_EMAIL_PROFESIONAL = "padre_emailprofesional";
		public const string JSON_PADRE_SEXO = "padre_sexo";



		/// <summary>
		/// AlumId is the SQLite primary key, so two records with the same student id map to one
		/// row; built from JSON without a usable alum_id it becomes 0.
		/// </summary>
		[SQLite.PrimaryKey]
		public int AlumId { get; set;}
		public string AlumIdNacional { get; set;}
		public string AlumNombres { get; set;}
		public string AlumApPaterno { get; set;}
		public string AlumApMaterno { get; set;}
		public string AlumNombreCompleto { get; set;}
		public string AlumTelefono { get; set;}
		public string AlumCelular { get; set;}
		public string AlumFechaNacimiento { get; set;}
		public string AlumDireccion { get; set;}
		public string AlumComuna { get; set;}
		public string AlumEmail { get; set;}
		public string AlumCurso { get; set;} 
		/// <summary>
		/// AlumCursoReal has no key constant; the constructor reads it from the literal key
		/// alum_curso_real and falls back to AlumCurso.
		/// </summary>
		public string AlumCursoReal { get; set;}
		public int AlumNivelNumero { get; set;} 
		public string AlumIdApoCuentas { get; set;}
		public string AlumIdApoAcademico { get; set;}
		public string AlumNacidoEn { get; set;}
		public string AlumNacionalidad { get; set;}
		public string AlumSectorDomicilio { get; set;}
		public string AlumCodigoPostal { get; set;}
		public string AlumReligion { get; set;}
		public string AlumFoto { get; set;}
		public string AlumCiudad { get; set;}
		public string AlumNumeroMatricula { get; set;}
		public string AlumSexo { get; set;}
		public string AlumGrupo { get; set;}
		public string AlumViveCon { get; set;}
		/// <summary>
		/// MadreId, PadreId and both tipo-apoderado fields are not set by the JSON constructor, so
		/// on that path they stay 0.
		/// </summary>
		public int MadreId { get; set;}
		public int MadreTipoApoderado { get; set;}
		public string MadreNombres { get; set;}
		public string MadreApPaterno { get; set;}
		public string MadreApMaterno { get; set;}
		public string MadreNombreCompleto { get; set;}
		public string MadreEmail { get; set;}
		public string MadreIdNacional { get; set;}
		/// <summary>
		/// Inactivo is an int filled through an int cast, so a missing, null or non-numeric value
		/// ends up 0 rather than an error.
		/// </summary>
		public int MadreInactivo { get; set;}
		public string MadreDeuda { get; set;}
		public string MadreFechaDeuda { get; set;}
		public string MadreFechaNacimiento { get; set;}
		public string MadreNacionalidad { get; set;}
		public string MadreEstadoCivil { get; set;}
		public string MadreReligion { get; set;}
		public string MadreProfesion { get; set;}
		public string MadreNivelEstudios { get; set;}
		public string MadreEmpresa { get; set;}
		public string MadreCargo { get; set;}
		public string MadreTelefonoProfesional { get; set;}
		public string MadreFaxProfesional { get; set;}
		public string MadreDireccionProfesional { get; set;}
		public string MadreDireccion { get; set;}
		public string MadreComuna { get; set;}
		public string MadreCodPostal { get; set;}
		public string MadreCiudad { get; set;}
		public string MadreTelefono { get; set;}
		public string MadreCelular { get; set;}
		public string MadreFax { get; set;}
		public string MadreDireccionEc { get; set;}
		public string MadreComunaEc { get; set;}
		public string MadreCodPostalEc { get; set;}
		public string MadreCiudadEc { get; set;}
		public string MadreFoto { get; set;}
		public string MadrePrefijo { get; set;}
		public string MadreEmailProfesional { get; set;}
		public string MadreSexo { get; set;}
		public int PadreId { get; set;}
		public int PadreTipoApoderado { get; set;}
		public string PadreNombres { get; set;}
		public string PadreApPaterno { get; set;}
		public string PadreApMaterno { get; set;}
		public string PadreNombreCompleto { get; set;}
		public string PadreEmail { get; set;}
		public string PadreIdNacional { get; set;}
		public int PadreInactivo { get; set;}
		public string PadreDeuda { get; set;}
		public string PadreFechaDeuda { get; set;}
		public string PadreFechaNacimiento { get; set;}
		public string PadreNacionalidad { get; set;}
		public string PadreEstadoCivil { get; set;}
		public string PadreReligion { get; set;}
		public string PadreProfesion { get; set;}
		public string PadreNivelEstudios { get; set;}
		public string PadreEmpresa { get; set;}
		public string PadreCargo { get; set;}
		public string PadreTelefonoProfesional { get; set;}
		public string PadreFaxProfesional { get; set;}
		public string PadreDireccionProfesional { get; set;}
		public string PadreDireccion { get; set;}
		public string PadreComuna { get; set;}
		public string PadreCodPostal { get; set;}
		public string PadreCiudad { get; set;}
		public string PadreTelefono { get; set;}
		public string PadreCelular { get; set;}
		public string PadreFax { get; set;}
		public string PadreDireccionEc { get; set;}
		public string PadreComunaEc { get; set;}
		public string PadreCodPostalEc { get; set;}
		public string PadreCiudadEc { get; set;}
		public string PadreFoto { get; set;}
		public string PadrePrefijo { get; set;}
		public string PadreEmailProfesional { get; set;}
		public string PadreSexo { get; set;}


		/// <summary>
		/// Kept alongside the JSON constructor so the type can still be created with no arguments,
		/// as generic creation through a new() constraint requires.
		/// </summary>
		public Companeros()
		{
			
		}

		/// <summary>
		/// The catch-all blocks also catch a null json: then every string read here becomes "" and
		/// every int 0. Without that, the fallbacks differ by type, because a missing key or JSON
		/// null throws on an int cast but not on a string cast.
		/// </summary>
		public Companeros(JObject json)
		{
			//Campos alumno
			try {
				// The int cast throws when alum_id is missing, null or not convertible, and that
				// exception is what routes it to the 0 default.
				this.AlumId = (int)json [JSON_ALUM_ID];
			} catch {
				this.AlumId = 0;
			}
			try {
				// A missing key or JSON null gives null here without reaching the catch; "" is
				// used only when the token cannot be read as a string, such as an object or array,
				// or when json is null.
				this.AlumNombres = (string)json [JSON_ALUM_NOMBRES];
			} catch {
				this.AlumNombres = "";
			}
			try {
				this.AlumApPaterno = (string)json [JSON_ALUM_AP_PATERNO];
			} catch {
				this.AlumApPaterno = "";
			}
			try {
				this.AlumApMaterno = (string)json [JSON_ALUM_AP_MATERNO];
			} catch {
				this.AlumApMaterno = "";
			}
			try {
				// Only this subset of alum_ fields is read; others such as AlumCelular, AlumEmail
				// and AlumIdNacional keep null.
				this.AlumTelefono = (string)json [JSON_ALUM_TELEFONO];
			} catch {
				this.AlumTelefono = "";
			}
			try {
				this.AlumFechaNacimiento = (string)json [JSON_ALUM_FECHA_NACIMIENTO];
			} catch {
				this.AlumFechaNacimiento = "";
			}
			try {
				this.AlumDireccion = (string)json [JSON_ALUM_DIRECCION];
			} catch {
				this.AlumDireccion = "";
			}
			try {
				this.AlumComuna = (string)json [JSON_ALUM_COMUNA];
			} catch {
				this.AlumComuna = "";
			}
			try {
				// The ?? turns a missing key or JSON null into "", and the catch also gives "", so
				// AlumCurso is never null after this step, which the next read relies on.
				this.AlumCurso = (string)json [JSON_ALUM_CURSO]??"";
			} catch {
				this.AlumCurso = "";
			}
			try {
				// Must run after AlumCurso is set because it is the fallback: with alum_curso "3B"
				// and no alum_curso_real, both end up "3B"; if alum_curso_real is present its
				// value wins even when it differs.
				this.AlumCursoReal = (string)json ["alum_curso_real"]??this.AlumCurso;
			} catch {
				this.AlumCursoReal = this.AlumCurso;
			}
			try {
				// Same int rule as AlumId: missing, null or non-numeric gives 0.
				this.AlumNivelNumero = (int)json [JSON_ALUM_NIVEL_NUMERO];
			} catch {
				this.AlumNivelNumero = 0;
			}
			try {
				// The photo string is stored exactly as sent, with no check of its form.
				this.AlumFoto = (string)json [JSON_ALUM_FOTO];
			} catch {
				this.AlumFoto = "";
			}


			//Campos madre
			try {
				// A parent absent from the JSON leaves these strings null and MadreInactivo 0
				// rather than failing, since each field is read separately.
				this.MadreNombres = (string)json [JSON_MADRE_NOMBRES];
			} catch {
				this.MadreNombres = "";
			}
			try {
				this.MadreApPaterno = (string)json [JSON_MADRE_AP_PATERNO];
			} catch {
				this.MadreApPaterno = "";
			}
			try {
				this.MadreApMaterno = (string)json [JSON_MADRE_AP_MATERNO];
			} catch {
				this.MadreApMaterno = "";
			}
			try {
				// The full name is taken as sent, not built from the three name parts above, so
				// the two can disagree; for the student the full name is not read at all.
				this.MadreNombreCompleto = (string)json [JSON_MADRE_NOMBRE_COMPLETO];
			} catch {
				this.MadreNombreCompleto = "";
			}
			try {
				this.MadreEmail = (string)json [JSON_MADRE_EMAIL];
			} catch {
				this.MadreEmail = "";
			}
			try {
				this.MadreInactivo = (int)json [JSON_MADRE_INACTIVO];
			} catch {
				this.MadreInactivo = 0;
			}
			try {
				this.MadreDireccion = (string)json [JSON_MADRE_DIRECCION];
			} catch {
				this.MadreDireccion = "";
			}
			try {
				this.MadreComuna = (string)json [JSON_MADRE_COMUNA];
			} catch {
				this.MadreComuna = "";
			}
			try {
				this.MadreTelefono = (string)json [JSON_MADRE_TELEFONO];
			} catch {
				this.MadreTelefono = "";
			}
			try {
				this.MadreCelular = (string)json [JSON_MADRE_CELULAR];
			} catch {
				this.MadreCelular = "";
			}

			//Campos padre
			try {
				// Same ten reads and fallbacks as the mother block, using the padre_ keys.
				this.PadreNombres = (string)json [JSON_PADRE_NOMBRES];
			} catch {
				this.PadreNombres = "";
			}
			try {
				this.PadreApPaterno = (string)json [JSON_PADRE_AP_PATERNO];
			} catch {
				this.PadreApPaterno = "";
			}
			try {
				this.PadreApMaterno = (string)json [JSON_PADRE_AP_MATERNO];
			} catch {
				this.PadreApMaterno = "";
			}
			try {
				this.PadreNombreCompleto = (string)json [JSON_PADRE_NOMBRE_COMPLETO];
			} catch {
				this.PadreNombreCompleto = "";
			}
			try {
				this.PadreEmail = (string)json [JSON_PADRE_EMAIL];
			} catch {
				this.PadreEmail = "";
			}
			try {
				this.PadreInactivo = (int)json [JSON_PADRE_INACTIVO];
			} catch {
				this.PadreInactivo = 0;
			}
			try {
				this.PadreDireccion = (string)json [JSON_PADRE_DIRECCION];
			} catch {
				this.PadreDireccion = "";
			}
			try {
				this.PadreComuna = (string)json [JSON_PADRE_COMUNA];
			} catch {
				this.PadreComuna = "";
			}
			try {
				this.PadreTelefono = (string)json [JSON_PADRE_TELEFONO];
			} catch {
				this.PadreTelefono = "";
			}
			try {
				this.PadreCelular = (string)json [JSON_PADRE_CELULAR];
			} catch {
				this.PadreCelular = "";
			}




		}

		/// <summary>
		/// Joins the three stored parts with single spaces, not AlumNombreCompleto; a null part
		/// becomes empty in concatenation, so names N and P with a null maternal surname give "N P
		/// " with a trailing space, and all three null give two spaces.
		/// </summary>
		public string getNombreCompletoOrdenado(){
			return AlumNombres + " " + AlumApPaterno + " " + AlumApMaterno;
		}
	}
}
