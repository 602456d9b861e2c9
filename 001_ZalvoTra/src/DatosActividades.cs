/*
 * Carries activity counts, kept as strings exactly as the JSON gives them.
 */
using Newtonsoft.Json.Linq;
namespace ZalvoTra
{
    public class DatosActividades
    {
        public string CantidadActividades { get; set; }

        public string CantidadActividadesEnCurso { get; set; }

        public string CantidadActividadesTerminadas { get; set; }


        public DatosActividades()
        {
            
        }

        /// <summary>
        /// There is no error handling here, so missing keys yield null counts, while an object or
        /// array under a key makes the cast throw.
        /// </summary>
        public DatosActividades(JObject json)
        {
            //ACTIVIDADES ESCOLARES
            CantidadActividades = (string)json["cantidad_actividades"];
            CantidadActividadesEnCurso = (string)json["cantidad_actividades_en_curso"];
            CantidadActividadesTerminadas = (string)json["cantidad_actividades_terminadas"];
        }
    }
}
