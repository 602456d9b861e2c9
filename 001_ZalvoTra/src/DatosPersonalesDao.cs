/*
 * Reads and writes DatosPersonalesBasicos rows through the connection and lock shared from
 * SNMobileDatabase. The same lock guards MiCuentaDao and PrefijoDao, so their calls are serialized
 * against each other.
 */
using System;
using System.Linq;
using SQLite;

using ZalvoTra.DAL;


namespace ZalvoTra
{
    public class DatosPersonalesDao
    {
        SQLiteConnection conn;//conexion a sqlite
        Object locker;//para procesos asincrónicos

        public DatosPersonalesDao()
        {

            var database = SNMobileDatabase.getInstance();
            conn = database.getConnection();
            locker = database.getLocker();
        }

        public int insert(DatosPersonalesBasicos item)
        {
            lock (locker)
            {
                // The key is email, so saving a new email adds a second row rather than replacing
                // the first.
                return conn.InsertOrReplace(item);
            }
        }

        public bool deleteAll()
        {
            lock (locker)
            {
                // Returns true only when at least one row was removed, so an empty table gives
                // false.
                if (conn.DeleteAll<DatosPersonalesBasicos>() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        public DatosPersonalesBasicos getDatosBasicos()
        {
            lock (locker)
            {
                // Returns null when the table is empty. When several emails are stored, only the
                // first row is returned.
                return conn.Table<DatosPersonalesBasicos>().FirstOrDefault();
            }
        }
    }//cierro clase

}
