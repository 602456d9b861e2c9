/*
 * Reads, writes and clears the stored RetiroCloudConfiguracion rows through the connection held by
 * SNMobileDatabase.getInstance(1). Each call runs under that database's shared locker. RetirosDAO
 * locks the same object, so calls from either DAO on the connection do not overlap.
 */
using SQLite;
using System.Linq;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class RetiroCloudDAO
    {
        private SQLiteConnection conn;
        private readonly object locker;

        public RetiroCloudDAO()
        {
            SNMobileDatabase database = SNMobileDatabase.getInstance(1);
            conn = database.getConnection();
            locker = database.getLocker();
        }

        /*
         * Metodo obtener la configuracion del colegio
         */
        public RetiroCloudConfiguracion obtenerConfigRetiroCloud()
        {
            lock (locker)
            {
                // Loads every row, then takes the first; returns null when the table is empty.
                return conn.Table<RetiroCloudConfiguracion>().ToList().FirstOrDefault();
            }
        }

        /*
         * Metodo insertar configuracion del colegio
         */
        public int insertarConfigRetiroCloud(RetiroCloudConfiguracion item) {
            lock (locker)
            {
                // Matches on idColegio, so saving the same colegio again replaces its row; the
                // count of affected rows is returned.
                return conn.InsertOrReplace(item);
            }
        }

        /*
         * Metodo elimina la configuracion del colegio
         */
        public bool deleteConfigRetiroCloud()
            {
                lock (locker)
                {
                    // True only when at least one row was removed, so an already empty table gives
                    // false.
                    if (conn.DeleteAll<RetiroCloudConfiguracion>() > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
    }
}
