/*
 * Holds three local tables for the observations section: ObservacionPj per student and period,
 * Observacion rows per subject, and Meta rows. All three are emptied together by deleteAll and
 * refilled one row at a time with the insert methods. Reads filter by student and period, and the
 * single-row lookups return null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    /// <summary>
    /// Data access for the observations of the head teacher and of each subject, and the goals.
    /// </summary>
    public class ObservacionesDAO
    {
        SQLiteConnection conn;
        object locker;

        public ObservacionesDAO()
        {
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        public void deleteAll()
        {
            lock (locker)
            {
                // The three tables are emptied under one lock hold, in this order, as separate
                // statements rather than one transaction.
                conn.DeleteAll<ObservacionPj>();
                conn.DeleteAll<Observacion>();
                conn.DeleteAll<Meta>();
            }
        }

        public int insertObservacionPj(ObservacionPj observacion)
        {
            lock (locker)
            {
                // Plain Insert: nothing is replaced, so deleteAll is what removes rows from an
                // earlier load.
                return conn.Insert(observacion);
            }
        }

        public int insertObservacion(Observacion observacion)
        {
            lock (locker)
            {
                return conn.Insert(observacion);
            }
        }

        public int insertMeta(Meta meta)
        {
            lock (locker)
            {
                return conn.Insert(meta);
            }
        }

        public List<Observacion> getObservaciones(int idAlumno, int idPeriodo)
        {
            lock (locker)
            {
                // Sorted ascending by OrdenGeneralAsig; an empty list when nothing matches.
                return conn.Table<Observacion>().Where(i => i.IdAlumno == idAlumno && i.Periodo == idPeriodo).OrderBy(i => i.OrdenGeneralAsig).ToList();
            }
        }

        public ObservacionPj getObservacionPj(int idAlumno, int idPeriodo)
        {
            lock (locker)
            {
                return conn.Table<ObservacionPj>().Where(i => i.IdAlumno == idAlumno && i.Periodo == idPeriodo).FirstOrDefault();
            }
        }

        public Observacion getObservacion(int idObservacion, int idAlumno, int idPeriodo, string nombreInternoAsig)
        {
            lock (locker)
            {
                // Matches on the observation id together with student, period and the subject's
                // internal name.
                return conn.Table<Observacion>().Where(i => i.IdObservacion == idObservacion && i.IdAlumno == idAlumno && i.Periodo == idPeriodo && i.NombreInternoAsig == nombreInternoAsig).FirstOrDefault();
            }
        }

        public Meta getMeta(string nombreAsignatura, int idAlumno, int idPeriodo)
        {
            lock (locker)
            {
                // The subject is matched by NombreInternoAsig, the same internal name that
                // Observacion rows carry.
                return conn.Table<Meta>().Where(i => i.NombreInternoAsig == nombreAsignatura && i.IdAlumno == idAlumno && i.Periodo == idPeriodo).FirstOrDefault();
            }
        }
    }
}
