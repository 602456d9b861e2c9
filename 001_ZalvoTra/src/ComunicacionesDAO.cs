/*
 * Reads and writes communications and their attachments in the local SQLite database, through the
 * connection and lock of SNMobileDatabase instance 1. Every database call runs inside that lock,
 * so it is serialized with any other code that locks the same object. A communication can be keyed
 * by a numeric IdComunicacion or by IdComunicacionString, so most lookups and updates come as one
 * overload for each key. Updates also match IdPersona and TipoUsuario, which leaves copies stored
 * for other users untouched. Attachments live in the ComunicacionAdjunto and
 * ComunicacionModuloAdjuntos tables, each with its own insert, query and delete-all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class ComunicacionesDAO
    {

        /// <summary>
        /// Both are taken once from the shared database instance in the constructor. The lock only
        /// serializes access if every other user of this connection locks the same object.
        /// </summary>
        private SQLiteConnection conn;
        private object locker;

        public ComunicacionesDAO()
        {
            SNMobileDatabase zalvoTraDatabase = SNMobileDatabase.getInstance(1);
            conn = zalvoTraDatabase.getConnection();
            locker = zalvoTraDatabase.getLocker();
        }

        /// <summary>
        /// Inserta una comunicación en la base de datos
        /// </summary>
        /// <param name="item">Comunicación a insertar</param>
        /// <returns>cantidad de filas insertadas</returns>
        public int insert(Comunicacion item)
        {
            lock (locker)
            {
                return conn.Insert(item);
            }
        }

        /// <summary>
        /// Sets Estado to 2 on every row that matches all three ids and returns the count of
        /// changed rows, 0 when none match. The ids are ints, so concatenation puts plain numbers
        /// into the SQL; for example (5, 12, 1) gives "IdPersona = 12 and IdComunicacion = 5 and
        /// TipoUsuario = 1".
        /// </summary>
        public int marcarComoLeida(int idComunicacion, int idPersona, int tipoUsuario)
        {
            string query = "UPDATE Comunicacion set Estado = 2 WHERE " +
                "IdPersona = " + idPersona + " and " +
                "IdComunicacion = " + idComunicacion + " and " +
                "TipoUsuario = " + tipoUsuario + ";";
            lock (locker)
            {
                return conn.Execute(query);
            }
        }

        /// <summary>
        /// Same match as the numeric overload, on the string id: the same notice stored for another
        /// person or user type stays unread.
        /// </summary>
        public int marcarComoLeida(string idComunicacion, int idPersona, int tipoUsuario)
        {
            string query = "UPDATE Comunicacion set Estado = 2 WHERE IdComunicacionString = ? and IdPersona = ? and TipoUsuario = ?;";
            lock (locker)
            {
                return conn.Execute(query, idComunicacion, idPersona, tipoUsuario);
            }
        }

        /// <summary>
        /// Content is bound as a ? parameter, so its text is stored as given, while the ids are
        /// concatenated as in marcarComoLeida. Returns the count of updated rows.
        /// </summary>
        public int addContent(int idComunicacion, int idPersona, int tipoUsuario, string content)
        {
            string query = "UPDATE Comunicacion set Content = ? where " +
                "IdPersona = " + idPersona + " and " +
                "IdComunicacion = " + idComunicacion + " and " +
                "TipoUsuario = " + tipoUsuario + ";";

            lock (locker)
            {
                return conn.Execute(query, content);
            }
        }

        /// <summary>
        /// Matches on IdComunicacionString with every value bound. The arguments are listed in
        /// placeholder order: content, idPersona, idComunicacion, tipoUsuario.
        /// </summary>
        public int addContent(string idComunicacion, int idPersona, int tipoUsuario, string content)
        {
            string query = "UPDATE Comunicacion set Content = ? where IdPersona = ? and IdComunicacionString = ? and TipoUsuario = ?;";

            lock (locker)
            {
                return conn.Execute(query, content, idPersona, idComunicacion, tipoUsuario);
            }
        }

        /// <summary>
        /// Returns the first row with this string id across all persons and user types, or null
        /// when none exists. It runs the same query as get(string).
        /// </summary>
        public Comunicacion getComunicacion(string idComunicacion)
        {
            lock (locker)
            {
                var query = conn.Table<Comunicacion>().Where(c => c.IdComunicacionString == idComunicacion);
                return query.FirstOrDefault();
            }
        }

        /// <summary>
        /// Same query as get(int): the first row with that numeric id whoever it belongs to, or
        /// null.
        /// </summary>
        public Comunicacion getCommtrack(int idComunicacion)
        {
            lock (locker)
            {
                var query = conn.Table<Comunicacion>().Where(c => c.IdComunicacion == idComunicacion);
                return query.FirstOrDefault();
            }
        }

        public Comunicacion get(int idComunicacion)
        {
            lock (locker)
            {
                var query = conn.Table<Comunicacion>().Where(c => c.IdComunicacion == idComunicacion);
                return query.FirstOrDefault();
            }
        }

        public Comunicacion get(string idComunicacionString)
        {
            lock (locker)
            {
                var query = conn.Table<Comunicacion>().Where(c => c.IdComunicacionString == idComunicacionString);
                return query.FirstOrDefault();
            }
        }


        /// <summary>
        /// Obtiene una comunicación en específico dependiendo de cada usuario
        /// </summary>
        /// <param name="idComunicacion">id de la comunicación</param>
        /// <param name="idPersona">id del usuario</param>
        /// <param name="tipoUsuario">tipo de usuario</param>
        /// <returns>Comunicación</returns>
        public Comunicacion get(int idComunicacion, int idPersona, int tipoUsuario)
        {
            lock (locker)
            {
                // All three conditions must hold, so the same communication stored for another
                // person or user type is not returned.
                var query = conn.Table<Comunicacion>().Where(
                    i =>  i.IdComunicacion == idComunicacion &&
                    i.IdPersona == idPersona &&
                    i.TipoUsuario == tipoUsuario);

                return query.FirstOrDefault();
                
            }
        }

        /// <summary>
        /// Returns every stored communication of every person, with no ordering applied.
        /// </summary>
        public List<Comunicacion> get()
        {
            lock (locker)
            {

                var query = conn.Table<Comunicacion>();

                return query.ToList<Comunicacion>();
            }
        }

        /// <summary>
        /// Lists the person's communications newest first. FechaIngreso is text, so the ORDER BY
        /// builds a sortable key from fixed character positions: month 1-2, day 4-5, year 7-10,
        /// hour 12-13, minute 15-16. For example, "03/14/2021 09:05" becomes "2021-03-14 09:05".
        /// </summary>
        public List<Comunicacion> getByPersona(int idPersona, int tipoUsuario)
        {
            string query = "select * from Comunicacion as c where c.IdPersona = " + idPersona +" order by substr(c.FechaIngreso,7,4)||'-'||substr(c.FechaIngreso,1,2)||'-'||substr(c.FechaIngreso,4,2)||' '||substr(c.FechaIngreso,12,2)||':'||substr(c.FechaIngreso,15,2) desc;";


            lock (locker)
            {
                return conn.Query<Comunicacion>(query);
            }
        }

        //Buscar todas las comunicaciones (Para Director o Secretaría)
        public List<Comunicacion> getByPersona()
        {
            // Same date ordering as the filtered overload, applied to all rows of every person.
            string query = "select * from Comunicacion as c order by substr(c.FechaIngreso,7,4)||'-'||substr(c.FechaIngreso,1,2)||'-'||substr(c.FechaIngreso,4,2)||' '||substr(c.FechaIngreso,12,2)||':'||substr(c.FechaIngreso,15,2) desc;";
            lock (locker)
            {
                return conn.Query<Comunicacion>(query);
            }
        }


        /// <summary>
        /// Elimina todas las comunicaciones
        /// </summary>
        /// <returns>bool. true si borró algún registro, false si no borró nada</returns>
        public bool deleteAll()
        {
            lock (locker)
            {

                // DeleteAll returns the number of rows removed, so an already empty table yields
                // false.
                if (conn.DeleteAll<Comunicacion>() > 0)
                {

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the row count reported by sqlite-net's Insert.
        /// </summary>
        public int insertAdjunto(ComunicacionAdjunto adjunto)
        {
            lock (locker)
            {
                return conn.Insert(adjunto);
            }
        }

        public int insertAdjuntoCom(ComunicacionModuloAdjuntos adjuntoCom)
        {
            lock (locker)
            {
                return conn.Insert(adjuntoCom);
            }
        }


        /// <summary>
        /// Matches the numeric IdComunicacion together with person and user type, and returns an
        /// empty list when nothing matches.
        /// </summary>
        public List<ComunicacionAdjunto> getAdjuntos(int idPersona, int tipoUsuario, int idComunicacion)
        {
            lock (locker)
            {

                var query = conn.Table<ComunicacionAdjunto>().Where(
                    i => i.IdComunicacion == idComunicacion &&
                    i.IdPersona == idPersona &&
                    i.TipoUsuario == tipoUsuario);

                return query.ToList();

            }
        }
        /// <summary>
        /// String-key counterpart, which finds attachments built by the string constructor of
        /// ComunicacionAdjunto.
        /// </summary>
        public List<ComunicacionAdjunto> getAdjuntos(int idPersona, int tipoUsuario, string idComunicacion)
        {
            lock (locker)
            {

                var query = conn.Table<ComunicacionAdjunto>().Where(
                    i => i.IdComunicacionString == idComunicacion &&
                    i.IdPersona == idPersona &&
                    i.TipoUsuario == tipoUsuario);

                return query.ToList();

            }
        }

        /// <summary>
        /// Returns rows whose id_comunicacion_nueva equals the given id. Any exception from the
        /// query is swallowed and null is returned, so callers can get null as well as an empty
        /// list.
        /// </summary>
        public List<ComunicacionModuloAdjuntos> getAdjuntosNuevos(string idComunicacionNueva)
        {

            try
            {
                    string query = "select * from ComunicacionModuloAdjuntos as c where c.id_comunicacion_nueva = ?";

                    lock (locker)
                    {
                        return conn.Query<ComunicacionModuloAdjuntos>(query, idComunicacionNueva);
                    }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Removes the attachments of all persons at once and returns true only if at least one row
        /// went. deleteModAdjuntos below does the same for the other table.
        /// </summary>
        public bool deleteAdjuntos()
        {
            lock (locker)
            {

                if (conn.DeleteAll<ComunicacionAdjunto>() > 0)
                {

                    return true;
                }

                return false;
            }
        }

        public bool deleteModAdjuntos()
        {
            lock (locker)
            {

                if (conn.DeleteAll<ComunicacionModuloAdjuntos>() > 0)
                {

                    return true;
                }

                return false;
            }
        }


    }
}
