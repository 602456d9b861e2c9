/*
 * Keeps Condicionalidad rows on the connection and lock shared through SNMobileDatabase, so its
 * calls are serialized with the other DAOs that use them. Its methods upsert, list everything or
 * by student, delete everything or by student, and fetch one row by key. Lists are built inside
 * the lock.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class CondicionalidadDAO
    {
        SQLiteConnection conn;
        object locker;

        public CondicionalidadDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        public int insert(Condicionalidad condicionalidad)
        {
            lock (locker)
            {
                // A row with the same primary key is replaced rather than duplicated. The result
                // is the affected-row count.
                return conn.InsertOrReplace(condicionalidad);
            }
        }
        public bool deleteAll()
        {
            lock (locker)
            {
                int resp = conn.DeleteAll<Condicionalidad>();
                if (resp > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public List<Condicionalidad> getXIdalumno(int idalumno)
        {
            lock (locker)
            {
                // The filter on IdAlumno runs in SQL. There is no ordering, so rows come back in
                // whatever order SQLite returns them.
                IEnumerable<Condicionalidad> items = conn.Table<Condicionalidad>().Where(i => i.IdAlumno == idalumno);
                return items.ToList();
            }
        }
        public List<Condicionalidad> getAll()
        {
            lock (locker)
            {
                IEnumerable<Condicionalidad> items = conn.Table<Condicionalidad>();
                return items.ToList();
            }
        }
        public bool deleteXIdalumno(int id)
        {
            lock (locker)
            {
                int resp = conn.Execute("DELETE FROM Condicionalidad WHERE idalumno = ?", id);
                // Execute returns the number of deleted rows, so a student with no rows gives
                // false.
                if (resp > 0)
                {
                    return true;
                }
                return false;
            }
        }
        public Condicionalidad getCondicionalidadXid(int id)
        {
            lock (locker)
            {
                // Get throws when the key is absent, unlike the FirstOrDefault lookups elsewhere.
                return conn.Get<Condicionalidad>(id);
            }
        }
    }
}
