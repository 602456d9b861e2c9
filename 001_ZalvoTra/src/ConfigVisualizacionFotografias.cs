/*
 * Holds one set of Fotografias display settings as a row type, filled from a JToken whose keys
 * carry the fotos_ prefix. Nivel is the SQLite primary key, and IdAlumno is left for the caller to
 * set.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
    public class ConfigVisualizacionFotografias
    {
        public const string JSON_NIVEL = "fotos_nivel";
        public const string JSON_PUBLICAR = "fotos_publicar";
        public const string JSON_ALUMNOS = "fotos_alumnos";
        public const string JSON_PJ = "fotos_pj";
        public const string JSON_PROFESORES = "fotos_profesores";
        public const string JSON_COMPANEROS = "fotos_companeros";
        public const string JSON_CREATED_AT = "fotos_created_at";
        public const string JSON_UPDATED_AT = "fotos_updated_at";

        public ConfigVisualizacionFotografias() { }

        /// <summary>
        /// Each int read sits in its own try with an empty catch, so a missing or null key leaves
        /// only that property at 0. {"fotos_nivel": 3} gives Nivel 3 and 0 for Publicar, Alumnos,
        /// Pj, Profesores and Companeros.
        /// </summary>
        public ConfigVisualizacionFotografias(JToken json)
        {
            try
            {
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
               Alumnos = (int)json[JSON_ALUMNOS];
            }
            catch (Exception e)
            {

            }
            try
            {
               Pj = (int)json[JSON_PJ];
            }
            catch (Exception e)
            {

            }
            try
            {
                Profesores = (int)json[JSON_PROFESORES];
            }
            catch (Exception e)
            {

            }
            try
            {
                Companeros = (int)json[JSON_COMPANEROS];
            }
            catch (Exception e)
            {

            }
            // These reads are unguarded. A missing key gives null, while a null json throws here
            // after the int reads above have all failed silently.
            CreatedAt = (string)json[JSON_CREATED_AT];
            UpdatedAt = (string)json[JSON_UPDATED_AT];
        }


        //solo sirve para guardar localmente, no tiene ningun valor
        [SQLite.PrimaryKey]
        public int Nivel { get; set; }
        //SE USA
        public int IdAlumno { get; set; }
        public int Publicar { get; set; }
        public int Alumnos { get; set; }
        public int Pj { get; set; }
        public int Profesores { get; set; }
        public int Companeros { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
    }
}
