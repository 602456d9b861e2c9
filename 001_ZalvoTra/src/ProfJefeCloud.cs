/*
 * Holds a teacher UUID, a name and an existence flag read from JSON.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ProfJefeCloud
    {
        public string UuidProfesorJefe { get; set; }
        public string NombreProfesor { get; set; }
        public bool ExisteProfesor { get; set; }

        public ProfJefeCloud()
        {
            
        }

        public ProfJefeCloud(JObject json)
        {
            UuidProfesorJefe = (string)json["uuid_profesor_jefe"];
            NombreProfesor = (string)json["nombre_profesor"];
            // There is no try here, so a missing, null or non-boolean existe_profesor makes the
            // cast throw.
            ExisteProfesor = (bool)json["existe_profesor"];
        }
    }
}
