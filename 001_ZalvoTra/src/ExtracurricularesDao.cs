/*
 * Reads and writes extracurricular activity rows and cart rows in SQLite through one connection
 * taken from SNMobileDatabase instance 1. Every query, insert and delete runs inside a lock on the
 * locker object from that same instance, so calls from different threads take turns on the
 * connection. The table rebuild is handed to the database wrapper and does not take this lock.
 */
using System.Collections.Generic;
using System.Linq;
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
    public class ExtracurricularesDao
    {

        private SQLiteConnection dbConn;
        private object locker;

        public ExtracurricularesDao()
        {
            // The connection and the lock object come from the same instance, so the lock guards
            // that connection.
            SNMobileDatabase db = SNMobileDatabase.getInstance(1);
            dbConn = db.getConnection();
            locker = db.getLocker();

        }

        public int insertActividad(ExtracurricularesActividad item)
        {
            lock (locker)
            {             
                return dbConn.Insert(item);
            }
        }

        public void recreateExtActivitiesTable()
        {
            SNMobileDatabase db = SNMobileDatabase.getInstance(1);
            db.recreateExtActivitiesTable();
        }

        public List<ExtracurricularesActividad> getActivities()
        {
            lock (locker)
            {
                string sql = "SELECT * FROM ExtracurricularesActividad";
                return dbConn.Query<ExtracurricularesActividad>(sql).ToList();
            }
        }

        public List<ExtracurricularesActividad> getActividades(int idAlumno, string Section)
        {
            lock (locker)
            {
                // idAlumno is pasted into the SQL as an int, while Section is bound to the ?
                // placeholder. GROUP BY Uuid returns one row for each distinct Uuid.
                string sql = "SELECT * FROM ExtracurricularesActividad a " +
                    "WHERE a.IDST_child = " + idAlumno + " AND a.Section = ? " +
                    "GROUP BY a.Uuid ";
                return dbConn.Query<ExtracurricularesActividad>(sql, Section).ToList();
            }
        }

        public List<ExtracurricularesActividad> getActividadesHorario(int idAlumno, string Section,string dia)
        {
            lock (locker)
            {
                // The pattern '%' || ? || '%' matches any Horario that contains dia, so dia "Lun"
                // matches a Horario of "Lun-Mie".
                string sql = "SELECT * FROM ExtracurricularesActividad a " +
                    "WHERE a.IDST_child = " + idAlumno + " AND a.Section = ? " +
                    "AND a.Horario like '%' || ? || '%' GROUP BY a.Uuid  ";
                return dbConn.Query<ExtracurricularesActividad>(sql, Section, dia).ToList();
            }
        }

        public bool DeleteActividades()
        {
            lock (locker)
            {
                // Gives true only when at least one row was removed, so an already empty table
                // gives false.
                if (dbConn.DeleteAll<ExtracurricularesActividad>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool DeleteCartActivities()
        {
            lock (locker)
            {
                // As with activities, an empty cart table gives false.
                if (dbConn.DeleteAll<ExtracurricularCartActivity>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public int insertCartActivity(ExtracurricularCartActivity item)
        {
            lock (locker)
            {
                return dbConn.Insert(item);
            }
        }

        public List<ExtracurricularCartActivity> getCartActivities()
        {
            lock (locker)
            {
                string sql = "SELECT * FROM ExtracurricularCartActivity";
                return dbConn.Query<ExtracurricularCartActivity>(sql).ToList();
            }
        }

        public int mostrarSeccion()
        {
            lock (locker)
            {
                // Only the first Colegio row is read. With no rows the method gives 0.
                Colegio c = dbConn.Table<Colegio>().FirstOrDefault();
                if (c != null)
                {
                    return c.Extracurriculares;
                }
                else
                {
                    return 0;
                }
            }
        }

    }
}
