/*
 * Platform contract for getting sqlite-net connections, including one for switching accounts, and
 * for renaming or deleting database data.
 */
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public interface ISQLite
    {
        SQLite.SQLiteConnection GetConnection();
        SQLite.SQLiteConnection GetConnectionCambioCuenta();
        void renameDB();
        bool deleteDB();
        bool ClearUserDocuments();
        bool deleteTables();
    }
}
