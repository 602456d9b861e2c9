/*
 * Manages EncabezadoConducta rows: replace-style insert, full clear, lookup by IdAlumno, full
 * listing, and deletion of a single row by primary key. Each operation holds the database lock.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class EncabezadoConductaDAO
    {
        private SQLiteConnection conn;
        private object locker;

        public EncabezadoConductaDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public int insert(EncabezadoConducta encabezado)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(encabezado);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<EncabezadoConducta>() > 0) return true;
                else return false;
            }
        }

        public EncabezadoConducta getXIdalumno(int idalumno)
        {
            // Only builds the deferred query. Nothing reaches the database until FirstOrDefault
            // runs inside the lock below, and the result is null when the alumno has no row.
            var encabezado = from v in conn.Table<EncabezadoConducta>() where v.IdAlumno == idalumno  select v;
            lock (locker)
            {
                return encabezado.FirstOrDefault();
            }         
        }

        public List<EncabezadoConducta> getAll()
        {
            lock (locker)
            {
                return conn.Table<EncabezadoConducta>().ToList();
            }
        }

        public bool deleteXIdalumno(int id)
        {
            lock (locker)
            {
                // Delete<T>(id) matches id against the table's primary key column, so it removes
                // at most one row and returns true only if that row existed.
                if (conn.Delete<EncabezadoConducta>(id) > 0) return true;
                else return false;
            }
        }

    }
}
