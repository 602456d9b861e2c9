/*
 * Plain settings object of integer properties tied to one IdAlumno, with no behaviour; every value
 * stays 0 until something sets it.
 */
namespace ZalvoTra
{
	public class ColumnConfig
	{
		public ColumnConfig ()
		{
		}

		public int Periodo { get; set;}
		public int Ponderacion { get; set;}
		public int Esfuerzo { get; set;}
		public int Control { get; set;}
		public int Examen { get; set;}
		public int ExamenExtra { get; set;}
		public int Parciales { get; set;}
		public int Pps { get; set; }
		public int Pa { get; set;}
		public int Nf { get; set;}
		public int OcultarDetalleMadre { get; set;}
		public int MostrarDetalleHijas { get; set;}
		public int HijasDesplegadas { get; set;}
		public int MostrarResultadosGenerales { get; set;}
		public int MostrarRgMin { get; set;}
		public int MostrarRgMedia { get; set;}
		public int MostrarRgMax { get; set;}
		public int MostrarPromediosGenerales { get; set;}


		/// <summary>
		/// IdAlumno is the only field naming whose settings these are, and unlike the neighbouring
		/// record types nothing marks it as a SQLite primary key.
		/// </summary>
		public int IdAlumno { get; set;}
	}
}
