/*
 * Keeps a local copy of a student's school activities in step with a cloud API and serves it back
 * for display. Each fetching method checks connectivity and a JWT token, builds a fresh
 * NL.Connection3, and sends a request. It then takes the refreshed token from the response's
 * "newToken" and replaces the matching tables through ActividadesEscolaresDAO. The read methods
 * query those tables and reshape the rows, grouping activities by month and building selector
 * labels and filter lists. The fields tokenHeader and conn are shared by all calls and rewritten
 * by each request, and the session flag HAS_INTERNET records the last connectivity result. Data
 * must be fetched before the read methods return anything, and the DescargarArchivo overloads
 * reuse the conn left by an earlier request.
 */
namespace ZalvoTra
{
    using System.Collections.Generic;
    using System.Globalization;
    using System;
    using System.Linq;
    using Newtonsoft.Json.Linq;
    using System.Threading.Tasks;
    using AL;
    using Autofac;
    using Plugin.Connectivity;
    using DAL;
    using System.IO;

    /// <summary>
    /// Section controller: the constructor sets IdSeccion and Codigo to identify it to
    /// ControladorSeccionBase, and mostrarSeccion and setPosicion are its overrides of the section
    /// behaviour.
    /// </summary>
    public class ActividadesEscolaresController : ControladorSeccionBase
    {
        /// <summary>
        /// Section id assigned to IdSeccion, and used again by setPosicion as the key under which
        /// this section's position is stored.
        /// </summary>
        public const int ID_SECCION = 17;
        public const string CODIGO = "actividad_escolar";
        /// <summary>
        /// Local store for every table this controller touches: the fetch methods clear and refill
        /// its tables, and the read methods query them.
        /// </summary>
        private ActividadesEscolaresDAO actividadesEscolaresDAO;
        /// <summary>
        /// Only read by getobtenerConfigActEscolarCloud, which mostrarSeccion uses to decide
        /// whether the section is visible.
        /// </summary>
        private ActEscolarCloudDAO actEscolarCloudDAO;
        /// <summary>
        /// Replaced by a new connection at the start of each request. The DescargarArchivo
        /// overloads use whatever connection the last request left here, so such a request must
        /// have run first.
        /// </summary>
        private NL.Connection3 conn;
        /// <summary>
        /// Source of the token string, of new service tokens when none is held, of token renewal
        /// after each answer, and of the client uuid carried in the token.
        /// </summary>
        private TokenFenbetorAPIController tokenFenbetorAPIController;
        private VariablesSesionController vs;
        /// <summary>
        /// Resolved from the container in the constructor; supplies the base URLs and writes
        /// downloaded streams to local files through crearArchivo.
        /// </summary>
        private IUtils utils;

        /// <summary>
        /// JWT sent with every request. It is read once at construction, refilled by tokenValid
        /// when empty, and replaced after each answered request by updateLocalToken, so each
        /// request relies on the token produced by the one before it.
        /// </summary>
        private string tokenHeader;
        public bool publicarSeccion;
        /// <summary>
        /// Kept only to be passed to getTokenServicio when a new token has to be requested.
        /// </summary>
        private string app = "";
        /// <summary>
        /// Passed to NL.Connection3 by the fetch methods and DescargarDatosArchivoCorreccion; the
        /// upload, deletion and correction-image calls build their connection without it.
        /// </summary>
        private string idApp = "31";
        /// <summary>
        /// Read once from IUtils in the constructor and put in front of the service paths of the
        /// activity list, subject filter, detail and revision requests.
        /// </summary>
        public string urlBase;
        /// <summary>
        /// Provides signed download URLs for every DescargarArchivo overload and performs the
        /// bucket uploads that SubirArchivosBucket forwards.
        /// </summary>
        private RetirosController retirosController;

        /// <summary>
        /// Sets up all collaborators eagerly. The token string is read here, so a controller built
        /// before any token exists starts with a null or empty tokenHeader and gets one on its
        /// first tokenValid call.
        /// </summary>
        public ActividadesEscolaresController(string app)
        {
            this.IdSeccion = ID_SECCION;
            this.Codigo = CODIGO;
            this.app = app;
            this.actividadesEscolaresDAO = new ActividadesEscolaresDAO();
            this.actEscolarCloudDAO = new ActEscolarCloudDAO();
            this.tokenFenbetorAPIController = new TokenFenbetorAPIController();
            this.tokenHeader = this.tokenFenbetorAPIController.getStringTokenJWT();
            this.vs = new VariablesSesionController();
            this.retirosController = new RetirosController();

            // urlBase is a string copied here, so this instance does not follow later changes to
            // what getUrlFenbetorCloud returns.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                this.utils = AppContainer.Container.Resolve<IUtils>();
                this.urlBase = this.utils.getUrlFenbetorCloud();
            }
        }

        /// <summary>
        /// Ensures a token string exists before a request. Only emptiness is tested: a non-empty
        /// token passes as it is, while a null or empty one triggers getTokenServicio(app) and is
        /// then re-read. False means no token could be obtained, and every caller then gives up
        /// before touching the network. functionName takes no part in the check.
        /// </summary>
        private bool tokenValid(string functionName)
        {
            if (string.IsNullOrEmpty(tokenHeader))
            {
                if (!tokenFenbetorAPIController.getTokenServicio(app))
                {
                    return false;
                }
                tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            }
            return true;
        }

        /// <summary>
        /// Downloads the year list and filter options used by the activities screen and replaces
        /// both local tables. Returns false when offline, without a token, with no response or on
        /// any exception. Otherwise it returns true, including when the response has no "respuesta"
        /// and the tables are left as they were.
        /// </summary>
        public async Task<bool> ObtenerCargaInicial()
        {
            string functionName = "ObtenerCargaInicial::";
            try
            {
                // Runs the blocking network and database work on a pool thread. Exceptions thrown
                // outside the inner try fault the task and reach the outer catch through await,
                // which turns them into false.
                return await Task.Run<bool>(() =>
                {
                    //Validar conexión a internet
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        // The flag is written on every call, so other screens can read the latest
                        // connectivity result from the session.
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        return false;
                    }
                    vs.PutInt(vs.HAS_INTERNET, 1);

                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(this.tokenHeader, idApp);
                    Dictionary<string, string> queryParams = new Dictionary<string, string>();
                    // The key ends in "[]", so the value goes out as one element of an array
                    // parameter; the category id is fixed in code.
                    queryParams.Add("uuidCategorias[]", "58fd64fd-476a-4386-8aca-318bcda674d6");
                    JObject json = this.conn.GetFromAPIFenbetorCloudWithQuery(queryParams, NL.Connection3.actividades_escolares_cargaInicial + "");
                    if (json == null)
                        return false;
                    try
                    {
                        // The token is renewed before the data is read, so a later parsing failure
                        // still leaves the new token in place for the next request.
                        var newToken = json["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        if (json.ContainsKey("respuesta"))
                        {
                            JObject datos = (JObject)((JObject)json.GetValue("respuesta")).GetValue("datos");
                            JArray anios = (JArray)datos.GetValue("anios");
                            JArray opcionesFiltros = (JArray)datos.GetValue("opciones_filtro");

                            // Both tables are cleared before any insert, so they are replaced
                            // wholesale. If an insert throws, or a missing "anios" or
                            // "opciones_filtro" makes its foreach throw, the catch returns false
                            // after the deletes, with the tables partly filled.
                            this.actividadesEscolaresDAO.eliminarAnioActividades();
                            this.actividadesEscolaresDAO.eliminarOpcionesFiltro();
                            foreach (var x in anios)
                            {
                                AnioActividades ae = new AnioActividades((JObject)x);
                                this.actividadesEscolaresDAO.insertarAnioActividades(ae);
                            }
                            foreach (var x in opcionesFiltros)
                            {
                                OpcionesFiltro of = new OpcionesFiltro((JObject)x);
                                this.actividadesEscolaresDAO.insertarOpcionesFiltro(of);
                            }
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Tells the server that a student has seen an activity. The answer counts as success
        /// unless "respuesta" holds an "error" that converts to true. A missing "respuesta" or
        /// "error" also gives true, while an "error" that cannot be converted to a boolean, such as
        /// JSON null or an object, throws and gives false.
        /// </summary>
        public async Task<bool> MarcarActividadComoVisto(string UUIDalumno, string UUIDentregable)
        {
            string functionName = "MarcarActividadComoVisto::";
            try
            {
                return await Task.Run<bool>(() =>
                {
                    //Validar conexión a internet
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        return false;
                    }
                    vs.PutInt(vs.HAS_INTERNET, 1);

                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(tokenHeader, idApp);
                    JObject peticion = new JObject();
                    peticion["uuid_alumno"] = UUIDalumno;
                    peticion["uuid_entregable"] = UUIDentregable;
                    JObject json = this.conn.PostToAPIFenbetorCloud(peticion, NL.Connection3.actividades_escolares_marcar_como_visto + "");
                    if (json == null)
                        return false;
                    try
                    {
                        var newToken = json["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        bool res = true;
                        if (json.ContainsKey("respuesta"))
                        {
                            JObject r = (JObject)json.GetValue("respuesta");
                            if (r.ContainsKey("error"))
                            {
                                // Example: {"error": false} gives true and {"error": true} gives
                                // false.
                                res = !(bool)r["error"];
                            }
                        }
                        return res;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the head teacher of the given student and keeps a single row locally. True is
        /// returned once the response arrives and parses, including when it has no "respuesta".
        /// </summary>
        public async Task<bool> ObtenerProfesorJefe(string uuidAlumno)
        {
            string functionName = "ObtenerProfesorJefe::";
            try
            {
                return await Task.Run<bool>(() =>
                {
                    //Validar conexión a internet
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        return false;
                    }
                    vs.PutInt(vs.HAS_INTERNET, 1);

                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(tokenHeader, idApp);
                    // The path is the service constant followed directly by the student's uuid.
                    JObject json = this.conn.GetFromAPIFenbetorCloudCompleta(NL.Connection3.actividades_escolares_obtenerProfesorJefe + uuidAlumno);
                    if (json == null)
                        return false;
                    try
                    {
                        var newToken = json["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        if (json.ContainsKey("respuesta"))
                        {
                            JObject datos = (JObject)((JObject)json.GetValue("respuesta")).GetValue("datos");
                            // Deleting first keeps only one head teacher in the table, and
                            // obtenerProfesor reads that row back.
                            this.actividadesEscolaresDAO.eliminarProfesorJefe();
                            ProfJefeCloud profjCloud = new ProfJefeCloud(datos);
                            this.actividadesEscolaresDAO.insertarProfesorJefe(profjCloud);
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Refreshes the subject list offered as a filter for one student and one fecha value, with
        /// the same success rules as ObtenerCargaInicial.
        /// </summary>
        public async Task<bool> ObtenerFiltrosAsignatura(string uuidAlumno, string fecha)
        {
            string functionName = "ObtenerFiltrosAsignatura::";
            try
            {
                return await Task.Run<bool>(() =>
                {
                    //Validar conexión a internet
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        return false;
                    }
                    vs.PutInt(vs.HAS_INTERNET, 1);

                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(tokenHeader, idApp);
                    // Example: uuidAlumno "A" and fecha "F" give urlBase + constant + "A/F"; fecha
                    // is inserted exactly as passed.
                    JObject json = this.conn.GetFromAPIFenbetorCloudCompleta(urlBase + NL.Connection3.actividades_escolares_filtroAsignatura + uuidAlumno + "/" + fecha);
                    if (json == null)
                        return false;
                    try
                    {
                        var newToken = json["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        if (json.ContainsKey("respuesta"))
                        {
                            JObject respuestaJSon = (JObject)json.GetValue("respuesta");
                            JArray asignaturaJArray = (JArray)respuestaJSon.GetValue("asignaturas");

                            // The table is cleared before the loop. If "asignaturas" is missing,
                            // the foreach throws after this delete, which leaves the table empty
                            // and returns false.
                            this.actividadesEscolaresDAO.eliminarFiltroAsignaturas();
                            foreach (var x in asignaturaJArray)
                            {
                                FiltroAsignatura ae = new FiltroAsignatura((JObject)x);
                                this.actividadesEscolaresDAO.insertarFiltroAsignaturas(ae);
                            }
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads one page of a student's activities plus the summary counts. With paginacion false
        /// the summary and activity tables are replaced; with paginacion true the page's rows are
        /// added to what is stored. A caller therefore starts with paginacion false and appends
        /// later pages with true. Unlike the methods above, the token is checked before
        /// connectivity, so an offline device with no token still makes a token request.
        /// </summary>
        public async Task<bool> ObtenerDatosActividades(string uuidAlumno, string fecha, int limit, int offset, int estadoActividad, string texto, string filtroEstado, string[] filtroAsignatura, bool paginacion = false)
        {
            string functionName = "ObtenerDatosActividades::";
            try
            {
                return await Task.Run<bool>(() =>
                {
                    if (!tokenValid(functionName))
                        return false;

                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        return false;
                    }
                    vs.PutInt(vs.HAS_INTERNET, 1);

                    this.conn = new NL.Connection3(tokenHeader, idApp);
                    string parametros = uuidAlumno + "/" + fecha + "/" + limit + "/" + offset + "/" + estadoActividad + "?search=" + texto + "&filtro_estado=" + filtroEstado + "&filtro_asignatura=" + string.Join(",", filtroAsignatura);
                    string service = NL.Connection3.actividades_escolares_obtenerActividades + parametros;

                    // urlBase is prepended here, so the constant and parametros form only the
                    // path.
                    JObject json = this.conn.GetFromAPIFenbetorCloudCompleta(urlBase + service);
                    if (json == null)
                        return false;
                    try
                    {
                        var newToken = json["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        if (json.ContainsKey("respuesta"))
                        {
                            JObject respuestaJSon = (JObject)json.GetValue("respuesta");
                            JObject datos_actividades = (JObject)respuestaJSon.GetValue("datos_actividades");

                            // On later pages the summary row is inserted without deleting the one
                            // already stored.
                            if (!paginacion)
                                this.actividadesEscolaresDAO.eliminarDatoActividades();
                            DatosActividades da = new DatosActividades(datos_actividades);
                            this.actividadesEscolaresDAO.insertarDatosActividades(da);

                            // JSON null for "actividades" means there are no rows: the first page
                            // clears the list and a later page adds nothing. If the key is absent,
                            // GetValue returns null and reading Type throws, which the catch turns
                            // into false.
                            if (datos_actividades.GetValue("actividades").Type == JTokenType.Null)
                            {
                                if (!paginacion)
                                    this.actividadesEscolaresDAO.eliminarActividadesEscolares();
                            }
                            else
                            {
                                JArray actividadesJArray = (JArray)datos_actividades.GetValue("actividades");
                                if (!paginacion)
                                    this.actividadesEscolaresDAO.eliminarActividadesEscolares();
                                foreach (var x in actividadesJArray)
                                {
                                    ActividadesEscolares ae = new ActividadesEscolares((JObject)x);
                                    this.actividadesEscolaresDAO.insertarActividadesEscolares(ae);
                                }

                            }

                            // Both this return and the one after the try give true, so a response
                            // without "respuesta" also counts as success, with nothing stored.
                            return true;
                        }
                    }
                    catch (System.Exception e)
                    {
                        return false;
                    }

                    return true;
                });
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads one activity's detail, its attachments, its own attachments, and its iterations
        /// with their attachments into the detail tables, which hold a single activity at a time.
        /// The result is a JObject with "success" and "msg"; msg carries the server's message only
        /// when the answer reports an error.
        /// </summary>
        public async Task<JObject> ObtenerDetalleActividad(string uuidAlumno, string uuidEntregable)
        {
            string functionName = "ObtenerDetalleActividad";
            JObject resultObject = new JObject();
            resultObject["success"] = false;
            resultObject["msg"] = null;
            try
            {
                // The task's own return value is ignored. The lambda mutates resultObject, and the
                // method returns that object after the await.
                await Task.Run<JObject>(() =>
                {
                    if (!tokenValid(functionName))
                        return resultObject;

                    // The connection is created before the connectivity test, so conn is replaced
                    // even when the device is offline.
                    this.conn = new NL.Connection3(tokenHeader, idApp);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 1);

                        // Example: uuidEntregable "E" and uuidAlumno "A" give urlBase +
                        // "actividades/E/alumnos/A".
                        string parametros = "actividades/" + uuidEntregable + "/alumnos/" + uuidAlumno;
                        JObject json = this.conn.GetFromAPIFenbetorCloudCompleta(urlBase + parametros);
                        if (json == null)
                            return resultObject;

                        try
                        {
                            var newToken = json["newToken"];
                            tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                            if (json.ContainsKey("respuesta"))
                            {
                                JObject respuestaJSon = (JObject)json.GetValue("respuesta");
                                // A non-empty "error" is read as an object whose "mensage" text
                                // becomes msg. A JSON null error prints as an empty string and
                                // passes. A non-empty error that is not an object throws on the
                                // cast and ends in the catch below.
                                if (respuestaJSon.GetValue("error") != null && respuestaJSon.GetValue("error").ToString() != string.Empty)
                                {
                                    JObject jsonError = (JObject)respuestaJSon.GetValue("error");
                                    resultObject["success"] = false;
                                    resultObject["msg"] = (string)jsonError.GetValue("mensage");
                                    return resultObject;
                                }

                                JObject actividadJSon = (JObject)respuestaJSon.GetValue("actividad");

                                // All five detail tables are cleared before inserting, so rows
                                // from a previously opened activity never mix with this one.
                                this.actividadesEscolaresDAO.eliminarActividadesEscolaresDetalle();
                                this.actividadesEscolaresDAO.eliminarAdjuntoActividadesEscolaresDetalle();
                                this.actividadesEscolaresDAO.eliminarIteracionesActividadesEscolaresDetalle();
                                this.actividadesEscolaresDAO.eliminarAdjuntoIteracionesActividadesEscolaresDetalle();
                                this.actividadesEscolaresDAO.eliminarAdjuntosPropiosActividadesEscolaresDetalle();

                                ActividadEscolarDetalle ae = new ActividadEscolarDetalle(actividadJSon);
                                this.actividadesEscolaresDAO.insertarActividadesEscolaresDetalle(ae);

                                // Own attachments and plain attachments are tied to
                                // uuidEntregable. Each of these keys must be present, because
                                // GetValue returns null for an absent key and reading Type then
                                // throws.
                                if (actividadJSon.GetValue("adjuntos_propios").Type != JTokenType.Null)
                                {
                                    foreach (var x in (JArray)actividadJSon.GetValue("adjuntos_propios"))
                                    {
                                        AdjuntosPropiosActividadEscolarDetalle aae = new AdjuntosPropiosActividadEscolarDetalle(uuidEntregable, (JObject)x);
                                        this.actividadesEscolaresDAO.insertarAdjuntosPropiosActividadesEscolaresDetalle(aae);
                                    }
                                }
                                if (actividadJSon.GetValue("adjuntos").Type != JTokenType.Null)
                                {
                                    foreach (var x in (JArray)actividadJSon.GetValue("adjuntos"))
                                    {
                                        AdjuntosActividadEscolarDetalle aae = new AdjuntosActividadEscolarDetalle(uuidEntregable, (JObject)x);
                                        this.actividadesEscolaresDAO.insertarAdjuntoActividadesEscolaresDetalle(aae);
                                    }
                                }

                                if (actividadJSon.GetValue("iteraciones").Type != JTokenType.Null)
                                {
                                    foreach (var x in (JArray)actividadJSon.GetValue("iteraciones"))
                                    {
                                        IteracionesActividadEscolarDetalle iae = new IteracionesActividadEscolarDetalle(uuidEntregable, (JObject)x);
                                        this.actividadesEscolaresDAO.insertarIteracionesActividadesEscolaresDetalle(iae);

                                        // Iteration attachments are tied to the iteration's
                                        // UuidIteracion, which
                                        // ObtenerIteracionActividadesEscolaresDetalle later uses
                                        // to attach them back to each iteration.
                                        if (x.SelectToken("adjuntos").Type != JTokenType.Null)
                                        {
                                            foreach (var y in (JArray)x.SelectToken("adjuntos"))
                                            {
                                                AdjuntosIteracionesActividadEscolarDetalle adjae = new AdjuntosIteracionesActividadEscolarDetalle(iae.UuidIteracion, (JObject)y);

                                                // An attachment lacking a uuid or either creation
                                                // field is skipped quietly, and the rest of the
                                                // detail is still stored.
                                                if (adjae.Uuid != null && adjae.CreadoElFecha != null && adjae.CreadoElHora != null)
                                                {
                                                    this.actividadesEscolaresDAO.insertarAdjuntoIteracionesActividadesEscolaresDetalle(adjae);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            // A parse or storage failure is reported the same way as being
                            // offline: the session flag goes to 0 and success to false, with msg
                            // left null.
                            vs.PutInt(vs.HAS_INTERNET, 0);
                            resultObject["success"] = false;
                            return resultObject;
                        }

                        // Also reached when "respuesta" is absent; the previous detail tables are
                        // then kept and success is still true.
                        resultObject["success"] = true;
                        resultObject["msg"] = null;
                        return resultObject;
                    }
                    else
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        resultObject["success"] = false;
                        return resultObject;
                    }
                });
                return resultObject;
            }
            catch (Exception ex)
            {
                resultObject["success"] = false;
                return resultObject;
            }
        }

        /// <summary>
        /// Downloads the student's revisions for a deliverable, with their attachments, into the
        /// revision tables. The inner result is discarded, so the method returns true whenever the
        /// task finishes, including when offline, without a token or after a parse failure. It
        /// returns false only when an exception escapes the task.
        /// </summary>
        public async Task<bool> PrepararEnvioRevision(string uuidEntregable, string uuidAlumno)
        {
            string functionName = "PrepararEnvioRevision";
            try
            {
                await Task.Run<bool>(() =>
                {
                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(tokenHeader, idApp);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 1);
                        // Example: uuidEntregable "E" and uuidAlumno "A" give urlBase + constant +
                        // "/E/A".
                        string parametros = NL.Connection3.actividades_escolares_obtenerRevisiones + "/" + uuidEntregable + "/" + uuidAlumno;
                        JObject json = this.conn.GetFromAPIFenbetorCloudCompleta(urlBase + parametros);

                        if (json == null)
                            return false;

                        try
                        {
                            var newToken = json["newToken"];
                            tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                            if (json.ContainsKey("respuesta"))
                            {
                                JObject respuestaJSon = (JObject)json.GetValue("respuesta");
                                JArray revisionesJArray = (JArray)respuestaJSon.GetValue("revisiones");

                                // Both tables are cleared together, so the stored attachments
                                // always belong to the stored revisions.
                                this.actividadesEscolaresDAO.eliminarRevision();
                                this.actividadesEscolaresDAO.eliminarRevisionAdjunto();

                                foreach (var x in revisionesJArray)
                                {
                                    Revision r = new Revision((JObject)x);
                                    this.actividadesEscolaresDAO.insertarRevision(r);

                                    if (x.SelectToken("adjuntos").Type != JTokenType.Null)
                                    {
                                        foreach (var y in (JArray)x.SelectToken("adjuntos"))
                                        {
                                            // Each attachment carries its revision's Iteracion,
                                            // the key that
                                            // ObtenerAdjuntosRevisionActividadesEscolaresDetalle
                                            // queries by.
                                            RevisionAdjunto ra = new RevisionAdjunto((JObject)y, r.Iteracion);
                                            this.actividadesEscolaresDAO.insertarRevisionAdjunto(ra);
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            vs.PutInt(vs.HAS_INTERNET, 0);
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                        return false;
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The section is visible only when the stored configuration is enabled and its version is
        /// at least 2; a version 1 or a disabled configuration hides it. isEFFM does not change the
        /// result, and the configuration must be non-null.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            bool result = true;
            ActEscolarCloudConfiguracion actEscolarConfiguracion = getobtenerConfigActEscolarCloud();
            if (actEscolarConfiguracion.habilitado && actEscolarConfiguracion.version >= 2)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public ActEscolarCloudConfiguracion getobtenerConfigActEscolarCloud()
        {
            return actEscolarCloudDAO.obtenerConfigActEscolarCloud();
        }

        /// <summary>
        /// Stores the position under this section's id through a separate SeccionesController;
        /// nothing is kept in this instance.
        /// </summary>
        public override void setPosicion(int posicion)
        {
            SeccionesController seccionController = new SeccionesController();
            seccionController.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Returns true for a non-empty list and false for an empty one. When the stored ID_ALUMNO
        /// matches a student in the list and is neither -1 (the default when unset) nor -2, that id
        /// is written back to the session.
        /// </summary>
        public bool reloadAlumnos(List<Alumno> alumnos)
        {
            new MenuController();

            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            Alumno alumno = alumnos.Find(x => x.Id == idAlumnoSeleccionado);

            if (alumnos != null && alumnos.Count > 0)
            {
                if (idAlumnoSeleccionado != -1 && idAlumnoSeleccionado != -2 && alumno != null)
                {
                    alumno = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                    alumno = alumnos.Find(x => x.Id == idAlumnoSeleccionado);

                    for (int i = 0; i < alumnos.Count; i++)
                    {
                        vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the two labels of the in-progress/finished selector from the stored summary. A
        /// total of "0" gives the bare texts. Otherwise each label gets its count and the total:
        /// texto1 "En curso", texto3 "de", with 3 in progress out of 10, gives "En curso 3 de 10".
        /// The total is compared as text, and each ObtenerDatoDeActividades call reads the store
        /// again.
        /// </summary>
        public List<string> MostrarSelectorActividades(string texto1, string texto2, string texto3)
        {
            List<string> selector = new List<string>();
            //EnCurso, Terminadas
            if (this.ObtenerDatoDeActividades().CantidadActividades == "0")
            {
                selector.Add(texto1); //0
                selector.Add(texto2);  //1
            }
            else
            {
                selector.Add(texto1 + " " + this.ObtenerDatoDeActividades().CantidadActividadesEnCurso + " " + texto3 + " " + this.ObtenerDatoDeActividades().CantidadActividades);
                selector.Add(texto2 + " " + this.ObtenerDatoDeActividades().CantidadActividadesTerminadas + " " + texto3 + " " + this.ObtenerDatoDeActividades().CantidadActividades);
            }
            return selector;
        }
        
        /// <summary>
        /// Downloads an own attachment to a local file and returns its path. It returns an empty
        /// string when the bucket is empty or "undefined", or when the signed URL comes back as
        /// JSON null. It asks for a signed URL with 3600 as its validity argument, streams it
        /// through this.conn, and saves it under the attachment's name with crearArchivo. Nothing
        /// is caught here, so a missing "url" key or a failed download throws to the caller.
        /// </summary>
        public string DescargarArchivo(AdjuntosPropiosActividadEscolarDetalle adjunto)
        {

            string uuid = adjunto.UuidAdjuntosPropios;
            string name = adjunto.Nombre;
            string type = adjunto.Mime;
            string bucket = adjunto.Bucket;
            string filePath = adjunto.FilePath;

            if (bucket != string.Empty && bucket != "undefined")
            {
                JObject GetSignedUrlResult = this.retirosController.GetSignedUrl(bucket, filePath, 3600);
                if (GetSignedUrlResult.GetValue("url").Type != JTokenType.Null)
                {
                    Stream stream = this.conn.GetStreamFromAPI(GetSignedUrlResult.GetValue("url").ToString());
                    string path = this.utils.crearArchivo(stream, name);
                    return path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same download steps as the own-attachment overload, applied to an activity attachment.
        /// </summary>
        public string DescargarArchivo(AdjuntosActividadEscolarDetalle adjunto)
        {

            string uuid = adjunto.Uuid;
            string name = adjunto.Nombre;
            string type = adjunto.Mime;
            string bucket = adjunto.Bucket;
            string filePath = adjunto.FilePath;

            if (bucket != string.Empty && bucket != "undefined")
            {
                JObject GetSignedUrlResult = this.retirosController.GetSignedUrl(bucket, filePath, 3600);
                if (GetSignedUrlResult.GetValue("url").Type != JTokenType.Null)
                {
                    Stream stream = this.conn.GetStreamFromAPI(GetSignedUrlResult.GetValue("url").ToString());
                    string path = this.utils.crearArchivo(stream, name);
                    return path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same download steps, applied to an attachment of an iteration and saved under its
        /// Nombre.
        /// </summary>
        public string DescargarArchivo(AdjuntosIteracionesActividadEscolarDetalle adjunto)
        {

            string uuid = adjunto.Uuid;
            string name = adjunto.Nombre;
            string type = adjunto.Mime;
            string bucket = adjunto.Bucket;
            string filePath = adjunto.FilePath;

            if (bucket != string.Empty && bucket != "undefined")
            {
                JObject GetSignedUrlResult = this.retirosController.GetSignedUrl(bucket, filePath, 3600);
                if (GetSignedUrlResult.GetValue("url").Type != JTokenType.Null)
                {
                    Stream stream = this.conn.GetStreamFromAPI(GetSignedUrlResult.GetValue("url").ToString());
                    string path = this.utils.crearArchivo(stream, name);
                    return path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same download steps for a revision attachment, whose storage path comes from its
        /// Filepath property.
        /// </summary>
        public string DescargarArchivo(RevisionAdjunto adjunto)
        {

            string uuid = adjunto.Uuid;
            string name = adjunto.Nombre;
            string type = adjunto.Mime;
            string bucket = adjunto.Bucket;
            string filePath = adjunto.Filepath;

            if (bucket != string.Empty && bucket != "undefined")
            {
                JObject GetSignedUrlResult = this.retirosController.GetSignedUrl(bucket, filePath, 3600);
                if (GetSignedUrlResult.GetValue("url").Type != JTokenType.Null)
                {
                    Stream stream = this.conn.GetStreamFromAPI(GetSignedUrlResult.GetValue("url").ToString());
                    string path = this.utils.crearArchivo(stream, name);
                    return path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Downloads the corrected file for an iteration attachment and returns its local path. It
        /// returns null when there is no token, the device is offline, there is no response, the
        /// answer has a top-level "error" key, or any step throws. The storage location comes from
        /// "respuesta.datosArchivo", where every key except "uuidPdf" must be present.
        /// </summary>
        public string DescargarDatosArchivoCorreccion(AdjuntosIteracionesActividadEscolarDetalle adjunto)
        {
            string functionName = "DescargarDatosArchivoCorreccion";
            if (!tokenValid(functionName))
                return null;

            this.conn = new NL.Connection3(this.tokenHeader, idApp);
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);

                JObject peticion = new JObject();
                peticion["uuid_adjunto"] = adjunto.Uuid;

                JObject json = this.conn.PostToAPIFenbetorCloud(peticion, NL.Connection3.actividades_escolares_obtenerDatosArchivoCorreccion + "");
                if (json == null)
                    return null;
                try
                {
                    // Only the absence of a top-level "error" key counts as success here; a key
                    // that is present but holds JSON null still stops the download.
                    if (json.GetValue("error") == null)
                    {
                        try
                        {
                            var newToken = json["newToken"];
                            tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                            JObject respuesta = (JObject)((JObject)json.GetValue("respuesta")).GetValue("datosArchivo");

                            // An absent or JSON null "uuidPdf" yields an empty id. In that case
                            // ".pdf" is appended to both the storage path and the saved name, so
                            // filepath "p" and nombre "n" become "p.pdf" and "n.pdf".
                            string idArchivo = respuesta.GetValue("uuidPdf") != null ? respuesta.GetValue("uuidPdf").ToString() : string.Empty;
                            string uuid = respuesta.GetValue("uuid_archivo").ToString();
                            string name = respuesta.GetValue("nombre_archivo").ToString();
                            string type = respuesta.GetValue("tipo").ToString();
                            string bucket = respuesta.GetValue("bucket").ToString();
                            string filePath = respuesta.GetValue("filepath").ToString();

                            if (bucket != string.Empty && bucket != "undefined")
                            {
                                // Slashes in the bucket are sent percent-encoded, e.g. "a/b"
                                // becomes "a%2Fb"; the other download methods pass the bucket
                                // unchanged.
                                string bucket_name = bucket.Replace("/", "%2F");
                                JObject GetSignedUrlResult = this.retirosController.GetSignedUrl(bucket_name, idArchivo == string.Empty ? filePath + ".pdf" : filePath, 3600);
                                if (GetSignedUrlResult.GetValue("url").Type != JTokenType.Null)
                                {
                                    Stream stream = this.conn.GetStreamFromAPI(GetSignedUrlResult.GetValue("url").ToString());
                                    string path = this.utils.crearArchivo(stream, idArchivo == string.Empty ? name + ".pdf" : name);

                                    return path;
                                }
                            }
                        }
                        catch (IOException e)
                        {

                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
                catch(Exception e)
                {

                }                
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads the correction images of an iteration attachment, one per page, and returns
        /// them in server order with their local paths. The list is never null: it is empty on any
        /// early failure, and if a later page throws, the pages already saved are still returned.
        /// </summary>
        public List<CorreccionActividadEscolar> DescargarDatosCorreccion(AdjuntosIteracionesActividadEscolarDetalle adjunto)
        {
            string functionName = "DescargarDatosCorreccion";
            List<CorreccionActividadEscolar> result = new List<CorreccionActividadEscolar>();
            if (!tokenValid(functionName))
                return result;

            // This connection is built without idApp, unlike the one in
            // DescargarDatosArchivoCorreccion.
            this.conn = new NL.Connection3(this.tokenHeader);
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);

                JObject peticion = new JObject();
                peticion["uuid_adjunto_entrega"] = adjunto.Uuid;

                JObject json = this.conn.PostToAPIFenbetorCloud(peticion, NL.Connection3.actividades_escolares_obtenerDatosCorrecciones + "");
                if (json == null)
                    return result;
                try
                {
                    if (json.GetValue("error") == null)
                    {
                        try
                        {
                            var newToken = json["newToken"];
                            tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                            JArray respuesta = (JArray)((JObject)json.GetValue("respuesta")).GetValue("correcciones");

                            foreach (var x in respuesta)
                            {
                                string uuid = x.SelectToken("uuid").ToString();
                                string bucket = x.SelectToken("bucket").ToString();
                                string filePath = x.SelectToken("filepath").ToString();

                                if (bucket != string.Empty && bucket != "undefined")
                                {
                                    JObject GetSignedUrlResult = this.retirosController.GetSignedUrl(bucket, filePath, 3600);
                                    // Here an absent "url" key or an empty URL skips that page
                                    // instead of throwing.
                                    if (GetSignedUrlResult.GetValue("url") != null && GetSignedUrlResult.GetValue("url").ToString() != string.Empty)
                                    {
                                        Stream stream = this.conn.GetStreamFromAPI(GetSignedUrlResult.GetValue("url").ToString());
                                        // File name example: adjunto uuid "U" and pagina 2 give
                                        // "coreccion_U_2_image.png". The stored page is pagina
                                        // minus 1, so 2 becomes 1.
                                        string path = this.utils.crearArchivo(stream, "coreccion_" + adjunto.Uuid + "_" + ((int)x.SelectToken("pagina")).ToString() + "_image.png");

                                        result.Add(new CorreccionActividadEscolar(path, ((int)x.SelectToken("pagina"))-1));
                                    }
                                }
                            }
                            return result;
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
                catch (Exception e)
                {

                }
                return result;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Passes straight through to RetirosController, with no token or connectivity check made
        /// here.
        /// </summary>
        public JObject SubirArchivosBucket(string origen, byte[] archivo, string name, string mimeType, int fileSize, string uuidFile)
        {
            return this.retirosController.SubirArchivosBucket(origen, archivo, name, mimeType, fileSize, uuidFile);
        }

        /// <summary>
        /// Registers a delivery with or without a file and returns the server's "respuestaApi"
        /// object, or null when offline, without a response or on any failure. Unlike the other
        /// requests it does not call tokenValid, so it uses tokenHeader as it stands.
        /// </summary>
        public JObject SubirTarea(string nombreArchivo, string type, string uuid, string uuidAlumno, string uuidEntrega, string uuidEntregable, string comentario = "")
        {
            string functionName = "SubirTarea::";

            this.conn = new NL.Connection3(this.tokenHeader);
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);

                JObject peticion = new JObject();
                // If any of the name, type or file uuid is missing, the request is sent as a
                // delivery without a file. The flag goes out as the string "true" in this branch
                // and as the boolean false in the file branch.
                if (string.IsNullOrEmpty(nombreArchivo) || string.IsNullOrEmpty(type) || string.IsNullOrEmpty(uuid))
                {
                    peticion["archivo"] = "";
                    peticion["nueva_tarea_sin_archivp"] = "true";
                }
                else
                {
                    JObject file = new JObject();
                    file["name"] = nombreArchivo;
                    file["type"] = type;
                    file["uuid"] = uuid;

                    peticion["archivo"] = file;
                    peticion["nueva_tarea_sin_archivp"] = false;
                }

                peticion["comentario"] = comentario;
                peticion["uuid_alumno"] = uuidAlumno;
                peticion["uuid_entrega"] = uuidEntrega;
                peticion["uuid_entregable"] = uuidEntregable;

                JObject json = this.conn.PostToAPIFenbetorCloud(peticion, NL.Connection3.actividades_escolares_subirTarea + "");
                if (json == null)
                    return null;
                try
                {
                    // A successful answer must carry a top-level "error" holding JSON null. If the
                    // key is absent, GetValue returns null and reading Type throws, which ends in
                    // null.
                    if (json.GetValue("error").Type == JTokenType.Null)
                    {
                        try
                        {
                            var newToken = json["newToken"];
                            tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                            JObject respuestaJSon = (JObject)((JObject)json.GetValue("respuesta")).GetValue("respuestaApi");

                            // These reads act as a presence check: if any field is missing,
                            // ToString on null throws and the method returns null instead of the
                            // object.
                            string error = respuestaJSon.GetValue("error").ToString();
                            string uuid_entrega_ = respuestaJSon.GetValue("uuid_entrega").ToString();
                            string uuid_adjunto = respuestaJSon.GetValue("uuid_adjunto").ToString();
                            string name = respuestaJSon.GetValue("nombre").ToString();
                            string existe = respuestaJSon.GetValue("existe").ToString();
                            return respuestaJSon;
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }
                catch(Exception e)
                {

                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Deletes an attachment from a revision on the server. Only when "respuesta.error" is JSON
        /// null is it also removed from the local revision attachments, and only then is the token
        /// renewed.
        /// </summary>
        public async Task<bool> eliminarArchivoAdjuntoRevision(string uuidAdjunto, string uuidAlumno)
        {
            string functionName = "eliminarArchivoAdjuntoRevision";
            try
            {
                bool eliminado = await Task.Run<bool>(() =>
                {
                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(this.tokenHeader);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 1);

                        JObject peticion = new JObject();
                        peticion["uuid_adjunto"] = uuidAdjunto;
                        peticion["uuid_alumno"] = uuidAlumno;

                        JObject json = this.conn.PostToAPIFenbetorCloud(peticion, NL.Connection3.actividades_escolares_eliminarArchivoAdjuntoRevision + "");
                        if (json == null)
                            return false;
                        try
                        {
                            if (((JObject)json.GetValue("respuesta")).GetValue("error").Type == JTokenType.Null)
                            {
                                var newToken = json["newToken"];
                                tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                                // Removes the single row, which keeps the local table in step
                                // without refetching all revisions.
                                this.actividadesEscolaresDAO.eliminarRevisionAdjunto(uuidAdjunto);
                                return true;
                            }
                        }
                        catch(Exception e)
                        {

                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                });
                // The inner result is returned, so false means the deletion failed or the device
                // was offline.
                return eliminado;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks a second service, whose base URL comes from getUrlSN4_ActividadesEscolares, to
        /// delete a delivery attachment, identifying the client by a uuid read from the token.
        /// </summary>
        public async Task<bool> deleteAdjEntregaSN4Revision(string uuidAdjunto)
        {
            try
            {
                bool enviado = await Task.Run<bool>(() =>
                {
                    if (!tokenValid("deleteAdjEntregaSN4Revision::"))
                        return false;

                    this.conn = new NL.Connection3(this.tokenHeader);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 1);

                        // The client uuid is read from the current token, so it depends on
                        // tokenValid having left one in place.
                        string uuidCloud = this.tokenFenbetorAPIController.getUuidClienteFromToken();
                        JObject peticion = new JObject();
                        peticion["uuid_adjunto"] = uuidAdjunto;
                        peticion["uuid_cliente"] = uuidCloud;
                        // The server's answer is not read, so a sent request reports success
                        // whatever the server answers; offline or without a token it is false.
                        this.conn.PostToAPICompleta(peticion, this.utils.getUrlSN4_ActividadesEscolares() + NL.Connection3.actividades_escolares_deleteAdjEntregaSN4Revision + "");
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                });
                return enviado;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Submits the revised activity with its comment; noExistenArchivos is sent to the server
        /// as the string it is given. Success requires "respuesta.error" to be JSON null, and only
        /// then is the token renewed.
        /// </summary>
        public async Task<bool> SubirActividad(string comentario, string uuidAlumno, string uuidEntrega, string uuidEntregable, string noExistenArchivos)
        {
            string functionName = "SubirActividad::";
            try
            {
                bool enviado = await Task.Run<bool>(() =>
                {
                    if (!tokenValid(functionName))
                        return false;

                    this.conn = new NL.Connection3(this.tokenHeader);
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 1);

                        JObject peticion = new JObject();

                        peticion["noExistenArchivos"] = noExistenArchivos;
                        peticion["comentario"] = comentario;
                        peticion["uuid_alumno"] = uuidAlumno;
                        peticion["uuid_entrega"] = uuidEntrega;
                        peticion["uuid_entregable"] = uuidEntregable;

                        JObject json = this.conn.PostToAPIFenbetorCloud(peticion, NL.Connection3.actividades_escolares_subirActividadRevisada + "");
                        if (json == null)
                            return false;
                        try
                        {
                            if (((JObject)json.GetValue("respuesta")).GetValue("error").Type == JTokenType.Null)
                            {
                                var newToken = json["newToken"];
                                tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                                return true;
                            }
                        }
                        catch(Exception e)
                        {

                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                });
                // The inner result is returned here too; true means the server accepted it.
                return enviado;
            }
            catch(Exception ex)
            {
                return false;
            }            
        }

        public List<AnioActividades> ObtenerListaAnios()
        {
            List<AnioActividades> listaAnios = this.actividadesEscolaresDAO.obtenerAnioActividades();
            // Years are ordered newest first by Anio; the index methods below depend on which
            // order the caller's list uses.
            return listaAnios.OrderByDescending(x => x.Anio).ToList();
        }

        /// <summary>
        /// Index of the current year in ObtenerListaAnios order: Anio values 3, 2, 1 with 2 current
        /// give 1. FirstOrDefault gives 0 when no year is current, the same result as when the
        /// first year is current.
        /// </summary>
        public int ObtenerAnioVigente()
        {
            return this.ObtenerListaAnios().Select((s, index) => new { s, index }).Where(x => x.s.Vigente == true).Select(x => x.index).FirstOrDefault();
        }

        /// <summary>
        /// Same search over the years ordered by Nombre ascending, so its index only matches a list
        /// built in that order and can differ from ObtenerAnioVigente.
        /// </summary>
        public int ObtenerIndexAñoVigente()
        {
            return this.actividadesEscolaresDAO.obtenerAnioActividades().OrderBy(x => x.Nombre).ToList().Select((s, index) => new { s, index }).Where(x => x.s.Vigente == true).Select(x => x.index).FirstOrDefault();
        }

        public List<OpcionesFiltro> ObtenerListaOpcionesFiltro()
        {
            List<OpcionesFiltro> listaOpcionesFiltro = this.actividadesEscolaresDAO.obtenerOpcionesFiltro();
            // Options are sorted by Nombre, the order that ObtenerEstadoTodo's index refers to.
            return listaOpcionesFiltro.OrderBy(x => x.Nombre).ToList();
        }

        /// <summary>
        /// Sorted options plus one extra option appended last, named nuevoFiltro and with its
        /// lower-cased form as the id, so "Nuevo" gives id "nuevo".
        /// </summary>
        public List<OpcionesFiltro> ObtenerListaOpcionesFiltro(string nuevoFiltro)
        {
            List<OpcionesFiltro> taEstadoNuevo = this.actividadesEscolaresDAO.obtenerOpcionesFiltro().OrderBy(x => x.Nombre).ToList();  
            taEstadoNuevo.Add(new OpcionesFiltro(new JObject() { { "id", nuevoFiltro.ToLower() }, { "nombre", nuevoFiltro } }));
            return taEstadoNuevo;
        }

        /// <summary>
        /// Writes the given option back to the store; the DAO decides which row it matches.
        /// </summary>
        public void ActualizarOpcionFiltro(OpcionesFiltro opcionFiltro)
        {
            this.actividadesEscolaresDAO.actualizarOpcionFiltro(opcionFiltro);
        }

        public int ObtenerEstadoTodo()
        {
            return this.ObtenerListaOpcionesFiltro().Select((s, index) => new { s, index }).Where(x => x.s.Id == "todos").Select(x => x.index).FirstOrDefault();
        }

        public List<FiltroAsignatura> ObtenerFiltroAsignaturas()
        {
            return this.actividadesEscolaresDAO.obtenerFiltroAsignaturas();
        }

        /// <summary>
        /// Puts a select-all entry built from the given text at index 0, followed by the stored
        /// subjects in store order.
        /// </summary>
        public List<FiltroAsignatura> ObtenerFiltroAsignaturas(string seleccionarTodo)
        {
            List<FiltroAsignatura> OpcionesAsignatura = this.actividadesEscolaresDAO.obtenerFiltroAsignaturas();
            List<FiltroAsignatura> OpcionesAsignaturaConSeleccionarTodo = new List<FiltroAsignatura>();
            OpcionesAsignaturaConSeleccionarTodo.Add(new FiltroAsignatura(seleccionarTodo));
            foreach (FiltroAsignatura asignatura in OpcionesAsignatura)
            {
                OpcionesAsignaturaConSeleccionarTodo.Add(asignatura);
            }
            return OpcionesAsignaturaConSeleccionarTodo;
        }

        /// <summary>
        /// Clears only the activity list; the summary, filter and detail tables stay as they are.
        /// </summary>
        public void EliminarTodo()
        {
            this.actividadesEscolaresDAO.eliminarActividadesEscolares();
        }

        public ProfJefeCloud obtenerProfesor()
        {
            return this.actividadesEscolaresDAO.obtenerProfesorJefe();
        }

        /// <summary>
        /// Groups stored activities into one node per calendar month of a sort date, with undated
        /// activities in one node placed last. The sort date is FechaAtrasos when both it and
        /// FechaLimite are set, otherwise FechaLimite. Without FechaLimite it is VCFechaInicio, but
        /// only for one fixed task type; otherwise there is no sort date. Dates are parsed with
        /// Convert.ToDateTime under the current culture, and an unparseable one throws to the
        /// caller.
        /// </summary>
        public List<NodeActividadesEscolares> obtenerActividades(string[] asignaturas, string estado)
        {
            List<NodeActividadesEscolares> newLista = new List<NodeActividadesEscolares>();

            List<ActividadesEscolares> lase = this.actividadesEscolaresDAO.obtenerActividadesEscolares();
            for (int i = 0; i < lase.Count; i++)
            {
                var act = lase[i];
                if (!string.IsNullOrEmpty(act.FechaLimite))
                {
                    if (!string.IsNullOrEmpty(act.FechaAtrasos))
                    {
                        act.fechaOrdenamieto = Convert.ToDateTime(act.FechaAtrasos);
                    }
                    else
                    {
                        act.fechaOrdenamieto = Convert.ToDateTime(act.FechaLimite);
                    }
                }
                else
                {
                    if (act.UuidTipoTarea.Equals("c2e31008-1984-44ed-83fb-b6c9f08f1e4f") && !string.IsNullOrEmpty(act.VCFechaInicio))
                    {
                        act.fechaOrdenamieto = Convert.ToDateTime(act.VCFechaInicio);
                    }
                    else
                    {
                        act.fechaOrdenamieto = null;
                    }
                }

                lase[i] = act;

                // Month and year are compared as nullable values, so two undated activities match
                // each other and land in the same node, while an undated one never matches a dated
                // node.
                if (newLista.Find(x => x.dateTime?.Month == act.fechaOrdenamieto?.Month && x.dateTime?.Year == act.fechaOrdenamieto?.Year) != null)
                {
                    int index = newLista.FindIndex(x => x.dateTime?.Month == act.fechaOrdenamieto?.Month && x.dateTime?.Year == act.fechaOrdenamieto?.Year);
                    newLista[index].actividades.Add(act);
                }
                else
                {
                    List<ActividadesEscolares> createOne = new List<ActividadesEscolares>();
                    createOne.Add(act);
                    newLista.Add(new NodeActividadesEscolares(createOne, act.fechaOrdenamieto));
                }

            }

            // The undated node is taken out before sorting and put back after, so the order
            // NodeActividadesEscolares defines applies only to dated months.
            NodeActividadesEscolares act2 = newLista.Find(x => !x.dateTime.HasValue);
            if (act2 != null)
            {
                newLista.RemoveAll(x => !x.dateTime.HasValue);
            }

            newLista.Sort();

            if (act2 != null && act2.actividades.Count > 0)
            {
                newLista.Add(act2);
            }

            return newLista;
        }

        public List<ActividadesEscolares> obtenerActividades()
        {
            return this.actividadesEscolaresDAO.obtenerActividadesEscolares();
        }

        /// <summary>
        /// Groups stored activities by a "yyyy-MM" key, using the same date choice as
        /// obtenerActividades and parsing exactly "yyyy-MM-dd HH:mm:ss" under es-CL, so each value
        /// keys on its first seven characters. Groups come newest first, and undated activities
        /// share the null key, which sorts last. Returns each group's first activity as its header,
        /// plus a dictionary from that activity's UuidTarea to the whole group. Two headers with
        /// the same UuidTarea would make Add throw, as would an unparseable date.
        /// </summary>
        public Tuple<List<ActividadesEscolares>, Dictionary<string, List<ActividadesEscolares>>> obtenerActividadesTuple()
        {
            CultureInfo provider = new CultureInfo("es-CL");
            List<ActividadesEscolares> listaPadres = new List<ActividadesEscolares>();
            Dictionary<string, List<ActividadesEscolares>> diccionario = new Dictionary<string, List<ActividadesEscolares>>();

            IEnumerable<IGrouping<string, ActividadesEscolares>> grupos =
                from actividadEscolar in this.actividadesEscolaresDAO.obtenerActividadesEscolares()
                group actividadEscolar by string.IsNullOrEmpty(actividadEscolar.FechaLimite)
                    ? (string.IsNullOrEmpty(actividadEscolar.VCFechaInicio) ? null : DateTime.ParseExact(actividadEscolar.VCFechaInicio, "yyyy-MM-dd HH:mm:ss", provider).ToString("yyyy-MM", provider))
                    : (string.IsNullOrEmpty(actividadEscolar.FechaAtrasos)
                        ? DateTime.ParseExact(actividadEscolar.FechaLimite, "yyyy-MM-dd HH:mm:ss", provider).ToString("yyyy-MM", provider)
                        : DateTime.ParseExact(actividadEscolar.FechaAtrasos, "yyyy-MM-dd HH:mm:ss", provider).ToString("yyyy-MM", provider)) into siglodelaluz
                orderby siglodelaluz.Key descending
                select siglodelaluz;

            foreach (IGrouping<string, ActividadesEscolares> actGroup in grupos)
            {
                // A group always has at least one member, so First() always has a row to return
                // here and at the dictionary key below.
                listaPadres.Add((from actividadEscolar in actGroup
                                 select actividadEscolar).First());

                List<ActividadesEscolares> lac = new List<ActividadesEscolares>();

                foreach (ActividadesEscolares ac in actGroup)
                {
                    lac.Add(ac);
                }

                diccionario.Add((from actividadEscolar in actGroup
                                 select actividadEscolar.UuidTarea).First(), lac);
            }

            return Tuple.Create(listaPadres, diccionario);
        }

        /// <summary>
        /// Never returns null; a new empty DatosActividades is returned when nothing is stored, so
        /// callers can read its counts directly.
        /// </summary>
        public DatosActividades ObtenerDatoDeActividades()
        {
            DatosActividades datosActividades = this.actividadesEscolaresDAO.obtenerDatoActividades();
            if (datosActividades == null)
            {
                datosActividades = new DatosActividades();
            }
            return datosActividades;
        }

        /// <summary>
        /// Matches the stored AE_UUID_ALUMNO against each student's cloud uuid. Returns null when
        /// nothing matches, including when no uuid is stored, unless some student has an empty one.
        /// </summary>
        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
            string idAlumnoSeleccionado = vs.GetString(vs.AE_UUID_ALUMNO, string.Empty);
            return alumnos.Find(x => x.IDCloudUUIDAlumno == idAlumnoSeleccionado);
        }

        public int ObtenerCantidadDeActividadesEnLocal()
        {
            return this.actividadesEscolaresDAO.ObtenerCantidadDeActividades();
        }

        public ActividadEscolarDetalle ObtenerActividadesEscolaresDetalle()
        {
            return this.actividadesEscolaresDAO.obtenerActividadesEscolaresDetalle();
        }

        public List<AdjuntosActividadEscolarDetalle> ObtenerAdjuntoActividadesEscolaresDetalle()
        {
            return this.actividadesEscolaresDAO.obtenerAdjuntoActividadesEscolaresDetalle();
        }

        /// <summary>
        /// Fills each iteration's adjuntos with a separate query by UuidIteracion, so there is one
        /// extra read per iteration.
        /// </summary>
        public List<IteracionesActividadEscolarDetalle> ObtenerIteracionActividadesEscolaresDetalle()
        {
            var res = this.actividadesEscolaresDAO.obtenerIteracionesActividadesEscolaresDetalle();
            for (int i = 0; i < res.Count; i++)
            {
                res[i].adjuntos = obtenerAdjuntoIteracionesActividadesEscolaresDetalle(res[i].UuidIteracion);
            }
            return res;
        }

        public List<AdjuntosIteracionesActividadEscolarDetalle> obtenerAdjuntoIteracionesActividadesEscolaresDetalle(string uuidIteracion)
        {
            return this.actividadesEscolaresDAO.obtenerAdjuntoIteracionesActividadesEscolaresDetalle(uuidIteracion);
        }

        /// <summary>
        /// Attachments of the stored revision are found through its Iteracion; an empty list is
        /// returned when no revision is stored.
        /// </summary>
        public List<RevisionAdjunto> ObtenerAdjuntosRevisionActividadesEscolaresDetalle()
        {
            Revision r = this.actividadesEscolaresDAO.obtenerRevisionActividadesEscolaresDetalle();
            if (r != null)
            {
                return this.actividadesEscolaresDAO.obtenerAdjuntosRevisionActividadesEscolaresDetalle(r.Iteracion);
            }
            return new List<RevisionAdjunto>();
        }

        public List<AdjuntosPropiosActividadEscolarDetalle> ObtenerAdjuntosPropiosActividadesEscolaresDetalle(string uuidActividad)
        {
            return this.actividadesEscolaresDAO.obtenerAdjuntosPropiosActividadesEscolaresDetalle(uuidActividad);
        }

        /// <summary>
        /// Returns the per-page correction images and, when the first image has a path and a page
        /// of 0 or more, the whole corrected file inserted at index 0 with page -1. Example: server
        /// pages 1 and 2 are stored as 0 and 1, so the full file is downloaded and goes first. A
        /// first entry from server page 0 is stored as -1, and the full file is then not fetched.
        /// </summary>
        public List<CorreccionActividadEscolar> obtenerCorreccionesXTipoCorreccion(AdjuntosIteracionesActividadEscolarDetalle adjunto)
        {
            List<CorreccionActividadEscolar> listCorreccion = this.DescargarDatosCorreccion(adjunto);
            if (listCorreccion.Count > 0 && !string.IsNullOrEmpty(listCorreccion[0].filePath) && listCorreccion[0].pagina >= 0)
            {
                string path = this.DescargarDatosArchivoCorreccion(adjunto);
                if (!string.IsNullOrEmpty(path))
                {
                    listCorreccion.Insert(0, new CorreccionActividadEscolar(path, -1));
                }
            }
            return listCorreccion;
        }
    }
}
