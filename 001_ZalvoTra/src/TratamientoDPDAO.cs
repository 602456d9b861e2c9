/*
 * Stores and reads TratamientosDP rows through the SQLite connection and lock shared from
 * SNMobileDatabase. The isNewLocalData flag divides the table: false rows are read per student and
 * true rows are read all together. Each side has its own bulk delete, which returns true only when
 * a row was removed.
 */
namespace ZalvoTra {
    using System.Collections.Generic;
    using System.Linq;
    using ZalvoTra.DAL;
    using SQLite;

    public class TratamientoDPDAO {
        private SQLiteConnection conn;
        private object locker;

        public TratamientoDPDAO() {
            SNMobileDatabase dataBase = SNMobileDatabase.getInstance();
            conn = dataBase.getConnection();
            locker = dataBase.getLocker();
        }

        /// <summary>
        /// Id is the primary key and InsertOrReplace is used, so writing an item whose Id already
        /// exists replaces that row. Items built without an Id all share the default 0.
        /// </summary>
        public int insertarTratamiento(TratamientosDP item) {
            lock(locker) {
                return conn.InsertOrReplace(item);
            }
        }

        public List<TratamientosDP> obtenerTratamientos(int idAlumno) {
            lock(locker) {
                return 
                conn.Table<TratamientosDP>().Where(i => i.IdAlumno == idAlumno).Where(i => i.isNewLocalData == false).ToList();
            }
        }

        public List<TratamientosDP> obtenerTratamientosPendientesEnviar() {
            lock(locker) {
                return
                conn.Table<TratamientosDP>().Where(i => i.isNewLocalData == true).ToList();
            }
        }

        public bool eliminarTratamientos() {
            lock(locker) {
                if (conn.Execute("DELETE FROM TratamientosDP WHERE isNewLocalData = false") > 0) {
                    return true;
                }
                return false;
            }
        }

        public bool eliminarTratamientosPendientesDeEnviar() {
            lock(locker) {
                if (conn.Execute("DELETE FROM TratamientosDP WHERE isNewLocalData = true") > 0) {
                    return true;
                }
                return false;
            }
        }
    }
}
