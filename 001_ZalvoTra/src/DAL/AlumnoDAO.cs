/*
 * Reads and writes Alumno rows in the account (CUENTA) SQLite database. Every operation runs under
 * the locker that comes from the same database instance as the connection.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.NL;
using ZalvoTra.DAL;

namespace ZalvoTra.DAL
{
    public class AlumnoDAO
    {

        private SQLiteConnection conn;
        private Object locker;

        public AlumnoDAO()
        {            
            // The connection and locker are taken from one instance, and they must be used
            // together.
            var connection = SNMobileDatabase.getInstance((int)DbTipo.CUENTA);
            conn = connection.getConnection();
            locker = connection.getLocker();
        }

        public List<Alumno> get()
        {
            List<Alumno> tmp;
            lock (locker)
            {
                tmp = conn.Table<Alumno>().ToList();
            }

            // Callers always get a list, and it is empty when the query yields null.
            if (tmp != null)
                return tmp;
            return new List<Alumno>();
        }

        public Alumno getById(int id)
        {
            lock (locker)
            {
                return conn.Table<Alumno>().Where(i => i.Id == id).FirstOrDefault();
            }
        }

        public int insert(Alumno item)
        {
            lock (locker)
            {
                // An existing row with the same primary key is replaced instead of duplicated.
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // An already empty table returns false.
                if (conn.DeleteAll<Alumno>() > 0)
                    return true;
                return false;
            }
        }

        public bool deleteAlumno(Alumno alumno)
        {
            lock (locker)
            {
                return conn.Delete(alumno) > 0;
            }
        }

		public bool updateAlumno(Alumno alumno)
		{
			lock (locker)
			{
                return conn.Update(alumno) > 0;
			}
		}

        public Alumno getAlumno(int idalumno)
        {
            lock (locker)
            {
                // Unlike getById, which returns null, Get throws when no row has that key.
                return conn.Get<Alumno>(idalumno);
            }
        }

    }
}
