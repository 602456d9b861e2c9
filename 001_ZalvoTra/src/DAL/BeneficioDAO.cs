/*
 * Lists, upserts and clears Beneficio rows, with each call holding the lock object from
 * SNMobileDatabase.getInstance(1) while it uses the connection.
 */
using System.Collections.Generic;
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class BeneficioDAO
    {
        SQLite.SQLiteConnection conn;
        object locker;
        public BeneficioDAO()
        {      
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);         
            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();           
        }

        public List<Beneficio> getListaBeneficios()
        {
            lock (locker)
            {
                return this.conn.Table<Beneficio>().ToList();
            }
        }
        
        public int insert(Beneficio item)
        {
            lock (locker)
            {
                // InsertOrReplace returns the number of rows written; when the type has a primary
                // key, a row with the same key is replaced rather than duplicated.
                return this.conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // Returns true only when rows existed.
                if (this.conn.DeleteAll<Beneficio>() > 0) { return true; }
                return false;
            }
        }
    }
}
