/*
 * Holds a set of ints and strings as one SQLite-net row keyed by id. CalificacionesPeriodoActual
 * and IdPersonaComunicaciones start at -1 through property initializers. Every other number starts
 * at 0 and every string at null. No method here reads or checks the values; callers write and read
 * the properties directly.
 */
#pragma warning disable 1591, 660, 661
using SQLite;

namespace ZalvoTra
{
	public class VariablesSesion
	{
		public VariablesSesion() {
		}
		
		public int CalificacionesPeriodoActual {
			get;
			set;
		} = -1;
		
		public int IdPersonaComunicaciones {
			get;
			set;
		} = -1;

		#region datasessionstatic
		/// <summary>
		/// Nothing here assigns id, so it stays 0 unless a caller sets it, and a row saved that way
		/// takes key 0.
		/// </summary>
		[PrimaryKey]
		public int id {
			get;
			set;
		}

		public int IdAlumnoActual {
			get;
			set;
		}

		public string ModuloActual {
			get;
			set;
		}

		public int tipoUsuario {
			get;
			set;
		}

		public int IndiceHijo {
			get;
			set;
		}

		public int IndiceAnotaciones {
			get;
			set;
		}

		public string SignosEl {
			get;
			set;
		}

		public string ConductasEl {
			get;
			set;
		}

		public int TotalAlumnos {
			get;
			set;
		}

		public int ConductaDetalle {
			get;
			set;
		}

		public string AsistenciasEl {
			get;
			set;
		}

		public int IndiceInasistencia {
			get;
			set;
		}

		public int TipoInasistencia {
			get;
			set;
		}

		public int AsistenciaDetalle {
			get;
			set;
		}

		public int Idasignatura {
			get;
			set;
		}

		public int periodo {
			get;
			set;
		}

		public int CompaneroId {
			get;
			set;
		}

		public int CompaneroDetalle {
			get;
			set;
		}

		public string CompaneroTipoPadre {
			get;
			set;
		}

		public string CalificacionesTipoNota {
			get;
			set;
		}
		
		public int CalificacionesDetalle {
			get;
			set;
		}
        
        public int CalificacionesSel {
			get;
			set;
		}

		/// <summary>
		/// The only long-typed value here; the rest of the numeric properties are int.
		/// </summary>
		public long InformesIdEventoSel {
			get;
			set;
		}

		public int InformesIdAlumnoSel {
			get;
			set;
		}

		public int IdProfesorSeleccionado {
			get;
			set;
		}

		public int TipoConductaSel {
			get;
			set;
		}

		public int IdConductaSel {
			get;
			set;
		}

		public int idComunicacionSelected {
			get;
			set;
		}

		public int AdjuntoSelected {
			get;
			set;
		}
		
		public int TipoPersonaComunicaciones {
			get;
			set;
		}
		#endregion
	}
}
