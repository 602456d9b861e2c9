/*
 * Pulls a school's cloud configuration and its students' cloud identifiers from the remote API,
 * and stores them through local DAOs. The constructor reads the current JWT and the logged-in user
 * once. obtenerConfiguracionCloudServicio checks connectivity, fetches a token if none is cached,
 * sends the school id, and then replaces each local configuration table from its own JSON section.
 * getUUIDsFromCloud reuses the connection that call left in conn, posts one request per stored
 * student and saves the returned ids. The communication and school-activity settings are parsed
 * field by field into SQLite row classes keyed by school id.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZalvoTra;
using Plugin.Connectivity;
using ZalvoTra.NL;
using ZalvoTra.DAL;
using ZalvoTra.AL;


namespace ZalvoTra
{
    public class CloudConfiguracionController
    {
        private VariablesSesionController vs;
        private ComunicacionCloudDAO comunicacionCloudDAO;
        private ActEscolarCloudDAO escolarCloudDAO;
        private MapaAprendizajeCloudDAO mapaAprendizajeCloudDAO;
        private EncuestaCovidDao encuestaCovidDao;
        private BeneficioColegioDAO beneficioColegioDAO;
        private BeneficioDAO beneficioDAO;
        private RetiroCloudDAO retiroDAO;
        private ConfigSchoolNetCloudDAO configSchoolNetCloudDAO;
        private AlumnoDAO alumnoDao;
        /// <summary>
        /// Created by whichever network method first runs with a token, then kept.
        /// getUUIDsFromCloud builds a new one only when this is still null.
        /// </summary>
        private Connection3 conn;
        /// <summary>
        /// JWT sent with each request. It starts as the stored token, is fetched when empty, and is
        /// replaced by any newToken returned with the configuration.
        /// </summary>
        private String tokenHeader;
        private TokenFenbetorAPIController tokenFenbetorAPIController;
        /// <summary>
        /// Session user read once at construction. Its IdIntranetColegio is the school id sent in
        /// requests and stored in rows, and both network methods dereference it outside their try
        /// blocks, so a logged-in session is required.
        /// </summary>
        private Usuario user;

        public CloudConfiguracionController()
        {
            vs = new VariablesSesionController();
            comunicacionCloudDAO = new ComunicacionCloudDAO();
            escolarCloudDAO = new ActEscolarCloudDAO();
            beneficioColegioDAO = new BeneficioColegioDAO();
            beneficioDAO = new BeneficioDAO();
            mapaAprendizajeCloudDAO = new MapaAprendizajeCloudDAO();
            encuestaCovidDao = new EncuestaCovidDao();
            retiroDAO = new RetiroCloudDAO();
            configSchoolNetCloudDAO = new ConfigSchoolNetCloudDAO();
            alumnoDao = new AlumnoDAO();
            
            tokenFenbetorAPIController = new TokenFenbetorAPIController();
            // Read before any request, so an empty value here is what later makes the network
            // methods call getTokenServicio.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            user = LoginController.Instance.getSession();
        }

        /// <summary>
        /// Reads the communication settings already stored locally; nothing is fetched.
        /// </summary>
        public ComunicacionCloudConfiguracion getobtenerConfigComCloud()
        {
            return comunicacionCloudDAO.obtenerConfigComCloud();
        }

        /// <summary>
        /// Returns true once the reply has no error and has a datos object, even if every section
        /// below fails to parse or save. Returns false when offline, when no token can be obtained,
        /// on a null or error reply, or when respuesta or datos is missing.
        /// </summary>
        public Boolean obtenerConfiguracionCloudServicio(string app, bool fromLogin = false)
        {
            var functionName = "CloudConfiguracionController.obtenerConfiguracionCloudServicio::";
            if (!CrossConnectivity.Current.IsConnected)
            {
                // HAS_INTERNET is stored as 0 or 1 on every call, before any token or network
                // work.
                vs.PutInt(vs.HAS_INTERNET, 0);
                return false;
            }
            vs.PutInt(vs.HAS_INTERNET, 1);
            if (string.IsNullOrEmpty(tokenHeader))
            {
                if (!tokenFenbetorAPIController.getTokenServicio(app, fromLogin)) return false;
                tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            }

            conn = new Connection3(tokenHeader);
            string idColegio =  user.IdIntranetColegio.ToString();

            Dictionary<string, string> parametros = new Dictionary<string, string>();
            parametros.Add("idColegio", idColegio);
            // Either of the two family app ids selects the obtenerConfigCloud_EFFM endpoint; any
            // other value, e.g. an empty string, uses obtenerConfigCloud.
            JObject respuestaLogin = conn.GetFromAPIFenbetorCloud(parametros, (app == "cl.fenbetor.pelrefenfamilia" || app == "com.fenbetor.pelrefenfamilia.huawei") ? Connection3.obtenerConfigCloud_EFFM : Connection3.obtenerConfigCloud);

            if (respuestaLogin == null) return false;
            try
            {
                if (!respuestaLogin.ContainsKey("respuesta")) return false;
                // If respuesta is not a JSON object this cast throws, and the outer catch makes
                // the method return false.
                var respuesta = (JObject)respuestaLogin.GetValue("respuesta");
                var error = respuesta["error"];
                if (tokenFenbetorAPIController.thereIsError(error, functionName))
                {
                    return false;
                }
                try
                {
                    JToken newTokenEnc = respuestaLogin["newToken"];
                    // The token is refreshed before datos is checked, so a reply without datos
                    // still updates tokenHeader; conn keeps the header it was built with.
                    tokenHeader = tokenFenbetorAPIController.updateLocalToken(newTokenEnc, functionName);

                    if (!respuesta.ContainsKey("datos")) return false;

                    var datos = (JObject)respuesta.GetValue("datos");

                    // Each section below runs in its own try, so a missing or malformed section is
                    // skipped without telling the caller, and the remaining sections are still
                    // replaced.
                    try
                    {
                        // The row is built before the old one is deleted, so if the constructor
                        // throws, the previous configuration stays in place.
                        ConfigSchoolNetCloud configSchoolNet = new ConfigSchoolNetCloud(datos);
                        configSchoolNetCloudDAO.delete();
                        configSchoolNetCloudDAO.insert(configSchoolNet);
                    }
                    catch (Exception e1)
                    {
                    }

                    try
                    {
                        // Here the old row is deleted before the new one is built and inserted,
                        // the same order used for the survey, learning map, school activity and
                        // communication sections.
                        var retiros = (JObject)datos.GetValue("retiros");
                        retiroDAO.deleteConfigRetiroCloud();
                        RetiroCloudConfiguracion retiroCloudConfiguracion = new RetiroCloudConfiguracion(retiros, idColegio);
                        retiroDAO.insertarConfigRetiroCloud(retiroCloudConfiguracion);
                    }
                    catch (Exception e1)
                    { }

                    try
                    {
                        var encuestaCovid = (JObject)datos.GetValue("encuestaCovid");
                        encuestaCovidDao.deleteConfigEncuestaCovidCloud();
                        EncuestaCovidCloudConfiguration encuestaCovidCloudConfiguration = new EncuestaCovidCloudConfiguration(encuestaCovid, idColegio);
                        encuestaCovidDao.insertarConfigEncuestaCovidCloud(encuestaCovidCloudConfiguration);
                    }
                    catch (Exception e1)
                    { }

                    try
                    {
                        var mapasAprendizaje = (JObject)datos.GetValue("mapasAprendizaje");
                        mapaAprendizajeCloudDAO.deleteConfigMapaAprendizajeCloud();
                        MapaAprendizajeCloudConfiguracion mapaAprendizajeCloudConfiguracion = new MapaAprendizajeCloudConfiguracion(mapasAprendizaje, idColegio);
                        mapaAprendizajeCloudDAO.insertarConfigMapaAprendizajeCloud(mapaAprendizajeCloudConfiguracion);
                    }
                    catch (Exception e1)
                    { }
                    try
                    {
                        var actividadesEscolares = (JObject)datos.GetValue("actividadesEscolares");
                        escolarCloudDAO.deleteConfigActEscolarCloud();
                        ActEscolarCloudConfiguracion escolarCloudConfiguracion = new ActEscolarCloudConfiguracion(actividadesEscolares, idColegio);
                        escolarCloudDAO.insertarConfigActEscolarCloud(escolarCloudConfiguracion);
                    }
                    catch (Exception e1)
                    { }
                    try
                    {
                        var beneficiosObj = (JObject)datos.GetValue("beneficios");
                        // habilitado is read first: if it is missing, the cast throws before
                        // anything is deleted, so both benefit tables keep their old rows.
                        var beneficioColegioHabilitado = (bool)beneficiosObj.GetValue("habilitado");
                        
                        beneficioColegioDAO.deleteAll();
                        BeneficioColegio beneficioColegio = new BeneficioColegio(idColegio, beneficioColegioHabilitado);
                        beneficioColegioDAO.insert(beneficioColegio);

                        // Benefits are cleared before the list is read. If beneficios is absent
                        // the loop throws, leaving the school row inserted but no benefits stored.
                        // An element that is not an object ends the loop, and the benefits
                        // inserted before it are kept.
                        beneficioDAO.deleteAll();
                        foreach (JObject itemBeneficios in (JArray)beneficiosObj.GetValue("beneficios"))
                        {
                            if (itemBeneficios != null)
                            {
                                // A missing key yields a null string rather than an exception, so
                                // the benefit is still stored with that field null.
                                var beneficioUuidCloud = (string)itemBeneficios["uuid_beneficio"];
                                var beneficioNombre = (string)itemBeneficios["nombre_beneficio"];
                                var beneficioDescripcion = (string)itemBeneficios["descripcion_beneficio"];
                                Beneficio beneficio = new Beneficio(idColegio, beneficioUuidCloud, beneficioNombre, beneficioDescripcion);
                                beneficioDAO.insert(beneficio);
                            }
                        }
                    }
                    catch (Exception e1)
                    { }
                    try
                    {
                        var comunicaciones = (JObject)datos.GetValue("comunicaciones");
                        comunicacionCloudDAO.deleteConfigComCloud();
                        ComunicacionCloudConfiguracion comunicacionCloudConfiguracion = new ComunicacionCloudConfiguracion(comunicaciones, idColegio);
                        comunicacionCloudDAO.insertarConfigComCloud(comunicacionCloudConfiguracion);
                    }
                    catch (Exception e1)
                    { }

                    return true;
                }
                catch (Exception e2)
                {
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        public ConfigSchoolNetCloud getConfigSchoolNetCloud()
        {
            return configSchoolNetCloudDAO.get();
        }

        /// <summary>
        /// Returns a failure count. It is 1 when offline or when no token can be obtained;
        /// otherwise it is the number of students whose lookup failed. For example, three stored
        /// students with one failed request return 1, and 0 means all succeeded or there were no
        /// students.
        /// </summary>
        public int getUUIDsFromCloud(string app, bool fromLogin = false)
        {
            var functionName = "CloudConfiguracionController.getUUID::";
            int counterFails = 0;
            if (!CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                counterFails = counterFails + 1;
                return counterFails;
            }

            vs.PutInt(vs.HAS_INTERNET, 1);
            // A conn left by obtenerConfiguracionCloudServicio is reused as it is, with the header
            // it was created with.
            if (conn == null)
            {

                if (string.IsNullOrEmpty(tokenHeader))
                {
                    if (!tokenFenbetorAPIController.getTokenServicio(app, fromLogin))
                    {
                        counterFails = counterFails + 1;
                        return counterFails;
                    }
                    tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
                }
                conn = new Connection3(tokenHeader);
            }
            
            // A failed student does not stop the loop; each student is tried once.
            foreach (Alumno alumno in alumnoDao.get())
            {
                var success = getUUIDKids(conn, alumno, functionName);
                if(!success)
                    counterFails = counterFails + 1;
            }
            // Students are read again from alumnoDao, and one debug line is written per student
            // with its id and stored uuid.
            foreach (Alumno alumno in alumnoDao.get()) {
                System.Diagnostics.Debug.WriteLine("OK ID: " + alumno.Id + " uuid: " + alumno.IDCloudUUIDAlumno);
            }
            return counterFails;
        }

        /// <summary>
        /// Posts the student's id with tipo_persona 2, the school id and id_aplicacion "st". It
        /// then copies idcloud and uuid_curso from datos into the student and returns true only
        /// when updateAlumno succeeds.
        /// </summary>
        private bool getUUIDKids(Connection3 conn, Alumno alumno, string functionName)
        {
            JObject parametros = new JObject();
            parametros["id_persona"] = alumno.Id;
            parametros["tipo_persona"] = 2;
            parametros["id_cliente"] = user.IdIntranetColegio;

            JObject respuestaLogin = null;
            parametros["id_aplicacion"] = "st";
            respuestaLogin = conn.PostToAPIFenbetorCloud(parametros, Connection3.getUUID);

            if (respuestaLogin == null) return false;
            try
            {
                // Unlike the configuration reply, datos is read at the top level here, and neither
                // an error field nor a newToken is checked.
                if (!respuestaLogin.ContainsKey("datos")) return false;
                var datos = (JObject)respuestaLogin.GetValue("datos");
                // Absent keys set these ids to null, and that null is still written by
                // updateAlumno.
                alumno.IDCloudUUIDAlumno = (string)datos["idcloud"];
                alumno.IDCloudUUIDCurso = (string)datos["uuid_curso"];
                if (alumnoDao.updateAlumno(alumno)) {
                    return true;
                }
            }
            catch (Exception e) {}
            return false;
        }
    }

    /// <summary>
    /// Communication settings row with idColegio as primary key, so one row per school; the
    /// parameterless constructor leaves every flag false.
    /// </summary>
    public class ComunicacionCloudConfiguracion
    {
        public ComunicacionCloudConfiguracion() { }
        public ComunicacionCloudConfiguracion(JObject json, string idColegio) {
            // Each field has its own try, so a missing or non-boolean flag, or a null json, leaves
            // that flag false while the others still load.
            try
            {
                this.idColegio = idColegio;
            }
            catch { }
            try
            {
                this.habilitado = (bool)json.SelectToken("habilitado");
            }
            catch { }
            try
            {
                this.feed = (bool)json.SelectToken("feed");
            }
            catch { }
            try
            {
                this.chat = (bool)json.SelectToken("chat");
            }
            catch { }
            try
            {
                this.crearComunicacion = (bool)json.SelectToken("crearComunicacion");
            }
            catch { }
            try
            {
                this.permiteRespuestas = (bool)json.SelectToken("permiteRespuestas");
            }
            catch { }
        }
        [SQLite.PrimaryKey]
        public string idColegio { get; set; }
        public bool habilitado { get; set; }
        public bool feed { get; set; }
        public bool chat { get; set; }
        public bool crearComunicacion { get; set; }
        public bool permiteRespuestas { get; set; }
    }

    /// <summary>
    /// School-activity settings row keyed by school id; the parameterless constructor leaves
    /// habilitado false and version 0.
    /// </summary>
    public class ActEscolarCloudConfiguracion
    {
        public ActEscolarCloudConfiguracion() {  }
        public ActEscolarCloudConfiguracion(JObject json, string idColegio)
        {
            // Parsed one field at a time, so an absent or non-convertible habilitado stays false
            // and version stays 0 without affecting the other.
            try
            {
                this.idColegio = idColegio;
            }
            catch { }
            try
            {
                this.habilitado = (bool)json.SelectToken("habilitado");
            }
            catch { }
            try
            {
                this.version = (int)json.SelectToken("version");
            }
            catch { }
        }
        [SQLite.PrimaryKey]
        public string idColegio { get; set; }
        public bool habilitado { get; set; }
        public int version { get; set; }
    }
}
