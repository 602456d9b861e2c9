/*
 * Data-only record stored in SQLite under the Id primary key, linking an IdAlumno and an
 * IdProfesor to text fields and integer counts, with no logic of its own.
 */
using Newtonsoft.Json.Linq;


namespace ZalvoTra
{
	public class Castigos
	{

		public Castigos ()
		{
		}

		[SQLite.PrimaryKey]
		public int Id { get; set;}
		public int IdAlumno { get; set;} 
		public string Fecha { get; set;}
		public string Motivo { get; set;}
		public int IdProfesor { get; set; }
		public string Observacion { get; set;}
		public int Horas { get; set;}
		public int Cumplido { get; set;}

		public string NombreComunProf { get; set; }
		public string EmailProf { get; set; }
		public string FotoProf { get; set; }
			
		public string Dtss { get; set;}
	}
}
