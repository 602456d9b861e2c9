/*
 * SQLite access for the health section's nurse visits, medical checks and per-level visibility
 * configs. The connection and the lock object both come from SNMobileDatabase.getInstance(1), and
 * every method runs inside lock(locker), so calls sharing that locker cannot overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
	public class SaludDao
	{
		private SQLiteConnection conn;
		private object locker;

		public SaludDao ()
		{
			var db = SNMobileDatabase.getInstance (1);
			this.conn = db.getConnection ();
			this.locker = db.getLocker ();
		}

		public int InsertVisita(VisitaEnfermeria item)
		{
			lock (locker)
			{
				return conn.Insert(item);
			}
		}

		/// <summary>
		/// Both bounds are exclusive, so a visit exactly at inicio or fin is left out; results are
		/// newest first.
		/// </summary>
		public List<VisitaEnfermeria> GetVisitas(int idAlumno, DateTime inicio, DateTime fin)
		{
			lock (locker)
			{
				return conn.Table<VisitaEnfermeria> ().Where (i => i.IdAlumno == idAlumno && i.Fecha > inicio && i.Fecha < fin).OrderByDescending(i => i.Fecha).ToList();
			}
		}

		/// <summary>
		/// Everything strictly before fin, newest first.
		/// </summary>
		public List<VisitaEnfermeria> GetVisitasPasadas(int idAlumno, DateTime fin)
		{
			lock (locker)
			{
				return conn.Table<VisitaEnfermeria> ().Where (i => i.IdAlumno == idAlumno && i.Fecha < fin).OrderByDescending(i => i.Fecha).ToList();
			}
		}

		/// <summary>
		/// A single visit by Id, or null when none matches.
		/// </summary>
		public VisitaEnfermeria GetVisitas(int visitaId)
		{
			lock (locker)
			{
				return conn.Table<VisitaEnfermeria> ().Where (i => i.Id == visitaId).FirstOrDefault ();
			}
		}

		/// <summary>
		/// True only if at least one row was removed; an already empty table gives false.
		/// DeleteAllControles and DeleteAllConfigs follow the same rule.
		/// </summary>
		public bool DeleteAllVisitas()
		{
			lock (locker)
			{
				if (conn.DeleteAll<VisitaEnfermeria> () > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public int InsertControl(ControlMedico item)
		{
			lock (locker)
			{
				return conn.Insert(item);
			}
		}

		public List<ControlMedico> GetControles(int idAlumno)
		{
			lock (locker)
			{
				return conn.Table<ControlMedico> ().Where (i => i.IdAlumno == idAlumno).OrderByDescending(i => i.Fecha).ToList();
			}
		}

		public ControlMedico GetControl(int controlId)
		{
			lock (locker)
			{
				return conn.Table<ControlMedico> ().Where (i => i.Id == controlId).FirstOrDefault ();
			}
		}


		public bool DeleteAllControles()
		{
			lock (locker)
			{
				if (conn.DeleteAll<ControlMedico> () > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public int InsertConfig(ConfigVisualizacionSalud item)
		{
			lock (locker)
			{
				// Replaces the row with the same Nivel rather than failing on a duplicate key.
				return conn.InsertOrReplace(item);
			}
		}

		public List<ConfigVisualizacionSalud> GetConfigs()
		{
			lock (locker)
			{
				return conn.Table<ConfigVisualizacionSalud> ().ToList();
			}
		}

		public ConfigVisualizacionSalud GetConfig(int nivel)
		{
			lock (locker)
			{
				// Null when no config exists for the level.
				return conn.Table<ConfigVisualizacionSalud> ().Where (i => i.Nivel == nivel).FirstOrDefault ();
			}
		}

		public bool DeleteAllConfigs()
		{
			lock (locker)
			{
				if (conn.DeleteAll<ConfigVisualizacionSalud> () > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

	}
}
