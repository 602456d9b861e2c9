/*
 * Holds one attachment of a communication as a row for the SQLite store. It is built from a JSON
 * object plus the person id, user type and communication id passed in. Each JSON constructor
 * copies those ids first, then reads id_adjunto, nombre, tamano, ruta and id_tipo. Every read has
 * its own empty catch, so a missing or unconvertible field leaves only that property at its
 * default (0 or null) and the others still load. The parameterless constructor lets sqlite-net
 * create instances when it reads rows back.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class ComunicacionAdjunto
    {

        public ComunicacionAdjunto()
        {

        }
        /// <summary>
        /// Numeric-id variant: IdComunicacionString stays null, so only the int overload of
        /// ComunicacionesDAO.getAdjuntos finds rows built here.
        /// </summary>
        public ComunicacionAdjunto(JObject json, int idPersona, int tipoUsuario, int idComunicacion)
        {
            IdPersona = idPersona;
            TipoUsuario = tipoUsuario;
            IdComunicacion = idComunicacion;
            try
            {
                IdAdjunto = (int)json.SelectToken("id_adjunto");
            }
            catch { }
            try
            {
                Nombre = (string)json.SelectToken("nombre");
            }
            catch { }
            try
            {
                // tamano is cast to long, so values beyond the int range still load instead of
                // falling into the catch.
                Tamano = (long)json.SelectToken("tamano");
            }
            catch { }
            try
            {
                Ruta = (string)json.SelectToken("ruta");
            }
            catch { }

            try
            {
                Tipo = (int)json.SelectToken("id_tipo");
            }
            catch { }
        }

        /// <summary>
        /// String-id variant: IdComunicacion stays 0, so rows built here are matched by the string
        /// overload of getAdjuntos.
        /// </summary>
        public ComunicacionAdjunto(JObject json, int idPersona, int tipoUsuario, string idComunicacionString)
        {
            IdPersona = idPersona;
            TipoUsuario = tipoUsuario;
            IdComunicacionString = idComunicacionString;
            try
            {
                IdAdjunto = (int)json.SelectToken("id_adjunto");
            }
            catch { }
            try
            {
                Nombre = (string)json.SelectToken("nombre");
            }
            catch { }
            try
            {
                Tamano = (long)json.SelectToken("tamano");
            }
            catch { }
            try
            {
                Ruta = (string)json.SelectToken("ruta");
            }
            catch { }

            try
            {
                Tipo = (int)json.SelectToken("id_tipo");
            }
            catch { }
        }

        public int IdPersona { get; set; }
        public int IdComunicacion { get; set; }
        public string IdComunicacionString { get; set; }
        public int IdAdjunto { get; set; }
        public string Nombre { get; set; }
        public long Tamano { get; set; }
        public string Ruta { get; set; }
        public int Tipo { get; set; }
        public int TipoUsuario { get; set; }
    }
}
