/*
 * Reads and replaces the communication visibility settings, one row per Nivel. Each call takes the
 * lock shared by all DAOs from SNMobileDatabase, so its access to the single connection is
 * serialized with theirs.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class ConfigComunicacionesDAO
    {
        SQLiteConnection conn;
        object locker;

        public ConfigComunicacionesDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }
        public List<ConfigVisualizacionComunicaciones> get()
        {
            lock (locker)
            {

                return conn.Table<ConfigVisualizacionComunicaciones>().ToList();
            }
        }
        public ConfigVisualizacionComunicaciones get(int nivel)
        {
            lock (locker)
            {
                // Gives null when no row has this nivel. If several rows share a nivel, there is
                // no ORDER BY, so which one comes back is not fixed.
                return conn.Table<ConfigVisualizacionComunicaciones>().Where(i => i.Nivel == nivel).FirstOrDefault();
            }
        }
        public int insert(ConfigVisualizacionComunicaciones item)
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
                int resp = conn.DeleteAll<ConfigVisualizacionComunicaciones>();
                // An already empty table also yields false, the same as a delete that removed
                // nothing.
                if (resp > 0)
                {
                    return true;
                }
                return false;

            }
        }
    }
}
