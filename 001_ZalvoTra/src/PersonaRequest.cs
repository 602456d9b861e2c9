/*
 * Gathers a person's data fields as string properties on a type that derives from JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    /// <summary>
    /// These are ordinary C# properties, so setting one adds no key to the JObject's own property
    /// collection.
    /// </summary>
    public class PersonaRequest : JObject
    {
        public string apellido1 { get; set; }
        public string apellido2 { get; set; }
        public string correo { get; set; }
        public string direccion{ get; set; }
        public string fecha_nacimiento { get; set; }
        public string foto { get; set; }
        public string genero { get; set; }
        public string Apellido1 { get; set; }
        public string id { get; set; }
        public string nombres { get; set; }
        public string relacion { get; set; }
        public string telefono { get; set; }

        public PersonaRequest()
        {

        }

        public PersonaRequest(JObject jObject)
        {
     
        }
    }
}
