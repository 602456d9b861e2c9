/*
 * Reads and writes ConfigVisualizacionInformes rows in the local SQLite database, with each call
 * locked on the object obtained through SNMobileDatabase.
 */
using System.Collections.Generic;
using SQLite;
using System.Linq;

namespace ZalvoTra.DAL
{
	public class ConfigInformeDAO
	{
		private SQLiteConnection conn;
		private object locker;

		public ConfigInformeDAO()
		{
			SNMobileDatabase dbHelper = SNMobileDatabase.getInstance (1);
			this.conn = dbHelper.getConnection ();
			this.locker = dbHelper.getLocker ();
		}

		public List<ConfigVisualizacionInformes> get() {
			lock (locker) {
				return conn.Table<ConfigVisualizacionInformes> ().ToList ();
			}
		}

		public ConfigVisualizacionInformes get(int nivel) {
			lock (locker) {
				// Returns the first row whose Nivel matches, or null when none does. Any further
				// rows with the same Nivel are ignored.
				return conn.Table<ConfigVisualizacionInformes> ().Where(i => i.Nivel == nivel).FirstOrDefault ();
			}
		}

		public int insert(ConfigVisualizacionInformes item){
			lock (locker) { 
				return conn.InsertOrReplace(item);
			}
		}

		public bool deleteAll(){
			lock (locker) { 
				// Returns false when the table was already empty.
				if(conn.DeleteAll<ConfigVisualizacionInformes>() > 0){
					return true;
				}
				return false;
			}
		}
	}
}
