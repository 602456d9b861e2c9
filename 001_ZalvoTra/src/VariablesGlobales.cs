/*
 * Persists named string values in a SQLite table, and saves and restores the logged-in user as
 * such named values. VariablesGlobales is one row, keyed by its name and tagged with a project.
 * VariablesGlobalesDao reads and writes it with raw SQL under the shared database lock.
 * LoginRealmController writes each Usuario field under its own USR_ key through
 * ControllerRealm.VariablesGlobalesController, tagged "iOS", and rebuilds a Usuario from those
 * keys, giving null when no login name was stored.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using ZalvoTra;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class VariablesGlobales
    {
        public VariablesGlobales()
        {
        }

        /// <summary>
        /// Nombre_Variable is the key, so each name holds one value whatever its Proyecto.
        /// </summary>
        [PrimaryKey]
        public string Nombre_Variable { get; set; }

        public string Valor_Variable { get; set; }

        public string Proyecto { get; set; }
    }


    public class VariablesGlobalesDao
    {

        SQLiteConnection conn;
        private object locker;

        public VariablesGlobalesDao()
        {

            SNMobileDatabase dbConn = SNMobileDatabase.getInstance(1);
            this.conn = dbConn.getConnection();

            locker = dbConn.getLocker();
        }


        /// <summary>
        /// ExecuteScalar returns Valor_Variable from the row with that name; the name is bound as a
        /// parameter, not concatenated into the SQL.
        /// </summary>
        public string Get(string nombre_variable)
        {
            var query = "SELECT Valor_Variable FROM VariablesGlobales WHERE Nombre_Variable = ?";
            lock (locker)
            {
                string valor = conn.ExecuteScalar<string>(query, nombre_variable);

                return valor;
            }
        }

        //PARA CUANDO LA VARIABLE YA EXISTE
        public int Put(string nombre_variable, string valor_variable, string proyecto)
        {
            // VALUES names no columns, so it relies on the table's column order being name, value,
            // project. INSERT OR REPLACE overwrites an existing row with the same name or adds a
            // new one.
            SQLiteCommand command = conn.CreateCommand("INSERT OR REPLACE INTO VariablesGlobales VALUES(@Nombre_Variable, @Valor_Variable, @Proyecto)");
            command.Bind("@Nombre_Variable", nombre_variable);
            command.Bind("@Valor_Variable", valor_variable);
            command.Bind("@Proyecto", proyecto);
            lock (locker)
            {
                return command.ExecuteNonQuery();
            }
        }


        //PARA CUANDO LA VARIABLE NO EXISTE
        public int Insert(string nombre_variable, string valor_variable, string proyecto)
        {
            // A plain INSERT on a name that already exists violates the primary key and fails, so
            // Put is the one to use when the variable may already exist.
            SQLiteCommand command = conn.CreateCommand("INSERT INTO VariablesGlobales VALUES(@Nombre_Variable, @Valor_Variable, @Proyecto)");
            command.Bind("@Nombre_Variable", nombre_variable);
            command.Bind("@Valor_Variable", valor_variable);
            command.Bind("@Proyecto", proyecto);
            lock (locker)
            {
                return command.ExecuteNonQuery();
            }
        }


    }

    public class LoginRealmController : ILoginRealmController
    {
        private ZalvoTra.ControllerRealm.VariablesGlobalesController vg;
        public LoginRealmController()
        {
            vg = new ZalvoTra.ControllerRealm.VariablesGlobalesController();
        }

        /// <summary>
        /// Returns true once all writes have been attempted; false only if a string write throws,
        /// which also stops the remaining writes.
        /// </summary>
        public bool guardaDatosUsuarioRealm(Usuario usr)
        {
            bool retorno = false;
            try
            {
                if (vg == null)
                {
                    vg = new ZalvoTra.ControllerRealm.VariablesGlobalesController();
                }


                vg.PutString(vg.USR_USERNAME, usr.Login, "iOS");
                vg.PutString(vg.USR_PASSWD, usr.Password, "iOS");
                vg.PutString(vg.USR_ROL, usr.Rol, "iOS");
                vg.PutString(vg.USR_CODIGOPAIS, usr.CodigoPais, "iOS");
                // Each int write sits in its own try, so a failure skips only that key and the
                // save still reports true.
                try
                {
                    vg.PutInt(vg.USR_TIPO, usr.Tipo, "iOS");
                }
                catch (Exception e) { }

                try
                {
                    vg.PutInt(vg.USR_IDRELFAMILIAR, usr.IdRelFamiliar, "iOS");
                }
                catch (Exception e) { }

                try
                {
                    vg.PutInt(vg.USR_IDALUMNO, usr.IdAlumno, "iOS");
                }
                catch (Exception e) { }
                try
                {
                    vg.PutInt(vg.USR_IDPROFESOR, usr.IdProfesor, "iOS");
                }
                catch (Exception e) { }
                try
                {
                    vg.PutInt(vg.USR_INACTIVO, usr.Inactivo, "iOS");
                }
                catch (Exception e) { }
                // ?. passes null for an absent value instead of throwing.
                vg.PutString(vg.USR_MOTIVOINACTIVACION, usr.MotivoInactivacion?.ToString(), "iOS");
                vg.PutString(vg.USR_IDIOMAPREFERIDO, usr.IdiomaPreferido?.ToString(), "iOS");
                vg.PutString(vg.USR_EMAIL, usr.Email?.ToString(), "iOS");
                vg.PutString(vg.USR_IDENTIFICADOR, usr.Identificador?.ToString(), "iOS");
                vg.PutString(vg.USR_IDNACIONAL, usr.IdNacional?.ToString(), "iOS");
                try
                {
                    vg.PutInt(vg.USR_IDINTRANETCOLEGIO, usr.IdIntranetColegio, "iOS");
                }
                catch (Exception e) { }
                vg.PutString(vg.USR_NOMBRECOLEGIO, usr.NombreColegio?.ToString(), "iOS");

                try
                {
                    vg.PutInt(vg.USR_ACTIVOCOLEGIO, usr.ActivoColegio, "iOS");
                }
                catch (Exception e) { }


                try
                {
                    vg.PutString(vg.USR_DESACTIVAPUBCOLEGIO, usr.DesactivaPub.ToString(), "iOS");
                }
                catch (Exception e) { }

                retorno = true;

            }
            catch (Exception e)
            {
                retorno = false;
            }


            return retorno;
        }


        /// <summary>
        /// Returns null when no usable login name is stored or when any read throws; otherwise a
        /// Usuario filled from the USR_ keys.
        /// </summary>
        public Usuario retornaUsuarioDesdeRealm()
        {
            Usuario usuario;
            usuario = new Usuario();

            if (vg == null)
            {
                vg = new ZalvoTra.ControllerRealm.VariablesGlobalesController();
            }

            try
            {

                // The fallback text "null" marks a missing name; a login equal to that text or
                // empty is treated the same as none.
                usuario.Login = vg.GetString(vg.USR_USERNAME, "null");
                if (usuario.Login == "null" || usuario.Login.Length == 0)
                {
                    return null;
                }
                usuario.Password = vg.GetString(vg.USR_PASSWD, "null");
                usuario.Rol = vg.GetString(vg.USR_ROL, "null");
                usuario.CodigoPais = vg.GetString(vg.USR_CODIGOPAIS, "null");
                // Ints fall back to 0 and strings to the text "null", so keys never saved come
                // back as those values.
                usuario.Tipo = vg.GetInt(vg.USR_TIPO, 0);
                usuario.IdRelFamiliar = vg.GetInt(vg.USR_IDRELFAMILIAR, 0);
                usuario.IdAlumno = vg.GetInt(vg.USR_IDALUMNO, 0);
                usuario.IdProfesor = vg.GetInt(vg.USR_IDPROFESOR, 0);
                usuario.Inactivo = vg.GetInt(vg.USR_INACTIVO, 0);
                usuario.MotivoInactivacion = vg.GetString(vg.USR_MOTIVOINACTIVACION, "null");
                usuario.IdiomaPreferido = vg.GetString(vg.USR_IDIOMAPREFERIDO, "null");
                usuario.Email = vg.GetString(vg.USR_EMAIL, "null");
                usuario.Identificador = vg.GetString(vg.USR_IDENTIFICADOR, "null");
                usuario.IdNacional = vg.GetString(vg.USR_IDNACIONAL, "null");
                usuario.IdIntranetColegio = vg.GetInt(vg.USR_IDINTRANETCOLEGIO, 0);
                usuario.NombreColegio = vg.GetString(vg.USR_NOMBRECOLEGIO, "null");
                usuario.ActivoColegio = vg.GetInt(vg.USR_ACTIVOCOLEGIO, 0);
                usuario.DesactivaPub = vg.GetInt(vg.USR_DESACTIVAPUBCOLEGIO, 0);
            }
            catch (Exception e)
            {
                usuario = null;
            }

            return usuario;
        }
    }
}
