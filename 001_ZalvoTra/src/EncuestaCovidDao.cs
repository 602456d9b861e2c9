/*
 * Reads, saves and clears the survey's cloud configuration in the shared SQLite database. Each
 * call locks on the database's shared locker.
 */
using ZalvoTra.DAL;
using SQLite;
using System.Linq;

namespace ZalvoTra
{
    public class EncuestaCovidDao
    {
        SQLiteConnection conn;
        object locker;

        public EncuestaCovidDao()
        {
            SNMobileDatabase snMobileDatabase = SNMobileDatabase.getInstance(1);
            conn = snMobileDatabase.getConnection();
            locker = snMobileDatabase.getLocker();
        }
        public EncuestaCovidCloudConfiguration obtenerConfigActEscolarCloud()
        {
            lock (locker)
            {
                // This loads every row and takes the first one, so an empty table yields null.
                return conn.Table<EncuestaCovidCloudConfiguration>().ToList().FirstOrDefault();
            }
        }
        #region Configuracion generales
        public int insertarConfigEncuestaCovidCloud(EncuestaCovidCloudConfiguration item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteConfigEncuestaCovidCloud()
        {
            lock (locker)
            {
                // DeleteAll returns the number of rows removed, so an already empty table gives
                // false rather than an error.
                if (conn.DeleteAll<EncuestaCovidCloudConfiguration>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

    }
}
