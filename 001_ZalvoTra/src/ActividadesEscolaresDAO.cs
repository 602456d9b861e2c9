/*
 * Reads and writes the local SQLite tables behind school activities through sqlite-net: head
 * teacher, subject filter, activity list and detail, years, filter options, iterations, revisions
 * and their attachments. Most entities get the same calls: insert through InsertOrReplace, read
 * all rows or only the first, and delete every row with a bool that is true only when at least one
 * row went away. Selective reads exist for the activity list (by subjects and status), iteration
 * attachments (by iteration uuid), own attachments (by activity uuid), revisions (highest
 * iteration) and revision attachments (by iteration number). Deletes clear whole tables, except
 * one overload that removes a single revision attachment by uuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SQLite;
using ZalvoTra.DAL;

namespace ZalvoTra
{
    public class ActividadesEscolaresDAO
    {
        private SQLiteConnection conn;
        /// <summary>
        /// Lock object handed out by the database instance; each method wraps its connection call
        /// in lock(locker), so calls from several threads reach the connection one at a time,
        /// together with any other code locking the same object.
        /// </summary>
        private object locker;

        public ActividadesEscolaresDAO()
        {
            // The connection and lock are fetched once here and kept for the life of this DAO.
            SNMobileDatabase db = SNMobileDatabase.getInstance(1);
            conn = db.getConnection();
            locker = db.getLocker();
        }

        public int insertarProfesorJefe(ProfJefeCloud item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public ProfJefeCloud obtenerProfesorJefe()
        {
            lock (locker)
            {
                // ToList reads every row before FirstOrDefault picks one, so the result is
                // whichever row comes first in table order, or null when the table is empty.
                return conn.Table<ProfJefeCloud>().ToList().FirstOrDefault();
            }
        }

        public bool eliminarProfesorJefe()
        {
            lock (locker)
            {
                // DeleteAll returns the number of rows removed, so false means the table was
                // already empty; errors from SQLite surface as exceptions, not as false.
                if (conn.DeleteAll<ProfJefeCloud>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarFiltroAsignaturas(FiltroAsignatura item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public List<FiltroAsignatura> obtenerFiltroAsignaturas()
        {
            lock (locker)
            {
                return conn.Table<FiltroAsignatura>().ToList();
            }
        }

        public bool eliminarFiltroAsignaturas()
        {
            lock (locker)
            {
                if (conn.DeleteAll<FiltroAsignatura>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarDatosActividades(DatosActividades item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public DatosActividades obtenerDatoActividades()
        {
            lock (locker)
            {
                return conn.Table<DatosActividades>().ToList().FirstOrDefault();
            }
        }

        public bool eliminarDatoActividades()
        {
            lock (locker)
            {
                if (conn.DeleteAll<DatosActividades>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarActividadesEscolares(ActividadesEscolares item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Builds a parameterised WHERE clause: "Status = ?" when status is non-empty, then all
        /// subjects OR-ed inside one parenthesised group, joined with AND when a status is present.
        /// Example: status "P" and subjects {a, b} give WHERE Status = ? AND (uuidAsignatura = ?
        /// OR uuidAsignatura = ? ) with parameters P, a, b in that order. With no status and an
        /// empty array no WHERE is added and every row comes back; a null array throws on Length.
        /// </summary>
        public List<ActividadesEscolares> obtenerActividadesEscolares(string[] asignaturas, String status = null)
        {
            string where = string.Empty;
            // Placeholders are positional, so values must be added in the same order as their ?
            // marks appear in the text.
            List<object> parametros = new List<object>();
            if (!string.IsNullOrEmpty(status) || asignaturas.Length > 0)
                where += "WHERE ";
            if (!string.IsNullOrEmpty(status))
            {
                where += "Status = ?";
                parametros.Add(status);
            }

            for (int i = 0; i < asignaturas.Length; i++)
            {
                String uuid = asignaturas[i];
                // Only the first subject opens the parenthesis; the closing one is appended when
                // the query is assembled below, and only when the array is non-empty.
                if (i == 0)
                    where += " " + (where.Contains("Status = ") ? "AND" : "") + " (uuidAsignatura = ? ";
                else
                    where += " OR uuidAsignatura = ? ";
                parametros.Add(uuid);
            }

            // This overload adds no ORDER BY, unlike the parameterless one, so rows come back in
            // whatever order SQLite returns them.
            string strQueryUsuarios = "SELECT * FROM ActividadesEscolares " + (String.IsNullOrEmpty(where) ? "" : where + (asignaturas.Length > 0 ? ")" : ""));
            lock (locker)
            {
                return conn.Query<ActividadesEscolares>(strQueryUsuarios, parametros.ToArray());
            }
        }

        public List<ActividadesEscolares> obtenerActividadesEscolares()
        {
            lock (locker)
            {
                // The descending sort on FechaLimite is part of the sqlite-net query and runs
                // before ToList materialises the rows.
                return conn.Table<ActividadesEscolares>().OrderByDescending(x => x.FechaLimite).ToList();
            }
        }

        public bool eliminarActividadesEscolares()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ActividadesEscolares>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarAnioActividades(AnioActividades item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public List<AnioActividades> obtenerAnioActividades()
        {
            lock (locker)
            {
                return conn.Table<AnioActividades>().ToList();
            }
        }

        public bool eliminarAnioActividades()
        {
            lock (locker)
            {
                if (conn.DeleteAll<AnioActividades>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarOpcionesFiltro(OpcionesFiltro item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public void actualizarOpcionFiltro(OpcionesFiltro opcionFiltro)
        {
            lock (locker)
            {

            }
        }

        public List<OpcionesFiltro> obtenerOpcionesFiltro()
        {
            lock (locker)
            {
                return conn.Table<OpcionesFiltro>().ToList();
            }
        }

        public bool eliminarOpcionesFiltro()
        {
            lock (locker)
            {
                if (conn.DeleteAll<OpcionesFiltro>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarActividadesEscolaresDetalle(ActividadEscolarDetalle item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public ActividadEscolarDetalle obtenerActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                // Like obtenerProfesorJefe, this yields the first stored detail row or null, with
                // no filter on the activity uuid.
                return conn.Table<ActividadEscolarDetalle>().ToList().FirstOrDefault();
            }
        }

        public bool eliminarActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                if (conn.DeleteAll<ActividadEscolarDetalle>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarAdjuntoActividadesEscolaresDetalle(AdjuntosActividadEscolarDetalle item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Returns attachments of every activity in the table, unlike the own-attachment read
        /// further down, which filters by activity uuid.
        /// </summary>
        public List<AdjuntosActividadEscolarDetalle> obtenerAdjuntoActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                return conn.Table<AdjuntosActividadEscolarDetalle>().ToList();
            }
        }

        public int insertarAdjuntosPropiosActividadesEscolaresDetalle(AdjuntosPropiosActividadEscolarDetalle item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }


        public bool eliminarAdjuntoActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                if (conn.DeleteAll<AdjuntosActividadEscolarDetalle>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarIteracionesActividadesEscolaresDetalle(IteracionesActividadEscolarDetalle item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public List<IteracionesActividadEscolarDetalle> obtenerIteracionesActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                return conn.Table<IteracionesActividadEscolarDetalle>().ToList();
            }
        }

        public bool eliminarIteracionesActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                if (conn.DeleteAll<IteracionesActividadEscolarDetalle>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarAdjuntoIteracionesActividadesEscolaresDetalle(AdjuntosIteracionesActividadEscolarDetalle item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public List<AdjuntosIteracionesActividadEscolarDetalle> obtenerAdjuntoIteracionesActividadesEscolaresDetalle(string UuidIteracion)
        {

            lock (locker)
            {
                // sqlite-net turns the Where lambda into a parameterised SQL condition, so only
                // attachments of that iteration are read from the table.
                return conn.Table<AdjuntosIteracionesActividadEscolarDetalle>().Where(i => i.UuidIteracion == UuidIteracion).ToList();
            }
        }

        public bool eliminarAdjuntoIteracionesActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                if (conn.DeleteAll<AdjuntosIteracionesActividadEscolarDetalle>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool eliminarAdjuntosPropiosActividadesEscolaresDetalle()
        {
            lock (locker)
            {
                if (conn.DeleteAll<AdjuntosPropiosActividadEscolarDetalle>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public int insertarRevision(Revision item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public int insertarRevisionAdjunto(RevisionAdjunto item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        public Revision obtenerRevisionActividadesEscolaresDetalle()
        {
            Revision rev;
            lock (locker)
            {
                // Max runs over the rows the query enumerates to find the highest Iteracion and
                // throws InvalidOperationException on an empty table; the next query then fetches
                // a row with that number, the first one if several share it. Keeping both under
                // one lock stops another thread from changing the table in between.
                var maxValue = conn.Table<Revision>().Max(x => x.Iteracion);
                rev = conn.Table<Revision>().Where(i => i.Iteracion == maxValue).FirstOrDefault();
            }
            return rev;
        }

        public List<RevisionAdjunto> obtenerAdjuntosRevisionActividadesEscolaresDetalle(int iteracion)
        {
            lock (locker)
            {
                // Links revision attachments to a revision by iteration number, the value
                // RevisionAdjunto receives from its caller when built.
                return conn.Table<RevisionAdjunto>().Where(r => r.Iteracion == iteracion).ToList();
            }
        }

        public List<AdjuntosPropiosActividadEscolarDetalle> obtenerAdjuntosPropiosActividadesEscolaresDetalle(string uuidActividad)
        {
            lock (locker)
            {
                // Filters own attachments by the activity uuid given to their constructor; rows of
                // other activities stay in the table until the whole-table delete clears them.
                return conn.Table<AdjuntosPropiosActividadEscolarDetalle>().Where(r => r.UuidActividadEscolar == uuidActividad).ToList();
            }
        }

        public bool eliminarRevision()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Revision>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool eliminarRevisionAdjunto()
        {
            lock (locker)
            {
                if (conn.DeleteAll<RevisionAdjunto>() > 0)
                    return true;
                else
                    return false;
            }
        }

        public bool eliminarRevisionAdjunto(String uuid)
        {
            lock (locker)
            {
                // Deletes only the attachment whose uuid matches, bound as a named parameter;
                // SQLite treats == the same as =.
                var command = conn.CreateCommand("DELETE FROM RevisionAdjunto WHERE Uuid == @Uuid; ");
                command.Bind("@Uuid", uuid);
                // This lock is taken again on the object already held above; C# monitors are
                // re-entrant, so the thread does not block itself.
                lock (locker)
                {
                    if (command.ExecuteNonQuery() > 0)
                        return true;
                    else
                        return false;
                }

            }
        }

        public int ObtenerCantidadDeActividades() {
            lock (locker)
            {
                // Reads every row into a list only to count it.
                return conn.Table<ActividadesEscolares>().ToList().Count;
            }
        }
    }
}
