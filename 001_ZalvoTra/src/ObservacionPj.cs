/*
 * Holds one consolidated observation text for a student and period, parsed from a JSON item, with
 * the student id supplied by the caller.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ObservacionPj
    {
        #region Constructors
        public ObservacionPj() { }

        public ObservacionPj(JObject json, int idAlumno)
        {
            IdAlumno = idAlumno;
            try
            {
                // A missing or non-integer periodo leaves Periodo at 0, and a missing obs leaves
                // Obs null.
                Periodo = (int)json.SelectToken("periodo");
            }
            catch { }


            try
            {
                Obs = (string)json.SelectToken(("obs"));
            }
            catch { }

        }
        #endregion

        #region Propiedades

        public int IdAlumno { get; set; }

        public int Periodo { get; set; }

        public string Obs { get; set; }
        #endregion

    }
}
