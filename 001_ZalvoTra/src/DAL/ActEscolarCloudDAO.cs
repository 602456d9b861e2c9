/*
 * Reads, writes and clears the ActEscolarCloudConfiguracion table. The connection and lock object
 * come from SNMobileDatabase.getInstance(1), and every method holds that lock while it uses the
 * connection.
 */
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class ActEscolarCloudDAO
    {
        SQLite.SQLiteConnection conn;
        object locker;        
        public ActEscolarCloudDAO()
        {            
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);         

            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();           
        }

        public ActEscolarCloudConfiguracion obtenerConfigActEscolarCloud()
        {
            lock (locker)
            {
                // Loads every row and returns the first, or null when the table is empty, so the
                // table serves as a single-record store.
                return this.conn.Table<ActEscolarCloudConfiguracion>().ToList().FirstOrDefault();
            }
        }
        
        public int insertarConfigActEscolarCloud(ActEscolarCloudConfiguracion item)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(item);
            }
        }

        public bool deleteConfigActEscolarCloud()
        {
            lock (locker)
            {
                if (this.conn.DeleteAll<ActEscolarCloudConfiguracion>() > 0) { return true; }
                return false;
            }
        }
    }
}
