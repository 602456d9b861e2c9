/*
 * Reads and replaces the teacher visibility settings, keyed by Nivel. It uses the shared
 * connection and its lock, so its calls run one at a time with the other DAOs.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class ConfigProfesoresDAO
    {
        SQLiteConnection conn;
        object locker;

        public ConfigProfesoresDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }
        public List<ConfigVisualizacionProfesores> get()
        {
            lock (locker)
            {

                return conn.Table<ConfigVisualizacionProfesores>().ToList();
            }
        }
        public ConfigVisualizacionProfesores get(int nivel)
        {
            lock (locker)
            {
                // Returns null when no setting exists for the nivel. It returns the first match in
                // unspecified order when several rows share it.
                return conn.Table<ConfigVisualizacionProfesores>().Where(i => i.Nivel == nivel).FirstOrDefault();
            }
        }
        public int insert(ConfigVisualizacionProfesores item)
        {
            lock (locker)
            {
                // Replaces any row with the same primary key and returns the affected-row count.
                return conn.InsertOrReplace(item);
            }
        }
        public bool deleteAll()
        {
            lock (locker)
            {
                int resp = conn.DeleteAll<ConfigVisualizacionProfesores>();
                if (resp > 0)
                {
                    return true;
                }
                return false;

            }
        }
    }
}
