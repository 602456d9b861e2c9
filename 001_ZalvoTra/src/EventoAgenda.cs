/*
 * Represents an agenda event stored in SQLite, one row per student and event. The JSON constructor
 * reads each field in its own try, so missing values keep their defaults. It then derives the read
 * flag and the composite key.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
    public class EventoAgenda
    {
        public EventoAgenda() { }

        public EventoAgenda(JObject json, int idAlumno)
        {
            IdAlumno = idAlumno;
            try { IdEvento = (int)json.SelectToken("id"); } catch { }
            try { Evento = (String)json.SelectToken("evento"); } catch { }
            try { Tipo = (String)json.SelectToken("tipo"); } catch { }
            try { Descripcion = (String)json.SelectToken("descripcion"); } catch { }
            try { Origen = (String)json.SelectToken("origen"); } catch { }
            try { Fecha = (DateTime)json.SelectToken("fecha"); } catch { }
            try { AsignaturaNombreOficial = (String)json.SelectToken("asig_nombreoficial"); } catch { }
            try { ProfesorNombre = (String)json.SelectToken("nombreprof"); } catch { }
            try { Dtss = (DateTime)json.SelectToken("dtss"); } catch { }
            try { HoraInicio = (String)json.SelectToken("horainicio"); } catch { }
            try { HoraTermino = (String)json.SelectToken("horatermino"); } catch { }

            // DateTime.Today is midnight, so events dated before today, or exactly at midnight
            // today, count as read, and anything later today does not. A missing fecha leaves
            // DateTime.MinValue, which also gives true.
            if (Fecha <= DateTime.Today)
            {
                EventoLeido = true;
            }
            else
            {
                EventoLeido = false;
            }
            // Example: student 7 and event 42 give "7-42"; a missing id gives "7-0".
            IdAlumnoIdEvento = String.Format("{0}-{1}", IdAlumno, IdEvento);
        }

        [PrimaryKey]
        public String IdAlumnoIdEvento { get; set; }

        public int IdAlumno { get; set; }
        public int IdEvento { get; set; }
        public String Evento { get; set; }
        public String Tipo { get; set; }
        public String Descripcion { get; set; }
        public String Origen { get; set; }
        public DateTime Fecha { get; set; }
        public String AsignaturaNombreOficial { get; set; }
        public String ProfesorNombre { get; set; }
        public DateTime Dtss { get; set; }
        public String HoraInicio { get; set; }
        public String HoraTermino { get; set; }
        public Boolean EventoLeido { get; set; }

    }
}
