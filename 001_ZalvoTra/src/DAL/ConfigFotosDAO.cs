/*
 * Reads, replaces and clears ConfigVisualizacionFotografias rows, either the whole table or the
 * row for one Nivel. Every connection call is made under the lock obtained from SNMobileDatabase.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class ConfigFotosDAO
	{
        private SQLiteConnection conn;
        private object locker;

        public ConfigFotosDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public List<ConfigVisualizacionFotografias> get()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionFotografias>().ToList();

            }
        }

        public ConfigVisualizacionFotografias get(int nivel)
        {
            lock (locker)
            {
                // Returns the first row whose Nivel matches, or null when none does. If several
                // rows share a nivel, the rest are ignored.
                return (from i in conn.Table<ConfigVisualizacionFotografias>() where i.Nivel==nivel select i).FirstOrDefault();


            }
        }

        public int insert(ConfigVisualizacionFotografias item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // Returns true only when at least one row was removed, so clearing an already
                // empty table returns false.
                if (conn.DeleteAll<ConfigVisualizacionFotografias>() > 0) return true;
                else return false;
            }
        }
	}
}
