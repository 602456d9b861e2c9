/*
 * Per-school learning-map cloud configuration row, keyed by idColegio, built from a JSON object
 * plus a school id that is passed separately.
 */
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
using SQLite;
using System;

namespace ZalvoTra
{
    public class MapaAprendizajeCloudConfiguracion
    {
        [PrimaryKey]
        public string idColegio { get; set; }
        public bool habilitado { get; set; }

        public MapaAprendizajeCloudConfiguracion()
        {

        }

        public MapaAprendizajeCloudConfiguracion(JObject json, string idColegio)
        {

            try
            {
                this.idColegio = idColegio;
            }
            catch { }

            try
            {
                // A missing or JSON-null habilitado gives false. A value that can't convert to
                // bool throws, is caught, and also leaves false.
                this.habilitado = json.ContainsKey("habilitado") && json.GetValue("habilitado").Type != JTokenType.Null ? (bool)json.SelectToken("habilitado") : false;
            }
            catch { }
        }

    }
}
