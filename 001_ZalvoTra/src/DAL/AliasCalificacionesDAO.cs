/*
 * Wraps the AliasCalificaciones table in locked reads, upserts and a full delete, using the
 * connection and lock object from SNMobileDatabase.getInstance(1).
 */
using System.Collections.Generic;
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class AliasCalificacionesDAO
    {
        SQLite.SQLiteConnection conn;
        object locker;
        public AliasCalificacionesDAO()
        {      
           
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);         

            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();
           
        }

        public List<AliasCalificaciones> get()
        {
            lock (locker)
            {
                return this.conn.Table<AliasCalificaciones>().ToList();
            }
        }

        public AliasCalificaciones getById(int id)
        {
            lock (locker)
            {
                // Yields null when no row has that Id, unlike getAlias, which goes through Get.
                return this.conn.Table<AliasCalificaciones>().Where(i => i.Id == id).FirstOrDefault();
            }
        }

        public int insert(AliasCalificaciones item)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // True only if at least one row was removed; a table that was already empty gives
                // false.
                if (this.conn.DeleteAll<AliasCalificaciones>() > 0) { return true; }
                return false;
            }
        }


        public AliasCalificaciones getAlias(int idalumno)
        {
            lock (locker)
            {
                // Get looks idalumno up as the primary-key value and throws when no row matches,
                // rather than returning null.
                return this.conn.Get<AliasCalificaciones>(idalumno);
            }
        }

    }
}
