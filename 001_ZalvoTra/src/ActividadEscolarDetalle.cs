/*
 * Holds the full detail of one school activity as flat properties and builds it from a server JSON
 * object; ActividadesEscolaresDAO stores it with InsertOrReplace and reads back the first row.
 * Dates and times come in as separate text fields (whole value, date part, hour part) and stay
 * strings, never parsed. The JSON constructor maps snake_case keys one by one, while the
 * parameterless constructor leaves every property at its default for sqlite-net to fill when it
 * reads rows.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ActividadEscolarDetalle
    {
        /// <summary>
        /// obtenerActividadesEscolaresDetalle returns the first row it finds without matching on
        /// this value.
        /// </summary>
        public string UuidActividadEscolar { get; set; }
        public string NombreAsignatura { get; set; }
        public string Titulo { get; set; }
        public string NombreProfesor { get; set; }
        public string NombreAlumnos { get; set; }
        public string UuidVideoLlamada { get; set; }
        public string FechaInicioVideoLlamada { get; set; }
        public string FechaTerminoVideoLlamada { get; set; }
        public string FechaClienteVideoLlamada { get; set; }
        public bool VideoLlamadaFinalizada { get; set; }
        public string Descripcion { get; set; }
        public string Links { get; set; }
        public bool Activo { get; set; }
        public string DisponibleDesde { get; set; }
        public string DisponibleDesdeFecha { get; set; }
        public string DisponibleDesdeHora { get; set; }
        public bool Limite { get; set; }
        public string FechaLimite { get; set; }
        public string HoraCliente { get; set; }
        public string FechaLimiteFecha { get; set; }
        public string FechaLimiteHora { get; set; }
        public bool Atrasos { get; set; }
        public string FechaAtrasos { get; set; }
        public string FechaAtrasosFecha { get; set; }
        public string FechaAtrasosHora { get; set; }
        public bool Revision { get; set; }
        public bool DentroFechaLimite { get; set; }
        public string TipoTareaNombre { get; set; }
        public string TipoTareaUUID { get; set; }
        public string LugarEntregaNombre { get; set; }
        public string UuidEntrega { get; set; }
        public string EnaStatus { get; set; }
        public string EnaStatusDescripcion { get; set; }
        public string ObservacionProfesor { get; set; }
        public string ObservacionAlumno { get; set; }
        public string FechaActualServidor { get; set; }

        /// <summary>
        /// Needed by sqlite-net, whose Table&lt;T&gt; reads create each row through a parameterless
        /// constructor; all strings start null and all bools false.
        /// </summary>
        public ActividadEscolarDetalle()
        {
            
        }

        /// <summary>
        /// UuidActividadEscolar is not set here; the caller must assign it before storing.
        /// Every bool cast throws if its key
        /// is missing or null. "nombre_alumnos" and "links" are kept as raw JSON text via ToString,
        /// and calling ToString on a missing key throws NullReferenceException.
        /// </summary>
        public ActividadEscolarDetalle(JObject json)
        {
            // A missing key or a JSON null makes each (string) cast yield null rather than throw,
            // so text fields absent from the payload simply stay null; a key holding an object or
            // array throws instead.
            NombreAsignatura = (string)json["nombre_asignatura"];
            Titulo = (string)json["titulo"];
            NombreProfesor = (string)json["nombre_profesor"];
            // Unlike the casts around it, ToString keeps whatever shape the value has: a plain
            // string comes through as its text, and an array or object becomes indented JSON text
            // that readers must parse again.
            NombreAlumnos = json["nombre_alumnos"].ToString();
            UuidVideoLlamada = (string)json["uuid_videollamada"];
            FechaInicioVideoLlamada = (string)json["fecha_inicio_videollamada"];
            FechaTerminoVideoLlamada = (string)json["fecha_termino_videollamada"];
            FechaClienteVideoLlamada = (string)json["fecha_cliente_videollamada"];
            // The value must be a boolean or something Newtonsoft can convert to one, such as
            // "true"; the first bool that fails ends the constructor with an exception, so the
            // caller gets no partly filled object.
            VideoLlamadaFinalizada = (bool)json["videollamada_finalizada"];
            Descripcion = (string)json["descripcion"];
            Links = json["links"].ToString();
            Activo = (bool)json["activo"];
            DisponibleDesde = (string)json["disponible_desde"];
            DisponibleDesdeFecha = (string)json["disponible_desde_fecha"];
            DisponibleDesdeHora = (string)json["disponible_desde_hora"];
            Limite = (bool)json["limite"];
            FechaLimite = (string)json["fecha_limite"];
            HoraCliente = (string)json["hora_cliente"];
            FechaLimiteFecha = (string)json["fecha_limite_fecha"];
            FechaLimiteHora = (string)json["fecha_limite_hora"];
            Atrasos = (bool)json["atrasos"];
            FechaAtrasos = (string)json["fecha_atrasos"];
            FechaAtrasosFecha = (string)json["fecha_atrasos_fecha"];
            FechaAtrasosHora = (string)json["fecha_atrasos_hora"];
            Revision = (bool)json["revision"];
            DentroFechaLimite = (bool)json["dentro_fecha_limite"];
            TipoTareaNombre = (string)json["tipo_tarea_nombre"];
            TipoTareaUUID = (string)json["tipo_tarea_uuid"];
            LugarEntregaNombre = (string)json["lugar_entrega_nombre"];
            UuidEntrega = (string)json["uuid_entrega"];
            EnaStatus = (string)json["ena_status"];
            EnaStatusDescripcion = (string)json["ena_status_descripcion"];
            // The JSON keys here are plural (observaciones_...) while the properties are singular,
            // so a change to the mapping must keep the key spelling.
            ObservacionProfesor = (string)json["observaciones_profesor"];
            ObservacionAlumno = (string)json["observaciones_alumno"];
            FechaActualServidor = (string)json["fecha_actual_servidor"];
        }
    }
}
