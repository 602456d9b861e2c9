/*
 * Appends, lists and clears Estadistica rows under the shared lock, so its calls are serialized
 * with the other DAOs on the same connection.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class EstadisticaDAO
    {
        SQLiteConnection conn;
        object locker;

        public EstadisticaDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }
        public int insert(Estadistica item)
        {
            lock (locker)
            {
                // Uses plain Insert, not InsertOrReplace, so each call adds a row instead of
                // updating one with the same key.
                return conn.Insert(item);
            }
        }
        public List<Estadistica> getAll()
        {
            lock (locker)
            {
                return conn.Table<Estadistica>().ToList();
            }
        }
        public bool deleteAll()
        {
            lock (locker)
            {
                int resp = conn.DeleteAll<Estadistica>();
                if (resp > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
