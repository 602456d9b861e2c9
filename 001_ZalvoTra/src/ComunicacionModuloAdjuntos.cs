/*
 * Holds one attachment entry read from a JSON object: its name, download URL and a new
 * communication id. Each field is read in its own try, so a missing key gives null and a value
 * that cannot convert leaves that field null.
 */
using ZalvoTra;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ComunicacionModuloAdjuntos
    {

        public ComunicacionModuloAdjuntos()
        {
        }

        public ComunicacionModuloAdjuntos(JObject json)
        {
            try {nombre_adjunto = (string)json.SelectToken("nombre_adjunto");} catch {}
            try {url_descarga = (string)json.SelectToken("url_descarga"); } catch { }
            try {id_comunicacion_nueva = (string)json.SelectToken("id_comunicacion_nueva"); } catch { }
        }

        public string nombre_adjunto { get; set; }

        public string url_descarga { get; set; }

        public string id_comunicacion_nueva { get; set; }
    }
}
