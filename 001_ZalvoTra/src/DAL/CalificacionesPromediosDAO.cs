/*
 * Stores average rows per student and grade type in CalificacionesPromedios2. The table is emptied
 * with deleteAll, refilled with insert, and read back with getPromedio, which returns the first
 * match or null.
 */
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    /// <summary>
    /// Data access for the averages of each student and grade type.
    /// </summary>
    public class CalificacionesPromediosDAO
    {
        SQLiteConnection conn;
        object locker;

        public CalificacionesPromediosDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        public int deleteAll()
        {
            lock (locker)
            {
                return conn.DeleteAll<CalificacionesPromedios2>();
            }
        }

        public int insert(CalificacionesPromedios2 promedios)
        {
            lock (locker)
            {
                // Plain Insert does not replace; without deleteAll first, getPromedio may meet an
                // older row for the same student and type.
                return conn.Insert(promedios);
            }
        }

        public CalificacionesPromedios2 getPromedio(int idAlumno, string tipoCalificacion)
        {
            lock (locker)
            {
                return conn.Table<CalificacionesPromedios2>().Where(i => i.IdAlumno == idAlumno && i.TipoCalificacion == tipoCalificacion).FirstOrDefault();
            }
        }
    }
}
