/*
 * Holds one set of Conducta display settings as a row type, filled from a JToken whose keys carry
 * the cond_ prefix. The constructor casts every int key inside its own try with an empty catch,
 * then reads the two timestamps without a guard. Nivel carries [SQLite.PrimaryKey], so a local
 * table keeps one row per Nivel value. IdAlumno is not read from the JSON and stays 0 until the
 * caller assigns it.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
    public class ConfigVisualizacionConducta
    {
        /// <summary>
        /// The constructor reads every constant defined here. Each one fills the property whose
        /// name matches it, apart from small spelling differences such as PORCASISTENCIAPERIODO.
        /// </summary>
        public const string JSON_NIVEL = "cond_nivel";
        public const string JSON_PUBLICAR = "cond_publicar";
        public const string JSON_INASISTENCIAS_PUBLICAR = "cond_inasistencias_publicar";
        public const string JSON_ATRASOS_PUBLICAR = "cond_atrasos_publicar";
        public const string JSON_ATRASOS_OBSERVACIONES = "cond_atrasos_observaciones";
        public const string JSON_ATRASOS_INTERSESIONES = "cond_atrasos_intersesiones";
        public const string JSON_ANOTACIONES_PUBLICAR = "cond_anotaciones_publicar";
        public const string JSON_ANOTACIONES_OBSERVACIONES = "cond_anotaciones_observaciones";
        public const string JSON_ANOTACIONES_EMAIL_PROFESOR = "cond_anotaciones_emailprofesor";
        public const string JSON_ANOTACIONES_POSITIVAS = "cond_anotaciones_positivas";
        public const string JSON_ANOTACIONES_NEGATIVAS = "cond_anotaciones_negativas";
        public const string JSON_ANOTACIONES_NEUTRAS = "cond_anotaciones_neutras";
        public const string JSON_CASTIGOS_PUBLICAR = "cond_castigos_publicar";
        public const string JSON_CASTIGOS_OBSERVACIONES = "cond_castigos_observaciones";
        public const string JSON_CASTIGOS_PROFESOR = "cond_castigos_profesor";
        public const string JSON_CASTIGOS_EMAIL_PROFESOR = "cond_castigos_emailprofesor";
        public const string JSON_SUSPENSIONES_PUBLICAR = "cond_suspensiones_publicar";
        public const string JSON_SUSPENSIONES_OBSERVACIONES = "cond_suspensiones_observaciones";
        public const string JSON_SUSPENSIONES_PROFESOR = "cond_suspensiones_profesor";
        public const string JSON_SUSPENSIONES_EMAIL_PROFESOR = "cond_suspensiones_emailprofesor";
        public const string JSON_CONDICIONALIDAD_PUBLICAR = "cond_condicionalidad_publicar";
        public const string JSON_PORC_ASISTENCIA_PUBLICAR = "cond_porcasistencia_publicar";
        /// <summary>
        /// This is a separate key from cond_porcasistencia_publicar above. The two fill
        /// PorcAsistenciaPublicar and PorcAsistenciaPeriodoPublicar respectively.
        /// </summary>
        public const string JSON_PORCASISTENCIAPERIODO_PUBLICAR = "cond_porcasistenciaperiodo_publicar";
        public const string JSON_CREATED_AT = "cond_created_at";
        public const string JSON_UPDATED_AT = "cond_updated_at";

        /// <summary>
        /// Leaves every int at 0 and both strings null. It is also the parameterless constructor
        /// that sqlite-net's generic reads require.
        /// </summary>
        public ConfigVisualizacionConducta() { }

        /// <summary>
        /// A key that is absent or holds JSON null leaves its property at 0. For example,
        /// {"cond_nivel": 2, "cond_atrasos_publicar": null} gives Nivel 2, AtrasosPublicar 0 and
        /// every other int 0. Because failures are silent, a misspelled key constant shows up only
        /// as a setting stuck at 0.
        /// </summary>
        public ConfigVisualizacionConducta(JToken json)
        {
            try
            {
                // Nivel is the primary key, so a payload missing cond_nivel is stored under key 0.
                Nivel = (int)json[JSON_NIVEL];
            }
            catch (Exception e)
            {

            }
            try
            {
                Publicar = (int)json[JSON_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
               InasistenciasPublicar = (int)json[JSON_INASISTENCIAS_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                AtrasosPublicar = (int)json[JSON_ATRASOS_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                AtrasosObservaciones = (int)json[JSON_ATRASOS_OBSERVACIONES];
            }
            catch (Exception e)
            {

            }
            try
            {
                AtrasosIntersesiones = (int)json[JSON_ATRASOS_INTERSESIONES];
            }
            catch (Exception e)
            {

            }
            try
            {
                AnotacionesPublicar = (int)json[JSON_ANOTACIONES_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                AnotacionesObservaciones = (int)json[JSON_ANOTACIONES_OBSERVACIONES];
            }
            catch (Exception e)
            {

            }
            try
            {
                AnotacionesEmailProfesor = (int)json[JSON_ANOTACIONES_EMAIL_PROFESOR];
            }
            catch (Exception e)
            {

            }
            try
            {
                AnotacionesPositivas = (int)json[JSON_ANOTACIONES_POSITIVAS];
            }
            catch (Exception e)
            {

            }
            try
            {
                AnotacionesNegativas = (int)json[JSON_ANOTACIONES_NEGATIVAS];
            }
            catch (Exception e)
            {

            }
            try
            {
                AnotacionesNeutras = (int)json[JSON_ANOTACIONES_NEUTRAS];
            }
            catch (Exception e)
            {

            }
            try
            {
                CastigosPublicar = (int)json[JSON_CASTIGOS_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                CastigosObservaciones = (int)json[JSON_CASTIGOS_OBSERVACIONES];
            }
            catch (Exception e)
            {

            }
            try
            {
               CastigosProfesor = (int)json[JSON_CASTIGOS_PROFESOR];
            }
            catch (Exception e)
            {

            }
            try
            {
                CastigosEmailProfesor = (int)json[JSON_CASTIGOS_EMAIL_PROFESOR];
            }
            catch (Exception e)
            {

            }
            try
            {
                SuspensionesPublicar = (int)json[JSON_SUSPENSIONES_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                SuspensionesObservaciones = (int)json[JSON_SUSPENSIONES_OBSERVACIONES];
            }
            catch (Exception e)
            {

            }
            try
            {
                SuspensionesProfesor = (int)json[JSON_SUSPENSIONES_PROFESOR];
            }
            catch (Exception e)
            {

            }
            try
            {
                SuspensionesEmailProfesor = (int)json[JSON_SUSPENSIONES_EMAIL_PROFESOR];
            }
            catch (Exception e)
            {

            }
            try
            {
                CondicionalidadPublicar = (int)json[JSON_CONDICIONALIDAD_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                PorcAsistenciaPublicar = (int)json[JSON_PORC_ASISTENCIA_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                PorcAsistenciaPeriodoPublicar = (int)json[JSON_PORCASISTENCIAPERIODO_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            // This last step sits outside any try. A missing timestamp key only gives null, but a
            // null json has already failed every int read silently and throws here, so callers
            // must pass a real token.
            CreatedAt = (string)json[JSON_CREATED_AT];
            UpdatedAt = (string)json[JSON_UPDATED_AT];
        }


        //solo sirve para guardar localmente, no tiene ningun valor
        [SQLite.PrimaryKey]
        public int Nivel { get; set; }
        //SE USA
        public int IdAlumno { get; set; }
        /// <summary>
        /// Every int here is 0 when its key was absent or not castable, which cannot be told apart
        /// from a 0 actually sent.
        /// </summary>
        public int Publicar { get; set; }
        public int InasistenciasPublicar { get; set; }
        public int AtrasosPublicar { get; set; }
        public int AtrasosObservaciones { get; set; }
        public int AtrasosIntersesiones { get; set; }
        public int AnotacionesPublicar { get; set; }
        public int AnotacionesObservaciones { get; set; }
        public int AnotacionesEmailProfesor { get; set; }
        public int AnotacionesPositivas { get; set; }
        public int AnotacionesNegativas { get; set; }
        public int AnotacionesNeutras { get; set; }
        public int CastigosPublicar { get; set; }
        public int CastigosObservaciones { get; set; }
        public int CastigosProfesor { get; set; }
        public int CastigosEmailProfesor { get; set; }
        public int SuspensionesPublicar { get; set; }
        public int SuspensionesObservaciones { get; set; }
        public int SuspensionesProfesor { get; set; }
        public int SuspensionesEmailProfesor { get; set; }
        public int CondicionalidadPublicar { get; set; }
        public int PorcAsistenciaPublicar { get; set; }
        public int PorcAsistenciaPeriodoPublicar { get; set; }
        /// <summary>
        /// These are kept as the raw JSON strings; nothing in this type parses them.
        /// </summary>
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }

       
    }
}
