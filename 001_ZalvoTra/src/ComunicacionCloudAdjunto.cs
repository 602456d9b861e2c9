/*
 * Holds one attachment record of a cloud communication. Each record is built from an item of the
 * "adjuntos" array returned with a communication's HTML, and it is stored in SQLite keyed by
 * uuid_adjunto. The identity values are assigned directly. Each JSON field is read inside its own
 * try block, so a field that cannot be read leaves only that property empty.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class ComunicacionCloudAdjunto
    {
		public ComunicacionCloudAdjunto() { }

		public ComunicacionCloudAdjunto(JObject json, int idPersona, int tipoUsuario, int idColegio)
        {
            IdPersona = idPersona;
            TipoUsuario = tipoUsuario;
            this.idColegio = idColegio;

            try
            {
                this.uuid_comunicacion = (string)json.SelectToken("uuid_comunicacion");
            }
            catch { }
            try
            {
                this.uuid_adjunto = (string)json.SelectToken("uuid_adjunto");
            }
            catch { }
            try
            {
                this.ruta_archivo = (string)json.SelectToken("ruta_archivo");
            }
            catch { }
            try
            {
                this.nombre_adjunto = (string)json.SelectToken("nombre_adjunto");
            }
            catch { }
            try
            {
                // The JSON key is "tipo", but the value is stored in tipoArchivo.
                this.tipoArchivo = (string)json.SelectToken("tipo");
            }
            catch { }
            try
            {
                this.url_descarga = (string)json.SelectToken("url_descarga");
            }
            catch { }
        }

        [PrimaryKey]
        public string uuid_adjunto { get; set; }

        public int IdPersona { get; set; }
        
        public int TipoUsuario { get; set; }

        public int idColegio { get; set; }

        /// <summary>
        /// The uuid of the parent communication, as sent by the service.
        /// </summary>
        public string uuid_comunicacion { get; set; }

        public string ruta_archivo { get; set; }

        public string nombre_adjunto { get; set; }

        public string tipoArchivo { get; set; }

        public string url_descarga { get; set; }
    }
}
