/*
 * Reads and replaces Resumen rows through the shared connection. Every call holds the common lock,
 * so it never runs alongside another DAO's statement.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class ResumenDAO
    {
        SQLiteConnection conn;
        object locker;

        public ResumenDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }
        public List<Resumen> get()
        {
            lock (locker)
            {
                return conn.Table<Resumen>().ToList();
            }
        }
        /**
         * Obtiene Resumen del alumno
         */
        public Resumen getByIdAlumno(int idAlumno)
        {
            lock (locker)
            {
                // Returns the first row for the student, or null if there is none. No ORDER BY
                // picks among duplicates.
                return conn.Table<Resumen>().Where(i => i.IdAlumno == idAlumno).FirstOrDefault();
            }
        }
        public int insert(Resumen item)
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
                // An empty table returns false even though nothing went wrong.
                int resp = conn.DeleteAll<Resumen>();
                if (resp > 0)
                {
                    return true;
                }
                return false;

            }
        }
    }
}
