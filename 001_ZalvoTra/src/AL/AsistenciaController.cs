/*
 * Keeps a local copy of a student's attendance and conduct data and serves it to screens.
 * updateAsistencia posts the logged-in user's identity to the attendance API, wipes five local
 * tables, refills them from the response's "contenido", and also refreshes display settings, the
 * section list and permissions. The getters then read those tables through a DAO they create on
 * each call, and most can narrow the result to a Periodo by date range or period number.
 * mostrarSeccion and getAlumnoSeleccionado use the stored permissions and display settings to
 * decide whether the section appears and which student it opens on. That choice is kept in the
 * session store `vs` under ID_ALUMNO, and the online flag is kept there under HAS_INTERNET.
 */
namespace ZalvoTra.AL
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autofac;
    using DAL;
    using Newtonsoft.Json.Linq;
    using Plugin.Connectivity;
    using ZalvoTra.NL;

    /// <summary>
    /// Asistencia controller.
    /// </summary>
    public class AsistenciaController : ControladorSeccionBase
    {
        #region Variables

        /// <summary>
        /// The identifier seccion.
        /// </summary>
        public const int ID_SECCION = 2;

        /// <summary>
        /// The codigo.
        /// </summary>
        public const string CODIGO = "asistencia";

        /// <summary>
        /// The active config.
        /// </summary>
        public const int ACTIVE_CONFIG = 1;

        /// <summary>
        /// The conn.
        /// </summary>
        private Connection2 conn = new Connection2();

        /// <summary>
        /// The enc conducta dao.
        /// </summary>
        private EncabezadoConductaDAO encConductaDAO;

        /// <summary>
        /// The inasistencia diaria dao.
        /// </summary>
        private InasistenciaDiariaDAO inasistenciaDiariaDAO;

        /// <summary>
        /// The inasistencia hora detalle dao.
        /// </summary>
        private InasistenciaHoraDetalleDAO inasistenciaHoraDetalleDAO;

        /// <summary>
        /// The inasistencia hora acumulada dao.
        /// </summary>
        private InasistenciaHoraAcumuladaDAO inasistenciaHoraAcumuladaDAO;

        /// <summary>
        /// The atraso dao.
        /// </summary>
        private AtrasoDAO atrasoDAO;

        /// <summary>
        /// The config conducta dao.
        /// </summary>
        private ConfigConductaDAO configConductaDAO;

        /// <summary>
        /// The menu data layer.
        /// </summary>
        private MenuController menuDataLayer;

        /// <summary>
        /// The vs.
        /// </summary>
        private VariablesSesionController vs;

        /// <summary>
        /// The utils.
        /// </summary>
        private IUtils utils;

        /// <summary>
        /// The user.
        /// </summary>
        private Usuario user;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalvoTra.AL.AsistenciaController"/> class.
        /// </summary>
        public AsistenciaController()
        {
            // Sets the section identity from the constants. setPosicion, the last-update stamp and
            // the permission lookup all use these same ID_SECCION and CODIGO values, so changing
            // one constant moves all of them together.
            this.IdSeccion = ID_SECCION;
            this.Codigo = CODIGO;
            this.vs = new VariablesSesionController();
            // The session is read once, here. Every later updateAsistencia call on this instance
            // sends the user that was logged in when the controller was built.
            this.user = LoginController.Instance.getSession();
            // Gets IUtils from the app's Autofac container inside a short-lived lifetime scope.
            // Only the resolved instance is kept in the field after the scope ends.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                this.utils = scope.Resolve<IUtils>();
            }
        }

        #region Methods

        /// <summary>
        /// Updates the asistencia.
        /// </summary>
        /// <returns>The asistencia.</returns>
        public ManejadorDeErrores.Accion updateAsistencia()
        {
            // The connectivity check comes before anything else. When offline, the method returns
            // at once and the local tables keep whatever the last successful download stored.
            if (CrossConnectivity.Current.IsConnected)
            {
                // The online flag is written before the request is sent. Screens that read
                // HAS_INTERNET therefore see 1 even if the server call that follows fails.
                this.vs.PutInt(this.vs.HAS_INTERNET, 1);
                string _rol = this.user.Rol;
                int _idInt = this.user.IdIntranetColegio;
                int _tipo = this.user.Tipo;
                int _idpersona = this.user.GetIdPersona();

                // The request body identifies the caller by role, intranet school id, user type
                // and person id. These are all taken from the session snapshot stored in the
                // constructor.
                var jsonSend = new JObject() {
                            { "rol", _rol },
                            { "idintranet", _idInt },
                            { "tipo", _tipo },
                            { "idpersona", _idpersona }
                        };

                string _codpais = this.user.CodigoPais;
                // The auth token is built from the same role and person id as the body, plus the
                // country code. The person id is passed as its string form.
                var token = this.utils.getGenericToken(_rol, _codpais, _idpersona.ToString());

                // PostToAPI returns the parsed JSON object or null. Null leads straight to the
                // default connection-error result below.
                var response = conn.PostToAPI(jsonSend, Connection2.asistencia_url, true, token);
                // This is the fallback result: code 2 with the message key for a server connection
                // error. It is returned when the response is null, lacks "estado", lacks
                // "contenido", or has a "contenido" that is not an object.
                ManejadorDeErrores.Accion result = new ManejadorDeErrores.Accion(2, true, "msj_error_conectar_server");

                if (response != null)
                {
                    if (response.ContainsKey("estado"))
                    {
                        var estadoObj = (JObject)response.GetValue("estado");

                        // ProcesarEstado turns the server's "estado" block into an Accion. Content
                        // is stored only when its Procesar is true. In either case that same
                        // Accion is what the method returns at the end, so the caller sees the
                        // server's status rather than the fallback.
                        ManejadorDeErrores.Accion estado = ManejadorDeErrores.Instance.ProcesarEstado(estadoObj);
                        if (estado.Procesar)
                        {
                            if (response.ContainsKey("contenido"))
                            {

                                var contentObj = response.GetValue("contenido") as JObject;

                                // A JSON null under "contenido" is not a JObject and gives null, so
                                // this is reached only for an object.
                                if (contentObj != null)
                                {

                                    var secCtrl = new SeccionesController();
                                    int idsec = AsistenciaController.ID_SECCION;
                                    DateTime now = DateTime.Now;
                                    EncabezadoConducta encConducta;
                                    InasistenciaDiaria inasistenciaDiaria;
                                    InasistenciaHoraDetalle inasistenciaHoraDetalle;
                                    InasistenciaHoraAcumulada inasistenciaHoraAcumulada;
                                    Atraso atraso;
                                    ConfigVisualizacionConducta config;
                                    JToken secciones;

                                    // The last-update time for section 2 is written first, as
                                    // DateTime.Now in its default local string form. This happens
                                    // before any table is cleared or filled.
                                    secCtrl.setLastUpdate(idsec, now.ToString(), 0);

                                    // Fresh DAOs are created for this sync and stored in the
                                    // fields. The getters below replace these with their own
                                    // instances, so nothing depends on the fields surviving
                                    // between calls.
                                    this.encConductaDAO = new EncabezadoConductaDAO();
                                    this.inasistenciaDiariaDAO = new InasistenciaDiariaDAO();
                                    this.inasistenciaHoraDetalleDAO = new InasistenciaHoraDetalleDAO();
                                    this.inasistenciaHoraAcumuladaDAO = new InasistenciaHoraAcumuladaDAO();
                                    this.atrasoDAO = new AtrasoDAO();

                                    // All five tables are emptied before any insert, which makes
                                    // this a full replace. Rows the server no longer sends
                                    // disappear locally, and nothing from the previous download is
                                    // merged with the new data.
                                    this.encConductaDAO.deleteAll();
                                    this.inasistenciaDiariaDAO.deleteAll();
                                    this.inasistenciaHoraDetalleDAO.deleteAll();
                                    this.inasistenciaHoraAcumuladaDAO.deleteAll();
                                    this.atrasoDAO.deleteAll();

                                    // Each element of "encConducta" becomes one header row holding
                                    // counters and attendance percentages. With Newtonsoft's
                                    // explicit casts, a (string) cast yields null for an absent
                                    // key, while each (int) cast needs the key present and holding
                                    // a number.
                                    foreach (var encCond in contentObj.GetValue("encConducta"))
                                    {
                                        encConducta = new EncabezadoConducta();
                                        encConducta.IdAlumno = (int)encCond["idalumno"];
                                        encConducta.CreatedAt = (string)encCond["created_at"];
                                        encConducta.UpdatedAt = (string)encCond["updated_at"];
                                        encConducta.AnotNeg = (int)encCond["anotneg"];
                                        encConducta.AnotPos = (int)encCond["anotpos"];
                                        encConducta.AnotNeutra = (int)encCond["anotneutra"];
                                        encConducta.Suspensiones = (int)encCond["suspensiones"];
                                        encConducta.Castigos = (int)encCond["castigos"];
                                        encConducta.Atrasos = (int)encCond["atrasos"];
                                        encConducta.PorcAsist = (string)encCond["porcasist"];
                                        encConducta.TotalInasistencias = (string)encCond["totalinasistencias"];
                                        encConducta.Dts = (string)encCond["dts"];
                                        // The two "al dia" fields are optional. Both an absent key
                                        // and a JSON null are skipped, so in either case the
                                        // property keeps whatever value a new EncabezadoConducta
                                        // starts with.
                                        if (encCond["porcasist_aldia"] != null)
                                        {
                                            if (encCond["porcasist_aldia"].Type != JTokenType.Null)
                                            {
                                                encConducta.PorcentajeAsistenciaAlDia = (string)encCond["porcasist_aldia"];
                                            }
                                        }

                                        if (encCond["totalinasistencias_aldia"] != null)
                                        {
                                            if (encCond["totalinasistencias_aldia"].Type != JTokenType.Null)
                                            {
                                                encConducta.TotalInasistenciasAlDia = (string)encCond["totalinasistencias_aldia"];
                                            }
                                        }

                                        // The five per-period attendance percentages are stored as
                                        // strings exactly as sent. They are not converted to
                                        // numbers here.
                                        encConducta.PorcentajeAsistenciaPeriodo1 = (string)encCond["porcasistperiodo1"];
                                        encConducta.PorcentajeAsistenciaPeriodo2 = (string)encCond["porcasistperiodo2"];
                                        encConducta.PorcentajeAsistenciaPeriodo3 = (string)encCond["porcasistperiodo3"];
                                        encConducta.PorcentajeAsistenciaPeriodo4 = (string)encCond["porcasistperiodo4"];
                                        encConducta.PorcentajeAsistenciaPeriodo5 = (string)encCond["porcasistperiodo5"];
                                        // modoasistencia is stored as an int on the header. This
                                        // file does not interpret it further.
                                        encConducta.ModoAsistencia = (int)encCond["modoasistencia"];
                                        this.encConductaDAO.insert(encConducta);
                                        encConducta = null;
                                    }

                                    // The header DAO field is dropped once its inserts are done.
                                    // getEncabezadoConductaXIdalumno creates its own instance when
                                    // it needs one.
                                    this.encConductaDAO = null;

                                    // "inasistenciadiaria" is an array of arrays. Each outer
                                    // element is cast to JArray, and every record in every inner
                                    // array is inserted. For example, [[a,b],[c]] produces three
                                    // rows, and an empty outer array inserts nothing.
                                    var inasistDiaria = (JArray)contentObj.SelectToken("inasistenciadiaria");
                                    if (inasistDiaria.Count > 0)
                                    {
                                        foreach (JArray arrayInasistDiaria in inasistDiaria)
                                        {
                                            foreach (var jsonInasistDiaria in arrayInasistDiaria)
                                            {
                                                inasistenciaDiaria = new InasistenciaDiaria();
                                                inasistenciaDiaria.Id = (int)jsonInasistDiaria["id"];
                                                inasistenciaDiaria.CreatedAt = (string)jsonInasistDiaria["created_at"];
                                                inasistenciaDiaria.UpdatedAt = (string)jsonInasistDiaria["updated_at"];
                                                inasistenciaDiaria.IdAlumno = (int)jsonInasistDiaria["idalumno"];
                                                // fecha is converted to DateTime on insert.
                                                // getInasistenciaDiariaXIdalumno later compares this
                                                // value against the period's parsed start and end.
                                                inasistenciaDiaria.Fecha = (DateTime)jsonInasistDiaria["fecha"];
                                                inasistenciaDiaria.Observacion = (string)jsonInasistDiaria["observacion"];
                                                inasistenciaDiaria.Justificacion = (string)jsonInasistDiaria["justificacion"];
                                                inasistenciaDiaria.Dts = (string)jsonInasistDiaria["dts"];
                                                this.inasistenciaDiariaDAO.insert(inasistenciaDiaria);
                                                inasistenciaDiaria = null;
                                            }
                                        }
                                    }

                                    // Hour-level absences use the same array-of-arrays layout.
                                    // Each record adds a subject id, its internal name, the hour
                                    // number and the teacher name on top of the daily fields.
                                    var inasistHoraDetalle = (JArray)contentObj.SelectToken("inasistenciahoradetalle");
                                    if (inasistHoraDetalle.Count > 0)
                                    {
                                        foreach (JArray arrayInasistHoraDetalle in inasistHoraDetalle)
                                        {
                                            foreach (var jsonInasistHoraDetalle in arrayInasistHoraDetalle)
                                            {
                                                inasistenciaHoraDetalle = new InasistenciaHoraDetalle();
                                                inasistenciaHoraDetalle.Id = (int)jsonInasistHoraDetalle["id"];
                                                inasistenciaHoraDetalle.CreatedAt = (string)jsonInasistHoraDetalle["created_at"];
                                                inasistenciaHoraDetalle.UpdatedAt = (string)jsonInasistHoraDetalle["updated_at"];
                                                inasistenciaHoraDetalle.IdAlumno = (int)jsonInasistHoraDetalle["idalumno"];
                                                inasistenciaHoraDetalle.IdAsignatura = (int)jsonInasistHoraDetalle["idasignatura"];
                                                inasistenciaHoraDetalle.NombreInternoAsig = (string)jsonInasistHoraDetalle["nombreinterno"];
                                                inasistenciaHoraDetalle.Fecha = (DateTime)jsonInasistHoraDetalle["fecha"];
                                                inasistenciaHoraDetalle.Justificacion = (string)jsonInasistHoraDetalle["justificacion"];
                                                inasistenciaHoraDetalle.Hora = (int)jsonInasistHoraDetalle["hora"];
                                                inasistenciaHoraDetalle.Observacion = (string)jsonInasistHoraDetalle["observacion"];
                                                inasistenciaHoraDetalle.Dts = (string)jsonInasistHoraDetalle["dts"];
                                                inasistenciaHoraDetalle.nombreProfesor = (string)jsonInasistHoraDetalle["nombreprofesor"];
                                                this.inasistenciaHoraDetalleDAO.insert(inasistenciaHoraDetalle);
                                                inasistenciaHoraDetalle = null;
                                            }
                                        }
                                    }

                                    // Accumulated hour absences are one record per student,
                                    // subject and period, using the same nested layout. The int
                                    // Periodo stored here is what
                                    // getInasistenciaHoraAcumuladaXIdalumno compares with
                                    // Periodo.Numero.
                                    var inasistHoraAcumulada = (JArray)contentObj.SelectToken("inasistenciahoraacumulada");
                                    if (inasistHoraAcumulada.Count > 0)
                                    {
                                        foreach (JArray arrayInasistHoraAcumulada in inasistHoraAcumulada)
                                        {
                                            foreach (var jsonInasistHoraAcumulada in arrayInasistHoraAcumulada)
                                            {
                                                inasistenciaHoraAcumulada = new InasistenciaHoraAcumulada();
                                                inasistenciaHoraAcumulada.IdAlumno = (int)jsonInasistHoraAcumulada["idalumno"];
                                                inasistenciaHoraAcumulada.IdAsignatura = (int)jsonInasistHoraAcumulada["idasignatura"];
                                                inasistenciaHoraAcumulada.Periodo = (int)jsonInasistHoraAcumulada["periodo"];
                                                inasistenciaHoraAcumulada.CreatedAt = (string)jsonInasistHoraAcumulada["created_at"];
                                                inasistenciaHoraAcumulada.UpdatedAt = (string)jsonInasistHoraAcumulada["updated_at"];
                                                // numero, horassemanales and horasefectivas are all
                                                // read with int casts, so each must be present in
                                                // every record.
                                                inasistenciaHoraAcumulada.Numero = (int)jsonInasistHoraAcumulada["numero"];
                                                inasistenciaHoraAcumulada.Dts = (string)jsonInasistHoraAcumulada["dts"];
                                                inasistenciaHoraAcumulada.NombreInternoAsig = (string)jsonInasistHoraAcumulada["nombreinterno"];
                                                inasistenciaHoraAcumulada.HorasSemanales = (int)jsonInasistHoraAcumulada["horassemanales"];
                                                inasistenciaHoraAcumulada.HorasEfectivas = (int)jsonInasistHoraAcumulada["horasefectivas"];
                                                this.inasistenciaHoraAcumuladaDAO.insert(inasistenciaHoraAcumulada);
                                                inasistenciaHoraAcumulada = null;
                                            }
                                        }
                                    }

                                    // Late arrivals come under the key "obtieneAtrasosdiarios",
                                    // again as an array of arrays. intersesion is stored as an int
                                    // alongside the date and observation.
                                    var arrayAtrasos = (JArray)contentObj.SelectToken("obtieneAtrasosdiarios");
                                    if (arrayAtrasos.Count > 0)
                                    {
                                        foreach (JArray jsonArrayAtraso in arrayAtrasos)
                                        {
                                            foreach (var jsonAtraso in jsonArrayAtraso)
                                            {
                                                atraso = new Atraso();
                                                atraso.Id = (int)jsonAtraso["id"];
                                                atraso.CreatedAt = (string)jsonAtraso["created_at"];
                                                atraso.UpdatedAt = (string)jsonAtraso["updated_at"];
                                                atraso.IdAlumno = (int)jsonAtraso["idalumno"];
                                                atraso.Fecha = (DateTime)jsonAtraso["fecha"];
                                                atraso.Observacion = (string)jsonAtraso["observacion"];
                                                atraso.Intersesion = (int)jsonAtraso["intersesion"];
                                                atraso.Dts = (string)jsonAtraso["dts"];
                                                this.atrasoDAO.insert(atraso);
                                                atraso = null;
                                            }
                                        }
                                    }

                                    // "config" is a flat array of objects, unlike the nested lists
                                    // above. Each object is handed whole to the
                                    // ConfigVisualizacionConducta constructor. mostrarSeccion and
                                    // getAlumnoSeleccionado later read these rows through
                                    // getConfigs and getConfigVisualizacionConductaXNivel.
                                    var config_ = (JArray)contentObj.SelectToken("config");
                                    var configDao = new ConfigConductaDAO();
                                    if (config_.Count > 0)
                                    {
                                        foreach (JObject c in config_)
                                        {
                                            config = new ConfigVisualizacionConducta(c);
                                            configDao.insert(config);
                                        }
                                    }

                                    var configPeriodos = (JArray)contentObj.SelectToken("configperiodos");
                                    // "secciones" is optional. SelectToken gives null when the key
                                    // is absent, and in that case the section list is left as it
                                    // was.
                                    secciones = contentObj.SelectToken("secciones");

                                    if (secciones != null)
                                    {
                                        var contr = new SeccionesController();
                                        contr.update(secciones, false);
                                    }

                                    // Permissions are read from the top level of the response, not
                                    // from "contenido". Only a present, non-null "permisos" object
                                    // clears the permission table and writes six entries, one per
                                    // section code. The attendance entry is stored under CODIGO,
                                    // which is the name mostrarSeccion looks up.
                                    if (response.ContainsKey("permisos"))
                                    {
                                        if (response.GetValue("permisos").Type != JTokenType.Null)
                                        {
                                            PermisoDao dao = new PermisoDao();
                                            dao.deleteAll();
                                            var jsonPermisos = (JObject)response.GetValue("permisos");
                                            dao.insert(new Permiso(jsonPermisos, "calificaciones"));
                                            dao.insert(new Permiso(jsonPermisos, "companeros"));
                                            dao.insert(new Permiso(jsonPermisos, "comunicaciones"));
                                            dao.insert(new Permiso(jsonPermisos, "conducta"));
                                            dao.insert(new Permiso(jsonPermisos, AsistenciaController.CODIGO));
                                            dao.insert(new Permiso(jsonPermisos, "materiales"));
                                        }
                                    }
                                }
                                else
                                {
                                    // "contenido" was present but not an object, so nothing was
                                    // stored. The fallback connection-error result is returned
                                    // even though the status said to process.
                                    return result;
                                }
                            }
                            else
                            {
                                // "contenido" was missing altogether, so the fallback result is
                                // returned.
                                return result;
                            }
                        }

                        // The status Accion is returned here both after a full store and when
                        // Procesar was false.
                        return estado;
                    }
                }

                // Reached only when the response was null or had no "estado" key.
                return result;
            }
            else
            {
                // Offline: the flag is set to 0 and code 16 is returned with an empty message key.
                // No request is made and no table is touched.
                this.vs.PutInt(this.vs.HAS_INTERNET, 0);
                return new ManejadorDeErrores.Accion(16, true, "");
            }
        }

        /// <summary>
        /// Gets the enc conducta xid alumno.
        /// </summary>
        /// <returns>The enc conducta xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public EncabezadoConducta getEncabezadoConductaXIdalumno(int idalumno)
        {
            // Like every getter here, this one builds a new DAO and keeps it in the field. The
            // field only ever holds the most recent instance.
            this.encConductaDAO = new EncabezadoConductaDAO();
            return this.encConductaDAO.getXIdalumno(idalumno);
        }

        /// <summary>
        /// Gets the inasistencia diaria xid alumno.
        /// </summary>
        /// <returns>The inasistencia diaria xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public List<InasistenciaDiaria> getInasistenciaDiariaXIdalumno(int idalumno, Periodo periodo = null)
        {
            // Without a periodo, the DAO's own list is returned. With one, a record is kept when
            // both period dates are null (no limit), or when start <= Fecha <= end, where both
            // ends are inclusive.
            this.inasistenciaDiariaDAO = new InasistenciaDiariaDAO();
            List<InasistenciaDiaria> lista = this.inasistenciaDiariaDAO.getXIdalumno(idalumno);
            List<InasistenciaDiaria> listaInasistenciasPeriodo = new List<InasistenciaDiaria>();
            if (periodo != null)
            {
                foreach (InasistenciaDiaria ina in lista)
                {
                    if (periodo.FechaInicio == null && periodo.FechaTermino == null)
                    {
                        listaInasistenciasPeriodo.Add(ina);
                    }
                    else
                    {
                        // Both dates are parsed again for every record using the current culture.
                        // If only one date is null, or either string fails to parse, Parse throws
                        // and the empty catch drops that record. Every record then meets the same
                        // failure, so such a period yields an empty list.
                        try
                        {
                            DateTime fechaInicioPeriodo = DateTime.Parse(periodo.FechaInicio);
                            DateTime fechaTerminoPeriodo = DateTime.Parse(periodo.FechaTermino);

                            if (fechaInicioPeriodo <= ina.Fecha)
                            {
                                if (fechaTerminoPeriodo >= ina.Fecha)
                                {
                                    listaInasistenciasPeriodo.Add(ina);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                listaInasistenciasPeriodo = lista;
            }

            return listaInasistenciasPeriodo;
        }

        /// <summary>
        /// Gets the inasistencia hora detalle xid alumno.
        /// </summary>
        /// <returns>The inasistencia hora detalle xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public List<InasistenciaHoraDetalle> getInasistenciaHoraDetalleXIdalumno(int idalumno)
        {
            this.inasistenciaHoraDetalleDAO = new InasistenciaHoraDetalleDAO();
            return this.inasistenciaHoraDetalleDAO.getXIdalumno(idalumno);
        }

        /// <summary>
        /// Gets the inasistencia hora detalle agrupada xid alumno.
        /// </summary>
        /// <returns>The inasistencia hora detalle agrupada xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public List<InasistenciaHoraDetalle> getInasistenciaHoraDetalleAgrupadaXIdalumno(int idalumno, Periodo periodo = null)
        {
            this.inasistenciaHoraDetalleDAO = new InasistenciaHoraDetalleDAO();
            // This reads the DAO's grouped query rather than getXIdalumno. It then applies exactly
            // the same inclusive date filter as the daily absences: both dates null keeps
            // everything, and any parse failure drops every record.
            List<InasistenciaHoraDetalle> lista = this.inasistenciaHoraDetalleDAO.getXIdalumnoAgrupada(idalumno);
            List<InasistenciaHoraDetalle> listaInasistenciasPeriodo = new List<InasistenciaHoraDetalle>();
            if (periodo != null)
            {
                foreach (InasistenciaHoraDetalle ina in lista)
                {
                    if (periodo.FechaInicio == null && periodo.FechaTermino == null)
                    {
                        listaInasistenciasPeriodo.Add(ina);
                    }
                    else
                    {
                        try
                        {
                            DateTime fechaInicioPeriodo = DateTime.Parse(periodo.FechaInicio);
                            DateTime fechaTerminoPeriodo = DateTime.Parse(periodo.FechaTermino);

                            if (fechaInicioPeriodo <= ina.Fecha)
                            {
                                if (fechaTerminoPeriodo >= ina.Fecha)
                                {
                                    listaInasistenciasPeriodo.Add(ina);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                listaInasistenciasPeriodo = lista;
            }

            return listaInasistenciasPeriodo;
        }

        /// <summary>
        /// Gets the inasistencia hora detalle xid fecha.
        /// </summary>
        /// <returns>The inasistencia hora detalle xid fecha.</returns>
        /// <param name="idAsignatura">Identifier asignatura.</param>
        /// <param name="idalumno">Idalumno.</param>
        /// <param name="fecha">Fecha.</param>
        public List<InasistenciaHoraDetalle> getInasistenciaHoraDetalleXFecha(int idAsignatura, int idalumno, long fecha)
        {
            // The fecha argument is passed to the DAO as a long, unchanged, together with the
            // subject and student ids. No period filtering is done here.
            inasistenciaHoraDetalleDAO = new InasistenciaHoraDetalleDAO();
            return this.inasistenciaHoraDetalleDAO.getXFecha(idAsignatura, idalumno, fecha);
        }

        /// <summary>
        /// Gets the inasistencia hora acumulada xid alumno.
        /// </summary>
        /// <returns>The inasistencia hora acumulada xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public List<InasistenciaHoraAcumulada> getInasistenciaHoraAcumuladaXIdalumno(int idalumno, Periodo periodo = null)
        {
            this.inasistenciaHoraAcumuladaDAO = new InasistenciaHoraAcumuladaDAO();
            List<InasistenciaHoraAcumulada> lista = this.inasistenciaHoraAcumuladaDAO.getXIdalumno(idalumno);
            List<InasistenciaHoraAcumulada> lista2 = new List<InasistenciaHoraAcumulada>();

            // Accumulated rows are matched by period number, not by dates. For example, a periodo
            // with Numero 2 keeps only rows whose Periodo is 2. With no periodo, the DAO's list is
            // returned as is.
            if (periodo != null)
            {
                foreach (InasistenciaHoraAcumulada a in lista)
                {
                    if (periodo.Numero == a.Periodo)
                    {
                        lista2.Add(a);
                    }
                }
            }
            else
            {
                lista2 = lista;
            }

            return lista2;
        }

        /// <summary>
        /// Gets the atrasos xid alumno.
        /// </summary>
        /// <returns>The atrasos xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public List<Atraso> getAtrasosXIdalumno(int idalumno, Periodo periodo = null)
        {
            this.atrasoDAO = new AtrasoDAO();
            List<Atraso> lista = this.atrasoDAO.getXIdalumno(idalumno);
            List<Atraso> lista2 = new List<Atraso>();

            // Late arrivals use the same inclusive date-range rule as the absence lists. A period
            // with both dates null keeps every row, and a period whose dates cannot both be parsed
            // keeps none.
            if (periodo != null)
            {
                foreach (Atraso a in lista)
                {
                    if (periodo.FechaInicio == null && periodo.FechaTermino == null)
                    {
                        lista2.Add(a);
                    }
                    else
                    {
                        try
                        {
                            DateTime fechaInicioPeriodo = DateTime.Parse(periodo.FechaInicio);
                            DateTime fechaTerminoPeriodo = DateTime.Parse(periodo.FechaTermino);

                            if (fechaInicioPeriodo <= a.Fecha)
                            {
                                if (fechaTerminoPeriodo >= a.Fecha)
                                {
                                    lista2.Add(a);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                lista2 = lista;
            }

            return lista2;
        }

        /// <summary>
        /// Gets the config visualizacion conducta xid alumno.
        /// </summary>
        /// <returns>The config visualizacion conducta xid alumno.</returns>
        /// <param name="idalumno">Idalumno.</param>
        public ConfigVisualizacionConducta getConfigVisualizacionConductaXIdalumno(int idalumno)
        {
            // This looks up the display setting by student. getConfigVisualizacionConductaXNivel
            // below looks it up by level number.
            this.configConductaDAO = new ConfigConductaDAO();
            return this.configConductaDAO.getXidalumno(idalumno);
        }

        /// <summary>
        /// Gets the config visualizacion conducta x nivel.
        /// </summary>
        /// <returns>The config visualizacion conducta x nivel.</returns>
        /// <param name="nivel">Nivel.</param>
        public ConfigVisualizacionConducta getConfigVisualizacionConductaXNivel(int nivel)
        {
            this.configConductaDAO = new ConfigConductaDAO();
            return this.configConductaDAO.getXnivel(nivel);
        }

        /// <summary>
        /// Gets the configs.
        /// </summary>
        /// <returns>The configs.</returns>
        public List<ConfigVisualizacionConducta> getConfigs()
        {
            this.configConductaDAO = new ConfigConductaDAO();
            List<ConfigVisualizacionConducta> config = this.configConductaDAO.getAll();
            // The DAO field is cleared after the read. Only the returned list carries the result.
            this.configConductaDAO = null;
            return config;
        }

        /// <summary>
        /// Gets the atraso xid.
        /// </summary>
        /// <returns>The atraso xid.</returns>
        /// <param name="id">Identifier.</param>
        public Atraso getAtrasoXid(int id)
        {
            this.atrasoDAO = new AtrasoDAO();
            return this.atrasoDAO.getAtrasoXid(id);
        }

        /// <summary>
        /// Gets the inasistencia diaria xid.
        /// </summary>
        /// <returns>The inasistencia diaria xid.</returns>
        /// <param name="id">Identifier.</param>
        public InasistenciaDiaria getInasistenciaDiariaXid(int id)
        {
            this.inasistenciaDiariaDAO = new InasistenciaDiariaDAO();
            return this.inasistenciaDiariaDAO.getInasistenciaDiariaXid(id);
        }

        /// <summary>
        /// Gets the inasistencia hora detalle xid.
        /// </summary>
        /// <returns>The inasistencia hora detalle xid.</returns>
        /// <param name="id">Identifier.</param>
        public InasistenciaHoraDetalle getInasistenciaHoraDetalleXid(int id)
        {
            this.inasistenciaHoraDetalleDAO = new InasistenciaHoraDetalleDAO();
            return this.inasistenciaHoraDetalleDAO.getInasistenciaHoraDetalleXid(id);
        }

        /// <summary>
        /// Gets the inasistencia hora acumulada xpk.
        /// </summary>
        /// <returns>The inasistencia hora acumulada xpk.</returns>
        /// <param name="idalumno">Idalumno.</param>
        /// <param name="idasignatura">Idasignatura.</param>
        /// <param name="periodo">Periodo.</param>
        public InasistenciaHoraAcumulada getInasistenciaHoraAcumuladaXpk(int idalumno, int idasignatura, int periodo)
        {
            this.inasistenciaHoraAcumuladaDAO = new InasistenciaHoraAcumuladaDAO();
            return this.inasistenciaHoraAcumuladaDAO.getInasistenciaHoraAcumuladaXpk(idalumno, idasignatura, periodo);
        }

        /// <summary>
        /// Mostrars the seccion.
        /// </summary>
        /// <returns><c>true</c>, if seccion was mostrared, <c>false</c> otherwise.</returns>
        /// <param name="isEFFM">If set to <c>true</c> is EF fm.</param>
        public override bool mostrarSeccion(bool isEFFM)
        {
            // When isEFFM is true, visibility comes only from the stored "asistencia" permission.
            // If no such permission is stored, as when a sync had no "permisos", the section is
            // hidden.
            if (isEFFM)
            {
                PermisoDao permisoDao = new PermisoDao();
                var permiso = permisoDao.GetPermisoByNombre(AsistenciaController.CODIGO);
                if (permiso == null)
                {
                    return false;
                }

                return permiso.Valor;
            }

            List<ConfigVisualizacionConducta> configs = this.getConfigs();
            // Otherwise the section shows if any config row publishes absences or lates. For
            // example, rows with InasistenciasPublicar 0,0 and AtrasosPublicar 0,1 give sums 0 and
            // 1, so it shows. No rows gives sums of 0, so it is hidden.
            int sumatoriaInasistencias = configs.Sum(it => it.InasistenciasPublicar);
            int sumatoriaAtrasos = configs.Sum(it => it.AtrasosPublicar);

            return sumatoriaInasistencias > 0 || sumatoriaAtrasos > 0;
        }

        /// <summary>
        /// Sets the posicion.
        /// </summary>
        /// <param name="posicion">Posicion.</param>
        public override void setPosicion(int posicion)
        {
            // The new position is stored through SeccionesController under this section's fixed
            // id, not through the base class.
            var tmp = new SeccionesController();
            tmp.updatePosicion(AsistenciaController.ID_SECCION, posicion);
        }

        /// <summary>
        /// Gets the alumno seleccionado.
        /// </summary>
        /// <returns>The alumno seleccionado.</returns>
        public Alumno getAlumnoSeleccionado()
        {
            // Students come from the menu's list, and the saved choice from the session,
            // defaulting to -1. Both -1 and -2 mean there is no specific choice, so the first
            // student is tried.
            this.menuDataLayer = new MenuController();
            List<Alumno> lAlumnos = this.menuDataLayer.getAlumnos();

            int idAlumnoSeleccionado = this.vs.GetInt(this.vs.ID_ALUMNO, -1);

            Alumno alumno;

            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                alumno = lAlumnos.FirstOrDefault();
            }
            else
            {
                // A saved id that no longer matches any student makes Find return null. That skips
                // the check below and falls through to the scan.
                alumno = lAlumnos.Find(x => x.Id == idAlumnoSeleccionado);
            }

            ConfigVisualizacionConducta config;

            if (alumno != null)
            {
                config = this.getConfigVisualizacionConductaXNivel(alumno.NivelNumero);

                // The preferred student is returned, without rewriting the session, only if its
                // level's config has either publish flag exactly equal to ACTIVE_CONFIG (1). This
                // check is stricter than mostrarSeccion, which accepts any positive sum.
                if (config.InasistenciasPublicar == ACTIVE_CONFIG || config.AtrasosPublicar == ACTIVE_CONFIG)
                {
                    return alumno;
                }
            }

            // Otherwise the students are scanned in list order, and the first whose level
            // publishes absences or lates is saved as the new ID_ALUMNO and returned. The
            // preferred student is checked again in this scan.
            for (int i = 0; i < lAlumnos.Count; i++)
            {
                alumno = lAlumnos[i];
                config = this.getConfigVisualizacionConductaXNivel(alumno.NivelNumero);

                if (config.InasistenciasPublicar == ACTIVE_CONFIG || config.AtrasosPublicar == ACTIVE_CONFIG)
                {
                    this.vs.PutInt(this.vs.ID_ALUMNO, alumno.Id);
                    return alumno;
                }
            }

            // No student at a publishing level: null is returned and the saved selection is left
            // unchanged.
            return null;
        }

        #endregion
    }
}
