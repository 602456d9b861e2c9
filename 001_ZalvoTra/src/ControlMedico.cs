/*
 * Builds a medical checkup record from a JSON token. Each field is read in its own try, so a
 * missing or mistyped value leaves that property at its default (0, null or DateTime.MinValue)
 * while the others still load.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class ControlMedico
    {
        public ControlMedico() { }

        public ControlMedico(JToken json)
        {
            try { IdAlumno = (int)json["idalumno"]; } catch { }
            try { Id = (int)json["id"]; } catch { }
            try { Fecha = (DateTime)json["fecha"]; } catch { }
            try { Curso = (String)json["curso"]; } catch { }
            try { Edad = (String)json["edad"]; } catch { }
            // Talla is read as an integer, while peso and imc are kept as text.
            try { Talla = (int)json["talla"]; } catch { }
            try { Peso = (String)json["peso"]; } catch { }
            try { Imc = (String)json["imc"]; } catch { }
        }
        public int IdAlumno { get; set; }
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
        public String Curso { get; set; }
        public String Edad { get; set; }
        public int Talla { get; set; }
        public String Peso { get; set; }
        public String Imc { get; set; }
    }
}
