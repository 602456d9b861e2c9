/*
 * Reads, replaces and clears ConfigVisualizacionConducta rows: it lists all of them or fetches the
 * row for a given Nivel or IdAlumno. Each connection call is made under the database lock.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class ConfigConductaDAO
	{
        private SQLiteConnection conn;
        private object locker;

        public ConfigConductaDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public List<ConfigVisualizacionConducta> getAll()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionConducta>().ToList();
            }
        }

        public int insert(ConfigVisualizacionConducta item)
        {
            lock (locker)
            {
                // InsertOrReplace overwrites a row with the same primary key and returns the
                // affected row count.
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ConfigVisualizacionConducta>() > 0) return true;
                else return false;
            }
        }

        public ConfigVisualizacionConducta getXnivel(int nivel)
        {
            lock (locker)
            {
                // Returns the first row whose Nivel matches, or null; any further matches are
                // ignored.
                var _tabla = (from i in conn.Table<ConfigVisualizacionConducta>() where i.Nivel == nivel select i).FirstOrDefault();
                return _tabla;
            }
        }

        public ConfigVisualizacionConducta getXidalumno(int idalumno)
        {
            lock (locker)
            {
                // Performs the same lookup as getXnivel but on IdAlumno, returning null when the
                // alumno has no row.
                var _tabla = (from i in conn.Table<ConfigVisualizacionConducta>() where i.IdAlumno == idalumno select i).FirstOrDefault();
                return _tabla;
            }
        }

	}

    
}
