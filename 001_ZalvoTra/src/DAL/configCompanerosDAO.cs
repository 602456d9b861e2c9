/*
 * Reads, replaces and clears ConfigVisualizacionCompaneros rows, either the row for one Nivel or
 * the whole table. The database lock is taken around each connection call.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class ConfigCompanerosDAO
	{
        private SQLiteConnection conn;
        private object locker;

        public ConfigCompanerosDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public ConfigVisualizacionCompaneros get(int nivel)
        {
            lock (locker)
            {
                // Returns the first row with this Nivel, or null if none exists.
                return (from i in conn.Table<ConfigVisualizacionCompaneros>() where i.Nivel == nivel select i).FirstOrDefault();

            }
        }
        public List<ConfigVisualizacionCompaneros> get()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionCompaneros>().ToList();

            }
        }
        public int insert(ConfigVisualizacionCompaneros item)
        {
            lock (locker)
            {
                // Replaces a row with the same primary key rather than failing, and returns the
                // affected row count.
                return conn.InsertOrReplace(item);
            }
        }
        public bool deleteAll()
        {
            lock (locker)
            {
                // Returns false when nothing was deleted, including on an already empty table.
                if (conn.DeleteAll<ConfigVisualizacionCompaneros>() > 0) return true;
                else return false;
            }
        }
	}
}
