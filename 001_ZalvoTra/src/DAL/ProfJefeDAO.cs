/*
 * Reads, replaces and clears ProfJefe rows under the database lock, and can look up the row for a
 * given Curso.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class ProfJefeDAO
	{
          private SQLiteConnection conn;
        private object locker;

        public ProfJefeDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public List<ProfJefe> get()
        {
            lock (locker)
            {
                return conn.Table<ProfJefe>().ToList();
            }
        }

        public ProfJefe getByCurso(string curso)
        {
            lock (locker)
            {
                // Builds a deferred query; Count() and FirstOrDefault() each send their own
                // statement, both inside the lock. The result is the first matching row, or null
                // when no row has this Curso.
                var cuentas = conn.Table<ProfJefe>().Where(i=>i.Curso==curso);
                if (cuentas.Count() > 0) return cuentas.FirstOrDefault();
                else return null;
            }
        }

        public int insert(ProfJefe item)
        {
            lock (locker)
            {
                // Overwrites any existing row with the same primary key and returns the affected
                // row count.
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ProfJefe>() > 0) return true;
                else return false;
            }
        }
	}
}
