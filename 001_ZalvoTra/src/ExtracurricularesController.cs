/*
 * Holds the screen state for the extracurricular activities section as a lazily created singleton:
 * the list of students, the selected student, tab and activity, the cart and the school
 * configuration. syncData fetches everything from the API and rebuilds the local tables through
 * ExtracurricularesDao. reloadECList then reads one tab's activities for the selected student from
 * those tables. The cart, enrollment, deletion and payment methods each post a JSON body with a
 * generic token built from the session user. Cart responses replace both the stored cart and
 * CartActivitiesList. Schedule parses fixed-position schedule strings so that GetScheduleMatch can
 * find time clashes with enrolled activities.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using Autofac;
using static Autofac.ResolutionExtensions;

namespace ZalvoTra
{
    public class ExtracurricularesController : ControladorSeccionBase
    {
        /// <summary>
        /// Result of deletePostulatedOrEnrolledActivity. Error starts as true, so a null API
        /// response comes back to the caller as an error.
        /// </summary>
        public class DeletePostulationResponse
        {
            public bool TransaccionPendiente = false;
            public bool Error = true;
            public string OrdenCompra = "";
        }

        /// <summary>
        /// Result of postulateOrEnrollActivities. The constants are the values ResponseCode can
        /// hold. ResponseCode starts at 0, which equals ErrorAPI.
        /// </summary>
        public class RespuestaPostulacion
        {
            public const int ErrorAPI = 0;
            public const int TieneActExclusiva = 1;
            public const int TieneExtsInscritas = 2;
            public const int SinCupo = 3;
            public const int MaxInscritas = 4;
            public const int InscripcionExitosa = 5;
            public const int ErrorDesconocido = 6;
            public int ResponseCode = 0;
            public int MaxActivities = 0;
            public bool IsNormal = true;
        }

        /// <summary>
        /// One weekday time slot cut out of an activity's schedule string by fixed character
        /// positions.
        /// </summary>
        public class Schedule
        {
            public int WeekDay { get; }
            public string WeekDayName { get; }
            public int HourStart { get; }
            public int MinutesStart { get; }
            public int HourEnd { get; }
            public int MinutesEnd { get; }

            private string HourStartStr = null;
            private string MinutesStartStr = null;
            private string HourEndStr = null;
            private string MinutesEndStr = null;
            /// <summary>
            /// Indexed by the WeekDay value, so the list passed in needs at least seven entries,
            /// because GetWeekDay can return 6.
            /// </summary>
            private List<string> WeekDayNames = null;
            /// <summary>
            /// Minutes since midnight, used by GetScheduleMatch to test overlaps. For example,
            /// 08:30 gives 8 * 60 + 30 = 510.
            /// </summary>
            public int timeMinutesStart = 0;
            public int timeMinutesEnd = 0;

            /// <summary>
            /// The two-letter day code is at positions 1-2. Start hour and minutes are at 5-6 and
            /// 8-9, and end hour and minutes at 13-14 and 16-17. A string shorter than 18
            /// characters makes Substring throw.
            /// </summary>
            public Schedule(List<string> localizedDays, string formatedSchedule)
            {
                WeekDayNames = localizedDays;
                WeekDay = this.GetWeekDay(formatedSchedule.Substring(1, 2));
                this.WeekDayName = WeekDayNames[WeekDay];
                HourStartStr = formatedSchedule.Substring(5, 2);
                MinutesStartStr = formatedSchedule.Substring(8, 2);
                HourEndStr = formatedSchedule.Substring(13, 2);
                MinutesEndStr = formatedSchedule.Substring(16, 2);
                // Each part is parsed on its own, so one bad number becomes 0 without affecting
                // the others. The raw strings are kept as they are for GetStringDescription.
                try
                {
                    HourStart = Int32.Parse(HourStartStr);
                }
                catch
                {
                    HourStart = 0;
                }
                try
                {
                    MinutesStart = Int32.Parse(MinutesStartStr);
                }
                catch
                {
                    MinutesStart = 0;
                }
                try
                {
                    HourEnd = Int32.Parse(HourEndStr);
                }
                catch
                {
                    HourEnd = 0;
                }
                try
                {
                    MinutesEnd = Int32.Parse(MinutesEndStr);
                }
                catch
                {
                    MinutesEnd = 0;
                }

                timeMinutesStart = HourStart * 60 + MinutesStart;
                timeMinutesEnd = HourEnd * 60 + MinutesEnd;
            }

            /// <summary>
            /// Maps the six listed codes to 0-5. Any other code, including an unknown one, falls to
            /// 6.
            /// </summary>
            private int GetWeekDay(string weekDay)
            {
                switch (weekDay)
                {
                    case "LU":
                        return 0;
                    case "MA":
                        return 1;
                    case "MI":
                        return 2;
                    case "JU":
                        return 3;
                    case "VI":
                        return 4;
                    case "SA":
                        return 5;
                    default:
                        return 6;
                }
            }

            /// <summary>
            /// Uses the raw two-character strings, not the parsed numbers, so leading zeros are
            /// kept as they appear in the source.
            /// </summary>
            public string GetStringDescription()
            {
                return " (" + this.WeekDayName + " " + this.HourStartStr + ":" + this.MinutesStartStr + " - " + this.HourEndStr + ":" + this.MinutesEndStr + ")";
            }
        }


        /// <summary>
        /// Shared by the Instance getter and ResetInstance. It is created on first access and then
        /// reused.
        /// </summary>
        private static ExtracurricularesController instance = null;

        public const int ID_SECCION = 13;
        public const string CODIGO = "extracurriculares";
        public const string PANTALLA_PRINCIPAL = "principal";
        public const string PANTALLA_DETALLE = "detalle";
        /// <summary>
        /// Numeric tab ids for TabSelected. reloadECList maps each one to the matching section
        /// string below.
        /// </summary>
        public const int TAB_INSCRITAS   = 0;
        public const int TAB_ABIERTAS    = 1;
        public const int TAB_EN_ESPERA   = 2;
        public const int TAB_FINALIZADAS = 3;
        public const string TAB_INSCRITAS_STR = "inscrita";
        public const string TAB_ABIERTAS_STR = "abierta";
        public const string TAB_EN_ESPERA_STR = "espera";
        public const string TAB_FINALIZADAS_STR = "vencida";
        private Connection2 conn2 = null;
        private ExtracurricularesDao ecDao = null;

        public VariablesSesionController vs = null;

        public List<Alumno> alumnos = null;
        public Alumno alumnoSeleccionado = null;
        public ExtracurricularesActividad actividadSeleccionada = null;
        public List<ExtracurricularesActividad> actividadesList { get; set; }
        public List<ExtracurricularCartActivity> CartActivitiesList { get; set; }
        public int TabSelected;
        public ExtScoolConfig SchoolConfig;
        
        private IUtils utils = null;
        private Usuario user = null;


        private ExtracurricularesController()
        {
            this._resetInstance();
        }

        public static ExtracurricularesController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ExtracurricularesController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Reinitializes the existing singleton in place rather than replacing it, so references
        /// already held by callers see the new state.
        /// </summary>
        public static void ResetInstance()
        {
            Instance._resetInstance();
        }

        /// <summary>
        /// Builds fresh DAO, connection and session helpers and empty lists, and resets the tab to
        /// enrolled. It then reloads the students and caches the logged-in user. syncData calls
        /// this again when user is null. The IUtils instance is resolved from a lifetime scope that
        /// ends with the using block.
        /// </summary>
        private void _resetInstance()
        {
            this.IdSeccion = ID_SECCION;
            this.Codigo = CODIGO;

            this.conn2 = new Connection2();
            this.ecDao = new ExtracurricularesDao();

            this.vs = new VariablesSesionController();

            this.actividadesList = new List<ExtracurricularesActividad>();
            this.CartActivitiesList = new List<ExtracurricularCartActivity>();
            this.SchoolConfig = new ExtScoolConfig();

            this.TabSelected = TAB_INSCRITAS;

            this.reloadAlumnos();

            user = LoginController.Instance.getSession();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Picks a student from the list passed in, not from the alumnos field. A stored id of -1
        /// or -2 takes the first student. Otherwise it looks up the matching id. If the lookup
        /// finds nothing, it falls back to the first student. The chosen id is written back to
        /// session variables. The loop body runs at most once, so it only handles the first
        /// element, and an empty list returns null.
        /// </summary>
        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            Alumno alumnoSeleccionado = null;
            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                alumnoSeleccionado = alumnos.Find(x => true);
            }
            else
            {
                alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
            }
            for (var i = 0; i < alumnos.Count; i++)
            {
                alumnoSeleccionado = alumnoSeleccionado ?? alumnos[i];
                vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                return alumnoSeleccionado;
            }
            return null;
        }

        /// <summary>
        /// Refreshes all section data from the API. Unless forceSync is set, it returns
        /// AlerdadySynced with processing enabled when SeccionesController reports no sync is
        /// needed. With no connectivity it returns NoInternet before anything else. A null
        /// response, an estado that should not be processed, or any exception also map to
        /// NoInternet.
        /// </summary>
        public ManejadorDeErrores.Accion syncData(bool forceSync = false)
        {
            bool debeSincronizar = new SeccionesController().mustSync(ID_SECCION);
            if (!forceSync && !debeSincronizar)
            { return new ManejadorDeErrores.Accion(ManejadorDeErrores.ErrorTypes.AlerdadySynced, procesar: true); }

            var internetAvailable = CrossConnectivity.Current.IsConnected;
            if (!internetAvailable)
            {
                return new ManejadorDeErrores.Accion(ManejadorDeErrores.ErrorTypes.NoInternet);
            }

            // Marks internet as available in session variables before the request is made.
            vs.PutInt(vs.HAS_INTERNET, 1);
            try
            {
                if (user == null)
                { this._resetInstance(); }

                // JSON de entrada
                string rol = user.Rol;
                int idintranet = user.IdIntranetColegio;
                int tipo = user.Tipo;
                // A guardian is identified by IdRelFamiliar and anyone else by IdAlumno. The same
                // choice feeds both the request body and the token.
                int idpersona;
                if (tipo == LoginController.TIPO_APODERADO)
                { idpersona = user.IdRelFamiliar; }
                else
                { idpersona = user.IdAlumno; }

                JObject json = new JObject();
                json["rol"] = rol;
                json["idintranet"] = idintranet;
                json["tipo"] = tipo;
                json["idpersona"] = idpersona;

                // token de autenticación
                string codpais = user.CodigoPais;
                JArray token = utils.getGenericToken(rol, codpais, idpersona.ToString());
                // JSON de respuesta
                JObject json_result = conn2.PostToAPI(json, Connection2.get_extracurriculars_url, true, token);
                if (json_result == null)
                {
                    return new ManejadorDeErrores.Accion(ManejadorDeErrores.ErrorTypes.NoInternet);
                }

                //ESTADO
                JObject estado = (JObject)json_result.GetValue("estado");
                ManejadorDeErrores.Accion estadoResultado = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                if (estadoResultado.Procesar)
                {
                    //CONTENIDO
                    JObject contenido = (JObject)json_result.GetValue("contenido");
                    // The last update time is stored before the local tables are rebuilt, so it is
                    // recorded even if the rebuild below fails partway.
                    new SeccionesController().setLastUpdate(ID_SECCION, DateTime.Now.ToString());
                    // The stored activities are wiped and replaced entirely by the server's list.
                    this.ecDao.DeleteActividades();

                    bool failedInsert = false;
                    JArray activities = (JArray)contenido.SelectToken("actividades", false);
                    for (int i = 0; i < activities.Count; i++)
                    {
                        JObject activity = (JObject)activities[i];
                        try
                        {
                            ExtracurricularesActividad a = new ExtracurricularesActividad(activity);
                            this.ecDao.insertActividad(a);
                        }
                        catch (Exception ex)
                        {
                            // Only on the first insert failure, the table is recreated and i is
                            // set to -1, so the loop restarts at index 0 and reinserts every
                            // activity into the new table. Later failures just skip that activity.
                            // If recreating the table throws, the loop carries on with the next
                            // index.
                            if (!failedInsert)
                            {
                                failedInsert = true;
                                try
                                {
                                    this.ecDao.recreateExtActivitiesTable();
                                    i = -1;
                                }
                                catch(Exception ex2)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    // The cart and the school configuration are replaced only after the activities
                    // have been processed. They are used by addToCart, paymentAllowed and
                    // shouldHideDeleteActivityButton.
                    var cartActivities = contenido.SelectToken("cart_activities", false);
                    this.updateCartActivitiesList(cartActivities);

                    //configuración del colegio
                    this.SchoolConfig = new ExtScoolConfig((JObject)contenido.GetValue("school_config"));

                    return estadoResultado;
                }
                return new ManejadorDeErrores.Accion(ManejadorDeErrores.ErrorTypes.NoInternet);
            }
            catch (Exception e)
            {
                return new ManejadorDeErrores.Accion(ManejadorDeErrores.ErrorTypes.NoInternet);
            }
        }

        /// <summary>
        /// Clears the stored cart and the in-memory list, then stores each item from the response.
        /// The list is then refilled from the DAO, so it matches what was stored rather than the
        /// raw JSON.
        /// </summary>
        private void updateCartActivitiesList(JToken cartActivities)
        {
            this.ecDao.DeleteCartActivities();
            this.CartActivitiesList.Clear();
            foreach (var item in cartActivities)
            {
                ExtracurricularCartActivity cart_activity = new ExtracurricularCartActivity((JObject)item);
                this.ecDao.insertCartActivity(cart_activity);
            }
            this.CartActivitiesList.AddRange(this.ecDao.getCartActivities());
        }

        /// <summary>
        /// Rewrites the whole activities table. It reads all rows, deletes them, and reinserts each
        /// one. Rows whose Uuid and UUID_child both match the given activity get InTheCart set to
        /// true.
        /// </summary>
        private void updateActivityInTheCart(ExtracurricularesActividad activity)
        {
            var activities = this.ecDao.getActivities();
            this.ecDao.DeleteActividades();
            foreach (var item in activities)
            {
                if (activity.Uuid == item.Uuid && activity.UUID_child == item.UUID_child)
                {
                    item.InTheCart = true;
                }
                this.ecDao.insertActividad(item);
            }
        }

        /// <summary>
        /// The section is shown only when the DAO reports exactly 1. The isEffm argument is not
        /// used here.
        /// </summary>
        public override bool mostrarSeccion(bool isEffm = false)
        {
            return this.ecDao.mostrarSeccion() == 1;
        }

        public override void setPosicion(int posicion)
        {
            var sec = new SeccionesController();
            sec.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Loads the students through MenuController and restores the selected one from session
        /// variables. A stored id of -1 selects the first student. Any other id is looked up, so an
        /// id missing from the list leaves alumnoSeleccionado null. Returns false when there are no
        /// students, and in that case alumnoSeleccionado is left unchanged.
        /// </summary>
        public bool reloadAlumnos()
        {
            //Lista de alumnos
            var ac = new MenuController();
            this.alumnos = ac.getAlumnos();

            if(this.alumnos != null && this.alumnos.Count > 0)
            {
                int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
                if (idAlumnoSeleccionado != -1)
                {
                    this.alumnoSeleccionado = this.alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                }
                else
                {
                    this.alumnoSeleccionado = this.alumnos[0];
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds actividadesList from the local table for the current tab and selected student.
        /// The list is cleared first, so it stays empty when the section is hidden or no student is
        /// selected. Always returns true.
        /// </summary>
        public bool reloadECList()
        {
            this.actividadesList.Clear();

            if (this.mostrarSeccion())
            {
                string tabName = "";
                if(this.TabSelected == TAB_INSCRITAS)
                {
                    tabName = TAB_INSCRITAS_STR;
                }
                else if(this.TabSelected == TAB_ABIERTAS)
                {
                    tabName = TAB_ABIERTAS_STR;
                }
                else if (this.TabSelected == TAB_FINALIZADAS)
                {
                    tabName = TAB_FINALIZADAS_STR;
                }
                else
                {
                    //TAB_EN_ESPERA
                    tabName = TAB_EN_ESPERA_STR;
                }
                    

                if (this.alumnoSeleccionado != null)
                {
                    this.actividadesList.AddRange(this.ecDao.getActividades(this.alumnoSeleccionado.Id, tabName));
                }                
            }
            return true;
        }

        public void SetActividadSeleccionada(ExtracurricularesActividad actividadSeleccionada)
        {
            this.actividadSeleccionada = actividadSeleccionada;            
        }

        /// <summary>
        /// Asks the API to remove one cart entry. It returns true on failure and false on success,
        /// following ManageCartResponse. On success the local cart is replaced by the server's
        /// cart.
        /// </summary>
        public bool DeleteCartActivity(ExtracurricularCartActivity cartActivity)
        {
            JObject json = new JObject();
            json["idintranet"] = user.IdIntranetColegio;
            json["uuid_parent"] = cartActivity.UUID_parent;
            json["uuid_activity"] = cartActivity.UUID_activity;

            string codpais = user.CodigoPais;
            string rol = user.Rol;
            int idpersona = user.Tipo == LoginController.TIPO_APODERADO ? user.IdRelFamiliar : user.IdAlumno;
            JArray token = utils.getGenericToken(rol, codpais, idpersona.ToString());
            JObject json_result = conn2.PostToAPI(json, Connection2.extracurricular_delete_cart_activity_url, false, token);
            return this.ManageCartResponse(json_result);
        }

        /// <summary>
        /// Sends the activity and the current local cart size to the API. On success it refreshes
        /// the cart and flags the activity as in the cart in the local activities table. It returns
        /// true on failure and false on success.
        /// </summary>
        public bool addToCart(ExtracurricularesActividad activity)
        {
            JArray uuids = JArray.FromObject(new List<String> { activity.Uuid });

            JObject json = new JObject();
            json["idintranet"] = user.IdIntranetColegio;
            json["uuid_parent"] = activity.UUID_parent;
            json["uuid_child"] = activity.UUID_child;
            json["uuids_activities"] = uuids;
            json["cart_count"] = this.CartActivitiesList.Count;

            string codpais = user.CodigoPais;
            string rol = user.Rol;
            int idpersona = user.Tipo == LoginController.TIPO_APODERADO ? user.IdRelFamiliar : user.IdAlumno;
            JArray token = utils.getGenericToken(rol, codpais, idpersona.ToString());
            JObject json_result = conn2.PostToAPI(json, Connection2.extracurricular_add_to_cart_url, false, token);
            return this.ManageCartResponse(json_result , activity);
        }

        /// <summary>
        /// Shared response handling for the cart calls, where true means error. A null response, a
        /// rejected estado, a missing or unreadable error flag, or a true error flag all give true.
        /// Only when cart_activities is present and stored without an exception does it return
        /// false. The in-cart flag is set only when an activity is given, which only addToCart
        /// does.
        /// </summary>
        private bool ManageCartResponse(JObject json, ExtracurricularesActividad activity = null)
        {
            if (json == null)
            {
                return true;
            }
            if (this.TokenValidationResponseError(json))
            {
                return true;
            }
            bool error = true;
            try
            {             
                // If the error field is missing or is not a boolean, the exception is swallowed
                // and error stays true.
                error = (bool)((JObject)json).SelectToken("error", true);
            }
            catch
            {
            }
            if (error)
            {
                return true;
            }
            try
            {                               
                var cartActivities = json.SelectToken("cart_activities", true);
                this.updateCartActivitiesList(cartActivities);
                if(activity != null)
                {
                    this.updateActivityInTheCart(activity);
                }              
                return false;
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Returns true when ManejadorDeErrores says the estado object should not be processed,
        /// which callers treat as a failed call.
        /// </summary>
        private bool TokenValidationResponseError(JObject json)
        {
            JObject estado = (JObject)json.GetValue("estado");
            if (ManejadorDeErrores.Instance.ProcesarEstado(estado).Procesar)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fetches the server's cart for the session user and replaces the local cart with it. The
        /// user's Uuid is sent only when it is not empty. The return value follows
        /// ManageCartResponse, where true means error.
        /// </summary>
        public bool getCartActivities()
        {
            string rol = user.Rol;
            int idintranet = user.IdIntranetColegio;
            int tipo = user.Tipo;
            int idpersona = (tipo == LoginController.TIPO_APODERADO) ? idpersona = user.IdRelFamiliar : user.IdAlumno;
            string uuid = user.Uuid;

            JObject json = new JObject();
            json["rol"] = rol;
            json["idintranet"] = idintranet;
            json["tipo"] = tipo;
            json["idpersona"] = idpersona;
            if(!string.IsNullOrEmpty(uuid))
            {
                json["uuid"] = uuid;
            }

            string codpais = user.CodigoPais;
            JArray token = utils.getGenericToken(rol, codpais, idpersona.ToString());
            JObject json_result = conn2.PostToAPI(json, Connection2.ext_get_cart_activities_url, false, token);
            return this.ManageCartResponse(json_result);
        }

        /// <summary>
        /// Activities in the waiting section are sent as postulations, and all others as
        /// enrollments. Each response field is read on its own: a missing error keeps true, a
        /// missing transaccionPendiente keeps false, and a missing ordenCompra keeps an empty
        /// string. No local table is changed here.
        /// </summary>
        public DeletePostulationResponse deletePostulatedOrEnrolledActivity(ExtracurricularesActividad activity)
        {
            bool isPostulation = false;
            if(activity.Section == TAB_EN_ESPERA_STR)
            {
                isPostulation = true;
            }

            JObject json = new JObject();
            json["idintranet"] = user.IdIntranetColegio;
            json["uuid_child"] = activity.UUID_child;
            json["uuid_activity"] = activity.Uuid;
            json["is_postulation"] = isPostulation;
            json["new_request"] = true;

            string codpais = user.CodigoPais;
            string rol = user.Rol;
            int idpersona = user.Tipo == LoginController.TIPO_APODERADO ? user.IdRelFamiliar : user.IdAlumno;
            JArray token = utils.getGenericToken(rol, codpais, idpersona.ToString());
            JObject json_result = conn2.PostToAPI(json, Connection2.ec_delete_postulated_or_enrolled_activity_url, false, token);

            DeletePostulationResponse result = new DeletePostulationResponse();
            if(json_result == null)
            {               
                return result;
            }

            bool error = true;
            try
            {
                error = (bool)json_result.SelectToken("error", true);
            }
            catch { }

            bool transaccion_pendiente = false;
            try
            {
                transaccion_pendiente = (bool)json_result.SelectToken("transaccionPendiente", true);
            }
            catch { }

            string ordenCompra = "";
            try
            {
                ordenCompra = (string)json_result.SelectToken("ordenCompra", true);
            }
            catch { }

            result.Error = error;
            result.TransaccionPendiente = transaccion_pendiente;
            result.OrdenCompra = ordenCompra;
            return result;
        }

        /// <summary>
        /// Enrolls or applies for a single activity. The activity is also added to the cart only
        /// when it is not by postulation, its unformatted cost is not the string "0", and the
        /// school allows online payment. A null response or a rejected estado gives ErrorAPI.
        /// Otherwise response_code, max_activities and is_normal are read from the response.
        /// </summary>
        public RespuestaPostulacion postulateOrEnrollActivities(ExtracurricularesActividad activity)
        {
            var activityUuids = new List<String> { activity.Uuid };

            bool add_to_cart = false;
            if (!activity.EsPorPostulacion() && activity.CostoSinFormato != "0" && this.paymentAllowed())
            {
                add_to_cart = true;
            }
            JArray uuids = JArray.FromObject(activityUuids);

            RespuestaPostulacion response = new RespuestaPostulacion();


            JObject json = new JObject();
            json["idintranet"] = user.IdIntranetColegio;
            json["uuid_child"] = activity.UUID_child;
            json["uuid_level"] = activity.UUID_level;
            json["uuids_activities"] = uuids;
            json["add_to_cart"] = add_to_cart;
            json["uuid_parent"] = activity.UUID_parent;

            string codpais = user.CodigoPais;
            string rol = user.Rol;
            int idpersona = user.Tipo == LoginController.TIPO_APODERADO ? user.IdRelFamiliar : user.IdAlumno;
            JArray token = utils.getGenericToken(rol, codpais, idpersona.ToString());
            JObject json_result = conn2.PostToAPI(json, Connection2.extracurricular_postulate_or_enroll_activities_url, false, token);

            if (json_result == null)
            {
                response.ResponseCode = RespuestaPostulacion.ErrorAPI;
                return response;
            }
            if (this.TokenValidationResponseError(json_result))
            {
                response.ResponseCode = RespuestaPostulacion.ErrorAPI;
                return response;
            }

            response.ResponseCode = (int)json_result.GetValue("response_code");
            response.MaxActivities = (int)json_result.GetValue("max_activities");
            response.IsNormal = (bool)json_result.GetValue("is_normal");
            return response;
        }

        /// <summary>
        /// Builds the payment page address by appending query parameters to the base URL from
        /// Connection2. It carries a payment token (tk) and, as tk2, the generic token's JSON text.
        /// timeZone is added only when the stored school has one. Values are joined into the string
        /// as they are.
        /// </summary>
        public string GetECPayUrl(string uuid_parent, string uuid_child, string totalToPay, string currency)
        {
            string rol = user.Rol;
            string codpais = user.CodigoPais;
            string idpersona = (user.Tipo == LoginController.TIPO_APODERADO ? user.IdRelFamiliar : user.IdAlumno).ToString();
            string tk = utils.getTokenPagoEnLinea(rol, codpais, idpersona.ToString());
            string culture = utils.GetCultureName();
            String queryPrefij;
            queryPrefij = "&idintranet="+ user.IdIntranetColegio.ToString() +
                "&uuid_parent=" + uuid_parent + "&uuid_child=" + uuid_child + "&totalToPay=" + totalToPay +
                "&rol=" + rol + "&codpais=" + codpais + "&currency=" + currency + "&idpersona=" + idpersona +
                "&login=" + user.LoginReal + "&tk=" + tk + "&culture=" + culture;
            ColegioDAO colegioDAO = new ColegioDAO();
            string zonaHoraria = colegioDAO.get().ZonaHoraria;
            if (zonaHoraria != null)
            {
                queryPrefij += "&timeZone=" + zonaHoraria;
            }

            JArray token = utils.getGenericToken(rol, codpais, idpersona);
            queryPrefij += "&tk2=" + token.ToString();

            return conn2.GetECPayUrl() + queryPrefij;
        }

        /// <summary>
        /// Splits a comma-separated schedule string into slots. Strings under 18 characters give an
        /// empty list. The first piece gets a leading space so that its character positions line up
        /// with the pieces that follow a comma, since Schedule reads fixed offsets from index 1.
        /// </summary>
        public List<Schedule> ConvertToIterableSchedule(string schedules, List<string> weekDayNames)
        {
            List<Schedule> result = new List<Schedule>();
            if(schedules.Length < 18)
            {
                return result;
            }
            var schedulesArray = schedules.Split(',');
            if (schedulesArray.Length == 0)
            {
                return result;
            }
            schedulesArray[0] = " " + schedulesArray[0];
            foreach (var item in schedulesArray)
            {
                result.Add(new Schedule(weekDayNames, item));
            }
            return result;
        }

        /// <summary>
        /// Lists enrolled activities whose slots clash with any slot of the given activity, one
        /// entry per clash, as the activity name plus the slot description. Slots clash when they
        /// share a weekday and their ranges overlap or touch. For example, 600-660 and 660-720
        /// match because 660 &lt;= 660. alumnoSeleccionado must be set.
        /// </summary>
        public List<String> GetScheduleMatch(ExtracurricularesActividad activity, List<string> weekDayNames)
        {
            List<Schedule> schedules = this.ConvertToIterableSchedule(activity.Horario, weekDayNames);
            List<String> result = new List<String>();
            var Inscritas = this.ecDao.getActividades(this.alumnoSeleccionado.Id, TAB_INSCRITAS_STR);
            foreach (Schedule item in schedules)
            {
                foreach (var insActivity in Inscritas)
                {
                    List<Schedule> insSchedules = this.ConvertToIterableSchedule(insActivity.Horario, weekDayNames);
                    foreach (Schedule insSchedule in insSchedules)
                    {
                        if(insSchedule.WeekDay == item.WeekDay && insSchedule.timeMinutesStart <= item.timeMinutesEnd && insSchedule.timeMinutesEnd >= item.timeMinutesStart)
                        {
                            result.Add(insActivity.Nombre + " " + insSchedule.GetStringDescription());
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Hides the delete button when the school does not allow deleting activities. It also
        /// hides it when the selected activity is not pending payment and its cost string is not
        /// "0". It reads actividadSeleccionada, so SetActividadSeleccionada must have been called
        /// first.
        /// </summary>
        public bool shouldHideDeleteActivityButton()
        {
            if (!this.SchoolConfig.PermitirEliminarExt || (!this.actividadSeleccionada.PagoPendiente && this.actividadSeleccionada.CostoSinFormato != "0"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both school flags from the last sync must be true. postulateOrEnrollActivities uses this
        /// to decide whether an activity also goes to the cart.
        /// </summary>
        public Boolean paymentAllowed()
        {
            return this.SchoolConfig.PermitirPagoEnLinea && this.SchoolConfig.WebPayActive;
        }
    }
}
