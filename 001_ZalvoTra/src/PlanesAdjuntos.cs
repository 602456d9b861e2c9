/*
 * Stores one plan attachment as an SQLite row keyed by internalfileid, built from a JSON object.
 */
using System;
using SQLite;
using ZalvoTra;
using Newtonsoft.Json.Linq;


namespace ZalvoTra
{
    public class PlanesAdjuntos
    {
        [PrimaryKey]
        public int internalfileid { get; set; }
        public int idplan { get; set; }
        public string reftype { get; set; }
        public string nombre { get; set; }
        public string descripcion { get; set; }
        public string url { get; set; }
        public string nombreplan { get; set; }
        public int publica { get; set; }

        /// <summary>
        /// Each field is read in its own try, so a missing or non-convertible int key leaves 0 and
        /// a missing string key leaves null; a missing internalfileid therefore yields primary key
        /// 0.
        /// </summary>
        public PlanesAdjuntos(JObject oBasicos)
        {
            try{internalfileid = (int)oBasicos["internalfileid"];}catch (Exception){}
            try{idplan = (int)oBasicos["idplan"];}catch (Exception){}
            try{reftype = (string)oBasicos["reftype"];}catch (Exception){}
            try{nombre = (string)oBasicos["nombre"];}catch (Exception){}
            try{descripcion = (string)oBasicos["descripcion"];}catch (Exception){}
            try{url = (string)oBasicos["url"];}catch (Exception){}
            try{nombreplan = (string)oBasicos["nombreplan"];}catch (Exception){}
            try{publica = (int)oBasicos["publica"];}catch (Exception){}
        }

        /// <summary>
        /// SQLite-net needs this parameterless constructor to create rows when reading them back.
        /// </summary>
        public PlanesAdjuntos()
        {
        }
    }
}
