/*
 * Builds a nursing visit record from a JSON token. Each field is parsed in its own try, so an
 * absent or mistyped value leaves that property at its default without stopping the rest. Entry
 * and exit times are kept as text, separate from the Fecha date.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class VisitaEnfermeria
    {
        public VisitaEnfermeria() { }

        public VisitaEnfermeria(JToken json)
        {
            // String indexing works only when the token is an object; for any other token every
            // try fails and all fields stay at their defaults.
            try { IdAlumno = (int)json["idalumno"]; } catch { }
            try { Id = (int)json["id"]; } catch { }
            try { Fecha = (DateTime)json["fecha"]; } catch { }
            try { HoraIngreso = (String)json["horaingreso"]; } catch { }
            try { Procedencia = (String)json["procedencia"]; } catch { }
            try { Afeccion = (String)json["afeccion"]; } catch { }
            try { Tratamiento = (String)json["tratamiento"]; } catch { }
            try { HoraSalida = (String)json["horasalida"]; } catch { }
            try { Destino = (String)json["destino"]; } catch { }
            try { Observaciones = (String)json["observaciones"]; } catch { }
        }
        public int IdAlumno { get; set; }
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
        public String HoraIngreso { get; set; }
        public String Procedencia { get; set; }
        public String Afeccion { get; set; }
        public String Tratamiento { get; set; }
        public String HoraSalida { get; set; }
        public String Destino { get; set; }
        public String Observaciones { get; set; }
    }
}
