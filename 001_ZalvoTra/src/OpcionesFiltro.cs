/*
 * Holds one filter option with an id and a name read from JSON; Seleccionado is not read from
 * JSON, so it starts false, and ToString returns Nombre.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class OpcionesFiltro
    {
        public string Id { get; set; }
        public string Nombre { get; set; }
        public bool Seleccionado { get; set; }

        public OpcionesFiltro()
        {
        }

        public OpcionesFiltro(JObject json)
        {
            Id = (string)json["id"];
            Nombre = (string)json["nombre"];
        }

        public override string ToString()
        {
            return Nombre;
        }
    }
}
