/*
 * Stores and reads CatalogosDP rows using the connection and lock taken from
 * DAL.SNMobileDatabase.getInstance(1). Every method holds that lock while it uses the connection,
 * so calls from other code that shares the same lock object run one after another.
 */
using System.Collections.Generic;
using SQLite;
using System;
// Clase Data Access Object de las tablas CatalogosDP
using System.Linq;

namespace ZalvoTra
{
    public class CatalogoDPDAO
    {
        private SQLiteConnection conn;
        private object locker;


        public CatalogoDPDAO()
        {
            var db = DAL.SNMobileDatabase.getInstance(1);
            conn = db.getConnection();
            locker = db.getLocker();
        }


        public int insertarOpcion(CatalogosDP item)
        {
            lock (locker)
            {
                // Inserting an option with the same primary key as an existing row replaces that
                // row. The return value is the row count reported by sqlite-net.
                return conn.InsertOrReplace(item);
            }
        }

        public List<CatalogosDP> obtenerOpciones(string tag)
        {
            lock (locker)
            {
                // Matching is exact and case-sensitive. A tag with no stored options yields an
                // empty list, not null.
                return conn.Table<CatalogosDP>().Where(i => i.Tag == tag).ToList();
            }
        }

        public bool eliminarOpciones()
        {
            lock (locker)
            {
                // Clears every catalogue, whatever its tag. It returns false when the table was
                // already empty.
                if (conn.DeleteAll<CatalogosDP>() > 0)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
