/*
 * Stores and queries learning-map rows through the connection and locker of the database chosen by
 * DbTipo.CUENTA, holding the lock for every call. Lookups are scoped to one student by IdAlumno,
 * and the children of a node are fetched by Padre in Orden order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
	public class MapaMPADao
	{
		SQLiteConnection conn;

        private object locker;
		
        public MapaMPADao()
		{
            SNMobileDatabase snDatabase = SNMobileDatabase.getInstance((int)DbTipo.CUENTA);
            conn = snDatabase.getConnection();
            locker = snDatabase.getLocker();
        }

        public int insert(MapaMPA mapaMPA)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(mapaMPA);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // Clears the rows of all students and returns true only if something was deleted.
                int registros = conn.DeleteAll<MapaMPA>();
                if (registros > 0)
                    return true;

                return false;
            }
        }

        public List<MapaMPA> getAll()
        {
            lock (locker)
            {
                return conn.Table<MapaMPA>().ToList();
            }
        }

        public MapaMPA GetMapa(string idAlumno, int id)
        {
            lock (locker)
            {
                // Single throws InvalidOperationException when no row matches the student and id,
                // unlike the FirstOrDefault lookups in the subject and period DAOs, which return
                // null.
                return conn.Table<MapaMPA>()
                       .Where(a => a.IdAlumno == idAlumno)
                       .Where(x => x.Id == id)
                       .Single();
            }
        }

        public List<MapaMPA> GetMapaByPadre(string idAlumno, int padre)
        {
            lock (locker)
            {
                return conn.Table<MapaMPA>()
                       .Where(a => a.IdAlumno == idAlumno)
                       .Where(x => x.Padre == padre)
                       .OrderBy(o => o.Orden)
                       .ToList();
            }
        }
    }
}
