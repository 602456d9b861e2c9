/*
 * Models one vaccine entry for a student with a count of months, read from server JSON and stored
 * as a SQLite row keyed by Id. Each field is read in its own try block, falling back to 0 or an
 * empty string, and the row is marked as server data. toJSON sends vaccine, months and student id,
 * without Id.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using ZalvoTra.DAL;


namespace ZalvoTra {
    public class VacunaDP {
        public const string JSON_ID = "id";
        public const string JSON_VACUNA = "vacuna";
        public const string JSON_MESES = "meses";
        public const string JSON_ID_ALUMNO = "idalumno";
        public VacunaDP() {
        }

        public VacunaDP(Boolean isBtnNewData) {
            this.isBtnNewValue = isBtnNewData;
        }

        /// <summary>
        /// Meses becomes 0 when absent or unreadable as a number, so a stored 0 can mean either a
        /// real zero or missing data.
        /// </summary>
        public VacunaDP(JToken json) {
            try {
                this.Id = (int)json[JSON_ID];
            } catch (Exception) {
                this.Id = 0;
            }
            try {
                this.Vacuna = (string)json[JSON_VACUNA];
            } catch (Exception) {
                this.Vacuna = "";
            }
            try {
                this.Meses = (int)json[JSON_MESES];
            } catch (Exception) {
                this.Meses = 0;
            }
            try {
                this.IdAlumno = (int)json[JSON_ID_ALUMNO];
            } catch (Exception) {
                this.IdAlumno = 0;
            }

            this.isBtnNewValue = false;
            this.isNewLocalData = false;
        }


        public JObject toJSON() {
            JObject vacuna = new JObject();
            vacuna.Add(VacunaDP.JSON_VACUNA, this.Vacuna);
            vacuna.Add(VacunaDP.JSON_MESES, this.Meses);
            vacuna.Add(VacunaDP.JSON_ID_ALUMNO, this.IdAlumno);
            return vacuna;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public string Vacuna { get; set; }
        public int Meses { get; set; }
        public int IdAlumno { get; set; }
        [Ignore]
        public Boolean isBtnNewValue { get; set; }
        public Boolean isNewLocalData { get; set; }

    }
}
