/*
 * Gives access to RelFam rows under the database lock: the first row, a row by primary key, a
 * replace-style insert and a full clear.
 */
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class RelFamDAO
	{
         private SQLiteConnection conn;
        private object locker;

        public RelFamDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public RelFam get()
        {
            lock (locker)
            {
                // Returns null when the table is empty. With no ordering applied, which row comes
                // first is not fixed.
                return conn.Table<RelFam>().FirstOrDefault();

            }
        }

        public int insert(RelFam item)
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
                if (conn.DeleteAll<RelFam>() > 0) return true;
                else return false;
            }
        }

        public RelFam get(int idrelfam)
        {
            lock (locker)
            {
                // Unlike get(), Get<T> throws when no row has this primary key instead of
                // returning null.
                return conn.Get<RelFam>(idrelfam);
            }
        }
	}
}
