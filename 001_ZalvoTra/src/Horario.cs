/*
 * Holds one weekly class-schedule row for a subject and teacher, built from a server JSON object
 * and stored through SQLite keyed by Id. The five integer fields are each read in their own
 * try/catch, so one bad value leaves only that field at 0, while the start and end times stay as
 * unparsed strings.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class Horario
    {
        public const string JSON_ID = "id";
        public const string JSON_ID_ASIGNATURA = "idasignatura";
        public const string JSON_ID_PROFESOR = "idprofesor";
        public const string JSON_NUMERO_DIA = "numerodia";
        public const string JSON_NUMERO_HORA = "numhora";
        public const string JSON_DESDE = "desde";
        public const string JSON_HASTA = "hasta";
        
        public Horario()
        {
        }

        public Horario(JToken json)
        {
            try
            {
                this.Id = (int)json[JSON_ID];
            }
            catch (Exception)
            {
            };
            try
            {
                this.IdAsignatura = (int)json[JSON_ID_ASIGNATURA];
            }
            catch (Exception)
            {
            };
            try
            {
                this.IdProfesor = (int)json[JSON_ID_PROFESOR];
            }
            catch (Exception)
            {
            };
            try
            {
                this.NumeroDia = (int)json[JSON_NUMERO_DIA];
            }
            catch (Exception)
            {
            };
            try
            {
                this.NumeroHora = (int)json[JSON_NUMERO_HORA];
            }
            catch (Exception)
            {
            };
            // Times are kept as the server's text; a missing key gives null rather than an
            // exception.
            this.Desde = (string)json[JSON_DESDE];
            this.Hasta = (string)json[JSON_HASTA];
        }

        /// <summary>
        /// Day names run from Lunes at index 0 to Domingo at index 6; the array is static and
        /// writable, so every caller shares the same instance.
        /// </summary>
        public static string[] Dias = new string[] { "Lunes", "Martes", "Miércoles", "Jueves", "Viernes", "Sábado", "Domingo" };            
        
        [PrimaryKey]
        public int Id { get; set; }

        public int IdAsignatura { get; set; }

        public int IdProfesor { get; set; }

        public int NumeroDia { get; set; }

        public int NumeroHora { get; set; }


        public string Desde { get; set; }
        public string Hasta { get; set; }
    }
}
