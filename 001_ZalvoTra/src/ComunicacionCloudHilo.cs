/*
 * Holds one message of a communication thread. Each record is built from an item of the "hilo"
 * array fetched with a communication's HTML and is stored with the caller's IdPersona, TipoUsuario
 * and idColegio. The parent communication's uuid is passed in separately from the
 * uuid_comunicacion read from the JSON. Every message of one fetched thread therefore shares the
 * same uuid_comunicacion_hilo. As in the other cloud records, each field is read in its own try
 * block and falls back to its default when absent or not convertible.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	public class ComunicacionCloudHilo
    {
		public ComunicacionCloudHilo() { }

		/// <summary>
		/// Example: when communication X is fetched, every hilo item gets uuid_comunicacion_hilo =
		/// X, even when its own JSON uuid_comunicacion differs.
		/// </summary>
		public ComunicacionCloudHilo(JObject json, int idPersona, int tipoUsuario, int idColegio, string uuid_comunicacion_hilo)
        {
            try
            {
                IdPersona = idPersona;
            }
            catch { }
            try
            {
                TipoUsuario = tipoUsuario;
            }
            catch { }
            try
            {
                this.idColegio = idColegio;
            }
            catch { }
            try
            {
                this.uuid_comunicacion_hilo = uuid_comunicacion_hilo;
            }
            catch { }

            try
            {
                this.uuid_comunicacion = (string)json.SelectToken("uuid_comunicacion");
            }
            catch { }

            try
            {
                this.fecha_ingreso = (string)json.SelectToken("fecha_ingreso");
            }
            catch { }

            try
            {
                this.asunto = (string)json.SelectToken("asunto");
            }
            catch { }

            try
            {
                // Reads the singular key "adjunto", unlike the "adjuntos" key of the communication
                // record. A missing key makes the int cast throw and leaves 0.
                this.adjunto = (int)json.SelectToken("adjunto");
            }
            catch { }

            try
            {
                this.emisor = (string)json.SelectToken("emisor");
            }
            catch { }

            try
            {
                this.uuid_usuario = (string)json.SelectToken("uuid_usuario");
            }
            catch { }

            try
            {
                this.entrante = (bool)json.SelectToken("entrante");
            }
            catch { }

            try
            {
                this.enviada = (bool)json.SelectToken("enviada");
            }
            catch { }

            try
            {
                this.leido = (bool)json.SelectToken("leido");
            }
            catch { }

            try
            {
                this.permite_respuesta = (bool)json.SelectToken("permite_respuesta");
            }
            catch { }

            try
            {
                this.largo_hilo = (int)json.SelectToken("largo_hilo");
            }
            catch { }

            try
            {
                this.cuerpo = (string)json.SelectToken("cuerpo");
            }
            catch { }
        }

        /// <summary>
        /// No PrimaryKey attribute is declared on this type, unlike the communication and
        /// attachment records.
        /// </summary>
        public int IdPersona { get; set; }

        public int TipoUsuario { get; set; }

        public int idColegio { get; set; }

        public string uuid_comunicacion_hilo { get; set; }

        public string uuid_comunicacion { get; set; }

        public string fecha_ingreso { get; set; }

        public string asunto { get; set; }

        public int adjunto { get; set; }

        public string emisor { get; set; }

        public string uuid_usuario { get; set; }

        public bool entrante { get; set; }

        public bool enviada { get; set; }

        public bool leido { get; set; }

        public bool permite_respuesta { get; set; }

        public int largo_hilo { get; set; }

        /// <summary>
        /// Message body text, taken from the "cuerpo" key; it stays null when the key is absent.
        /// </summary>
        public string cuerpo { get; set; }
    }
}
