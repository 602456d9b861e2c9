/*
 * Keeps Atraso rows in the local SQLite database using the connection and lock object handed out
 * by SNMobileDatabase.getInstance(1), and runs every call inside lock (locker).
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class AtrasoDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public AtrasoDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(Atraso atraso){
			lock (locker) { 
				// InsertOrReplace overwrites a row with the same primary key, so sending the same
				// record again updates it instead of duplicating it.
				return conn.InsertOrReplace(atraso);
			}
		}

		//DELETE ALL
		public bool deleteAll(){
			lock (locker) { 
				// Returns true only when at least one row was removed, so an already empty table
				// gives false.
				if(conn.DeleteAll<Atraso>() > 0){
					return true;
				}
				return false;
			}
		}

		//DELETE BY ALUMNO ID
		public bool deleteXIdalumno(int id){
			lock (locker) { 
				if(conn.Execute("DELETE FROM Atraso WHERE idalumno = ?", id) > 0){
					return true;
				}
				return false;
			}
		}

		//SELECT BY ALUMNO ID
		public List<Atraso> getXIdalumno(int idalumno){
			lock (locker) { 
				return conn.Table<Atraso>().Where(i => i.IdAlumno == idalumno).OrderByDescending (i => i.Fecha).ToList();
			}
		}

		//SELECT ALL
		public List<Atraso> getAll(){
			lock (locker) { 
				return conn.Table<Atraso> ().ToList();
			}
		}

		public Atraso getAtrasoXid(int id){
			lock (locker) { 
				return  conn.Get<Atraso> (id);
			}
		}
	}
}
