/*
 * Keeps string key/value pairs in the VariablesSesion2 table. Get and Getfecha read one value, Put
 * writes with REPLACE, and insert writes with plain INSERT. Statements execute while the database
 * lock is held.
 */
using ZalvoTra.DAL;

namespace ZalvoTra.DAL
{
    public class VariablesSesionDAO
    {
        private SQLite.SQLiteConnection conn;
        private object locker;

        public VariablesSesionDAO()
        {
             SNMobileDatabase _database = SNMobileDatabase.getInstance(1);
             conn = _database.getConnection();
             locker = _database.getLocker();
        }

        public string Get(string key)
        {
            string q = "SELECT value FROM VariablesSesion2 WHERE key = ?";
            
            string r;
            lock (locker)
            {
                // The key is a bound parameter, and a null key is sent as an empty string. Returns
                // null when no row matches.
                r = conn.ExecuteScalar<string>(q, key ?? "");
            }
            return r;
        }

        public string Getfecha()
        {
            string q = "SELECT value FROM VariablesSesion2 WHERE key = 'horaservicio'";
            
            string r;
            lock (locker)
            {
                r = conn.ExecuteScalar<string>(q);
            }
            return r;
        }

        public int Put(string key, string value)
        {           
            
            // Values are positional, so the table's first column must be the key and the second
            // the value. REPLACE overwrites a row only when a unique constraint on key is hit;
            // otherwise it adds a new row.
            var q = conn.CreateCommand("REPLACE INTO VariablesSesion2 VALUES(@key, @value)");
            q.Bind("@key", key);
            q.Bind("@value", value);


            int r;
            lock (locker)
            {
                r = q.ExecuteNonQuery();
            }
            return r;
        }


        public int insert(string key, string value)
        {
            var q = conn.CreateCommand("INSERT INTO VariablesSesion2 VALUES(@key, @value)");
            q.Bind("@key", key);
            q.Bind("@value", value);


            int r;
            lock (locker)
            {
                r = q.ExecuteNonQuery();
            }
            return r;
        }
    }
}
