/*
 * Holds a record of contact, family, course and cloud-identifier fields that sqlite-net stores as
 * a table row. sqlite-net uses the parameterless constructor when it reads rows; the JToken
 * constructor fills the properties from lowercase keys of a JSON object. Integer fields and the
 * nested cloud identifiers are read inside try/catch, so an absent or unconvertible value leaves a
 * default instead of stopping construction, while plain string fields become null when their key
 * is missing.
 */
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Alumno
    {

        /// <summary>
        /// sqlite-net creates instances through this no-argument constructor before setting the
        /// columns.
        /// </summary>
        public Alumno()
        {
        }

        /// <summary>
        /// esNivelSN comes from the caller rather than the JSON, and isRelFam always starts false;
        /// every other property is read from jsonAlumno.
        /// </summary>
        public Alumno(JToken jsonAlumno, int esNivelSN)
        {
            // If "id" is absent or not an integer, the exception is swallowed and Id keeps 0,
            // which then serves as the sqlite primary key.
            try
            {
                Id = (int)jsonAlumno["id"];
            } catch (Exception ex) {}
            // Casting a JToken to string gives null for absent or JSON-null keys, so these
            // properties can hold null rather than an empty string.
            CreatedAt = (string)jsonAlumno["created_at"];
            UpdatedAt = (string)jsonAlumno["updated_at"];
            try
            {
                IdFamilia = (int)jsonAlumno["idfamilia"];
            } catch (Exception ex) {}
            IdNacional = (string)jsonAlumno["idnacional"];
            Nombres = (string)jsonAlumno["nombres"];
            ApPaterno = (string)jsonAlumno["appaterno"];
            ApMaterno = (string)jsonAlumno["apmaterno"];
            NombreCompleto = (string)jsonAlumno["nombrecompleto"];
            Telefono = (string)jsonAlumno["telefono"];
            Celular = (string)jsonAlumno["celular"];
            FechaNacimiento = (string)jsonAlumno["fechanacimiento"];
            Direccion = (string)jsonAlumno["direccion"];
            Email = (string)jsonAlumno["email"];
            try
            {
                // Curso becomes an empty string instead of null; for example {"curso":null} with
                // no curso_real gives both Curso and CursoReal "".
                Curso = (string)jsonAlumno["curso"] ?? "";
            }
            catch { Curso = ""; }
            try
            {
                // This must run after Curso is set, because a missing or null curso_real makes
                // CursoReal copy Curso.
                CursoReal = (string)jsonAlumno["curso_real"] ?? Curso;
			} catch { CursoReal = Curso; }
            try
            {
                // NivelNumero, IdApoCuentas and IdApoAcademico stay 0 when their keys are missing
                // or not integers.
                NivelNumero = (int)jsonAlumno["nivelnumero"];
            } catch (Exception ex) {}
            try
            {
                IdApoCuentas = (int)jsonAlumno["idapocuentas"];
            }
            catch (Exception ex) { }
            try
            {
                IdApoAcademico = (int)jsonAlumno["idapoacademico"];
            }
            catch (Exception ex) { }
            NacidoEn = (string)jsonAlumno["nacidoen"];
            Nacionalidad = (string)jsonAlumno["nacionalidad"];
            SectorDomicilio = (string)jsonAlumno["sectordomicilio"];
            CodPostal = (string)jsonAlumno["codpostal"];
            Religion = (string)jsonAlumno["religion"];
            Dts = (string)jsonAlumno["dts"];
            Foto = (string)jsonAlumno["foto"];
            Ciudad = (string)jsonAlumno["ciudad"];
            NumeroMatricula = (string)jsonAlumno["numeromatricula"];
            Sexo = (string)jsonAlumno["sexo"];
            Grupo = (string)jsonAlumno["grupo"];
            ViveCon = (string)jsonAlumno["vivecon"];
            CursoNombreLargo = (string)jsonAlumno["cursonombrelargo"];
            try
            {
                EsNivelSN = esNivelSN;
            }
            catch (Exception ex) { }
            this.idCalendario = (string)jsonAlumno["idcalendario"];
            try
            {
                // Both cloud identifiers are read from the nested datos_cloud object; if it is
                // missing, indexing the null token throws and the catch stores "".
                IDCloudUUIDAlumno = (string)jsonAlumno["datos_cloud"][JSON_UUID_CLOUD];
            } catch {
                IDCloudUUIDAlumno = "";
            }
            try
            {
                IDCloudUUIDCurso = (string)jsonAlumno["datos_cloud"][JSON_UUID_CURSO_CLOUD];
            }
            catch {
                IDCloudUUIDCurso = "";
            }
            isRelFam = false;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int IdFamilia { get; set; }
        public string IdNacional { get; set; }
        public string Nombres { get; set; }
        public string ApPaterno { get; set; }
        public string ApMaterno { get; set; }
        public string NombreCompleto { get; set; }
        public string Telefono { get; set; }
        public string Celular { get; set; }
        public string FechaNacimiento  { get; set; }
        public string Direccion { get; set; }
        public string Email { get; set; }
        public string Curso  { get; set; }
        public string CursoReal { get; set; }
        public int NivelNumero { get; set; }
        public int IdApoCuentas { get; set; }
        public int IdApoAcademico { get; set; }
        public string NacidoEn { get; set; }
        public string Nacionalidad { get; set; }
        public string SectorDomicilio { get; set; }
        public string CodPostal { get; set; }
        public string Religion { get; set; }
        public string Dts { get; set; }
        public string Foto { get; set; }
        public string Ciudad { get; set; }
        public string NumeroMatricula { get; set; }
        public string Sexo { get; set; }
        public string Grupo { get; set; }
        public string ViveCon { get; set; }
        public string CursoNombreLargo { get; set; }

        public int EsNivelSN { get; set; }

        public string idCalendario { get; set; }
        public string IDCloudUUIDAlumno { get; set; }
        public string IDCloudUUIDCurso { get; set; }

        public bool isRelFam { get; set; }

        /// <summary>
        /// Fixed negative values that this class declares but never reads.
        /// </summary>
        public const int ID_TODOS = -2;
        public const int ID_ERROR = -1;

        /// <summary>
        /// Key names that the JSON constructor looks up inside the nested datos_cloud object.
        /// </summary>
        public const String JSON_UUID_CLOUD = "idcloud";
        public const String JSON_UUID_CURSO_CLOUD = "uuid_curso";

    }
}
