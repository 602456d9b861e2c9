/*
 * Reads Periodo rows, either all of them or those for one IdNivel ordered by Numero. Upsert stores
 * a row after deleting any existing rows with the same Numero and IdNivel pair.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class PeriodoDAO
	{
        private SQLiteConnection conn;
        private object locker;

        public PeriodoDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public List<Periodo> get()
        {
            lock (locker)
            {
                return conn.Table<Periodo>().ToList();
            }
        }


        public List<Periodo> getByNivel(int nivel)
        {
            List<Periodo> query;
            lock (locker)
            {
                query = (from i in conn.Table<Periodo>() where (i.IdNivel == nivel)  select i).ToList();
            }

            // Orders by Numero in memory on the fetched list, outside the lock.
            query = (from i in query orderby i.Numero select i).ToList();


            return query;
        }


        public int Upsert(Periodo item)
        {
            string q = "SELECT COUNT(*) FROM Periodo WHERE Numero = " + item.Numero + " AND IdNivel = " + item.IdNivel;

            string q2 = "DELETE FROM Periodo WHERE Numero = " + item.Numero + " AND IdNivel = " + item.IdNivel;

            int r;
            // Count, delete and insert share one lock, so no other caller using the lock can run
            // between them. Example: with Numero 2 and IdNivel 5 already stored, the count is 1,
            // the old row is deleted, the new one is inserted, and Insert's row count of 1 is
            // returned.
            lock (locker)
            {
                if (conn.ExecuteScalar<int>(q) > 0)
                {
                    conn.Execute(q2);
                }

                r = conn.Insert(item);

            }
             
            return r;
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Periodo>() > 0) return true;
                else return false;
            }
        }

      
    }
}
