/*
 * Gives three DAOs of the same shape for allergies, emergency contacts and diseases, all working
 * on the database's SQLite connection under its lock object. The stored isNewLocalData column
 * splits each table in two. Rows with false are the server's copy, read per student and wiped in
 * bulk. Rows with true wait to be sent, and are read and wiped across all students. Clearing one
 * half never touches the other, so server data can be replaced while pending rows stay queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
namespace ZalvoTra
{
    public class AlergiasDPDAO
    {
        private SQLiteConnection conn;
        private object locker;
        public AlergiasDPDAO()
        {
            var database = SNMobileDatabase.getInstance();
            this.conn = database.getConnection();
            this.locker = database.getLocker();
        }

        /// <summary>
        /// Returns the InsertOrReplace row count. An item whose Id already exists overwrites that
        /// row, whichever half it belonged to.
        /// </summary>
        public int insertarAlergia(AlergiasDP item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Only server rows for the given student come back; pending rows are left out even when
        /// they belong to that student.
        /// </summary>
        public List<AlergiasDP> obtenerAlergias(int idAlumno)
        {
            lock (locker)
            {
                return conn.Table<AlergiasDP>().Where(i => i.IdAlumno == idAlumno)
                    .Where(i => i.isNewLocalData == false).ToList();
            }
        }

        /// <summary>
        /// Pending rows for every student are returned together, with no student filter.
        /// </summary>
        public List<AlergiasDP> obtenerAlergiasPendientesEnviar()
        {
            lock (locker)
            {
                return conn.Table<AlergiasDP>().Where(i => i.isNewLocalData == true).ToList();
            }
        }

        /// <summary>
        /// Raw SQL deletes every server row of all students. It returns true only if at least one
        /// row went, so an empty table gives false.
        /// </summary>
        public Boolean eliminarAlergias()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM AlergiasDP WHERE isNewLocalData = false") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same as the previous delete but for pending rows; the server rows stay.
        /// </summary>
        public Boolean eliminarAlergiasPendientesDeEnviar()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM AlergiasDP WHERE isNewLocalData = true") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    public class ContactoEmergenciaDPDAO
    {
        private SQLiteConnection conn;
        private object locker;
        public ContactoEmergenciaDPDAO()
        {
            var database = SNMobileDatabase.getInstance();
            this.conn = database.getConnection();
            this.locker = database.getLocker();
        }

        /// <summary>
        /// Same upsert as for allergies: an existing Id is overwritten, and the result is the row
        /// count.
        /// </summary>
        public int insertarContacto(ContactoEmergenciaDP item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Returns only the student's server contacts, not pending ones.
        /// </summary>
        public List<ContactoEmergenciaDP> obtenerContactos(int idAlumno)
        {
            lock (locker)
            {
                return conn.Table<ContactoEmergenciaDP>().Where(i => i.IdAlumno == idAlumno)
                    .Where(i => i.isNewLocalData == false).ToList();
            }
        }

        public List<ContactoEmergenciaDP> obtenerContactosPendientesEnviar()
        {
            lock (locker)
            {
                return conn.Table<ContactoEmergenciaDP>().Where(i => i.isNewLocalData == true).ToList();
            }
        }

        /// <summary>
        /// Clears server contacts for all students and keeps the pending ones; returns false when
        /// nothing was deleted.
        /// </summary>
        public Boolean eliminarContactos()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM ContactoEmergenciaDP WHERE isNewLocalData = false") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public Boolean eliminarContactosPendientesDeEnviar()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM ContactoEmergenciaDP WHERE isNewLocalData = true") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Follows the same pattern for diseases: upsert by Id, per-student reads of server rows, and
    /// separate bulk deletes for each value of the flag.
    /// </summary>
    public class EnfermedadesDPDAO
    {
        private SQLiteConnection conn;
        private object locker;
        public EnfermedadesDPDAO()
        {
            var database = SNMobileDatabase.getInstance();
            this.conn = database.getConnection();
            this.locker = database.getLocker();
        }

        public int insertarEnfermedad(EnfermedadesDP item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public List<EnfermedadesDP> obtenerEnfermedades(int idAlumno)
        {
            lock (locker)
            {
                return conn.Table<EnfermedadesDP>().Where(i => i.IdAlumno == idAlumno)
                    .Where(i => i.isNewLocalData == false).ToList();
            }
        }

        public List<EnfermedadesDP> obtenerEnfermedadesPendientesEnviar()
        {
            lock (locker)
            {
                return conn.Table<EnfermedadesDP>().Where(i => i.isNewLocalData == true).ToList();
            }
        }

        public Boolean eliminarEnfermedades()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM EnfermedadesDP WHERE isNewLocalData = false") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes only pending diseases; returns false if there were none.
        /// </summary>
        public Boolean eliminarEnfermedadesPendientesDeEnviar()
        {
            lock (locker)
            {
                if (conn.Execute("DELETE FROM EnfermedadesDP WHERE isNewLocalData = true") > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
