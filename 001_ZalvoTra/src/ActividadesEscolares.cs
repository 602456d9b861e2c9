/*
 * Models one school activity read from a server JSON object, and groups such activities under a
 * date so the groups can be sorted. Each ActividadesEscolares copies its fields straight from
 * snake_case keys and keeps dates as strings. NodeActividadesEscolares wraps a list of them with
 * one nullable date and orders newest first.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace ZalvoTra
{
    public class ActividadesEscolares
    {
        public string NombreAsignatura { get; set; }
        public string UuidAsignatura { get; set; }
        public string Profesor { get; set; }
        public string UuidTarea { get; set; }
        public string Titulo { get; set; }
        public string UuidEntregable { get; set; }
        public bool EnCurso { get; set; }
        public string UuidTipoTarea { get; set; }
        public string TipoTarea { get; set; }
        public string UuidEntrega { get; set; }
        public string TextSearch { get; set; }
        public string FechaLimite { get; set; }
        public string FechaAtrasos { get; set; }
        public string VCFechaInicio { get; set; }
        public string VCFechaFin { get; set; }
        public string Status { get; set; }
        public string StatusDescripcion { get; set; }
        public bool VistoEdicion { get; set; }

        /// <summary>
        /// Esta variable es para cuando se ordena por fecha se necesita algo que no sea string
        /// </summary>
        public DateTime? fechaOrdenamieto { get; set; }

        public ActividadesEscolares()
        {
            
        }

        /// <summary>
        /// Reads each key once with no error handling. A missing key gives null for the string
        /// fields. A missing, null or non-boolean en_curso or visto_edicion makes the cast throw,
        /// so the whole constructor fails. fechaOrdenamieto is not set here and stays null.
        /// </summary>
        public ActividadesEscolares(JObject json)
        {
            //ACTIVIDADES ESCOLARES
            NombreAsignatura = (string)json["nombre_asignatura"];
            UuidAsignatura = (string)json["uuid_asignatura"];
            Profesor = (string)json["profesor"];
            UuidTarea = (string)json["uuid_tarea"];
            Titulo = (string)json["titulo"];
            UuidEntregable = (string)json["uuid_entregable"];
            EnCurso = (bool)json["en_curso"];
            UuidTipoTarea = (string)json["uuid_tipo_tarea"];
            TipoTarea = (string)json["tipo_tarea"];
            UuidEntrega = (string)json["uuid_entrega"];
            TextSearch = (string)json["textsearch"];
            FechaLimite = (string)json["fecha_limite"];
            FechaAtrasos = (string)json["fecha_atrasos"];
            VCFechaInicio = (string)json["vc_fecha_inicio"];
            VCFechaFin = (string)json["vc_fecha_fin"];
            Status = (string)json["status"];
            StatusDescripcion = (string)json["status_descripcion"];
            VistoEdicion = (bool)json["visto_edicion"];
        }

        public override string ToString()
        {
            return UuidTarea;
        }
    }

    public class NodeActividadesEscolares : IComparable<NodeActividadesEscolares>
    {
        public List<ActividadesEscolares> actividades;
        public DateTime? dateTime;

        /// <summary>
        /// The list is stored as given, not copied, and the date stays null, so such a node cannot
        /// take part in CompareTo.
        /// </summary>
        public NodeActividadesEscolares(List<ActividadesEscolares> actividadesSinFecha)
        {
            actividades = actividadesSinFecha;
            dateTime = null;
        }

        public NodeActividadesEscolares(List<ActividadesEscolares> actividades, DateTime? dateTime)
        {
            this.actividades = actividades;
            this.dateTime= dateTime;
        }

        /// <summary>
        /// Compares the other node's date against this one, which reverses the usual order so
        /// sorting puts later dates first. With this on the 1st and other on the 5th, the result is
        /// positive, placing this after other. Both dates must be set; a null date throws
        /// InvalidOperationException.
        /// </summary>
        public int CompareTo(NodeActividadesEscolares other)
        {
            return ((DateTime)other.dateTime).CompareTo(dateTime.Value);
        }
    }
}
