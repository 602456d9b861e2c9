/*
 * Stores Informe rows in the local SQLite database with the SNMobileDatabase connection and lock.
 * Inserts use plain Insert, so an existing primary key is not replaced.
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class InformeDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public InformeDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(Informe item){
			lock (locker) { 
				return conn.Insert(item);
			}
		}

		public List<Informe> get() {
			lock (locker) {
				return conn.Table<Informe> ().ToList ();
			}
		}

		public Informe getInforme(int idAlumno, long idEvento) {
			lock (locker) {
				// Returns the first Informe for this student and event pair, or null when there is
				// none.
				return conn.Table<Informe> ().Where(i => i.IdAlumno == idAlumno && i.IdEvento == idEvento).FirstOrDefault();
			}
		}

		public bool deleteAll(){
			lock (locker) { 
				if(conn.DeleteAll<Informe>() > 0){
					return true;
				}
				return false;
			}
		}

		public List<Informe> getByAlumno(int idAlumno) {
			lock (locker) {
				// Returns only the rows whose Publica equals 1 for the student.
				return conn.Table<Informe> ().Where(i => i.IdAlumno == idAlumno && i.Publica == 1).ToList ();
			}
		}
	}
}
