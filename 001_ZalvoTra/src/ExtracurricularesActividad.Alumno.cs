/*
 * Builds an alumno-activity record from a JSON object, reading each token in its own try block so
 * that one missing or unconvertible field leaves only that property at its default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
namespace ZalvoTra {
    public class ExtracurricularesActividadAlumno {
        public ExtracurricularesActividadAlumno() {

        }

        public ExtracurricularesActividadAlumno(JObject json) {
            try {
                // If "idst" is absent or not numeric, the int cast throws and IdAlumno stays 0.
                this.IdAlumno = (int)json.SelectToken("idst");
            } catch {}
            try {
                this.IdActividad = (string)json.SelectToken("uuidExt");
            } catch {}
            try {
                this.UuidAlumno = (string)json.SelectToken("uuidUsuario");
            } catch {}
            try {
                this.Estado = (string)json.SelectToken("seccion");
            } catch {}
        }

        public int IdAlumno { get; set; }
        public string IdActividad { get; set; }
        public string UuidAlumno { get; set; }
        public string Estado { get; set; }
    }
}
