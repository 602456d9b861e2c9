/*
 * Stores and queries CampoDP rows through the SQLite connection from SNMobileDatabase, and every
 * access takes the lock object that the same database hands out. Rows are split by newValue. Null
 * rows are read per person and group, non-null rows are read per group, and each kind has its own
 * bulk delete. The name, RUT and birthday lookups read single rows by person and tag and return
 * their Valor.
 */
namespace ZalvoTra
{
    using System.Collections.Generic;
    using System.Linq;
    using ZalvoTra.DAL;
    using SQLite;

    public class CampoDPDAO
    {
        /// <summary>
        /// Connection and lock come from SNMobileDatabase, and TratamientoDPDAO takes them the same
        /// way, so both DAOs serialize on one lock.
        /// </summary>
        private SQLiteConnection conn;
        private object locker;

        public CampoDPDAO()
        {
            SNMobileDatabase dataBase = SNMobileDatabase.getInstance();
            conn = dataBase.getConnection();
            locker = dataBase.getLocker();
        }

        /// <summary>
        /// Uses InsertOrReplace, so an item whose primary key already exists overwrites that row,
        /// and the int returned is the count sqlite-net reports.
        /// </summary>
        public int insertarCampo(CampoDP item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Returns only rows whose newValue is null, while obtenerCamposPendienteEnviar returns the
        /// complementary non-null set for a group across all persons.
        /// </summary>
        public List<CampoDP> obtenerCampos(int idPersona, int idGrupo)
        {
            lock (locker)
            {
                return
                conn.Table<CampoDP>().Where(i => i.IdPersona == idPersona).Where(i => i.IdGrupo == idGrupo).Where(i => i.newValue == null).ToList();
            }
        }

        public List<CampoDP> obtenerCamposPendienteEnviar(int idGrupo)
        {
            lock (locker)
            {
                return
                conn.Table<CampoDP>().Where(i => i.IdGrupo == idGrupo).Where(i => i.newValue != null).ToList();
            }
        }

        /// <summary>
        /// Applies no filter, so rows with null and non-null newValue both come back.
        /// </summary>
        public List<CampoDP> obtenerTodosLosCamposModificados()
        {
            lock (locker)
            {
                return
                conn.Table<CampoDP>().ToList();
            }
        }

        public string getRUT(int idPersona)
        {
            return getCampoDPValue(idPersona, "identificadornacional");
        }

        public string getBirthday(int idPersona)
        {
            return getCampoDPValue(idPersona, "fechanacimiento");
        }

        /// <summary>
        /// Appends nombres, then appaterno and apmaterno, each surname after a space, and skips any
        /// missing tag. Example: "Ana" and "Soto" with no apmaterno give "Ana Soto", and a missing
        /// nombres gives " Soto" with a leading space. Each lookup takes the lock separately.
        /// </summary>
        public string getFullName(int idPersona)
        {
            string value = "";

            CampoDP nombres = getCampoDP(idPersona, "nombres");
            if (nombres != null)
            {
                value = value + nombres.Valor;
            }

            CampoDP appaterno = getCampoDP(idPersona, "appaterno");
            if (appaterno != null)
            {
                value = value + " " + appaterno.Valor;
            }

            CampoDP apmaterno = getCampoDP(idPersona, "apmaterno");
            if (apmaterno != null)
            {
                value = value + " " + apmaterno.Valor;
            }

            return value;
        }

        public List<CampoDP> obtenerCamposSalud(int idPersona)
        {
            lock (locker)
            {
                return
                conn.Table<CampoDP>().Where(i => i.IdPersona == idPersona).Where(i => i.IdGrupo == 4).Where(i => i.newValue == null).ToList();
            }
        }

        public List<CampoDP> obtenerCamposSaludPendienteEnviar()
        {
            lock (locker)
            {
                return
                conn.Table<CampoDP>().Where(i => i.IdGrupo == 4).Where(i => i.newValue != null).ToList();
            }
        }

        /// <summary>
        /// Returns true only when at least one row was deleted, so an already empty set gives
        /// false; rows with newValue set are kept.
        /// </summary>
        public bool eliminarCampos()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM CampoDP WHERE newValue IS NULL") > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool eliminarCamposPendientesEnviar()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM CampoDP WHERE newValue IS NOT NULL") > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the first row matching person and tag, with no newValue filter or ordering, and
        /// returns its Valor, or an empty string when nothing matches.
        /// </summary>
        private string getCampoDPValue(int idPersona, string tag)
        {
            var value = "";

            lock (locker)
            {
                var campoDP = conn.Table<CampoDP>().Where(i => i.IdPersona == idPersona).Where(i => i.Tag == tag).FirstOrDefault();
                if (campoDP != null)
                {
                    value = value + campoDP.Valor;
                }
            }

            return value;
        }

        private CampoDP getCampoDP(int idPersona, string tag) {
            lock (locker) {
                return conn.Table<CampoDP>().Where(i => i.IdPersona == idPersona).Where(i => i.Tag == tag).FirstOrDefault();
            }
        }
    }
}
