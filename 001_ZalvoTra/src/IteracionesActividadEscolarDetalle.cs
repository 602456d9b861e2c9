/*
 * Models a submission round (iteration) of an activity and the files attached to it, plus a small
 * file-path and page pair. Each iteration row links to its activity through the uuid passed in,
 * and each attachment row links to its iteration through UuidIteracion. ActividadesEscolaresDAO
 * stores both in separate tables and reads attachments back by that iteration uuid. The JSON
 * constructors read text keys with (string) casts, which give null for missing keys.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class IteracionesActividadEscolarDetalle
    {
        public string UuidActividadEscolar { get; set; }
        public string UuidIteracion { get; set; }
        public int Iteracion { get; set; }
        public string Status { get; set; }
        public string ObservacionProfesor { get; set; }
        public string ObservacionAlumno { get; set; }

        /// <summary>
        /// [Ignore] keeps sqlite-net from mapping the list to a column; the JSON constructor never
        /// fills it, so it stays null until the caller attaches rows read separately.
        /// </summary>
        [Ignore]
        public List<AdjuntosIteracionesActividadEscolarDetalle> adjuntos { get; set; }

        public IteracionesActividadEscolarDetalle()
        {
        }

        public IteracionesActividadEscolarDetalle(string uuidActividad, JObject json)
        {
            UuidActividadEscolar = uuidActividad;
            UuidIteracion = (string)json["uuid_iteracion"];
            // Unlike the string fields, this int cast throws when iteracion is missing or null,
            // which ends the whole constructor.
            Iteracion = (int)json["iteracion"];
            Status = (string)json["status"];
            ObservacionProfesor = (string)json["observacion_profesor"];
            ObservacionAlumno = (string)json["observacion_alumno"];
        }
    }

    public class AdjuntosIteracionesActividadEscolarDetalle
    {
        public string UuidIteracion { get; set; }
        public string Uuid { get; set; }
        public string Nombre { get; set; }
        public string Url { get; set; }
        public string Correccion { get; set; }
        public string NombreAlumno { get; set; }
        public string CreadoElFecha { get; set; }
        public string CreadoElHora { get; set; }
        public string Bucket { get; set; }
        public string FilePath { get; set; }
        public string Mime { get; set; }

        public AdjuntosIteracionesActividadEscolarDetalle()
        {
        }

        public AdjuntosIteracionesActividadEscolarDetalle(string uuidIteracion, JObject json)
        {
            // Supplied by the caller, this iteration uuid is the value the DAO filters on when it
            // lists an iteration's attachments.
            UuidIteracion = uuidIteracion;
            Uuid = (string)json["uuid"];
            Nombre = (string)json["nombre"];
            Url = (string)json["url"];
            Correccion = (string)json["correccion"];
            NombreAlumno = (string)json["nombre_alumno"];
            CreadoElFecha = (string)json["creado_el_fecha"];
            CreadoElHora = (string)json["creado_el_hora"];
            Bucket = (string)json["bucket"];
            FilePath = (string)json["filepath"];
            Mime = (string)json["mime"];
        }
    }

    /// <summary>
    /// Pairs a file path with a page number, set either through the two-argument constructor or
    /// through the properties.
    /// </summary>
    public class CorreccionActividadEscolar{

        public CorreccionActividadEscolar()
        {
            
        }

        public CorreccionActividadEscolar(String filePath, int pagina)
        {
            this.filePath = filePath;
            this.pagina = pagina;
        }

        public string filePath { get; set; }
        public int pagina { get; set; }
    }
}
