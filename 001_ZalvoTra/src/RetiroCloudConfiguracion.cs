/*
 * Holds the habilitado flag for one colegio as a SQLite row keyed by idColegio, which the caller
 * passes separately from the JSON.
 */
using System;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Net.Http.Headers;

namespace ZalvoTra
{
    public class RetiroCloudConfiguracion
    {
        [PrimaryKey]
        public String idColegio { get; set; }
        public bool habilitado { get; set; }


        public RetiroCloudConfiguracion() { }

        public RetiroCloudConfiguracion(JObject json, String idColegio)
        {

            try { this.idColegio = idColegio; }
            catch (Exception e) { }
            try { 
                // SelectToken returns null for a missing path, the cast then throws, and
                // habilitado stays false.
                habilitado = (bool) json.SelectToken("habilitado"); }
            catch (Exception e) { }
        }
    }
}
