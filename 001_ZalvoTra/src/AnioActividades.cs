/*
 * Holds one selectable year (number, name, current flag) built from JSON; the int and bool casts
 * throw if anio or vigente is missing or null, and ToString returns Nombre so text rendering shows
 * the name.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class AnioActividades
    {
        public int Anio { get; set; }
        public string Nombre { get; set; }
        public bool Vigente { get; set; }

        public AnioActividades()
        {
        }

        public AnioActividades(JObject json)
        {
            Anio = (int)json["anio"];
            Nombre = (string)json["nombre"];
            Vigente = (bool)json["vigente"];
        }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
