/*
 * Stores and reads each student's learning-map visibility setting in the shared SQLite database.
 * Both methods lock on the database's shared locker, so their calls are serialized with other
 * data-access classes that use the same connection.
 */
using ZalvoTra.DAL;
using SQLite;
using System.Linq;

namespace ZalvoTra
{
    public class ConfigMapasAprendizajeDAO
    {
        SQLiteConnection conn;
        object locker;


        public ConfigMapasAprendizajeDAO()
        {
            SNMobileDatabase snMobileDatabase = SNMobileDatabase.getInstance(1);
            conn = snMobileDatabase.getConnection();
            locker = snMobileDatabase.getLocker();
        }

         #region Métodos CRUD Interno
        /// <summary>
        /// This replaces any row with the same IdAlumno key, so saving twice keeps one setting per
        /// student. Returns the affected row count.
        /// </summary>
        public int insert(ConfigVisualizacionMapasDeAprendizaje item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }


        public ConfigVisualizacionMapasDeAprendizaje get(string idAlumno)
        {
            lock (locker)
            {
                // This yields null when no row exists for that student.
                return conn.Table<ConfigVisualizacionMapasDeAprendizaje>().Where(i => i.IdAlumno == idAlumno).FirstOrDefault();
            }
        }

        #endregion

    }
}
