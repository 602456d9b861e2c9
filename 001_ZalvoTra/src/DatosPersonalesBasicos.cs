/*
 * Holds the user's basic contact data (email, mobile and last update time) as a SQLite row keyed
 * by email, filled from an API JSON object.
 */
using System;
using Newtonsoft.Json.Linq;
using SQLite;

using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class DatosPersonalesBasicos
    {
        [PrimaryKey]
        public string email { get; set; }
        public string celular { get; set; }
        public DateTime? updated_at { get; set; }

        /// <summary>
        /// Each field is read in its own try block, so a missing or badly typed value leaves only
        /// that field null. A null object leaves all three fields null.
        /// </summary>
        public DatosPersonalesBasicos(JObject oBasicos)
        {
            try
            {
                email = (string)oBasicos["email"];
            }
            catch { }
            try
            {
                celular = (string)oBasicos["celular"];
            }
            catch { }
            try
            {
                updated_at = (DateTime?)oBasicos["updated_at"];
            }
            catch { }
        }
        /// <summary>
        /// sqlite-net needs a parameterless constructor to build rows read by Table&lt;T&gt;.
        /// </summary>
        public DatosPersonalesBasicos()
        {
        }
    }
}
