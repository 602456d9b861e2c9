/*
 * Reads and writes agenda events, per-grade display configs and calendars in the app's local
 * SQLite database. Every instance takes its connection and lock object from
 * SNMobileDatabase.getInstance(1), and the write methods and several reads run inside that lock.
 * Failures in the two event-list queries are caught and return null. The other methods let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
	public class AgendaDao
	{

		SQLiteConnection conn;
		object locker;
		/// <summary>
		/// Every instance uses the same connection and lock from SNMobileDatabase, so creating one
		/// per call, as the controller does, is cheap.
		/// </summary>
		public AgendaDao()
		{
			SNMobileDatabase db = SNMobileDatabase.getInstance(1);
			conn = db.getConnection();
			locker = db.getLocker();
		}

        /// <summary>
        /// Uses plain Insert, so a row whose IdAlumnoIdEvento already exists throws; it relies on
        /// updateAgenda clearing the table first.
        /// </summary>
        public int insertEvento(EventoAgenda item)
        {
            lock (locker)
            {
                return (conn.Insert(item));
            }
        }

        /// <summary>
        /// Uses InsertOrReplace, so a calendar with the same primary key overwrites the stored one.
        /// </summary>
        public int insertCalendario(Calendario item)
        {
            lock (locker)
            {
                return (conn.InsertOrReplace(item));
            }
        }

        public List<EventoAgenda> getEventos()
        {
            try
            {
                
                // The inner joins drop events whose student is not stored or whose grade has no
                // config row; only grades with publicar=1 remain.
                String sql = "select ea.* "+
            "from EventoAgenda ea "+
            "inner join Alumno a "+
            "on ea.IdAlumno=a.Id "+
            "inner join ConfigVisualizacionAgenda config "+
            "on a.NivelNumero=config.Nivel "+
            "where config.publicar=1;";
                lock (locker)
                {
                    return (conn.Query<EventoAgenda>(sql));
                }
            }
            catch (Exception ex)
            { }
            return null;
        }

        public List<EventoAgenda> getEventos(int idAlumno)
        {
            try
            {
                // Results are sorted by Fecha in descending order, latest event first.
                return conn.Table<EventoAgenda>().Where(i => i.IdAlumno == idAlumno).OrderByDescending(i => i.Fecha).ToList();
            }
            catch (Exception ex)
            { }
            return null;
        }

        public EventoAgenda getEvento(int idEvento)
        {
            lock (locker)
            {
                return (conn.Table<EventoAgenda>().Where(i => i.IdEvento.Equals(idEvento)).FirstOrDefault());
            }
        }

        public EventoAgenda getEvento(int idEvento, int idAlumno)
        {
            lock (locker)
            {
                return (conn.Table<EventoAgenda>().Where(i => i.IdEvento.Equals(idEvento) && i.IdAlumno.Equals(idAlumno)).FirstOrDefault());
            }
        }

        public int setSeleccionarEvento(EventoAgenda eventoAgenda)
        {
            lock (locker)
            {
                return (conn.InsertOrReplace(eventoAgenda));
            }
        }

        /// <summary>
        /// Returns true only when at least one row was removed, so an already empty table also
        /// gives false.
        /// </summary>
        public bool deleteAll()
        {
            lock (locker)
            {
                int r = conn.DeleteAll<EventoAgenda>();
                if (r > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public List<Calendario> get()
        {
            lock (locker)
            {
                return (conn.Table<Calendario>().OrderBy(i => i.idalumno).ToList());
            }
        }

        /// <summary>
        /// Follows the same true/false rule as deleteAll, applied to the Calendario table through
        /// raw SQL.
        /// </summary>
        public bool deleteAllCalendarios()
        {
            lock (locker)
            {
                String sql = "DELETE FROM Calendario";
                int r = conn.Execute(sql);
                if (r > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public int insertConfig(ConfigVisualizacionAgenda item)
        {
            lock (locker)
            {
                return (conn.InsertOrReplace(item));
            }
        }

        public List<ConfigVisualizacionAgenda> getConfigs()
        {
            return (conn.Table<ConfigVisualizacionAgenda>().ToList());
        }

        /// <summary>
        /// FirstOrDefault gives null when no config has this Nivel.
        /// </summary>
        public ConfigVisualizacionAgenda getConfig(int nivel)
        {
            return (conn.Table<ConfigVisualizacionAgenda>().Where(i => i.Nivel.Equals(nivel)).FirstOrDefault());
        }

        public bool deleteAllConfigs()
        {
            lock (locker)
            {
                int r = conn.DeleteAll<ConfigVisualizacionAgenda>();
                if (r > 0)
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
