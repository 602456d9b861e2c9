/*
 * Describes a family member, filled from JSON and stored as a SQLite row keyed by UuidPersona;
 * ToString makes lists show the full name.
 */
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class Familiar
    {
        [PrimaryKeyAttribute]
        public string UuidPersona { get; set; }
        public string Nombres { get; set; }

        public string Apellido1 { get; set; }

        public string Apellido2 { get; set; }

        public string NombreCompleto { get; set; }

        public string Direccion { get; set; }

        public string Telefono { get; set; }

        public string CorreoElectronico { get; set; }

        public string FechaNacimiento { get; set; }

        public string Id { get; set; }

        public string TipoRelacion { get; set; }

        public string UuidTipoRelacion { get; set; }


        public Familiar() { }

        /// <summary>
        /// Sets only NombreCompleto. UuidPersona and all other fields stay null, so such an object
        /// shows a name through ToString but carries no row key.
        /// </summary>
        public Familiar(string nombreCompleto)
        {
            NombreCompleto = nombreCompleto;
      
        }

        /// <summary>
        /// Each key is read in its own try, so one unconvertible value leaves only that property
        /// null. Missing keys also give null. A null jObject leaves every property null, because
        /// each lookup throws and is caught.
        /// </summary>
        public Familiar(JObject jObject)
        {
            try { UuidPersona = (string)jObject["uuid_persona"]; } catch { }
            try { Nombres = (string)jObject["nombres"]; } catch { }
            try { Apellido1 = (string)jObject["apellido1"]; } catch { }
            try { Apellido2 = (string)jObject["apellido2"]; } catch { }
            try { NombreCompleto = (string)jObject["nombre_completo"]; } catch { }
            try { Direccion = (string)jObject["direccion"]; } catch { }
            try { Telefono = (string)jObject["telefono"]; } catch { }
            try { CorreoElectronico = (string)jObject["correo_electronico"]; } catch { }
            try { FechaNacimiento = (string)jObject["fecha_nacimiento"]; } catch { }
            try { Id = (string)jObject["id"]; } catch { }
            try { TipoRelacion = (string)jObject["tipo_relacion"]; } catch { }
            try { UuidTipoRelacion = (string)jObject["uuid_tipo_relacion"]; } catch { }

        }
        public override string ToString()
        {
            return NombreCompleto;
        }

    }
}
