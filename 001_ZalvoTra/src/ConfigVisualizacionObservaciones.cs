/*
 * Holds one per-level visibility setting for observations. It is read from a JSON config object
 * and stored locally with the level number as its primary key.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class ConfigVisualizacionObservaciones
    {
        public ConfigVisualizacionObservaciones() { }

        public ConfigVisualizacionObservaciones(JToken json)
        {
            try
            {
                // A missing or non-integer value throws inside the cast and is swallowed, so the
                // property stays 0.
                Nivel = (int)json["obs_nivel"];
            }
            catch { }

            try
            {
                Publicar = (int)json["obs_publicar"];
            }
            catch { }
        }

        [PrimaryKey]
        public int Nivel { get; set; }
        public int Publicar { get; set; }
    }
}
