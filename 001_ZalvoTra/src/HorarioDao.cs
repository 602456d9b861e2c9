/*
 * Stores and reads a student's timetable through one SQLite connection. It covers three kinds of
 * data: timetable entries (HorarioAlumno), per-level hour definitions (DefinicionHoraria) and
 * per-level display settings (ConfigVisualizacionHorario). The constructor takes the connection
 * and lock object from database instance 1, and every database call runs inside a lock on that
 * object, so calls from different threads do not overlap on the connection. The delete methods
 * empty a whole table, so a refresh means deleting and then inserting again. The two SQL queries
 * read both timetable tables together.
 */
using System;
using System.Collections.Generic;
using ZalvoTra.DAL;
using SQLite;
using System.Linq;

namespace ZalvoTra
{
	public class HorarioDao
	{
        private SQLiteConnection conn;
        private object locker;

        public HorarioDao()
        {
            SNMobileDatabase snmbdd = SNMobileDatabase.getInstance(1);
            conn = snmbdd.getConnection();
            locker = snmbdd.getLocker();
        }

		//----------------------------------- HORARIOS ----------------------------------- //

		public int InsertHorario(HorarioAlumno item)
		{
			lock (locker)
			{
				return conn.Insert(item);
            }
		}

        /// <summary>
        /// Returns rows for one student on one day. All of them share NumeroDia, so the result
        /// comes out ordered by NumeroHora; no match gives an empty list.
        /// </summary>
        public List<HorarioAlumno> GetHorarios(int idAlumno, int numeroDia)
        {
            lock (locker)
            {
                var horarios = conn.Table<HorarioAlumno>().Where(i => i.IdAlumno == idAlumno && i.NumeroDia == numeroDia).OrderBy(i => i.NumeroDia).OrderBy(i => i.NumeroHora);
                return horarios.ToList();
            }
        }

        /// <summary>
        /// FirstOrDefault returns null when no row has that Id, so callers must check for null.
        /// </summary>
        public HorarioAlumno GetHorario(int horarioId)
        {
            lock (locker)
            {
                return conn.Table<HorarioAlumno>().Where(i => i.Id == horarioId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Each timetable entry of the subject gets the start and end times of its hour slot, taken
        /// from the DefinicionHoraria row with the same hour number. Only rows whose definition
        /// belongs to idNivel come back, sorted by day and then hour.
        /// </summary>
        public List<HorarioAlumno> getHorarioAsignatura(int idAsignatura, int idAlumno, int idNivel)
        {
            string query = "SELECT h.*, dh.Desde HoraInicio, dh.Hasta HoraTermino FROM " +
                               "HorarioAlumno h LEFT JOIN DefinicionHoraria dh ON h.NumeroHora = dh.NumHora " +
                               "WHERE h.IdAlumno = ? AND h.IdAsignatura = ? AND dh.Idnivel = ? ORDER BY h.NumeroDia ASC, h.NumeroHora ASC";
            lock (locker)
            {
                // The arguments follow the placeholder order (student, subject, level), not the
                // method's own parameter order.
                return conn.Query<HorarioAlumno>(query, idAlumno, idAsignatura, idNivel);
            }
        }

		/// <summary>
		/// Returns true only when at least one row was removed, so an already empty table gives
		/// false rather than an error.
		/// </summary>
		public bool DeleteAllHorarios()
		{
			lock (locker)
			{
				if (conn.DeleteAll<HorarioAlumno>() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

        //----------------------------------- DEF HORARIOS ----------------------------------- //

        public int InsertDH(DefinicionHoraria item)
        {
            lock (locker)
            {
                return conn.Insert(item);
            }
        }

        /// <summary>
        /// Combines two sets: the hour definitions where the student has a class that day and Tipo
        /// is not 0, and every definition of Tipo 0, 1, -1, -2 or -3 for the level, whatever the
        /// timetable. UNION drops rows returned by more than one branch, and the outer query sorts
        /// by hour number.
        /// </summary>
        public List<DefinicionHoraria> GetDHs(int nivel, int numDia, int idAlumno)
        {
            String query = "SELECT * FROM (SELECT dh.* FROM DefinicionHoraria dh " +
                               "JOIN HorarioAlumno h ON dh.NumHora = h.NumeroHora " +
                               "WHERE dh.IdNivel = ? " +
                               "AND h.NumeroDia = ? " +
                               "AND h.IdAlumno = ? and dh.Tipo <> 0 " +
                               "UNION " +
                               "SELECT dh2.* FROM DefinicionHoraria dh2 " +
                               "WHERE dh2.Tipo = 0 " +
                               "AND dh2.IdNivel = ? UNION " +
                               "SELECT dh2.* FROM DefinicionHoraria dh2 " +
                               "WHERE dh2.Tipo = 1 " +
                               "AND dh2.IdNivel = ? UNION " +
                               "SELECT dh2.* FROM DefinicionHoraria dh2 " +
                               "WHERE dh2.Tipo = -1 " +
                               "AND dh2.IdNivel = ? UNION " +
                               "SELECT dh2.* FROM DefinicionHoraria dh2 " +
                               "WHERE dh2.Tipo = -2 " +
                               "AND dh2.IdNivel = ? UNION " +
                               "SELECT dh2.* FROM DefinicionHoraria dh2 " +
                               "WHERE dh2.Tipo = -3 " +
                               "AND dh2.IdNivel = ? ) ORDER BY NumHora ASC";
            lock (locker)
            {
                // There are eight placeholders: level, day, student, then the level once more for
                // each of the five Tipo branches. Adding a branch needs one more nivel here.
                return conn.Query<DefinicionHoraria>(query, nivel, numDia, idAlumno, nivel, nivel, nivel, nivel, nivel);
            }
        }

        public DefinicionHoraria GetDH(int nivel, int numHora)
        {
            lock (locker)
            {
                return conn.Table<DefinicionHoraria>().Where(i => i.IdNivel == nivel && i.NumHora == numHora).FirstOrDefault();
            }
        }

        /// <summary>
        /// Same rule as DeleteAllHorarios: an empty table gives false.
        /// </summary>
        public bool DeleteAllDH()
        {
            lock (locker)
            {
                if (conn.DeleteAll<DefinicionHoraria>() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        //----------------------------------- CONFIG HORARIOS ----------------------------------- //

        public int InsertConfig(ConfigVisualizacionHorario item)
        {
            // InsertOrReplace uses the Nivel primary key, so saving a level's settings again
            // overwrites the earlier row instead of failing on a duplicate.
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public List<ConfigVisualizacionHorario> GetConfigs()
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionHorario>().ToList();
            }
        }

        /// <summary>
        /// Returns null when the level has no stored settings.
        /// </summary>
        public ConfigVisualizacionHorario GetConfig(int nivel)
        {
            lock (locker)
            {
                return conn.Table<ConfigVisualizacionHorario>().Where(i =>  i.Nivel == nivel).FirstOrDefault();
            }
        }

        public bool DeleteAllConfigs()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ConfigVisualizacionHorario>() > 0)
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
