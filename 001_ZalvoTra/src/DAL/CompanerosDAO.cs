/*
 * Reads classmates from the Companeros table, either all of them or filtered by curso, nivel or
 * id, and can also write or clear rows. Each connection call is made while holding the database
 * lock. The read methods catch any exception and return null, so callers must tell a failed read
 * (null) from a read that found nothing (an empty list; for getById, null in both cases). insert
 * and deleteAll let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class CompanerosDAO
	{
         private SQLiteConnection conn;
        private object locker;

        public CompanerosDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public List<Companeros> get()
        {
            try
            {
                lock (locker)
                {
                    // This sort by AlumApPaterno runs in SQL, whereas getByCurso and getByNivel
                    // sort in memory.
                    return (from i in conn.Table<Companeros>() orderby i.AlumApPaterno  select i).ToList();
                }
            }
            catch (Exception)
            {

                return null;
            }

            
        }


        public List<Companeros> getByCurso(string curso)
        {
            try
            {
                List<Companeros> query;
                lock (locker)
                {
                    query = (from i in conn.Table<Companeros>() where (i.AlumCursoReal == curso) select i).ToList();
                }

                // Sorts the list that was already loaded, outside the lock, since this step no
                // longer touches the connection.
                query = (from i in query orderby i.AlumApPaterno select i).ToList();


                return query;
            }
            catch (Exception)
            {

                return null;
            }

            
        }


        public List<Companeros> getByNivel(int nivel)
        {
            try
            {
                List<Companeros> query;
                lock (locker)
                {
                    query = conn.Table<Companeros>().Where(i => (i.AlumNivelNumero == nivel)).ToList();
                }

                query = (from i in query orderby i.AlumApPaterno select i).ToList();


                return query;
            }
            catch (Exception)
            {

                return null;
            }

            
        }


        public Companeros getById(int id)
        {
            try
            {
                Companeros cuenta;
                lock (locker)
                {

                    // The query is deferred and only runs at FirstOrDefault, which is why that
                    // call also sits inside the lock.
                    var cuentas = from i in conn.Table<Companeros>() where (i.AlumId == id)  select i;

                    cuenta = cuentas.FirstOrDefault();


                }
                return cuenta;
            }
            catch (Exception)
            {

                return null;
            }


        }

        /// <summary>
        /// InsertOrReplace overwrites a row with the same primary key instead of failing, and
        /// returns the affected row count.
        /// </summary>
        public int insert(Companeros item)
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
                if (conn.DeleteAll<Companeros>() > 0) return true;
                else return false;
            }
        }
	}
}
