using SQLite;
using System.Collections.Generic;
using System.Linq;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    /// <summary>
    /// Every method takes the shared lock so the single SQLite connection is never used by two
    /// threads at once.
    /// </summary>
    public class RetirosDAO
    {
        private SQLiteConnection conn;
        private readonly object locker;
        public RetirosDAO()
        {
            SNMobileDatabase database = SNMobileDatabase.getInstance(1);
            conn = database.getConnection();
            locker = database.getLocker();
        }

        /*
         * Metodo de insercion de solicitud
         */
        public int insertSolicitud(Solicitud solicitud)
        {
            lock (locker)
            {
                // Replaces any stored request with the same Uuid, so re-syncing a request
                // overwrites it rather than duplicating it.
                return conn.InsertOrReplace(solicitud);
            }
        }

        /*
         * Metodo de insercion de persona autorizada
         */
        public int insertPersonaAutorizada(PersonaAutorizada personaAutorizada)
        {
            lock (locker)
            {
                // PersonaAutorizada has no primary key, so this always adds a new row.
                return conn.InsertOrReplace(personaAutorizada);
            }
        }

        /*
         * Metodo de insercion de autorizado
         */
        public int insertAutorizadoTodo(AutorizadoTodo autorizado)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(autorizado);
            }
        }

        /*
         * Metodo de insercion de autorizado2
         */
        public int insertAutorizado(Autorizado autorizado)
        {
            lock (locker) {
                return conn.InsertOrReplace(autorizado);
            }   
        }
        /*
         * Metodo de insercion de estado de autorizado
         */
        public int insertEstadoAutorizado(EstadoAutorizado estado)
        {
            lock (locker)
            {
                // EstadoAutorizado has no primary key, so this always adds a new row.
                return conn.InsertOrReplace(estado);
            }   
        }

        /*
         * Metodo de insercion de adjunto
         */
        public int insertAdjunto(Adjunto adjunto)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(adjunto);
            }
        }

        /*
        * Metodo de insercion de motivo solicitud
        * */
        public int insertMotivoSolicitud(MotivoSolicitud motivo)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(motivo);
            }
        }

        /*
        * Metodo de insercion de Familiar
        * */
        public int insertFamiliar(Familiar familiar)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(familiar);
            }
        }

        /*
        * Metodo de insercion de Config
        * */
        public int insertConfig(RetirosCargaInicialConfig config)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(config);
            }
        }

        /*
         * Metodo obtener la configuracion de carga inicial
         */
        public RetirosCargaInicialConfig GetCargaInicialConfig()
        {
            lock (locker)
            {
                // Returns null when no initial-load configuration has been saved.
                return conn.Table<RetirosCargaInicialConfig>().FirstOrDefault();
            }
        }
        /*
         * Metodo obtener todas las solicitudes de retiro
         */
        public List<Solicitud> getAllSolicitudes()
        {
            lock (locker)
            {
                return conn.Table<Solicitud>().ToList();
            }
        }

        /*
         * Metodo obtener todos los autorizados del apoderado
         */
        public List<Autorizado> getAllAutorizados()
        {
            lock (locker)
            {
                return conn.Table<Autorizado>().ToList();
            }
        }

        /*
        * Metodo obtener todos los autorizados del colegio
        */
        public List<AutorizadoTodo> getAllAutorizadosTodo()
        {
            lock (locker)
            {
                return conn.Table<AutorizadoTodo>().ToList();
            }
        }

        /*
         * Metodo obtener todas las solicitudes de retiro por alumno
         */
        public List<Solicitud> getAllSolicitudesPorAlumno(string idAlumno)
        {
            lock (locker)
            {
                // Exact string match; a null idAlumno matches no rows.
                return conn.Table<Solicitud>().Where(s => s.UuidEstudiante == idAlumno).ToList();
            }
        }

        /*
        * Metodo obtener las personas autorizadas de una solicitud de retiro
        */
        public List<PersonaAutorizada> getAllSolicitudesPersonaAutorizadaPorAlumno(string uuidSolicitud)
        {
            lock (locker)
            {
                // Matches the UuidSolicitud set by the caller before insert; people left without
                // it are never returned.
                return conn.Table<PersonaAutorizada>().Where(pa => pa.UuidSolicitud == uuidSolicitud).ToList();
            }
        }

        /*
        * Metodo obtener todas las autorizados del colegio por alumno
        */
        public List<AutorizadoTodo> getAllAutorizadosTodoPorAlumno(string idAlumno)
        {
            lock (locker)
            {
                return conn.Table<AutorizadoTodo>().Where(a => a.Alumno == idAlumno).ToList();
            }
        }

        /*
        * Metodo obtener todos los autorizados del apoderado por alumno
        */
        public List<Autorizado> getAllAutorizadosPorAlumno(string idAlumno)
        {
            lock (locker)
            {
                return conn.Table<Autorizado>().Where(a => a.Alumno == idAlumno).ToList();
            }
        }

        /*
        * Metodo obtener los estados de una autorizacion
        */
        public List<EstadoAutorizado> getAllSolicitudesEstadoPorAlumno(string uuidAutorizacion)
        {
            lock (locker)
            {
                // Despite its name, this filters by authorization uuid, not by student.
                return conn.Table<EstadoAutorizado>().Where(ea => ea.UuidAutorizacion == uuidAutorizacion).ToList();
            }
        }

        /*
        * Metodo obtener todas los adjuntos de una solicitud de retiro
        */
        public List<Adjunto> getAllSolicitudesAdjuntoPorAlumno(string uuidSolicitud)
        {
            lock (locker)
            {
                return conn.Table<Adjunto>().Where(ad => ad.UuidSolicitud == uuidSolicitud).ToList();
            }
        }

        /*
        * Metodo obtener todas los motivos de solicitudes
        * */
        public List<MotivoSolicitud> getAllMotivoSolicitud()
         {
             lock (locker)
             {
                 return conn.Table<MotivoSolicitud>().ToList();
             }
         }

        /*
        * Metodo obtener todos los Familiares del alumno
        * */
        public List<Familiar> getAllFamiliares()
        {
            lock (locker)
            {
                return conn.Table<Familiar>().ToList();
            }
        }

        /*
         * Metodo eliminar todos los Familiares del alumno
         * */
        public bool deleteAllObtenerFamiliares()
        {
            lock (locker)
            {
                // False means nothing was deleted, including when the table was already empty, not
                // that the delete failed.
                if (conn.DeleteAll<Familiar>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Deletes only the requests; their authorized persons and attachments stay in their own
        /// tables.
        /// </summary>
        public bool deleteAllSolicitudes()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Solicitud>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool deleteAllAutorizadosTodo()
        {
            lock (locker)
            {
                if (conn.DeleteAll<AutorizadoTodo>() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool deleteAllAutorizados()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Autorizado>() > 0)
                {
                    return true;
                }
                return false;
            }
        }


        public bool deleteAllConfigsIniciales()
{
            lock (locker)
            {
                return conn.DeleteAll<RetirosCargaInicialConfig>() > 0;   
            }
        }
    }
}
