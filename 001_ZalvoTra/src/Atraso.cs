/*
 * sqlite-net row type for an entry linked through IdAlumno; Fecha is nullable, so a row can be
 * stored without a date.
 */
using System;
using SQLite;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Atraso
    {

        public Atraso()
        {

        }

        [PrimaryKey]
        public int Id { get; set; }
        public string CreatedAt { get; set; }
		public string UpdatedAt { get; set; }
		public int IdAlumno { get; set; }
		public DateTime? Fecha { get; set; }
		public string Observacion { get; set; }
		public int Intersesion { get; set; }
		public string Dts { get; set; }
	
	}
}
