/*
 * Represents a subject used as a filter choice, built either from JSON or from a bare name.
 */
using Newtonsoft.Json.Linq;
namespace ZalvoTra
{
    public class FiltroAsignatura
    {
        public string UuidAsignatura { get; set; }
        public string NombreAsignatura { get; set; }
        public string DenominacionInterna { get; set; }

        public FiltroAsignatura()
        {

        }

        /// <summary>
        /// A name-only filter gets "-" as its internal denomination and a null UuidAsignatura,
        /// unlike filters built from JSON.
        /// </summary>
        public FiltroAsignatura(string nombreAsignatura)
        {
            DenominacionInterna = "-";
            NombreAsignatura = nombreAsignatura;

        }

        public FiltroAsignatura(JObject json)
        {
            UuidAsignatura = (string)json["uuid_asignatura"];
            NombreAsignatura = (string)json["nombre_asignatura"];
            DenominacionInterna = (string)json["denominacion_interna"];
            
        }
        /// <summary>
        /// Lists bound to these objects display the subject name.
        /// </summary>
        public override string ToString()
        {
            return NombreAsignatura;
        }
    }
}
