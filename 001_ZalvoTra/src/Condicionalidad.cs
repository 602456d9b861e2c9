/*
 * One row per student: IdAlumno is the SQLite primary key, so any record for that student uses the
 * same key.
 */
namespace ZalvoTra
{
	public class Condicionalidad
	{
		public Condicionalidad ()
		{
		}

		[SQLite.PrimaryKey]   
		public int IdAlumno { get; set; }
		public string CreatedAt { get; set; }
		public string UpdatedAt { get; set; }
		public int TieneCondicionalidad { get; set; }
		public string Hasta { get; set; }
		public string Motivo { get; set; }


		public string Dts { get; set;}
	}
}
