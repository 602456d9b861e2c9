/*
 * Stores InasistenciaHoraAcumulada rows in the local SQLite database, locked on the object
 * obtained through SNMobileDatabase. Rows can be looked up per student, or singly by the
 * combination of IdAlumno, IdAsignatura and Periodo.
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class InasistenciaHoraAcumuladaDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public InasistenciaHoraAcumuladaDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(InasistenciaHoraAcumulada inasistencia){
			lock (locker) { 
				// This uses plain Insert rather than the InsertOrReplace used by most DAOs here,
				// so a row whose primary key already exists is not overwritten.
				return conn.Insert (inasistencia);
			}
		}

		//DELETE ALL
		public bool deleteAll(){
			lock (locker) { 
				if(conn.DeleteAll<InasistenciaHoraAcumulada>() > 0){
					return true;
				}
				return false;
			}
		}

		//DELETE BY ALUMNO ID
		public bool deleteXIdalumno(int id){
			lock (locker) { 
				if(conn.Execute("DELETE FROM InasistenciaHoraAcumulada WHERE idalumno = ?", id) > 0){
					return true;
				}
				return false;
			}
		}

		//SELECT BY ALUMNO ID
		public List<InasistenciaHoraAcumulada> getXIdalumno(int idalumno){
			lock (locker) { 
				// No ordering is applied, so rows come back in whatever order SQLite returns them.
				return conn.Table<InasistenciaHoraAcumulada>().Where(i => i.IdAlumno == idalumno).ToList();
			}
		}

        public InasistenciaHoraAcumulada getInasistenciaHoraAcumuladaXpk(int idalumno, int idasignatura, int periodo)
        {
            lock (locker)
            {
                // Returns the first row matching all three fields, or null when none exists.
                return conn.Table<InasistenciaHoraAcumulada>().Where(i => i.IdAlumno == idalumno && i.IdAsignatura == idasignatura && i.Periodo == periodo).FirstOrDefault();
            }
        }

		//SELECT ALL
		public List<InasistenciaHoraAcumulada> getAll(){
			lock (locker) { 
				return conn.Table<InasistenciaHoraAcumulada> ().ToList();
			}
		}
	}
}
