/*
 * Reads and writes period rows through the connection and locker from
 * SNMobileDatabase.getInstance(1), holding the lock for every operation.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
    public class PeriodoMPADao
    {
        SQLiteConnection conn;
        private object locker;

        public PeriodoMPADao()
        {
            SNMobileDatabase snDatabase = SNMobileDatabase.getInstance(1);
            conn = snDatabase.getConnection();
            locker = snDatabase.getLocker();
        }

        public int insert(PeriodoMPA periodoMPA)
        {
            lock(locker)
            {
                return conn.InsertOrReplace(periodoMPA);
            }
        }

        public bool deleteAll()
        {
            lock(locker)
            {
                // Returns true only when rows were removed; the table is emptied for all students.
                int registros = conn.DeleteAll<PeriodoMPA>();
                if (registros > 0)
                    return true;
                return false;
            }
        }

        public List<PeriodoMPA> getAll()
        {
            lock(locker)
            {
                return conn.Table<PeriodoMPA>().ToList();
            }
        }

        public PeriodoMPA GetPeriodo(int numero)
        {
            lock(locker)
            {
                // Not filtered by student; returns null when no period has this Numero.
                return conn.Table<PeriodoMPA>().Where(p => p.Numero == numero).FirstOrDefault();
            }
        }

        public List<PeriodoMPA> GetPeriodos(string idAlumno)
        {
            lock(locker)
            {
                // Orden is an integer, so the ordering is numeric, unlike the textual OrdenGeneral
                // sort for subjects.
                return conn.Table<PeriodoMPA>().Where(p => p.IdAlumno == idAlumno).OrderBy(p => p.Orden).ToList();
            }
        }
    }
}
