/*
 * Downloads a student's grades for one grade type and period from the remote API when the device
 * is online, then replaces the locally stored rows for that period and all stored averages, and
 * adds the subject breakdowns and, when sent, the section permissions. Every other method reads or
 * writes that local store through a data-access object created for the call. The user session is
 * read once in the constructor and used to build each request. Display helpers take a subject row
 * and the visualization config for its level and give the number of detail rows shown and the cell
 * index behind each one. Choosing the current student starts from the id saved in session
 * variables and moves to a student whose level config is published.
 */
using ZalvoTra.AL;
using static ZalvoTra.ManejadorDeErrores;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using System;
using Plugin.Connectivity;
using System.Collections.Generic;
using System.Linq;
using Autofac;

namespace ZalvoTra
{
    /// <summary>
    /// Grades section. The constructor copies ID_SECCION and CODIGO into the base IdSeccion and
    /// Codigo.
    /// </summary>
    public class CalificacionesController : ControladorSeccionBase
    {
        /// <summary>
        /// Section id passed to SeccionesController when the last update time and the menu position
        /// are stored.
        /// </summary>
        public const int ID_SECCION = 4;
        /// <summary>
        /// Also used as the JSON key for the list of students, as the key for each student's grade
        /// array and as the permission name read by mostrarSeccion.
        /// </summary>
        public const string CODIGO = "calificaciones";

        /// <summary>
        /// Values of ConfigVisualizacionCalificaciones.OpcionesHijasDetalle and ColumnasParciales.
        /// </summary>
        public enum OpcionesHijasDetalle { SinOpcion = 0, MostrarOpcion = 1 }
        public enum OpcionesColumnasParciales { SinColumnas = 0, ConColumnas = 1 }
        /// <summary>
        /// Created again in each method that uses it. Several getters set it back to null after
        /// reading.
        /// </summary>
        private CalificacionesDao calificacionDao;
        private CalificacionesPromediosDAO promediosDao;
        private ConfigCalificacionesDAO configDao;
        private ZalvoTra.DAL.ConfigCalificacionesDAO configCalificacionesDao;
        /// <summary>
        /// Sends the grades request in updateCalificaciones.
        /// </summary>
        private ZalvoTra.NL.Connection2 conn = new ZalvoTra.NL.Connection2();
        private MenuController menuDataLayer;
        private VariablesSesionController vs;
        private IUtils utils;
        /// <summary>
        /// Taken from the login session when the controller is built, so a controller created
        /// before the session changes keeps the earlier user.
        /// </summary>
        private Usuario user;

        public CalificacionesController()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;
            vs = new VariablesSesionController();
            configDao = new ConfigCalificacionesDAO();
            user = ZalvoTra.AL.LoginController.Instance.getSession();
            // The lifetime scope is disposed at the end of the using block, but the resolved
            // IUtils instance stays in the field and is used later for tokens.
            using (var container = AppContainer.Container.BeginLifetimeScope())
            {
                utils = container.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Returns the Accion from ProcesarEstado when the server answers with an estado. It
        /// returns new Accion(16, true, "") when the device is offline, when there is no response
        /// or contenido, or when a student entry is null.
        /// </summary>
        public Accion updateCalificaciones(string tipoCalificacion, int periodo)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
                // The summary period is changed to 1 before the request. The stored rows, the
                // deletion and the last-update entry then all use period 1.
                if (periodo == CalificacionesRow.PERIODO_RESUMEN)
                {
                    periodo = 1;
                }

                var rol_usuario = user.Rol;
                var idintranet = user.IdIntranetColegio;
                var tipo = user.Tipo;
                var idpersona = user.GetIdPersona();

                JObject content = new JObject();
                content["rol"] = rol_usuario;
                content["idintranet"] = idintranet;
                content["tipo"] = tipo;
                content["idpersona"] = idpersona;
                content["tipocalificacion"] = tipoCalificacion;
                content["periodo"] = periodo;

                var codigoPais = user.CodigoPais;
                // The token is built from the role, the country code and the person id as a
                // string.
                JArray generic_token = utils.getGenericToken(rol_usuario, codigoPais, idpersona.ToString());

                JObject response = conn.PostToAPI(content, Connection2.calificaciones_url, true, generic_token);

                if (response == null)
                {
                    return new Accion(16, true, "");
                }

                JObject estado = (JObject)response.GetValue("estado");
                Accion lastStateAction = ManejadorDeErrores.Instance.ProcesarEstado(estado);

                // Local data is changed only when ProcesarEstado says to process. Otherwise the
                // action is returned and the stored grades stay as they were.
                if (lastStateAction.Procesar)
                {
                    JObject data = (JObject)response.GetValue("contenido");
                    if (data == null)
                    {
                        return new Accion(16, true, "");
                    }

                    // The last-update time is written before the old rows are deleted and the new
                    // ones inserted, so it is already saved if an insert later throws.
                    new SeccionesController().setLastUpdate(ID_SECCION, DateTime.Now.ToString(), periodo);
                    calificacionDao = new CalificacionesDao();
                    promediosDao = new CalificacionesPromediosDAO();
                    // Only this period's grade rows are deleted, but deleteAll removes the
                    // averages of every student and grade type, not just this request's type.
                    calificacionDao.deleteByPeriodo(periodo);
                    promediosDao.deleteAll();

                    /* Recorro calificaciones por alumno */
                    foreach (JObject content0 in (JArray)data.GetValue(CODIGO))
                    {
                        // Returning here leaves the deletes in place and keeps only the students
                        // inserted before this entry.
                        if (content0 == null)
                        {
                            return new Accion(16, true, "");
                        }

                        // The explicit cast throws when idalumno is missing or is not a number.
                        int idAlumno = (int)content0["idalumno"];

                        /* Calificaciones */

                        if (content0[CODIGO].HasValues)
                        {
                            foreach (JToken content1 in content0[CODIGO].Children().ToList())
                            {
                                var asig = new CalificacionesRow((JObject)content1, idAlumno, periodo, tipoCalificacion);
                                // A partial that has a value but origin 0 gets origin 1. For
                                // example, Parcial3 set with OrigenParcial3 0 becomes 1, while
                                // Parcial3 null with OrigenParcial3 0 stays 0. The same rule is
                                // applied to all twelve partials.
                                asig.OrigenParcial1 = asig.Parcial1 != null && asig.OrigenParcial1 == 0 ? 1 : asig.OrigenParcial1;
                                asig.OrigenParcial2 = asig.Parcial2 != null && asig.OrigenParcial2 == 0 ? 1 : asig.OrigenParcial2;
                                asig.OrigenParcial3 = asig.Parcial3 != null && asig.OrigenParcial3 == 0 ? 1 : asig.OrigenParcial3;
                                asig.OrigenParcial4 = asig.Parcial4 != null && asig.OrigenParcial4 == 0 ? 1 : asig.OrigenParcial4;
                                asig.OrigenParcial5 = asig.Parcial5 != null && asig.OrigenParcial5 == 0 ? 1 : asig.OrigenParcial5;
                                asig.OrigenParcial6 = asig.Parcial6 != null && asig.OrigenParcial6 == 0 ? 1 : asig.OrigenParcial6;
                                asig.OrigenParcial7 = asig.Parcial7 != null && asig.OrigenParcial7 == 0 ? 1 : asig.OrigenParcial7;
                                asig.OrigenParcial8 = asig.Parcial8 != null && asig.OrigenParcial8 == 0 ? 1 : asig.OrigenParcial8;
                                asig.OrigenParcial9 = asig.Parcial9 != null && asig.OrigenParcial9 == 0 ? 1 : asig.OrigenParcial9;
                                asig.OrigenParcial10 = asig.Parcial10 != null && asig.OrigenParcial10 == 0 ? 1 : asig.OrigenParcial10;
                                asig.OrigenParcial11 = asig.Parcial11 != null && asig.OrigenParcial11 == 0 ? 1 : asig.OrigenParcial11;
                                asig.OrigenParcial12 = asig.Parcial12 != null && asig.OrigenParcial12 == 0 ? 1 : asig.OrigenParcial12;

                                calificacionDao.insert(asig);
                            }
                        }

                        /* Promedios */

                        if (((JToken)content0).SelectToken("promedios").HasValues)
                        {
                            var prom = new CalificacionesPromedios2((JObject)((JToken)content0).SelectToken("promedios"), idAlumno, tipoCalificacion);
                            promediosDao.insert(prom);
                        }

                        /* Subasignaturas */

                        if (content0["subasignaturas"].HasValues)
                        {
                            // Each subasignatura is stored with the student, the period after the
                            // summary mapping and the grade type.
                            foreach (JToken content1 in content0["subasignaturas"].Children().ToList())
                            {
                                var asignatura = new Subasignatura((JToken)((JObject)content1), idAlumno, periodo, tipoCalificacion);
                                calificacionDao.insertSubasignatura(asignatura);
                            }
                        }
                    }

                    /* Sección - Permisos */
                    if (response.ContainsKey("permisos") && response.GetValue("permisos").Type != JTokenType.Null)
                    {
                        var permisoDao = new PermisoDao();
                        permisoDao.deleteAll();
                        JObject permisoContent = (JObject)response.GetValue("permisos");
                        permisoDao.insert(new Permiso(permisoContent, CODIGO));
                        permisoDao.insert(new Permiso(permisoContent, "companeros"));
                        permisoDao.insert(new Permiso(permisoContent, "comunicaciones"));
                        permisoDao.insert(new Permiso(permisoContent, "conducta"));
                        permisoDao.insert(new Permiso(permisoContent, "asistencia"));
                        permisoDao.insert(new Permiso(permisoContent, "materiales"));
                    }
                }


                // Returned whether or not it was processed, so callers see the server state even
                // when nothing was saved.
                return lastStateAction;
            }
            vs.PutInt(vs.HAS_INTERNET, 0);
            return new Accion(16, true, "");
        }

        /// <summary>
        /// Reads this student's stored rows for the period. The grade type is not part of the
        /// filter.
        /// </summary>
        public List<CalificacionesRow> getCalificaciones(int idAlumno, int periodo)
        {
            calificacionDao = new CalificacionesDao();
            List<CalificacionesRow> rows = calificacionDao.getCalificaciones(idAlumno, periodo);
            calificacionDao = null;
            return rows;
        }

        /// <summary>
        /// Finds a breakdown by its parent subject and column.
        /// </summary>
        public Subasignatura getSubasignatura(int idAlumno, int periodo, string tipoCalificacion, int idAsignatura, int columna)
        {
            calificacionDao = new CalificacionesDao();
            Subasignatura row = calificacionDao.getSubasignatura(idAlumno, periodo, tipoCalificacion, idAsignatura, columna);
            calificacionDao = null;
            return row;
        }

        /// <summary>
        /// Finds a breakdown directly by its own subasignatura id.
        /// </summary>
        public Subasignatura getSubasignatura(int idAlumno, int periodo, string tipoCalificacion, int idSubasignatura)
        {
            calificacionDao = new CalificacionesDao();
            Subasignatura row = calificacionDao.getSubasignatura(idAlumno, periodo, tipoCalificacion, idSubasignatura);
            calificacionDao = null;
            return row;
        }

        public CalificacionesRow getCalificacion(int idAlumno, int periodo, string tipoCalificacion, int idAsignatura)
        {
            calificacionDao = new CalificacionesDao();
            var cal = calificacionDao.getCalificacion(idAlumno, periodo, tipoCalificacion, idAsignatura);
            calificacionDao = null;
            return cal;
        }

        public CalificacionesPromedios2 getPromedios(int idAlumno, string tipoCalificacion)
        {
            promediosDao = new CalificacionesPromediosDAO();
            CalificacionesPromedios2 row = promediosDao.getPromedio(idAlumno, tipoCalificacion);
            promediosDao = null;
            return row;
        }

        /// <summary>
        /// Copies the row's key (student, subject, period, grade type) into a last-access record
        /// and saves it with the given time text.
        /// </summary>
        public void setSeenAt(CalificacionesRow row, string seenAt)
        {
            calificacionDao = new CalificacionesDao();
            CalificacionesUltimoAcceso rowS = new CalificacionesUltimoAcceso();
            rowS.IdAlumno = row.IdAlumno;
            rowS.IdAsignatura = row.IdAsignatura;
            rowS.Periodo = row.Periodo;
            rowS.TipoCalificacion = row.TipoCalificacion;
            rowS.SeenAt = seenAt;
            calificacionDao.updateSeenAt(rowS);
        }

        /// <summary>
        /// Returns "" when no access has been recorded for that key.
        /// </summary>
        public string getLastSeen(int idAlumno, int idAsignatura, int periodo, string tipoCalificacion)
        {
            calificacionDao = new CalificacionesDao();
            CalificacionesUltimoAcceso rowS = calificacionDao.getLastSeen(idAlumno, idAsignatura, periodo, tipoCalificacion);
            if (rowS != null)
            {
                return rowS.SeenAt;
            }
            return "";
        }

        /// <summary>
        /// Visualization config for one school level, read from the local store.
        /// </summary>
        public ConfigVisualizacionCalificaciones GetConfig(int nivel)
        {
            return configDao.getByNivel(nivel);
        }

        public List<ConfigVisualizacionCalificaciones> GetConfigs()
        {
            return configDao.get();
        }

        /// <summary>
        /// With isEFFM the stored "calificaciones" permission decides, and a missing permission
        /// hides the section. Otherwise any level with Publicar set shows it. For example, Publicar
        /// values 0, 0, 1 sum to 1 and give true, while an empty list gives 0 and false.
        /// </summary>
        override public bool mostrarSeccion(bool isEFFM)
        {
            if (isEFFM)
            {
                var permiso = new PermisoDao().GetPermisoByNombre(CODIGO);

                if (permiso == null)
                    return false;
                else
                    return permiso.Valor;
            }
            else
            {
                return GetConfigs().Sum(it => it.Publicar) > 0;
            }
        }

        /// <summary>
        /// Saves the section's menu position under ID_SECCION.
        /// </summary>
        override public void setPosicion(int posicion)
        {
            new SeccionesController().updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// The saved id defaults to 0 when unset. The values -1 and -2, or an id not found among
        /// the students, fall back to the first student.
        /// </summary>
        public Alumno getAlumnoSeleccionado()
        {
            menuDataLayer = new MenuController();
            List<Alumno> alumnos = menuDataLayer.getAlumnos();
            // This local vs hides the field of the same name but reads the same session variables.
            VariablesSesionController vs = new VariablesSesionController();
            var idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, 0);
            Alumno seleccionado;

            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                seleccionado = alumnos.FirstOrDefault();
            }
            else
            {
                seleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                if (seleccionado == null)
                {
                    seleccionado = alumnos.FirstOrDefault();
                }
            }
            var config = GetConfig(seleccionado.NivelNumero);

            try
            {
                // If the chosen student's level is unpublished, the students are scanned in order
                // and the first one with Publicar 1 is saved in the session and returned. For
                // example, selected A with level 1 unpublished and B with level 2 published gives
                // B.
                if (config.Publicar == 0)
                {
                    for (var i = 0; i < alumnos.Count; i++)
                    {
                        seleccionado = alumnos[i];
                        config = GetConfig(seleccionado.NivelNumero);
                        if (config.Publicar == 1)
                        {
                            vs.PutInt(vs.ID_ALUMNO, seleccionado.Id);
                            return seleccionado;
                        }
                    }
                }
                else
                {
                    return seleccionado;
                }
            }
            catch (Exception)
            {
                // An exception, such as a null config, returns the student being checked at that
                // moment, which inside the loop may not be the one first chosen.
                return seleccionado;
            }
            // Reached when no student's level is published. The first student is returned and the
            // session id is not changed.
            return alumnos.FirstOrDefault();

        }

        public void insertOrReplaceCalificacionesRow(CalificacionesRow calificacionesRow)
        {
            calificacionDao = new CalificacionesDao();
            calificacionDao.insertOrReplaceCalificacionesRow(calificacionesRow);
        }

        /// <summary>
        /// Gets grade rows for a level, period and subject through the config data object.
        /// </summary>
        public List<CalificacionesRow> GetPromedio(int nivel, int periodo, int idasignatura)
        {
            return configDao.getPromedio(nivel, periodo, idasignatura);
        }

        /// <summary>
        /// Maps a detail row position to the cell index for the display mode set by the two flags.
        /// Both flags at 1 use origins, only OpcionesHijasDetalle uses named non-partial cells, and
        /// only ColumnasParciales uses partials. When both flags are 0 the result is 0 whatever the
        /// other column settings are.
        /// </summary>
        public int getIndexCell(CalificacionesRow asignatura, ConfigVisualizacionCalificaciones configCalificaciones, int row)
        {
            var indexCell = 0;

            if (configCalificaciones.OpcionesHijasDetalle == 0
                && configCalificaciones.ColumnasParciales == 0)
            {
                if (configCalificaciones.ColumnasEx == 0
                    && configCalificaciones.ColumnasExx == 0
                    && configCalificaciones.ColumnasPa == 0
                    && configCalificaciones.ColumnasCp == 0
                    && configCalificaciones.ResgeneralesAsigPublicar == 0)
                    return indexCell;
            }

            if (configCalificaciones.ColumnasParciales == 1
                   && configCalificaciones.OpcionesHijasDetalle == 1)
            {
                indexCell = asignatura.getParcialIndexFromOrigen(row);
            }
            else if (configCalificaciones.OpcionesHijasDetalle == 1)
            {
                indexCell = asignatura.getNombreSinParcialIndexFromContinuousPosition(row);
            }
            else if (configCalificaciones.ColumnasParciales == 1)
            {
                indexCell = asignatura.getParcialIndexFromContinuousPosition(row);
            }
            return indexCell;
        }

        /**
         * Devuelve el número de columnas (detalles) en la visualización detallada para una asignatura
         */
        public int getNumberOfRows(CalificacionesRow asignatura, ConfigVisualizacionCalificaciones configCalificaciones)
        {
            // Uses the same mode choice as getIndexCell, so the row count and the index mapping
            // match. Both flags at 0 give 0 rows.
            var numberOfRows = 0;

            if (configCalificaciones.OpcionesHijasDetalle == 0
                && configCalificaciones.ColumnasParciales == 0)
            {
                if (configCalificaciones.ColumnasEx == 0
                    && configCalificaciones.ColumnasExx == 0
                    && configCalificaciones.ColumnasPa == 0
                    && configCalificaciones.ColumnasCp == 0
                    && configCalificaciones.ResgeneralesAsigPublicar == 0)
                    return numberOfRows;
            }

            if (configCalificaciones.ColumnasParciales == 1
                   && configCalificaciones.OpcionesHijasDetalle == 1)
            {
                numberOfRows = asignatura.countOrigenes();
            }
            else if (configCalificaciones.OpcionesHijasDetalle == 1)
            {
                numberOfRows = asignatura.countNombreSinParcial();
            }
            else if (configCalificaciones.ColumnasParciales == 1)
            {
                numberOfRows = asignatura.countParciales();
            }
            return numberOfRows;
        }

        /**
         * Se utiliza en los detalles de un curso de notas
         * devuelve un valor de nota un poco mas detallado para mostrar
         */
        public string getPonderacionText(string text, ConfigVisualizacionCalificaciones configCalificaciones)
        {
            // With both flags at 1, "25" gives "25%". An empty text or "0" gives "" whatever the
            // config says.
            if (!string.IsNullOrEmpty(text)
               && text != "0"
               && configCalificaciones.OpcionesHijasDetalle == 1
               && configCalificaciones.OpcionesHijasPonderacion == 1)
            {
                return text + "%";
            }

            return "";
        }
    }
}
