/*
 * Keeps Suspensiones rows in the local SQLite database through the connection and lock object from
 * SNMobileDatabase.getInstance(1), with every call held under lock (locker).
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class SuspensionesDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public SuspensionesDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(Suspensiones suspensiones){
			lock (locker) { 
				// An existing row with the same primary key is replaced rather than duplicated.
				return conn.InsertOrReplace(suspensiones);
			}
		}

		//DELETE ALL
		public bool deleteAll(){
			lock (locker) { 
				if(conn.DeleteAll<Suspensiones>() > 0){
					return true;
				}
				return false;
			}
		}

		//DELETE BY ALUMNO ID
		public bool deleteXIdalumno(int id){
			lock (locker) { 
				if(conn.Execute("DELETE FROM Suspensiones WHERE idalumno = ?", id) > 0){
					return true;
				}
				return false;
			}
		}

		//SELECT BY ALUMNO ID
		public List<Suspensiones> getXIdalumno(int idalumno){
			lock (locker) { 
				// Ordered by largest FechaDesde first. A student with no rows gives an empty list.
				return conn.Table<Suspensiones>().Where(i => i.IdAlumno == idalumno).OrderByDescending(i => i.FechaDesde).ToList();
			}
		}

		//SELECT ALL
		public List<Suspensiones> getAll(){
			lock (locker) { 
				return conn.Table<Suspensiones> ().ToList();
			}
		}

		public Suspensiones getSuspensionesXid(int id){
			lock (locker) { 
				// Get throws when the id has no row, instead of returning null.
				return  conn.Get<Suspensiones> (id);
			}
		}
	}
}
