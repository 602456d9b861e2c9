/*
 * A plain SQLite-net row keyed by Id with no JSON constructor, so callers fill every property
 * themselves. The date range is kept as strings, and the name, email and photo tied to IdProfesor
 * are stored alongside it.
 */
#pragma warning disable 1591, 660, 661
using SQLite;

namespace ZalvoTra
{
	public class Suspensiones
	{

		public Suspensiones() {
					

		}
		
		[PrimaryKey]
		public int Id {
			get;
			set;
		}

		public int IdAlumno {
			get;
			set;
		}

		public string FechaDesde {
			get;
			set;
		}

		public string FechaHasta {
			get;
			set;
		}

		public string Motivo {
			get;
			set;
		}

		public string Observacion {
			get;
			set;
		}

		public int IdProfesor {
			get;
			set;
		}

		public string NombreComunProf {
			get;
			set;
		}

		public string EmailProf {
			get;
			set;
		}

		public string FotoProf {
			get;
			set;
		}

		public string Dtss {
			get;
			set;
		}

	}
}
