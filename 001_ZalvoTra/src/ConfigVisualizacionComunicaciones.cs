/*
 * Holds the communications display settings read from JSON: a level, which is the SQLite primary
 * key, and a publish value. Each is read in its own try, so a missing or non-numeric value stays
 * 0.
 */
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ConfigVisualizacionComunicaciones
    {

        public ConfigVisualizacionComunicaciones() { }

        public ConfigVisualizacionComunicaciones(JToken json)
        {
            try
            {
                Nivel = (int)json["comunicaciones_nivel"];
            }
            catch { }
            try
            {
                Publicar = (int)json["comunicaciones_publicar"];
            }
            catch { }
        }

        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }


    }
}
