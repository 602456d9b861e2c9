/*
 * Stores, reads and clears Castigos rows on the shared SQLite connection. Each method takes the
 * lock, runs one statement and returns its result, and queries are turned into lists before the
 * lock is released.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    /// <summary>
    /// Data access for Castigos rows. Every call runs under the locker shared through
    /// SNMobileDatabase, so it is serialized with the other DAOs that use the same connection.
    /// </summary>
    public class CastigosDAO
    {
        SQLiteConnection conn;
        object locker;

        public CastigosDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        public int insert(Castigos castigos)
        {
            lock (locker)
            {
                // InsertOrReplace overwrites any row with the same primary key, so inserting a
                // record again updates it instead of duplicating it. The return value is the
                // affected-row count.
                return conn.InsertOrReplace(castigos);
            }
        }
        public bool deleteAll()
        {
            lock (locker)
            {
                int resp = conn.DeleteAll<Castigos>();
                // Returns true only if at least one row was removed, so an already empty table
                // also gives false.
                if (resp > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public List<Castigos> getXIdalumno(int idalumno)
        {
            lock (locker)
            {
                // The Where becomes SQL, but items is typed IEnumerable, so the OrderByDescending
                // below sorts in memory, newest Fecha first. ToList runs the query while the lock
                // is still held.
                IEnumerable<Castigos> items = conn.Table<Castigos>().Where(i => i.IdAlumno == idalumno);
                return items.OrderByDescending(i => i.Fecha).ToList();
            }
        }
        public List<Castigos> getAll(){
            lock (locker)
            {
                IEnumerable<Castigos> items = conn.Table<Castigos>();
                return items.ToList();
            }
        }
        public bool deleteXIdalumno(int id)
        {
            lock (locker)
            {
                int resp = conn.Execute("DELETE FROM Castigos WHERE idalumno = ?", id);
                if (resp > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public Castigos getCastigosXid(int id)
        {
            lock (locker)
            {
                // Get looks up by primary key and throws when no row matches, rather than
                // returning null.
                return conn.Get<Castigos>(id);
            }
        }
    }
}
