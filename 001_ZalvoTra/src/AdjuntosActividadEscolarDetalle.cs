/*
 * Two attachment records for a school activity, each built from one server JSON object plus the
 * activity uuid it belongs to, with a parameterless constructor for sqlite-net to rebuild rows.
 * AdjuntosActividadEscolarDetalle carries the stored file location (bucket, path, MIME type), and
 * AdjuntosPropiosActividadEscolarDetalle adds a URL and a creation date and time as text. Every
 * property is a string read with a (string) cast, so a missing key leaves it null instead of
 * throwing.
 */
using System;

using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class AdjuntosActividadEscolarDetalle
    {
        public string UuidActividadEscolar { get; set; }
        public string Uuid { get; set; }
        public string Nombre { get; set; }
        public string Bucket { get; set; }
        public string FilePath { get; set; }
        public string Mime { get; set; }

        public AdjuntosActividadEscolarDetalle()
        {
        }

        public AdjuntosActividadEscolarDetalle(String uuidActividad, JObject json)
        {
            // The owning activity uuid comes from the caller, not from a JSON key.
            UuidActividadEscolar = uuidActividad;
            Uuid = (string)json["uuid"];
            Nombre = (string)json["nombre"];
            Bucket = (string)json["bucket"];
            FilePath = (string)json["filepath"];
            Mime = (string)json["mime"];
        }
    }

    public class AdjuntosPropiosActividadEscolarDetalle
    {
        public string UuidActividadEscolar { get; set; }
        public string UuidAdjuntosPropios { get; set; }
        public string Nombre { get; set; }
        public string Url { get; set; }
        public string CreadoElFecha { get; set; }
        public string CreadoElHora { get; set; }
        public string Bucket { get; set; }
        public string FilePath { get; set; }
        public string Mime { get; set; }

        public AdjuntosPropiosActividadEscolarDetalle()
        {
        }

        public AdjuntosPropiosActividadEscolarDetalle(String uuidActividad, JObject json)
        {
            // obtenerAdjuntosPropiosActividadesEscolaresDetalle selects rows by this value, so it
            // must equal the activity's uuid for the attachment to be found.
            UuidActividadEscolar = uuidActividad;
            // The JSON key is uuid, but it lands in UuidAdjuntosPropios rather than in a property
            // named Uuid as in the class above.
            UuidAdjuntosPropios = (string)json["uuid"];
            Nombre = (string)json["nombre"];
            Url = (string)json["url"];
            CreadoElFecha = (string)json["creado_el_fecha"];
            CreadoElHora = (string)json["creado_el_hora"];
            Bucket = (string)json["bucket"];
            FilePath = (string)json["filepath"];
            Mime = (string)json["mime"];
        }

    }
}
