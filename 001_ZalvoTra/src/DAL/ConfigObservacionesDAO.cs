/*
 * Reads and writes ConfigVisualizacionObservaciones rows through a SQLite connection, holding the
 * lock object from the same database instance around every call so that access through that lock
 * is serialized.
 */
using SQLite;

using System.Collections.Generic;

using System.Linq;


namespace ZalvoTra.DAL
{
    public class ConfigObservacionesDAO
    {
        private SQLiteConnection conn;
        private object locker;
        public ConfigObservacionesDAO()
        {
            var zalvoTraDatabaseInstance = SNMobileDatabase.getInstance(1);
            conn = zalvoTraDatabaseInstance.getConnection();
            locker = zalvoTraDatabaseInstance.getLocker();
        }
        public List<ConfigVisualizacionObservaciones> get()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionObservaciones>().ToList();
            }
        }
        /// <summary>
        /// Returns the first row whose Nivel matches, or null when none does.
        /// </summary>
        public ConfigVisualizacionObservaciones get(int nivel)
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionObservaciones>().Where(i => i.Nivel == nivel).FirstOrDefault();
            }
        }

        /// <summary>
        /// Overwrites a row with the same primary key instead of failing, and returns the affected
        /// row count.
        /// </summary>
        public int insert(ConfigVisualizacionObservaciones item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Returns false when the table was already empty, since nothing was deleted.
        /// </summary>
        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ConfigVisualizacionObservaciones>() > 0) return true;
                else return false;
            }
        }
    }
}
