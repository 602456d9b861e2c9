/*
 * Treats BeneficioColegio as a single-record table: get returns the first of all rows, insert
 * upserts and deleteAll clears it, each under the shared database lock.
 */
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class BeneficioColegioDAO
    {
        SQLite.SQLiteConnection conn;
        object locker;
        public BeneficioColegioDAO()
        {      
           
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);         

            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();
           
        }

        public BeneficioColegio get()
        {
            lock (locker)
            {
                // Null when the table is empty; every row is loaded before the first is taken.
                return (this.conn.Table<BeneficioColegio>().ToList()).FirstOrDefault();
            }
        }
        
        public int insert(BeneficioColegio item)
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
                // False when nothing was there to delete.
                if (this.conn.DeleteAll<BeneficioColegio>() > 0) { return true; }
                return false;
            }
        }
    }
}
