/*
 * Holds one subject row, stored in SQLite with Id as the primary key and built from a JSON object.
 * Each field is read in its own try block, so a missing or malformed field keeps its default (Id
 * 0, strings null) while the others still load. IdAlumno is not read from the JSON and is set by
 * the caller.
 */
using System;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ZalvoTra
{
	public class AsignaturaMPA
	{
		[PrimaryKey]
		public int Id { get; set; }
		public string NombreInterno { get; set; }
		public string OrdenGeneral { get; set; }
        public string IdAlumno { get; set; }

        public AsignaturaMPA()
		{   
		}

        public AsignaturaMPA(JObject jObject)
        {
            try
            {
                Id = (int)jObject["id"];
            }
            catch(Exception)
            { }

            try
            {
                NombreInterno = (string)jObject["nombreinterno"];
            }
            catch(Exception)
            { }

            try
            {
                OrdenGeneral = (string)jObject["ordengeneral"];
            }
            catch(Exception)
            { }
        }

        public override string ToString()
        {
            return NombreInterno;
        }
    }
}
