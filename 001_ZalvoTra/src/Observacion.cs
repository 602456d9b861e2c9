/*
 * Holds one observation about a student, built from a JSON object and the student id passed in.
 * The constructor sets IdAlumno first, then reads idobs, periodo, obs, nombreinternoasig,
 * ordengeneralasig, idprofesor, nombrecompletoprof, promedio and color. Each read sits in its own
 * try with an empty catch, so a missing or unconvertible field leaves only that property at 0 or
 * null. Promedio and OrdenGeneralAsig are kept as the strings the JSON gives.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Observacion
    {
        public Observacion() { }

        /// <summary>
        /// With a null json every read throws and is swallowed, leaving only IdAlumno set.
        /// </summary>
        public Observacion(JObject json, int idAlumno)
        {
            IdAlumno = idAlumno;
            try
            {
                IdObservacion = (int)json.SelectToken("idobs");
            }
            catch { }
            try
            {
                Periodo = (int)json.SelectToken("periodo");
            }
            catch { }

            try
            {
                Obs = (string)json.SelectToken("obs");
            }
            catch { }

            try
            {
                NombreInternoAsig = (string)json.SelectToken("nombreinternoasig");
            }
            catch { }

            try
            {
                OrdenGeneralAsig = (string)json.SelectToken("ordengeneralasig");
            }
            catch { }

            try
            {
                IdProfesor = (int)json.SelectToken("idprofesor");
            }
            catch { }

            try
            {
                NombreCompletoProf = (string)json.SelectToken("nombrecompletoprof");
            }
            catch { }

            try
            {
                Promedio = (string)json.SelectToken("promedio");
            }
            catch { }

            try
            {
                Color = (string)json.SelectToken("color");
            }
            catch { }

        }

        public int IdAlumno { get; set; }
        public int IdObservacion { get; set; }
        public int Periodo { get; set; }
        public string Obs { get; set; }
        public string NombreInternoAsig { get; set; }
        public string OrdenGeneralAsig { get; set; }
        public int IdProfesor { get; set; }
        public string NombreCompletoProf { get; set; }
        public string Promedio { get; set; }
        public string Color { get; set; }
    }
}
