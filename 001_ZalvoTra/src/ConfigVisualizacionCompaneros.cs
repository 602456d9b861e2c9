/*
 * Holds one set of Companeros display settings as a row type whose properties are ints, except the
 * two timestamp strings. Its constructor fills them from a JToken whose keys carry the comp_
 * prefix. Nivel carries [SQLite.PrimaryKey], so a local table keeps one row per Nivel value.
 * IdAlumno is not read from the JSON and stays 0 until the caller sets it.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
    public class ConfigVisualizacionCompaneros
    {
        public const string JSON_NIVEL = "comp_nivel";
        public const string JSON_PUBLICAR = "comp_publicar";
        public const string JSON_EMAIL = "comp_email";
        public const string JSON_TELEFONO = "comp_telefono";
        public const string JSON_CELULAR = "comp_celular";
        public const string JSON_DIRECCION = "comp_direccion";
        public const string JSON_CUMPLEANOS = "comp_cumpleanos";
        public const string JSON_EMAIL_MADRE = "comp_emailmadre";
        public const string JSON_CELULAR_MADRE = "comp_celularmadre";
        public const string JSON_EMAIL_PADRE = "comp_emailpadre";
        public const string JSON_CELULAR_PADRE = "comp_celularpadre";
        public const string JSON_CREATED_AT = "comp_created_at";
        public const string JSON_UPDATED_AT = "comp_updated_at";
        public const string JSON_PUBLICAR_NIVEL = "comp_publicarnivel";
        public const string JSON_PUBLICAR_COLEGIO = "comp_publicarcolegio";

        /// <summary>
        /// Leaves every int at 0 and both strings null. It also gives sqlite-net's generic reads
        /// the parameterless constructor they need.
        /// </summary>
        public ConfigVisualizacionCompaneros() { }

        /// <summary>
        /// Each int key is cast inside its own try with an empty catch, so a missing key or JSON
        /// null leaves just that property at 0. For example, {"comp_nivel": 1, "comp_email": 1}
        /// sets Nivel and Email to 1 and leaves every other int at 0.
        /// </summary>
        public ConfigVisualizacionCompaneros(JToken json)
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
                Email = (int)json[JSON_EMAIL];
            }
            catch (Exception e)
            {

            }

            try
            {
                Telefono = (int)json[JSON_TELEFONO];
            }
            catch (Exception e)
            {

            }

            try
            {
                Celular = (int)json[JSON_CELULAR];
            }
            catch (Exception e)
            {

            }

            try
            {
                Direccion = (int)json[JSON_DIRECCION];
            }
            catch (Exception e)
            {

            }
            try
            {
                Cumpleanos = (int)json[JSON_CUMPLEANOS];
            }
            catch (Exception e)
            {

            }
            try
            {
                EmailMadre = (int)json[JSON_EMAIL_MADRE];
            }
            catch (Exception e)
            {

            }
            try
            {
                CelularMadre = (int)json[JSON_CELULAR_MADRE];
            }
            catch (Exception e)
            {

            }
            try
            {
                EmailPadre = (int)json[JSON_EMAIL_PADRE];
            }
            catch (Exception e)
            {

            }
            try
            {
                CelularPadre = (int)json[JSON_CELULAR_PADRE];
            }
            catch (Exception e)
            {

            }
            // These reads are not guarded. An absent key yields null, but a null json makes every
            // int read above fail silently and then throws here.
            CreatedAt = (string)json[JSON_CREATED_AT];
            UpdatedAt = (string)json[JSON_UPDATED_AT];
            try
            {
                PublicarNivel = (int)json[JSON_PUBLICAR_NIVEL];
            }
            catch (Exception e)
            {

            }
            try
            {
                PublicarColegio = (int)json[JSON_PUBLICAR_COLEGIO];
            }
            catch (Exception e)
            {

            }
        }


        //solo sirve para guardar localmente, no tiene ningun valor
        [SQLite.PrimaryKey]
        public int Nivel { get; set; }
        //SE USA
        public int IdAlumno { get; set; }
        /// <summary>
        /// Each int below defaults to 0, which is also what a failed read leaves. A stored 0 may
        /// therefore mean the key was never sent.
        /// </summary>
        public int Publicar { get; set; }
        public int Email { get; set; }
        public int Telefono { get; set; }
        public int Celular { get; set; }
        public int Direccion { get; set; }
        public int Cumpleanos { get; set; }
        public int EmailMadre { get; set; }
        public int CelularMadre { get; set; }
        public int EmailPadre { get; set; }
        public int CelularPadre { get; set; }
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int PublicarNivel { get; set; }
        public int PublicarColegio { get; set; }
    }
}
