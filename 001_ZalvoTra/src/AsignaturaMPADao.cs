/*
 * Reads and writes subject rows on the shared SQLite connection from
 * SNMobileDatabase.getInstance(1). Every operation holds that database's locker, so these calls
 * run one at a time with any other code that takes the same lock.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
	public class AsignaturaMPADao
	{
        private SQLiteConnection conn;
        private object locker;

        public AsignaturaMPADao()
		{
            SNMobileDatabase snDatabase = SNMobileDatabase.getInstance(1);
            conn = snDatabase.getConnection();
            locker = snDatabase.getLocker();
        }

        public int insert(AsignaturaMPA asignaturaMPA)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(asignaturaMPA);
            }
        }

        /// <summary>
        /// Returns true only when at least one row was removed, so an already empty table gives
        /// false; rows for every student are deleted.
        /// </summary>
        public bool deleteAll()
        {
            lock (locker)
            {
                int registros = conn.DeleteAll<AsignaturaMPA>();
                if (registros > 0)
                    return true;
                return false;
            }
        }

        public List<AsignaturaMPA> getAll()
        {
            lock(locker)
            {
                return conn.Table<AsignaturaMPA>().ToList();
            }
        }

        public AsignaturaMPA GetAsignatura(int id)
        {
            lock (locker)
            {
                // Filters by Id alone, not by student, and returns null when no row matches.
                return conn.Table<AsignaturaMPA>().Where(a => a.Id == id).FirstOrDefault();
            }
        }

        public List<AsignaturaMPA> GetAsignaturas(string idAlumno)
        {
            lock(locker)
            {
                // OrdenGeneral is a string, so the sort is textual: "10" comes before "9".
                return conn.Table<AsignaturaMPA>().Where(a => a.IdAlumno == idAlumno).OrderBy(a => a.OrdenGeneral).ToList();
            }
        }
    }
}
