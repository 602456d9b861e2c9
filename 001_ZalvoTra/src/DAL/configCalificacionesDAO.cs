/*
 * Reads, replaces and clears ConfigVisualizacionCalificaciones rows by Nivel under the database
 * lock. getPromedio reads one period column from CalificacionesRow.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
	public class ConfigCalificacionesDAO
	{
        private SQLiteConnection conn;
        private object locker;

        public ConfigCalificacionesDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }


        public ConfigVisualizacionCalificaciones getByNivel(int nivel)
        {
            lock (locker)
            {
                // Returns the first row for this Nivel, or null when there is none.
                return (from i in conn.Table<ConfigVisualizacionCalificaciones>() where i.Nivel == nivel  select i).FirstOrDefault();
            }
        }

        public List<ConfigVisualizacionCalificaciones> get()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionCalificaciones>().ToList();
            }
        }

        public int insert(ConfigVisualizacionCalificaciones item)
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
                if (conn.DeleteAll<ConfigVisualizacionCalificaciones>() > 0) return true;
                else return false;
            }
        }

        public List<CalificacionesRow> getPromedio(int nivel, int periodo, int idasignatura)
        {
            // The selected column name is built from periodo. For example, periodo 3, idasignatura
            // 7 and nivel 2 give "select p3 from CalificacionesRow where periodo = 3 and
            // idasignatura = 7 and Nivel = 2". Only that column is read, so every other property
            // of the returned rows keeps its default value.
            string q1 = " select p" + periodo + " from  CalificacionesRow where periodo = "+periodo+" and idasignatura = "+ idasignatura +" and Nivel = "+ nivel +";";

            lock (locker)
            {
                return conn.Query<CalificacionesRow>(q1);
            }
        }
	}
}
