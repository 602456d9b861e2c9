/*
 * Carries one visibility setting for a news type, built from a JSON token. Each field is read in
 * its own try, so a missing or non-convertible int field stays 0 and a missing name stays null.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class ConfigVisualizacionNovedades
    {       
        public ConfigVisualizacionNovedades()
        { }

        public ConfigVisualizacionNovedades(JToken json)
        {
            try { Nombre_Novedad = (string)json["nombre_novedad"]; } catch { }
            try { IdColegio = (int)json["idcolegio"]; } catch { }
            try { IdNovedades = (int)json["idnovedades"]; } catch { }
            try {Publica = (int)json["publica"];} catch {}
        }

        public string Nombre_Novedad { get; set; }
        public int IdColegio { get; set; }
        public int IdNovedades { get; set; }
        public int Publica { get; set; }
   }
}
