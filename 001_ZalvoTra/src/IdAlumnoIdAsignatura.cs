/*
 * Links one student id to one subject id, as read from the server's alumnosAsignaturas list. Each
 * id is parsed in its own try/catch, so a missing value leaves 0, and the type declares no primary
 * key.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;

namespace ZalvoTra
{
    public class IdAlumnoIdAsignatura
    {
		public const string JSON_ID_ALUMNO = "idalumno";
		public const string JSON_ID_ASIGNATURA = "idasignatura";

        public IdAlumnoIdAsignatura()
        {
        }

        public IdAlumnoIdAsignatura(JToken json)
        {
            try
            {
                this.IdAlumno = (int)json[JSON_ID_ALUMNO];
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
        }


        public int IdAlumno { get; set; }

        public int IdAsignatura { get; set; }
    }
}
