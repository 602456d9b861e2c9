/*
 * Persists the learning-map cloud configuration in the shared SQLite database. Every method locks
 * on the database's shared locker, so access to the one connection is serialized.
 */
using ZalvoTra.DAL;
using SQLite;
using System.Linq;

namespace ZalvoTra
{
    public class MapaAprendizajeCloudDAO
    {
        SQLiteConnection conn;
        object locker;


        public MapaAprendizajeCloudDAO()
        {
            SNMobileDatabase snMobileDatabase = SNMobileDatabase.getInstance(1);
            conn = snMobileDatabase.getConnection();
            locker = snMobileDatabase.getLocker();
        }

        public MapaAprendizajeCloudConfiguracion obtenerConfigActEscolarCloud()
        {
            lock (locker)
            {
                // This returns the first stored row whatever its idColegio, or null when none is
                // saved.
                return conn.Table<MapaAprendizajeCloudConfiguracion>().ToList().FirstOrDefault();

            }
        }

        #region Configuracion generales
        public int insertarConfigMapaAprendizajeCloud(MapaAprendizajeCloudConfiguracion item)
        {
            lock (locker)
            {
                // Because idColegio is the primary key, saving again for the same school replaces
                // that school's row.
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteConfigMapaAprendizajeCloud()
        {
            lock (locker)
            {
                // Returns true only if at least one row was removed.
                if (conn.DeleteAll<MapaAprendizajeCloudConfiguracion>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

    }
}
