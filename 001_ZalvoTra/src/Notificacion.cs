using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;


namespace ZalvoTra
{
    public class Notificacion
    {
        public Notificacion()
        {
        }

        [JsonProperty(PropertyName = "id")]
        public String Id { get; set; }
        /// <summary>
        /// CreatedAt is a DateTime, while Updated_at keeps the server's text as it is.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty(PropertyName = "dts")]
        public string dts { get; set; }

        [JsonProperty(PropertyName = "updated_at")]
        public string Updated_at { get; set; }

        // Indica si la notificación fue leída o no
        [JsonProperty(PropertyName = "leido")]
        public bool Leido { get; set; }

        // Categoria (material, nota, anotación, etc)
        [JsonProperty(PropertyName = "categoria")]
        public string Categoria { get; set; }

        // Indica la acción ocurrida (nuevo, modificado, etc)
        [JsonProperty(PropertyName = "accion")]
        public string Accion { get; set; }

        // Contiene el objeto en sí serializado a string
        // y con las propiedades que se necesitan en la UI
        [JsonIgnore]
        public string Datos { get; set; }

        /// <summary>
        /// Kept out of the JSON. Datos and PendienteDeNotificar are set locally and do not come
        /// from the server.
        /// </summary>
        [JsonIgnore]
        public bool PendienteDeNotificar { get; set; }

        // Variables utilizadas para pasar mensaje del mensaje de EOL
        // a la UI. Necesarias por la lectura del JSON
        public string Uuid { get; set; }
        public string Fecha { get; set; }
        public string Mensaje { get; set; }

        public JObject GetDatos()
        {
            try
            {
                // A null or malformed Datos throws here, and the catch turns that into null.
                return JObject.Parse(Datos);
            }
            catch (Exception)
            {
                // No se pudo convertir en un JSON válido
                return null;
            }
        }


        /// <summary>
        /// Three results: the value's text, an empty string when Datos is not valid JSON, or null
        /// when the key is missing (datos[key] is null).
        /// </summary>
        public string GetDato(string key)
        {
            try
            {
                JObject datos = GetDatos();
                if (datos != null)
                {
                    return datos[key].ToString();
                }
                // No se pudo convertir en JSON
                return String.Empty;
            }
            catch (Exception e)
            {
                // No se pudo convertir en un JSON válido
                return null;
            }
        }



        public Notificacion(JToken jsonNotificacion)
        {
            // This constructor fills only the message fields: Uuid, Fecha and Mensaje. A missing
            // uuid or texto_mensaje gives null.
            Uuid = (string)jsonNotificacion["uuid"];

            try
            {
                // Formatting.None writes a string value wrapped in quotes, which the Replace then
                // strips. A missing key makes SelectToken return null, the ToString call throws,
                // and Fecha ends up empty.
                Fecha = jsonNotificacion.SelectToken("fecha_cambio_estado").ToString(Formatting.None);
                Fecha = Fecha.Replace("\"", string.Empty);
            }
            catch
            {
                Fecha = "";
            }

            Mensaje = (string)jsonNotificacion["texto_mensaje"];
        }
        public class NotificacionParaUI
        {
            public NotificacionParaUI()
            {
            }

            public string Titulo { get; set; }
            public string Subtitulo1 { get; set; }
            public string Subtitulo2 { get; set; }
            public string RutaImagen { get; set; }
        }
    }
}
