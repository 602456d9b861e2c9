/*
 * Keeps the locally stored user accounts. The account marked Seleccionada is the current session,
 * and the accounts not marked are the others. The database defaults to CUENTA but can be chosen
 * through tipo. Each query and write runs under that database's locker.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace ZalvoTra.DAL
{
    public class UsuarioDAO
    {
        private SQLiteConnection conn;
        private Object locker;

        public UsuarioDAO(int tipo = (int)DbTipo.CUENTA)
        {            
            var db = SNMobileDatabase.getInstance(tipo);
            conn = db.getConnection();
            locker = db.getLocker();    
        }

        public Usuario get()
        {
            lock (locker)
            {
                // Returns null when no account is selected, and only the first when several are.
                return (from i in conn.Table<Usuario>() where i.Seleccionada == true select i).ToList().FirstOrDefault();
            }
        }

        public List<Usuario> getCuentas()
        {
            lock (locker)
            {
                return conn.Table<Usuario>().ToList();
            }
        }

        public List<Usuario> getOtrasCuentas()
        {
            lock (locker)
            {
                return (from i in conn.Table<Usuario>() where i.Seleccionada == false select i).ToList();
            }
        }

        public Usuario getCuentaByLogin(String login)
        {
            lock (locker)
            {
                return conn.Table<Usuario>().Where(i => i.Login == login).FirstOrDefault();
            }
        }

        public int insertaUsuario(Usuario item)
        {
            lock (locker)
            {
                // A user with the same primary key is overwritten, and the affected row count is
                // returned.
                return conn.InsertOrReplace(item);
            }
        }

        public bool borraUsuarios()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Usuario>() > 0)
                    return true;
                return false;
            }
        }

        public void actualizaSeleccionado(Usuario usuario)
        {
            lock (locker)
            {
                // The update count is discarded here, unlike in updateUsuario.
                conn.Update(usuario);
            }
        }

        public bool updateUsuario(Usuario usuario)
        {
            lock (locker)
            {
                return conn.Update(usuario) > 0;
            }
        }

        public int updateUsuarioLocal(string user, string pass, string passnueva)
        {
            // The arguments below fill the placeholders in order: new password, login, then
            // current password.
            string execSql = " update usuario set password = ? where login = ? and password = ? ";
            lock (locker)
            {
                // Changes the password only if the login and current password both match. A result
                // of 0 means nothing matched.
                return conn.Execute(execSql, passnueva, user, pass);
            }
        }
    }
}
