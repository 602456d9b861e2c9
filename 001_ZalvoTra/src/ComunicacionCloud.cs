/*
 * Maps one communication item from the cloud service JSON into a SQLite-net row, and tags it with
 * the caller's IdPersona, TipoUsuario and idColegio. The controller builds one instance for each
 * element of a fetched page and inserts it. The html property is filled later by a separate
 * update. Each JSON field is read inside its own try block. A missing or non-convertible value
 * therefore leaves only that property at its default (null, 0 or false), and the other fields
 * still load.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
	//short-desc: Clase ComunicacionCloud asociada a la tabla que almacena la información de las comunicaciones cloud.
	public class ComunicacionCloud
    {
		/// <summary>
		/// SQLite-net uses this parameterless constructor to create instances when it reads rows
		/// back.
		/// </summary>
		public ComunicacionCloud() { }

		/// <summary>
		/// Example: if a JSON item has no "adjuntos", the int cast of the null token throws, the
		/// catch swallows the exception and adjuntos stays 0. A missing "asunto" simply gives null,
		/// because a string cast of a null token does not throw.
		/// </summary>
		public ComunicacionCloud(JObject json, int idPersona, int tipoUsuario, int idColegio)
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
                this.uuid_comunicacion = (string)json.SelectToken("uuid_comunicacion");
            }
            catch { }

            try
            {
                this.fecha = (string)json.SelectToken("fecha");
            }
            catch { }

            try
            {
                this.asunto = (string)json.SelectToken("asunto");
            }
            catch { }

            try
            {
                this.adjuntos = (int)json.SelectToken("adjuntos");
            }
            catch { }

            try
            {
                this.remitente = (string)json.SelectToken("remitente");
            }
            catch { }

            try
            {
                this.uuid_remitente = (string)json.SelectToken("uuid_remitente");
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
                this.mensaje_tt = (bool)json.SelectToken("mensaje_tt");
            }
            catch { }

            try
            {
                this.url_comunicacion = (string)json.SelectToken("url_comunicacion");
            }
            catch { }

            try
            {
                this.sin_leer = (int)json.SelectToken("sin_leer");
            }
            catch { }
        }

        /// <summary>
        /// Rows are identified by uuid_comunicacion alone; IdPersona and TipoUsuario are not part
        /// of the key.
        /// </summary>
        [PrimaryKey]
        public string uuid_comunicacion { get; set; }

        public int IdPersona { get; set; }
        public int TipoUsuario { get; set; }
        public int idColegio { get; set; }
        public string fecha { get; set; }
        public string asunto { get; set; }
        public int adjuntos { get; set; }
        public string remitente { get; set; }
        public string uuid_remitente { get; set; }
        public bool entrante { get; set; }
        public bool enviada { get; set; }
        public bool leido { get; set; }
        public bool permite_respuesta { get; set; }
        public int largo_hilo { get; set; }
        public bool mensaje_tt { get; set; }
        public string url_comunicacion { get; set; }
        /// <summary>
        /// The list JSON does not supply this value. It is written afterwards, when the controller
        /// fetches the communication's HTML body.
        /// </summary>
        public string html { get; set; }
        public int sin_leer { get; set; }
    }
}
