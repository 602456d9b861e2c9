/*
 * Serves the menu sections stored in the Seccion table and their per-period sync records. The two
 * menu queries decide at runtime which sections appear: each section id is kept only when its
 * related configuration table has at least one enabled row, and UNION merges the pieces and drops
 * duplicates before the result is sorted by Orden. The other methods read sections by id, Posicion
 * or Nombre, write Novedades flags, and keep a SeccionSync LastUpdate per section and period.
 * Every database call runs inside the lock taken from the instance returned by getInstance(1).
 */
using System.Collections.Generic;

using SQLite;

namespace ZalvoTra.DAL
{
    public class SeccionDao
    {
        private SQLiteConnection conn;
        private object locker;
        public SeccionDao()
        {
            var zalvoTraDatabaseInstance = SNMobileDatabase.getInstance(1);
            conn = zalvoTraDatabaseInstance.getConnection();
            locker = zalvoTraDatabaseInstance.getLocker();
        }

        public List<Seccion> GetAll()
        {
            // Each branch adds one Seccion row only if its gate subquery counts at least one
            // matching row. Ids 9 and 1001 have no gate and are always included when present in
            // Seccion, while id 1000 is never included here. Id 7 has two gates, so it appears
            // when either the communications cloud configuration is enabled or its visualization
            // is published, and UNION keeps a single copy when both hold. Example: a Conducta row
            // with Publicar = 1 but InasistenciasPublicar and AtrasosPublicar both 0 yields id 1
            // but not id 2.
            var SQL = "SELECT * FROM ( " +
                "SELECT s.* FROM Seccion s where id = 1 AND " +
                "(select count(*) from ConfigVisualizacionConducta where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 2 AND " +
                "(select count(*) from ConfigVisualizacionConducta where InasistenciasPublicar = 1 OR AtrasosPublicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 3 AND " +
                "(select count(*) from ConfigVisualizacionCompaneros where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 4 AND " +
                "(select count(*) from ConfigVisualizacionCalificaciones where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 5 AND " +
                "(select count(*) from ConfigVisualizacionInformes where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 6 AND " +
                "(select count(*) from ConfigVisualizacionProfesores where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 7 AND " +
                "(select count(*) from ComunicacionCloudConfiguracion where habilitado = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 7 AND " +
                "(select count(*) from ConfigVisualizacionComunicaciones where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 8 AND " +
                "(select count(*) from ConfigVisualizacionObservaciones where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 9 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 10 AND " +
                "(select count(*) from ConfigVisualizacionAgenda where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 11 AND " +
                "(select count(*) from ConfigVisualizacionSalud where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 12 AND " +
                "(select count(*) from ConfigVisualizacionHorario where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 13 AND " +
                "(select count(*) from Colegio where Extracurriculares = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 14 AND " +
                "(select count(*) from ConfigVisualizacionMaterialDocente where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 15 AND " +
                "(select count(*) from ConfigPlanes where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 16 AND " +
                "(select count(*) from ConfigVisualizacionSesionesDeClase where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 17 AND " +
                "(select count(*) from ActEscolarCloudConfiguracion where habilitado=1 and version >= 2) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 18 AND " +
                "(select count(*) from MapaAprendizajeCloudConfiguracion where habilitado=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 19 AND " +
                "(select count(*) from EncuestaCovidCloudConfiguration where habilitado=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 20 AND " +
                "(select count(*) from RetiroCloudConfiguracion where habilitado=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 21 AND " +
                "(select count(*) from ConfigVisualizacionDatosPersonales where Publicar=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 1001 " +
                ") AS s ORDER BY Orden ASC;";
            lock (locker)
            {
                return conn.Query<Seccion>(SQL);
            }
        }

        /// <summary>
        /// Returns the sections that are enabled and flagged with news. Gating matches GetAll
        /// except that ids 1 and 2 both depend only on Conducta Publicar and id 1001 is absent. The
        /// outer WHERE s.Novedades keeps only rows whose Novedades is nonzero, as set by the
        /// UpdateNovedad methods.
        /// </summary>
        public List<Seccion> GetSeccionesConNovedades()
        {
            // The id 9 gate has no > 0 comparison, and SQLite treats the count as true when it is
            // nonzero. It joins every ConfigVisualizacionCobranza row with the first row of
            // ConfigVisualizacionPagos, the first selected Usuario and the first RelFam, so an
            // empty table among those removes id 9. A row passes when either payment configuration
            // is published and either the user has Tipo 1 with ApoCuenta, or the relation is
            // ApoAcademico with CantFam 1 and cobranza is visible to that role.
            var SQL = "SELECT s.* FROM ( " +
                "SELECT s.* FROM Seccion s where (id = 1 OR id = 2) AND " +
                "(select count(*) from ConfigVisualizacionConducta where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 3 AND " +
                "(select count(*) from ConfigVisualizacionCompaneros where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 4 AND " +
                "(select count(*) from ConfigVisualizacionCalificaciones where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 5 AND " +
                "(select count(*) from ConfigVisualizacionInformes where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 6 AND " +
                "(select count(*) from ConfigVisualizacionProfesores where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 7 AND " +
                "(select count(*) from ComunicacionCloudConfiguracion where habilitado = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 7 AND " +
                "(select count(*) from ConfigVisualizacionComunicaciones where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 8 AND " +
                "(select count(*) from ConfigVisualizacionObservaciones where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 9 AND " +
                "( SELECT count(*) from ConfigVisualizacionCobranza cvc " +
                    "JOIN (select * from ConfigVisualizacionPagos limit 1) as cvp " +
                    " JOIN (select * from Usuario where Seleccionada limit 1) as u " +
                    " JOIN (select * from RelFam limit 1) as rf " +
                "WHERE " +
                "(cvc.Publicar = 1 OR cvp.Publicar = 1) AND " +
                " ((u.Tipo = 1 AND rf.ApoCuenta = 1) OR (rf.ApoAcademico = 1 AND cvc.VisibleApoAcademico = 1 AND rf.CantFam = 1) ) " +
              ") " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 10 AND " +
                "(select count(*) from ConfigVisualizacionAgenda where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 11 AND " +
                "(select count(*) from ConfigVisualizacionSalud where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 12 AND " +
                "(select count(*) from ConfigVisualizacionHorario where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 13 AND " +
                "(select count(*) from Colegio where Extracurriculares = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 14 AND " +
                "(select count(*) from ConfigVisualizacionMaterialDocente where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 15 AND " +
                "(select count(*) from ConfigPlanes where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 16 AND " +
                "(select count(*) from ConfigVisualizacionSesionesDeClase where Publicar = 1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 17 AND " +
                "(select count(*) from ActEscolarCloudConfiguracion where habilitado=1 and version >= 2) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 18 AND " +
                "(select count(*) from MapaAprendizajeCloudConfiguracion where habilitado=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 19 AND " +
                "(select count(*) from EncuestaCovidCloudConfiguration where habilitado=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 20 AND " +
                "(select count(*) from RetiroCloudConfiguracion where habilitado=1) > 0 " +
                "UNION " +
                "SELECT s.* FROM Seccion s where id = 21 AND " +
                "(select count(*) from ConfigVisualizacionDatosPersonales where Publicar=1) > 0 " +
                " ) AS s WHERE s.Novedades ORDER BY Orden ASC;";
            lock (locker)
            {
                return conn.Query<Seccion>(SQL);
            }
        }

        /// <summary>
        /// Returns the section with this Id, or null when none exists.
        /// </summary>
        public Seccion getById(int id)
        {
            lock (locker)
            {
                return conn.Table<Seccion>().Where(i => i.Id == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the first section at this menu position, or null when none exists.
        /// </summary>
        public Seccion GetByPosicion(int posicion)
        {
            lock (locker)
            {
                return conn.Table<Seccion>().Where(i => i.Posicion == posicion).FirstOrDefault();
            }
        }

        /// <summary>
        /// Looks up the sync record by the section and period pair that insertSync treats as its
        /// key, and returns null when none exists yet.
        /// </summary>
        public SeccionSync getSync(int idSeccion, int periodo)
        {
            lock (locker)
            {
                return conn.Table<SeccionSync>().Where(i => i.IdSeccion == idSeccion && i.Periodo == periodo).FirstOrDefault();
            };
        }

        /// <summary>
        /// Returns only the section with id 1000, which neither menu query includes, or an empty
        /// list when that row is missing.
        /// </summary>
        public List<Seccion> GetSecciones()
        {
            string SQL = "SELECT * FROM Seccion WHERE id = 1000;";
            lock (locker)
            {
                return conn.Query<Seccion>(SQL);
            }
        }

        /// <summary>
        /// Returns the first section with exactly this Nombre, or null.
        /// </summary>
        public Seccion getByNombre(string nombre)
        {
            lock (locker)
            {
                return conn.Table<Seccion>().Where(i => i.Nombre == nombre).FirstOrDefault();
            }
        }

        /// <summary>
        /// Overwrites a row with the same primary key instead of failing, and returns the affected
        /// row count.
        /// </summary>
        public int insert(Seccion item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Accepts any object, so sqlite-net picks the table from the mapping of its runtime type.
        /// </summary>
        public int insertOrReplace(object item)
        {
            lock (locker)
            {
                return conn.InsertOrReplace(item);
            }
        }

        /// <summary>
        /// Upserts by the (IdSeccion, Periodo) pair rather than the primary key: an existing pair
        /// has only its LastUpdate changed, and a new pair is inserted whole. The count and the
        /// write run under one lock, so no other caller holding the same lock can insert the pair
        /// in between and create a duplicate.
        /// </summary>
        public int insertSync(SeccionSync item)
        {
            var COUNT = "SELECT COUNT(*) FROM SeccionSync where idSeccion = ? AND Periodo = ?";
            var UPDATE = "UPDATE SeccionSync SET LastUpdate = ? where idSeccion = ? AND Periodo = ?";
            var c = 0;
            lock (locker)
            {
                if (conn.ExecuteScalar<int>(COUNT, item.IdSeccion, item.Periodo) > 0)
                {
                    // A null LastUpdate is stored as an empty string, and the other columns of the
                    // existing row keep their stored values.
                    c = conn.Execute(UPDATE, item.LastUpdate ?? "", item.IdSeccion, item.Periodo);
                }
                else
                {
                    c = conn.Insert(item);
                }
            }
            // Row count from whichever branch ran. An UPDATE that matches several rows with the
            // same pair returns more than 1.
            return c;
        }

        /// <summary>
        /// Updates each section by its primary key and returns the total number of rows changed.
        /// Sections that are not already stored are not inserted.
        /// </summary>
        public int UpdateAll(List<Seccion> secciones)
        {
            lock (locker)
            {
                return conn.UpdateAll(secciones);
            }
        }

        /// <summary>
        /// Sets Novedades to 1 or 0 on every section at this Posicion, and returns how many rows
        /// changed, which is 0 when no section is at that position.
        /// </summary>
        public int UpdateNovedadByPosicion(int posicionEnMenu, bool novedad)
        {
            // The command is built and bound before the lock is taken, so only its execution is
            // serialized.
            var SQL = conn.CreateCommand("UPDATE Seccion SET Novedades = @novedad WHERE Posicion = @posicion");
            SQL.Bind("@novedad", novedad ? 1 : 0);
            SQL.Bind("@posicion", posicionEnMenu);
            lock (locker)
            {
                return SQL.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Works like UpdateNovedadByPosicion but is keyed by Id. The bool is bound as 1 or 0, the
        /// values that the outer WHERE s.Novedades treats as true and false.
        /// </summary>
        public int UpdateNovedadById(int IdSeccion, bool novedad)
        {
            var SQL = conn.CreateCommand("UPDATE Seccion SET Novedades = @novedad WHERE Id = @idseccion");
            SQL.Bind("@novedad", novedad ? 1 : 0);
            SQL.Bind("@idseccion", IdSeccion);
            lock (locker)
            {
                return SQL.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns false when the table was already empty, since nothing was deleted.
        /// </summary>
        public bool deleteAll()
        {
            lock (locker)
            {
                if (conn.DeleteAll<Seccion>() > 0) return true;
                else return false;
            }
        }

    }
}
