/*
 * Lists, appends and clears IdRelFamIdFamilia rows under the database lock. get and getAll perform
 * the same full-table read.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class IdRelFamIdFamiliaDAO
	{
        private SQLiteConnection conn;
        private object locker;

        public IdRelFamIdFamiliaDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public List<IdRelFamIdFamilia> get()
        {
            lock (locker)
            {
                return conn.Table<IdRelFamIdFamilia>().ToList();
            }
        }

        public int insert(IdRelFamIdFamilia item)
        {
            lock (locker)
            {
                // Uses plain Insert, unlike the other tables' InsertOrReplace: a row that collides
                // with an existing primary key or unique column raises an exception instead of
                // overwriting.
                return conn.Insert(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // Returns false when the table was already empty.
                if (conn.DeleteAll<IdRelFamIdFamilia>() > 0) return true;
                else return false;
            }
        }

        public List<IdRelFamIdFamilia> getAll()
        {
            lock (locker)
            {
                return conn.Table<IdRelFamIdFamilia>().ToList();
            }
        }
	}
}
