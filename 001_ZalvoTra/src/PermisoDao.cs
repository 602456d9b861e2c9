/*
 * Reads and writes Permiso rows through a SQLite connection and lock object shared via
 * SNMobileDatabase. Every method takes that lock before touching the connection, so these calls
 * run one at a time with any other code holding the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class PermisoDao
    {
        private SQLiteConnection conn;
        private Object locker;
        public PermisoDao()
        {
            var adapter = SNMobileDatabase.getInstance(1);
            conn = adapter.getConnection();
            locker = adapter.getLocker();
        }
        /// <summary>
        /// Any exception yields null instead of a list, so callers must handle null as well as an
        /// empty list.
        /// </summary>
        public List<Permiso> getAll()
        {
            try
            {
                lock (locker)
                {
                    return conn.Table<Permiso>().ToList();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Permiso GetPermisoByNombre(string nombre)
        {
            try
            {
                lock (locker)
                {
                    // FirstOrDefault also gives null when no Clave matches, so a miss and a
                    // failure look the same to callers.
                    return conn.Table<Permiso>().Where(i => i.Clave == nombre).FirstOrDefault();
                }
            }
            catch (Exception)
            {
                return null;
            } 
        }

        public int insert(Permiso item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Returns true only if at least one row was deleted, so clearing an empty table reports
        /// false. Exceptions here are not caught.
        /// </summary>
        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Permiso>() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }
}
