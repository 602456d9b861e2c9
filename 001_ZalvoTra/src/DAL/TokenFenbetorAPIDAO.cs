/*
 * Keeps one TokenFenbetorAPI record: get returns the first stored row, insert upserts and
 * deleteAll clears, all under the shared database lock.
 */
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class TokenFenbetorAPIDAO
    {
        SQLite.SQLiteConnection conn;
        object locker;
        public TokenFenbetorAPIDAO() {      
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);         
            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();           
        }

        public TokenFenbetorAPI get()
        {
            lock (locker)
            {
                // Never returns null: when nothing is stored, callers receive a
                // default-constructed TokenFenbetorAPI instead.
                return (this.conn.Table<TokenFenbetorAPI>().ToList()).FirstOrDefault() ?? new TokenFenbetorAPI();
            }
        }
        
        public int insert(TokenFenbetorAPI item)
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
                if (this.conn.DeleteAll<TokenFenbetorAPI>() > 0) { return true; }
                return false;
            }
        }
    }
}
