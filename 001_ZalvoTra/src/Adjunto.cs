/*
 * Holds an attachment's metadata as read from a JSON object.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Adjunto
    {
        public string UuidSolicitud { get; set; }
        public string Uuid { get; set; }
        public string Nombre { get; set; }
        public string FilePath { get; set; }
        public string Bucket { get; set; }
        public string Creado { get; set; }
        public string Mime { get; set; }

        public Adjunto()
        {

        }

        /// <summary>
        /// Each key is read inside its own try, so a value that cannot convert to string leaves
        /// just that property null while the rest still load. Missing keys also give null, and
        /// UuidSolicitud is never set here.
        /// </summary>
        public Adjunto(JObject jObject)
        {
            try { Uuid = (string)jObject["uuid"]; } catch { }
            try { Nombre = (string)jObject["nombre"]; } catch { }
            try { FilePath = (string)jObject["filepath"]; } catch { }
            try { Bucket = (string)jObject["bucket"]; } catch { }
            try { Creado = (string)jObject["creado"]; } catch { }
            try { Mime = (string)jObject["mime"]; } catch { }
        }

    }
}
