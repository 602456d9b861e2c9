/*
 * Builds a communication recipient row. The person id, user type and school id come from the
 * caller, while uuid, nombre, avatar and tipo are read from the JSON.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class ComunicacionCloudDestinatario
    {
        public ComunicacionCloudDestinatario() { }
        public ComunicacionCloudDestinatario(JObject json, int idPersona, int tipoUsuario, int idColegio)
        {
            try
            {
                this.IdPersona = idPersona;
            }
            catch { }

            try
            {
                this.TipoUsuario = tipoUsuario;
            }
            catch { }

            try {
                this.idColegio = idColegio;
            }
            catch { }
            // A missing key reads as a null string; a null json throws inside each try, leaving
            // all four strings null while the caller's ids are kept.
            try
            {
                this.uuid = (string)json.SelectToken("uuid");
            }
            catch { }
            try
            {
                this.nombre = (string)json.SelectToken("nombre");
            }
            catch { }
            try
            {
                this.avatar = (string)json.SelectToken("avatar");
            }
            catch { }
            try
            {
                this.tipo = (string)json.SelectToken("tipo");
            }
            catch { }
        }
        /// <summary>
        /// Rows are keyed by the uuid from the JSON, not by IdPersona.
        /// </summary>
        [PrimaryKey]
        public string uuid { get; set; }
        public int IdPersona { get; set; }
        public int TipoUsuario { get; set; }
        public int idColegio { get; set; }
        public string nombre { get; set; }
        public string avatar { get; set; }
        public string tipo { get; set; }
    }
}
