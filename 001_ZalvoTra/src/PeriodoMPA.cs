/*
 * Holds one period row keyed by Numero, built from a JSON object with each field read in its own
 * try block, so a missing or bad value keeps its default. Nombre is declared on PeriodoBase.
 * IdAlumno is not in the JSON and is set by the caller.
 */
using System;
using Newtonsoft.Json.Linq;

using SQLite;

namespace ZalvoTra
{
    public class PeriodoMPA :PeriodoBase
    {
        /// <summary>
        /// This is the primary key across all students, so inserting another student's period with
        /// the same Numero replaces the existing row.
        /// </summary>
        [PrimaryKey]
        public int Numero { get; set; }
        public string FechaInicio { get; set; }
        public string FechaTermino { get; set; }
        public int Orden { get; set; }

        public string IdAlumno { get; set; }

        public PeriodoMPA()
        {
        }

        public PeriodoMPA(JObject jObject)
        {
            try
            {
                Numero = (int)jObject["numero"];
            
            }
            catch(Exception)
            { }

            try
            {
                Nombre = (string)jObject["nombre"];
            }
            catch(Exception)
            { }

            try
            {
                FechaInicio = (string)jObject["fechainicio"];
            }
            catch(Exception)
            { }

            try
            {
                FechaTermino = (string)jObject["fechatermino"];
            }
            catch(Exception)
            { }

            try
            {
                Orden = (int)jObject["orden"];
            }
            catch(Exception)
            { }
        }
    }
}
