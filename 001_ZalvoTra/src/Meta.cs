/*
 * Represents one subject goal for a student, built from one JSON item of the sync response. The
 * student id is supplied by the caller rather than read from the item.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class Meta
    {
        public Meta()
        {

        }

        public Meta(JObject json, int idAlumno)
        {
            IdAlumno = idAlumno;

            try
            {
                // Each field is read in its own try, so a bad value only leaves that field at its
                // default. A missing string key gives null without throwing, while a missing or
                // non-integer int key throws and leaves 0.
                Periodo = (int)json.SelectToken("periodo");
            }
            catch { }


            try
            {
                Detalle = (string)json.SelectToken(("detalle"));
            }
            catch { }

            try
            {
                NombreInternoAsig = (string)json.SelectToken(("nombreinternoasig"));
            }
            catch { }

            try
            {
                IdProfesor = (int)json.SelectToken(("idprofesor"));
            }
            catch { }

            try
            {
                NombreCompletoProf = (string)json.SelectToken(("nombrecompletoprof"));
            }
            catch { }
        }

        public int IdAlumno { get; set; }

        public int Periodo { get; set; }

        public string Detalle { get; set; }

        public string NombreInternoAsig { get; set; }

        public int IdProfesor { get; set; }

        public string NombreCompletoProf { get; set; }
    }
}
