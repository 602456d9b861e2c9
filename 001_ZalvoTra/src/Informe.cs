/*
 * Describes one downloadable report for a student and event, built from a server JSON object. No
 * field is guarded: a missing idevento, idalumno or publica throws out of the constructor, while
 * missing text fields come out null.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Informe
    {
		public const string JSON_ID_EVENTO = "idevento";
		public const string JSON_ID_ALUMNO = "idalumno";
		public const string JSON_ID_INFORME = "idinforme";
		public const string JSON_NOMBRE = "nombre";
		public const string JSON_DISPONIBLE_DESDE = "disponible_desde";
        public const string JSON_PUBLICA = "publica";

        public Informe() { }

        public Informe(JToken json)
        {
            // IdEvento is a long, so event ids beyond the int range are kept intact.
            this.IdEvento = (long)json[JSON_ID_EVENTO];
            this.IdAlumno = (int)json[JSON_ID_ALUMNO];
            this.IdInforme = (string)json[JSON_ID_INFORME];
            this.Nombre = (string)json[JSON_NOMBRE];
            this.DisponibleDesde = (string)json[JSON_DISPONIBLE_DESDE];
            this.Publica = (int)json[JSON_PUBLICA];
        }

        //Propiedades
		public long IdEvento { get; set; }

		public int IdAlumno { get; set; }

		public string IdInforme { get; set; }

		public string Nombre { get; set; }

		public string DisponibleDesde { get; set; }

        public int Publica { get; set; }
    }
}
