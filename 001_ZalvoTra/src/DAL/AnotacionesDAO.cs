/*
 * Stores and reads Anotaciones rows in the local SQLite database through the connection and lock
 * object obtained from SNMobileDatabase. Each method wraps its single database call in lock
 * (locker), so its calls are serialized with any other code that locks on the same object.
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class AnotacionesDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public AnotacionesDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		//INSERT
		public int insert(Anotaciones anotaciones){
			lock (locker) { 
				return conn.InsertOrReplace(anotaciones);
			}
		}

		//DELETE ALL
		public bool deleteAll(){
			lock (locker) { 
				if(conn.DeleteAll<Anotaciones>() > 0){
					return true;
				}
				return false;
			}
		}

		//DELETE BY ALUMNO ID
		public bool deleteXIdalumno(int id){
			lock (locker) { 
				if(conn.Execute("DELETE FROM Anotaciones WHERE idalumno = ?", id) > 0){
					return true;
				}
				return false;
			}
		}

		//SELECT BY ALUMNO ID
		public List<Anotaciones> getByIdalumnoBySigno(int idalumno, string signo){
			lock (locker) { 
				// Both the student id and the Signo string must match. Results come newest Fecha
				// first, and a pair with no rows gives an empty list.
				return conn.Table<Anotaciones>().Where(i => i.IdAlumno == idalumno && i.Signo == signo).OrderByDescending (i => i.Fecha).ToList();
			}
		}

		//SELECT ALL
		public List<Anotaciones> getAll(){
			lock (locker) { 
				return conn.Table<Anotaciones> ().ToList();
			}
		}

		public Anotaciones getAnotacionesXid(int id){
			lock (locker) { 
				// sqlite-net's Get throws when no row has this primary key, instead of returning
				// null.
				return  conn.Get<Anotaciones> (id);
			}
		}

	}
}
