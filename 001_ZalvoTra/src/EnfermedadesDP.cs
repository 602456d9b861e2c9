/*
 * Models one disease entry for a student, filled from server JSON and kept as a SQLite row keyed
 * by Id. The JSON constructor reads each field in its own try block, with 0 or an empty string as
 * fallback, and marks the row as server data. toJSON sends only the disease text and student id.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class EnfermedadesDP
    {

        public const string JSON_ID = "id";
        public const string JSON_ENFERMEDAD = "enfermedad";
        public const string JSON_ID_ALUMNO = "idalumno";
        public EnfermedadesDP()
        {
        }

        public EnfermedadesDP(Boolean isBtnNewData)
        {
            this.isBtnNewValue = isBtnNewData;
        }

        /// <summary>
        /// A missing id or idalumno makes the int cast throw and become 0, but a missing enfermedad
        /// yields null, not the empty string.
        /// </summary>
        public EnfermedadesDP(JToken json)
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
                this.Enfermedad = (string)json[JSON_ENFERMEDAD];
            }
            catch (Exception)
            {
                this.Enfermedad = "";
            }
            try
            {
                this.IdAlumno = (int)json[JSON_ID_ALUMNO];
            }
            catch (Exception)
            {
                this.IdAlumno = 0;
            }

            this.isBtnNewValue = false;
            this.isNewLocalData = false;
        }


        public JObject toJSON()
        {
            JObject enfermedad = new JObject();
            enfermedad.Add(EnfermedadesDP.JSON_ENFERMEDAD, this.Enfermedad);
            enfermedad.Add(EnfermedadesDP.JSON_ID_ALUMNO, this.IdAlumno);
            return enfermedad;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public string Enfermedad { get; set; }
        public int IdAlumno { get; set; }
        [Ignore]
        public Boolean isBtnNewValue { get; set; }
        public Boolean isNewLocalData { get; set; }

    }

}
