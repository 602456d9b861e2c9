/*
 * Reads, replaces and clears rows of the Colegio table. It uses the connection and lock object
 * taken from SNMobileDatabase.getInstance(1), and every call runs inside that lock.
 */
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class ColegioDAO
	{
        private SQLiteConnection conn;      
      private object locker;

      public ColegioDAO()
        {
            
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();



        }

        public Colegio get()
        {
            lock (locker)
            {

                // Loads every row and then takes the first, so an empty table yields null.
                return conn.Table<Colegio>().ToList().FirstOrDefault();
               
            }
        }

        public int insert(Colegio item)
        {
            lock (locker) {
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker) {
                if(conn.DeleteAll<Colegio>()>0)return true;
                else return false;
            }
        }

	}
}
