/*
 * Represents one permission as a key and a boolean value, built by picking a single named flag out
 * of a JSON token. PermisoDao stores these objects and looks them up by Clave. Neither constructor
 * sets the six named bool properties.
 */
using System;
using Newtonsoft.Json.Linq;


namespace ZalvoTra
{
    public class Permiso
    {

        public Permiso()
        {

        }
        public bool Calificaciones { get; set; }
		public bool Compañeros { get; set; }
		public bool Comunicaciones { get; set; }
		public bool Conducta { get; set; }
		public bool Asistencia { get; set; }
        public bool Materiales { get; set; }
        public string Clave { get; set; }
        public bool Valor { get; set; }

        public const string JSON_CALIFICACIONES = "calificaciones";
        /// <summary>
        /// The key itself is spelled without the ñ used in the member name.
        /// </summary>
        public const string JSON_COMPAÑEROS = "companeros";
		public const string JSON_COMUNICACIONES = "comunicaciones";
		public const string JSON_CONDUCTA = "conducta";
		public const string JSON_ASISTENCIA = "asistencia";
        public const string JSON_MATERIALES = "materiales";

        /// <summary>
        /// clave must match one of the six JSON_ constants exactly, case included. Any other string
        /// hits the default branch and leaves Clave null and Valor false. For example, clave
        /// "conducta" with {"conducta": true} gives Clave "conducta" and Valor true.
        /// </summary>
        public Permiso(JToken json,string clave)
        {
            switch (clave)
            {
                case JSON_CALIFICACIONES:
                    // Clave is assigned before the read, so a missing or non-boolean value still
                    // records the key while the caught exception leaves Valor false.
                    try
                    {
                        Clave = JSON_CALIFICACIONES;
                        Valor = (bool)json[JSON_CALIFICACIONES];
                    }
                    catch (Exception)
                    { }
                    break;
                case JSON_COMPAÑEROS:

                    try
                    {
                        Clave = JSON_COMPAÑEROS;
                        Valor = (bool)json[JSON_COMPAÑEROS];
                    }
                    catch (Exception)
                    { }
                    break;
                case JSON_COMUNICACIONES:
                    try
                    {
                        Clave = JSON_COMUNICACIONES;
                        Valor = (bool)json[JSON_COMUNICACIONES];
                    }
                    catch (Exception)
                    { }
                    break;
                case JSON_CONDUCTA:
                    try
                    {
                        Clave = JSON_CONDUCTA;
                        Valor = (bool)json[JSON_CONDUCTA];
                    }
                    catch (Exception)
                    { }
                    break;
                case JSON_ASISTENCIA:
                    try
                    {
                        Clave = JSON_ASISTENCIA;
                        Valor = (bool)json[JSON_ASISTENCIA];
                    }
                    catch (Exception)
                    { }
                    break;
                case JSON_MATERIALES:
                    try
                    {
                        Clave = JSON_MATERIALES;
                        Valor = (bool)json[JSON_MATERIALES];
                    }
                    catch (Exception)
                    { }
                    break;
                default:
                    break;
            }

        }

    }
}
