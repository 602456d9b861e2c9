/*
 * Reads and writes the local SQLite copy of cloud communications through one connection and lock
 * taken from SNMobileDatabase. Settings are a single row read with FirstOrDefault. Communications,
 * attachments, thread entries and recipients are filtered by IdPersona and TipoUsuario. The delete
 * methods empty whole tables for every person, so a reload is a delete followed by inserts. Each
 * method holds the lock for its one statement and returns sqlite-net's count of affected rows, or
 * the rows read.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    /// <summary>
    /// Data access for the cloud communications: their settings, the communications of each person,
    /// and the attachments, thread entries and recipients of the one last opened.
    /// </summary>
    public class ComunicacionCloudDAO
    {
        /// <summary>
        /// Connection and locker come from the same SNMobileDatabase instance; every method wraps
        /// its statement in lock (locker), so callers locking the same object never use the
        /// connection at the same time.
        /// </summary>
        private SQLiteConnection conn;
        private object locker;

        public ComunicacionCloudDAO()
        {
            // 1 is DbTipo.CUENTA, the session's own account database.
            SNMobileDatabase _Db = SNMobileDatabase.getInstance(1);
            conn = _Db.getConnection();
            locker = _Db.getLocker();
        }

        public ComunicacionCloudConfiguracion obtenerConfigComCloud()
        {
            lock (locker)
            {
                // Returns the first stored row, or null when the table is empty.
                return conn.Table<ComunicacionCloudConfiguracion>().FirstOrDefault();
            }
        }

        public int deleteConfigComCloud()
        {
            lock (locker)
            {
                return conn.DeleteAll<ComunicacionCloudConfiguracion>();
            }
        }

        public int insertarConfigComCloud(ComunicacionCloudConfiguracion config)
        {
            lock (locker)
            {
                // InsertOrReplace overwrites a row with the same primary key instead of failing.
                return conn.InsertOrReplace(config);
            }
        }

        /// <summary>
        /// The newest communication comes first.
        /// </summary>
        public List<ComunicacionCloud> getByPersona(int idPersona, int tipoUsuario)
        {
            lock (locker)
            {
                // A row matches only when both IdPersona and TipoUsuario equal the arguments, so
                // one id under two user types gives two separate lists; no match gives an empty
                // list.
                return conn.Table<ComunicacionCloud>().Where(i => i.IdPersona == idPersona && i.TipoUsuario == tipoUsuario).OrderByDescending(i => i.fecha).ToList();
            }
        }

        public ComunicacionCloud getComunicacion(string uuid, int idPersona, int tipoUsuario)
        {
            lock (locker)
            {
                // Null when no communication has that uuid for this person and user type.
                return conn.Table<ComunicacionCloud>().Where(i => i.uuid_comunicacion == uuid && i.IdPersona == idPersona && i.TipoUsuario == tipoUsuario).FirstOrDefault();
            }
        }

        public int deleteAllComunicacionesCloud()
        {
            lock (locker)
            {
                return conn.DeleteAll<ComunicacionCloud>();
            }
        }

        public int insert(ComunicacionCloud comunicacion)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(comunicacion);
            }
        }

        public int marcarComoLeida(string uuid, int idPersona, int tipoUsuario)
        {
            lock (locker)
            {
                // Sets both flags in one statement and returns the rows changed: 0 when nothing
                // matches, and no row is inserted in that case.
                return conn.Execute("UPDATE ComunicacionCloud SET leido = 1, sin_leer = 0 WHERE uuid_comunicacion = ? AND IdPersona = ? AND TipoUsuario = ?", uuid, idPersona, tipoUsuario);
            }
        }

        public int setHtmlComunicacion(string uuid, int idPersona, int tipoUsuario, string html)
        {
            lock (locker)
            {
                // Updates an already saved row only; with no matching row nothing is stored and 0
                // is returned.
                return conn.Execute("UPDATE ComunicacionCloud SET html = ? WHERE uuid_comunicacion = ? AND IdPersona = ? AND TipoUsuario = ?", html, uuid, idPersona, tipoUsuario);
            }
        }

        public int deleteAdjuntos()
        {
            lock (locker)
            {
                return conn.DeleteAll<ComunicacionCloudAdjunto>();
            }
        }

        public int insertAdjunto(ComunicacionCloudAdjunto adjunto)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(adjunto);
            }
        }

        public int deleteHilos()
        {
            lock (locker)
            {
                return conn.DeleteAll<ComunicacionCloudHilo>();
            }
        }

        public int insertHilo(ComunicacionCloudHilo hilo)
        {
            lock (locker)
            {
                // Plain Insert, unlike the InsertOrReplace used for the other kinds: a row
                // clashing with an existing primary key is not overwritten, and the call throws.
                return conn.Insert(hilo);
            }
        }

        public List<ComunicacionCloudAdjunto> getAdjuntos(int idPersona, int tipoUsuario, string idComunicacion)
        {
            lock (locker)
            {
                return conn.Table<ComunicacionCloudAdjunto>().Where(i => i.IdPersona == idPersona && i.TipoUsuario == tipoUsuario && i.uuid_comunicacion == idComunicacion).ToList();
            }
        }

        /// <summary>
        /// The entries of one thread, oldest first.
        /// </summary>
        public List<ComunicacionCloudHilo> getHilos(int idPersona, int tipoUsuario, string uuidHilo)
        {
            lock (locker)
            {
                // Entries are found by uuid_comunicacion_hilo, not by the communication's own
                // uuid.
                return conn.Table<ComunicacionCloudHilo>().Where(i => i.IdPersona == idPersona && i.TipoUsuario == tipoUsuario && i.uuid_comunicacion_hilo == uuidHilo).OrderBy(i => i.fecha_ingreso).ToList();
            }
        }

        public int insertDestinatario(ComunicacionCloudDestinatario destinatario)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(destinatario);
            }
        }

        public List<ComunicacionCloudDestinatario> getDestinatarios(int idPersona, int tipoUsuario)
        {
            lock (locker)
            {
                // Every stored recipient for this person and user type, with no order applied.
                return conn.Table<ComunicacionCloudDestinatario>().Where(i => i.IdPersona == idPersona && i.TipoUsuario == tipoUsuario).ToList();
            }
        }
    }
}
