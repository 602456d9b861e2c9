/*
 * Keeps the grades section's local tables: CalificacionesRow per student, period, grade type and
 * subject, Subasignatura rows for the parts of a subject, and CalificacionesUltimoAcceso marks of
 * when a grade was last seen. A period's rows are cleared together by deleteByPeriodo and added
 * one by one with insert and insertSubasignatura. Single rows are refreshed with
 * insertOrReplaceCalificacionesRow. Lookups take the student and period plus narrower keys and
 * return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    /// <summary>
    /// Data access for the grade rows, sub-subjects and last-seen marks of the grades section.
    /// Every call runs under the locker shared through SNMobileDatabase.
    /// </summary>
    public class CalificacionesDao
    {
        SQLiteConnection conn;
        object locker;

        public CalificacionesDao()
        {
            // 1 is DbTipo.CUENTA, the session's own account database.
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        /// <summary>
        /// Clears the grades and sub-subjects of one period, for every student.
        /// </summary>
        public void deleteByPeriodo(int periodo)
        {
            lock (locker)
            {
                // Both deletes run under one lock hold, so callers of the same locker see both
                // tables cleared or neither. They are two separate statements, not one
                // transaction.
                conn.Execute("DELETE FROM CalificacionesRow WHERE Periodo = ?", periodo);
                conn.Execute("DELETE FROM Subasignatura WHERE Periodo = ?", periodo);
            }
        }

        public int insert(CalificacionesRow row)
        {
            lock (locker)
            {
                // Plain Insert keeps any earlier row for the same student, period, type and
                // subject; insertOrReplaceCalificacionesRow is the variant that removes it first.
                return conn.Insert(row);
            }
        }

        public int insertSubasignatura(Subasignatura subasignatura)
        {
            lock (locker)
            {
                return conn.Insert(subasignatura);
            }
        }

        public List<CalificacionesRow> getCalificaciones(int idAlumno, int periodo)
        {
            lock (locker)
            {
                return conn.Table<CalificacionesRow>().Where(i => i.IdAlumno == idAlumno && i.Periodo == periodo).ToList();
            }
        }

        public Subasignatura getSubasignatura(int idAlumno, int periodo, string tipoCalificacion, int idAsignatura, int columna)
        {
            lock (locker)
            {
                // Finds a sub-subject by its parent subject and column position.
                return conn.Table<Subasignatura>().Where(i => i.IdAlumno == idAlumno && i.Periodo == periodo && i.TipoCalificacion == tipoCalificacion && i.IdAsignatura == idAsignatura && i.Columna == columna).FirstOrDefault();
            }
        }

        public Subasignatura getSubasignatura(int idAlumno, int periodo, string tipoCalificacion, int idSubasignatura)
        {
            lock (locker)
            {
                // Same lookup, but by the sub-subject's own Id instead of subject and column.
                return conn.Table<Subasignatura>().Where(i => i.IdAlumno == idAlumno && i.Periodo == periodo && i.TipoCalificacion == tipoCalificacion && i.Id == idSubasignatura).FirstOrDefault();
            }
        }

        public CalificacionesRow getCalificacion(int idAlumno, int periodo, string tipoCalificacion, int idAsignatura)
        {
            lock (locker)
            {
                return conn.Table<CalificacionesRow>().Where(i => i.IdAlumno == idAlumno && i.Periodo == periodo && i.TipoCalificacion == tipoCalificacion && i.IdAsignatura == idAsignatura).FirstOrDefault();
            }
        }

        /// <summary>
        /// Keeps one mark per student, subject, period and grade type: the old one is replaced.
        /// </summary>
        public void updateSeenAt(CalificacionesUltimoAcceso row)
        {
            lock (locker)
            {
                // Delete and insert commit together: if the insert throws, the transaction rolls
                // back and the previous mark stays. Example: a new mark for student 5, subject 12,
                // period 2 first removes every stored mark with those keys and type, however many
                // there are, then adds the new one.
                conn.RunInTransaction(() =>
                {
                    conn.Execute("DELETE FROM CalificacionesUltimoAcceso WHERE IdAlumno = ? AND IdAsignatura = ? AND Periodo = ? AND TipoCalificacion = ?", row.IdAlumno, row.IdAsignatura, row.Periodo, row.TipoCalificacion);
                    conn.Insert(row);
                });
            }
        }

        public CalificacionesUltimoAcceso getLastSeen(int idAlumno, int idAsignatura, int periodo, string tipoCalificacion)
        {
            lock (locker)
            {
                // Null when no mark is stored for these four keys.
                return conn.Table<CalificacionesUltimoAcceso>().Where(i => i.IdAlumno == idAlumno && i.IdAsignatura == idAsignatura && i.Periodo == periodo && i.TipoCalificacion == tipoCalificacion).FirstOrDefault();
            }
        }

        /// <summary>
        /// The row of the same student, period, grade type and subject is replaced.
        /// </summary>
        public void insertOrReplaceCalificacionesRow(CalificacionesRow row)
        {
            lock (locker)
            {
                conn.RunInTransaction(() =>
                {
                    // Same delete-then-insert pattern as updateSeenAt, keyed on IdAlumno, Periodo,
                    // TipoCalificacion and IdAsignatura; the row's other columns play no part in
                    // the match.
                    conn.Execute("DELETE FROM CalificacionesRow WHERE IdAlumno = ? AND Periodo = ? AND TipoCalificacion = ? AND IdAsignatura = ?", row.IdAlumno, row.Periodo, row.TipoCalificacion, row.IdAsignatura);
                    conn.Insert(row);
                });
            }
        }
    }
}
