/*
 * Holds one student allergy record that arrives as server JSON and is stored as a SQLite row keyed
 * by Id. The JSON constructor reads each field in its own try block, so one bad field falls back
 * to 0 or an empty string without losing the others. It also marks the row as server data. toJSON
 * sends back only type, student and allergen.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class AlergiasDP
    {

        public const string JSON_ID = "id";
        public const string JSON_TIPO_ALERGIA = "tipoalergia";
        public const string JSON_ID_ALUMNO = "idalumno";
        public const string JSON_ALERGENO = "alergeno";
        public AlergiasDP()
        {
        }

        public AlergiasDP(Boolean isBtnNewData)
        {
            this.isBtnNewValue = isBtnNewData;
        }

        /// <summary>
        /// A missing key makes the int casts throw and fall back to 0, but the string casts give
        /// null for it. The empty string only replaces tokens that cannot be read as text.
        /// </summary>
        public AlergiasDP(JToken json)
        {
            try
            {
                this.Id = (int)json[JSON_ID];
            }
            catch (Exception)
            {
                this.Id = 0;
            }
            try
            {
                this.TipoAlergia = (string)json[JSON_TIPO_ALERGIA];
            }
            catch (Exception)
            {
                this.TipoAlergia = "";
            }
            try
            {
                this.IdAlumno = (int)json[JSON_ID_ALUMNO];
            }
            catch (Exception)
            {
                this.IdAlumno = 0;
            }
            try
            {
                this.Alergeno = (string)json[JSON_ALERGENO];
            }
            catch (Exception)
            {
                this.Alergeno = "";
            }

            this.isBtnNewValue = false;
            this.isNewLocalData = false;
        }


        public JObject toJSON()
        {
            JObject alergia = new JObject();
            alergia.Add(AlergiasDP.JSON_TIPO_ALERGIA, this.TipoAlergia);
            alergia.Add(AlergiasDP.JSON_ID_ALUMNO, this.IdAlumno);
            alergia.Add(AlergiasDP.JSON_ALERGENO, this.Alergeno);
            return alergia;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public string TipoAlergia { get; set; }
        public int IdAlumno { get; set; }
        public string Alergeno { get; set; }
        /// <summary>
        /// Only isBtnNewValue is kept out of the table; isNewLocalData is stored as a column and
        /// the DAO filters on it.
        /// </summary>
        [Ignore]
        public Boolean isBtnNewValue { get; set; }
        public Boolean isNewLocalData { get; set; }

    }

    
}
