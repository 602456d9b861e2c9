/*
 * Holds the survey section's enabled flag, parsed from JSON. A missing, null or non-boolean
 * habilitado throws inside the try, is swallowed, and leaves the flag false.
 */
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
using SQLite;



namespace ZalvoTra
{
    public class EncuestaCovidCloudConfiguration
    {
        public bool habilitado { get; set; }

        public EncuestaCovidCloudConfiguration()
        {

        }

        public EncuestaCovidCloudConfiguration(JObject json, string idColegio)
        {
            try
            {
                this.habilitado = (bool)json.SelectToken("habilitado");
            }
            catch { }
        }

    }
}
