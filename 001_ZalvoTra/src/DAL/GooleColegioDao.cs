/*
 * Stores GoogleColegio rows and finds one by its idintranet string; reads, upserts and the full
 * delete all run under the shared database lock.
 */
using System;
using System.Collections.Generic;
using ZalvoTra.DAL;
using System.Linq;

namespace ZalvoTra.DAL
{
    public class GooleColegioDao
    {
        SQLite.SQLiteConnection conn;
        object locker;
        public GooleColegioDao()
        {      
            SNMobileDatabase SNMOBILE_DB = SNMobileDatabase.getInstance(1);
            conn = SNMOBILE_DB.getConnection();
            locker = SNMOBILE_DB.getLocker();           
        }

        public List<GoogleColegio> get()
        {
            lock (locker)
            {
                return this.conn.Table<GoogleColegio>().ToList();
            }
        }

        public GoogleColegio getGoogleByIdIntranet(String idintranet)
        {
            lock (locker)
            {
                // sqlite-net turns this Equals into an SQL equality test on idintranet; the first
                // match is returned, or null when none matches.
                return this.conn.Table<GoogleColegio>().Where(i => i.idintranet.Equals(idintranet)).FirstOrDefault();
            }
        }


        public int insertaColegioGoogle(GoogleColegio item)
        {
            lock (locker)
            {
                return this.conn.InsertOrReplace(item);
            }
        }

        public bool borraColegiosGoogle()
        {
            lock (locker)
            {
                // False when the table held no rows.
                if (this.conn.DeleteAll<GoogleColegio>() > 0) { return true; }
                return false;
            }
        }
    }
}
