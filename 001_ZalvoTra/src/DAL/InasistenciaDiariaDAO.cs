/*
 * Persists InasistenciaDiaria rows in the local SQLite database with the connection and lock
 * object supplied by SNMobileDatabase.getInstance(1). Rows can be replaced by primary key and
 * deleted either all at once or per student. They can be read back per student, all together or by
 * id.
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class InasistenciaDiariaDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public InasistenciaDiariaDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(InasistenciaDiaria inasistencia){
			// Insert, delete, deleteAll and the reads below all hold the shared locker.
			lock (locker) { 
				return conn.InsertOrReplace(inasistencia);
			}
		}

		//DELETE ALL
		public bool deleteAll(){
			lock (locker) { 
				if(conn.DeleteAll<InasistenciaDiaria>() > 0){
					return true;
				}
				return false;
			}
		}

		//DELETE BY ALUMNO ID
		public bool deleteXIdalumno(int id){
			lock (locker) { 
				// The id is bound to the ? parameter rather than concatenated into the SQL.
				// Returns true only if at least one row for that student was deleted.
				if(conn.Execute("DELETE FROM InasistenciaDiaria WHERE idalumno = ?", id) > 0){
					return true;
				}
				return false;
			}
		}

		//SELECT BY ALUMNO ID
		public List<InasistenciaDiaria> getXIdalumno(int idalumno){
			lock (locker) {
				// Sorted by Fecha descending, so the newest record comes first.
				return conn.Table<InasistenciaDiaria>().Where(i => i.IdAlumno == idalumno).OrderByDescending (i => i.Fecha).ToList();
			}
		}

		//SELECT ALL
		public List<InasistenciaDiaria> getAll(){
			lock (locker) {
				return conn.Table<InasistenciaDiaria> ().ToList();
			}
		}

		public InasistenciaDiaria getInasistenciaDiariaXid(int id){
			lock (locker) {
				// Throws when no row has this id.
				return  conn.Get<InasistenciaDiaria> (id);
			}
		}
	}
}
