/*
 * Holds one teaching-material entry for a student, with course, subject, teacher, file name, link
 * and dates, built from a server JSON object. Every field is read in its own bare try/catch, so a
 * missing or unconvertible value leaves only that property at its default: 0 for ints, null for
 * strings and DateTime.MinValue for the two dates, and the rest of the object is still filled.
 * CantGuias is never set by the JSON constructor.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
    public class MaterialDocente
    {
        public MaterialDocente()
        {
        }

        /// <summary>
        /// Keys here are literal strings rather than constants, and the resource kind comes from
        /// reftype into TipoRecurso.
        /// </summary>
        public MaterialDocente(JToken json)
        {
            try
            {
                this.IdAlumno = (int)json["idalumno"];
            }
            catch
            {
            };
            try
            {
                this.IdDocumento  = (int)json["id_documento"];
            }
            catch
            {
            };
            try
            {
                this.CursoNombre = (string)json["curso"];
            }
            catch
            {
            };
            try
            {
                this.NombreArchivo = (string)json["nombre_archivo"];
            }
            catch
            {
            };
            try
            {
                // Fecha stays at DateTime.MinValue when the value is absent or cannot be
                // converted, so callers can test for that value to spot it.
                this.Fecha = (DateTime)json["fecha"];
            }
            catch
            {
            };
            try
            {
                this.Descripcion = (string)json["descripcion"];
            }
            catch
            {
            };
            try
            {
                this.FechaModificacion = (DateTime)json["fecha_modificacion"];
            }
            catch
            {
            };
            try
            {
                this.AsignaturaId = (int)json["asignatura_id"];
            }
            catch
            {
            };
            try
            {
                this.AsignaturaNombre = (string)json["asignatura_nombre"];
            }
            catch
            {
            };
            try
            {
                this.TipoRecurso = (string)json["reftype"];
            }
            catch
            {
            };
            try
            {
                this.URL = (string)json["url"];
            }
            catch
            {
            };
            try
            {
                this.ProfesorId = (int)json["profesor_id"];
            }
            catch
            {
            };
            try
            {
                this.ProfesorNombre = (string)json["profesor_nombre"];
            }
            catch
            {
            };
            try
            {
                // Publica is read as an int flag; without the key it stays 0.
                this.Publica = (int)json["publica"];
            }
            catch
            {
            };

           
        }

        public int IdAlumno { get; set; }

        public int IdDocumento { get; set; }

        public string CursoNombre { get; set; }

        public string NombreArchivo { get; set; }

        public DateTime Fecha { get; set; }

        public string Descripcion { get; set; }

        public DateTime FechaModificacion { get; set; }

        public int AsignaturaId { get; set; }

        public string AsignaturaNombre { get; set; }

        public string TipoRecurso { get; set; }

        public string URL { get; set; }

        public int ProfesorId { get; set; }

        public string ProfesorNombre { get; set; }

        public int Publica { get; set; }

        //Solo se usará en el app móvil
        public int CantGuias { get; set; }
    }
}
