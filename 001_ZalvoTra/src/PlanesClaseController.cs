/*
 * Synchronises class plans from a backend API into local storage and answers reads from that
 * storage. updatePlans checks connectivity and builds a JSON request from the session user. If the
 * returned estado says to process, it clears stored annotations and writes plans, configs,
 * sections, subject links and, for specific plan ids, attachments through a PlanesClaseDAO, then
 * stamps the section's last update. Most read methods create a fresh DAO, run one query and drop
 * it. Config Publicar values decide whether the section is shown and which student is selected.
 * descargarAdjunto returns an existing local file path or downloads the attachment.
 */
using System;
using System.Collections.Generic;
using ZalvoTra.NL;
using ZalvoTra.DAL;
using static ZalvoTra.ManejadorDeErrores;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.IO;
using Autofac;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using Plugin.Connectivity;

namespace ZalvoTra
{
    /// <summary>
    /// Section controller with section id 15 and code "planes". The same code string is also the
    /// JSON key used for the nested plan arrays in insertPlansFromJSON.
    /// </summary>
    public class PlanesClaseController : ControladorSeccionBase
    {
        /// <summary>
        /// Backing field for the lazily created object returned by Instance.
        /// </summary>
        private static PlanesClaseController instance;
        public const int ID_SECCION = 15;
        public const string CODIGO = "planes";
        private AL.MenuController menuDataLayer;
        private AL.VariablesSesionController vs;
        public List<PlanesDeClase> PlanesList { get; set; }
        /// <summary>
        /// conn is used for the plan sync post and conn2 for attachment downloads, so the two
        /// request kinds never share a connection object.
        /// </summary>
        Connection2 conn = new Connection2();
        Connection2 conn2 = new Connection2();
        /// <summary>
        /// Holds a DAO only during a read method, which assigns it and then sets it back to null.
        /// updatePlans declares its own local DAO instead of using this field.
        /// </summary>
        private PlanesClaseDAO planesDao;
        private AgendaDao agendadao;
        private IUtils utils;
        private Usuario user;

        /// <summary>
        /// Sets the section id and code on the base class and creates the session-variable store
        /// used for connectivity flags and the selected student.
        /// </summary>
        public PlanesClaseController()
        {
            // The user is read once, so an instance keeps using the session that existed when it
            // was built. Instance reuses a single object, so that object keeps this first user.
            user = AL.LoginController.Instance.getSession();
            using (var scope = ((ILifetimeScope)AppContainer.Container).BeginLifetimeScope())
            {
                // IUtils is resolved inside a short-lived Autofac scope and kept in a field for
                // token creation and attachment files.
                utils = scope.Resolve<IUtils>();
            }
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;
            vs = new AL.VariablesSesionController();
        }



        //actualiza planes clase desde backend
        public Accion updatePlans(int idAlumno)
        {
            List<int> idplanes = new List<int>();
            // An empty id list means no "idplan" parameter is sent and the "adjuntos" block of the
            // reply is skipped.
            return updatePlans(idAlumno, idplanes);
        }

        public Accion updatePlans(int idAlumno, List<int> idplanes)
        {
            // This generic error action is the result of every early exit: offline, a null reply,
            // a missing or non-object estado, or missing contenido.
            Accion accion = new Accion(AccionTipoGenerico.GENERIC_ERROR, true, "");
            // When offline, HAS_INTERNET is stored as 0 and the API is never called. Otherwise it
            // is stored as 1 before the request.
            if (!CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return accion;
            }
            vs.PutInt(vs.HAS_INTERNET, 1);
            string rolventana = user.Rol;
            int idcolegio2 = user.IdIntranetColegio;
            int tipo = user.Tipo;
            int idpersona = user.GetIdPersona();
            var parametros = new JObject();
            parametros["rol"] = rolventana;
            parametros["idintranet"] = idcolegio2;
            parametros["tipo"] = tipo;
            parametros["idpersona"] = idpersona;
            parametros["idalumno"] = idAlumno;
            // The ids are sent as a JSON text value, not as a JSON array. For example, the list 3,
            // 7 becomes the string "[3,7]".
            if (idplanes.Count > 0)
            {
                var idplanesJsonStr = JsonConvert.SerializeObject(idplanes).ToString();
                parametros["idplan"] = idplanesJsonStr;
            }
            string r = user.CodigoPais;
            string rbd = idpersona.ToString();
            // The token is built from the role, the country code and the person id as text.
            var dataInJson = utils.getGenericToken(rolventana, r, rbd);
            JObject json = conn.PostToAPI(parametros, Connection2.planes_clase_url, true, dataInJson);
            if (json == null)
                return accion;
            if (!json.ContainsKey("estado"))
                return accion;
            //estado!
            JObject estado = json.GetValue("estado") as JObject;
            if (estado == null)
                return accion;
            // ProcesarEstado decides the outcome. When its Procesar is false, its action is
            // returned and local storage is left untouched.
            Accion resultado = ManejadorDeErrores.Instance.ProcesarEstado(estado);
            if (resultado.Procesar)
            {
                //contenido!
                if (!json.ContainsKey("contenido"))
                    return accion;
                JObject contenido = (JObject)json.GetValue("contenido");
                if (contenido.Type == JTokenType.Null)
                    return accion;
                //antes de insertar los datos borramos los existentes
                PlanesClaseDAO planesDao = new PlanesClaseDAO();
                // The delete runs as soon as estado and contenido are valid, even if the reply has
                // no "datos" key, so stored annotations can end up empty.
                planesDao.deleteAllAnotaciones();
                JArray datosArr;
                if (contenido.ContainsKey("datos"))
                {
                    datosArr = (JArray)contenido.GetValue("datos");
                    if (datosArr.Type != JTokenType.Null)
                    {
                        // Any exception while inserting plans is swallowed, so configs, sections,
                        // subject links and attachments are still processed. Plans inserted before
                        // the failure stay stored.
                        try
                        {
                            insertPlansFromJSON(datosArr, planesDao);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                if (contenido.ContainsKey("config"))
                {
                    JArray jsonconfig = (JArray)(contenido).SelectToken("config");
                    if (jsonconfig.Type != JTokenType.Null)
                    {
                        // Each element of the config array must be an object; each one becomes a
                        // ConfigPlanes row that later drives mostrarSeccion and student selection.
                        foreach (JObject conf in jsonconfig)
                        {
                            ConfigPlanes config = new ConfigPlanes(conf);
                            planesDao.insertConfig(config);
                        }
                    }
                }
                if (contenido.ContainsKey("secciones"))
                {
                    JToken jason = contenido.SelectToken("secciones");
                    if (jason.Type != JTokenType.Null)
                    {
                        SeccionesController scontrol = new SeccionesController();
                        // The sections token is passed unchanged to SeccionesController.update
                        // with its flag set to false.
                        scontrol.update(jason, false);
                    }
                }
                if (contenido.ContainsKey("otra"))
                {
                    JArray asignaturaPlanes = (JArray)contenido.SelectToken("otra");
                    if (asignaturaPlanes.Type != JTokenType.Null)
                    {

                        // "otra" is an array of arrays. For example, [[a,b],[c]] results in three
                        // Asignatura_Planes inserts: a, b and c.
                        foreach (JToken asigarr in asignaturaPlanes)
                        {
                            foreach (JObject asig in asigarr)
                            {
                                Asignatura_Planes asiginsert = new Asignatura_Planes(asig);
                                planesDao.insertAsigPlanes(asiginsert);
                            }
                        }


                    }
                }
                if (contenido.ContainsKey("adjuntos"))
                {
                    // Attachments are stored only when specific plan ids were requested.
                    if (idplanes.Count > 0)
                    {
                        JToken adjuntosArr = contenido.SelectToken("adjuntos");
                        if (adjuntosArr.Type != JTokenType.Null)
                        {
                            foreach (JToken adjunto in adjuntosArr)
                            {
                                PlanesAdjuntos pa = new PlanesAdjuntos((JObject)adjunto);
                                planesDao.insertAdjuntos(pa);
                            }
                        }
                    }
                }
                //acutalizamos el last update de la seccion
                SeccionesController sc = new SeccionesController();
                // The timestamp is stored as DateTime.Now.ToString(), so its text format follows
                // the current culture.
                sc.setLastUpdate(IdSeccion, DateTime.Now.ToString(), 0);
            }
            // On success this is the action from ProcesarEstado, not the generic error created at
            // the start.
            return resultado;
        }



        //insertas los datos del json para los planes de clases
        private void insertPlansFromJSON(JArray datosArr, PlanesClaseDAO planesDao)
        {
            // Walks datos[] → "planes"[] → "asignaturas"[] → "planes"[] and inserts one
            // PlanesDeClase per innermost object. For example, one datos entry with two plans,
            // each holding one subject with three plans, gives six inserts.
            foreach (JObject datos in datosArr)
            {
                if (datos.ContainsKey(CODIGO))
                {
                    JArray planesArr = (JArray)datos.GetValue(CODIGO);
                    if (planesArr.Type != JTokenType.Null)
                    {
                        foreach (JObject plan in planesArr)
                        {
                            if (plan.ContainsKey("asignaturas"))
                            {
                                JArray asgArr = (JArray)plan.GetValue("asignaturas");
                                if (asgArr.Type != JTokenType.Null)
                                {
                                    foreach (JObject asg in asgArr)
                                    {
                                        if (asg.ContainsKey(CODIGO))
                                        {
                                            // Only this innermost level uses "as JArray", so a
                                            // non-array value here is skipped. The outer levels
                                            // use direct casts, and a cast failure there ends the
                                            // walk in the catch of updatePlans.
                                            JArray plnArr = asg.GetValue(CODIGO) as JArray;
                                            if (plnArr != null)
                                            {
                                                foreach (JObject pln in plnArr)
                                                {
                                                    if (pln.Type != JTokenType.Null)
                                                    {
                                                        PlanesDeClase plna = new PlanesDeClase(pln);
                                                        planesDao.insertPlanes(plna);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Offline, it throws DataLayerException with code 4. Online, it first asks utils for an
        /// existing file keyed by intranet id and file id and returns that path. Otherwise it
        /// downloads the stream and returns the path that crearArchivoAdjunto gives, or null when
        /// no stream came back.
        /// </summary>
        public string descargarAdjunto(PlanesAdjuntos adjuntos)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                long idFile = adjuntos.internalfileid;
                string rolventana = user.Rol;
                int idcolegio2 = user.IdIntranetColegio;
                int tipo = user.Tipo;
                int idpersona = user.GetIdPersona();
                // A non-null path means the attachment is already on the device, so no request is
                // made.
                string oldpath = utils.existeArchivoAdjunto(idcolegio2, idFile);
                if (oldpath != null)
                {
                    return oldpath;
                }
                else
                {

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("internalfileid", idFile.ToString());
                    parameters.Add("idintranet", idcolegio2.ToString());
                    string r = user.CodigoPais;
                    var dataInJson = utils.getGenericToken(rolventana, r, idpersona.ToString());
                    // Only the file id and intranet id are sent, together with the same kind of
                    // generic token that updatePlans uses.
                    Stream stream = conn2.GetStreamFromAPI(parameters, Connection2.PlanesAdjuntos_url, dataInJson);
                    if (stream != null)
                    {
                        string path = utils.crearArchivoAdjunto(stream, adjuntos);
                        return path;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            else
            {
                throw new DataLayerException("", 4);
            }
        }


        /// <summary>
        /// Creates the shared controller on first access and returns the same object afterwards.
        /// </summary>
        public static PlanesClaseController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlanesClaseController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the stored attachments for one class plan by passing the plan id to the DAO
        /// query.
        /// </summary>
        public List<PlanesAdjuntos> GetAllAdjuntosxPlanDeClases(int planDeClases)
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesAdjuntos> listAdjunto = planesDao.getAllAdjuntosxPlanDeClases(planDeClases);            
            planesDao = null;
            return listAdjunto;
        }
        public List<PlanesAdjuntos> GetAllAdjuntosxPlanDeClasesNueva(int planDeClases)
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesAdjuntos> listAdjunto = planesDao.getAllAdjuntosxPlanDeClasesNueva(planDeClases);
            planesDao = null;
            return listAdjunto;
        }

        public List<ConfigPlanes> getConfigs()
        {
            planesDao = new PlanesClaseDAO();
            List<ConfigPlanes> list = planesDao.getConfigs();
            planesDao = null;
            return list;
        }

        public ConfigPlanes getConfig(int nivel)
        {
            planesDao = new PlanesClaseDAO();
            ConfigPlanes configs = planesDao.getConfig(nivel);
            planesDao = null;
            return configs;
        }

        public override bool mostrarSeccion(bool isEFFM)
        {
            // The section is shown when the Publicar values of all configs add up to more than 0.
            // For example, 0, 0, 1 gives 1, so it is shown; an empty config list gives 0, so it is
            // hidden.
            return getConfigs().Sum(it => it.Publicar) > 0;
        }

        public override void setPosicion(int posicion)
        {
            SeccionesController sc = new SeccionesController();
            sc.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Uses the session key ID_ALUMNO with default 0. The values -1 and -2 mean taking the
        /// first student; any other value is looked up by Id.
        /// </summary>
        public Alumno getAlumnoSeleccionado()
        {
            menuDataLayer = new AL.MenuController();
            List<Alumno> alumnos = menuDataLayer.getAlumnos();
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, 0);
            Alumno seleccionado;
            if ((idAlumnoSeleccionado == -1) || (idAlumnoSeleccionado == -2))
            {
                seleccionado = alumnos.FirstOrDefault();
            }
            else
            {
                seleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
            }

            // If the chosen student is missing or its level is not published, the first student whose level has
            // Publicar exactly 1 is taken and saved back to the session. Null is returned if none
            // qualifies.
            if (seleccionado == null || getConfig(seleccionado.NivelNumero).Publicar == 0)
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    seleccionado = alumnos[i];
                    if (getConfig(seleccionado.NivelNumero).Publicar == 1)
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
            return null;
        }

        /// <summary>
        /// Works like the parameterless overload, but on a list supplied by the caller and with the
        /// session key PLANES_ID_ALUMNO. That key defaults to -1, so an unset value takes the first
        /// student. The key is written only when a fallback student is chosen.
        /// </summary>
        public Alumno getAlumnoSeleccionado(List<Alumno> alumnos)
        {
            int idAlumnoSeleccionado = vs.GetInt(vs.PLANES_ID_ALUMNO, -1);
            Alumno seleccionado;
            if ((idAlumnoSeleccionado == -1) || (idAlumnoSeleccionado == -2))
            {
                seleccionado = alumnos.FirstOrDefault();
            }
            else
            {
                seleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
            }

            if (seleccionado == null || getConfig(seleccionado.NivelNumero).Publicar == 0) //si no tiene permiso en el colegio, muestro el primero que traiga datos
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    seleccionado = alumnos[i];
                    if (getConfig(seleccionado.NivelNumero).Publicar == 1)
                    {
                        vs.PutInt(vs.PLANES_ID_ALUMNO, seleccionado.Id);
                        return seleccionado;

                    }                    
                }
            }
            else
            {
                return seleccionado;
            }
            return null;
        }
        /// <summary>
        /// Passes the given id to getPlanesXid and returns the single plan that the DAO finds.
        /// </summary>
        public PlanesDeClase getPlanes(int idasignatura)
        {
            planesDao = new PlanesClaseDAO();
            PlanesDeClase plan = planesDao.getPlanesXid(idasignatura);
            planesDao = null;
            return plan;
        }

        public List<PlanesDeClase> getAllPlanes()
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesDeClase> list = planesDao.getAllPlanes();
            planesDao = null;
            return list;
        }
        public PlanesAdjuntos GetAdjuntosPlanes(int idplan)
        {
            planesDao = new PlanesClaseDAO();
            PlanesAdjuntos plan = planesDao.getPlanesAdjuntosXid(idplan);
            planesDao = null;
            return plan;
        }

        /// <summary>
        /// Calls the same DAO query, getAsignaturas(int), as getAsignaturaPlan.
        /// </summary>
        public List<PlanesDeClase> getAsignatura(int idalumno)
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesDeClase> plan = planesDao.getAsignaturas(idalumno);
            planesDao = null;
            return plan;
        }
        /// <summary>
        /// Returns the result of the DAO's getIdPlan for the given id, not a query named after
        /// subjects.
        /// </summary>
        public List<PlanesDeClase> getAsignaturas(int idasignatura)
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesDeClase> plan = planesDao.getIdPlan(idasignatura);
            planesDao = null;
            return plan;
        }
        /// <summary>
        /// Calls the DAO's getAsignaturas overload that takes no parameter.
        /// </summary>
        public List<PlanesDeClase> getIdPlanAsignatura()
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesDeClase> plan = planesDao.getAsignaturas();
            planesDao = null;
            return plan;
        }

        public List<Asignatura_Planes> getAsignaturaPlanes()
        {
            planesDao = new PlanesClaseDAO();
            List<Asignatura_Planes> plan = planesDao.getAsignaturaPlanes();
            planesDao = null;
            return plan;
        }


        /// <summary>
        /// Passes the student id to the DAO query for subject-plan links.
        /// </summary>
        public List<Asignatura_Planes> getAsignaturaPlanes(int idAlumno)
        {
            planesDao = new PlanesClaseDAO();
            List<Asignatura_Planes> plan = planesDao.getAsignaturaPlanes(idAlumno);
            planesDao = null;
            return plan;
        }


        public List<PlanesDeClase> getAsignaturaPlan(int idasig)
        {
            planesDao = new PlanesClaseDAO();
            List<PlanesDeClase> plan = planesDao.getAsignaturas(idasig);
            planesDao = null;
            return plan;
        }

        /// <summary>
        /// Returns the index of the first plan, in list order, whose created_at is later than now.
        /// It returns 0 when no plan qualifies or the list is empty. For example, [yesterday,
        /// tomorrow, next week] gives 1. The result is the nearest upcoming plan only if the list
        /// is sorted ascending.
        /// </summary>
        public int CalcularPosicionDelProximoEvento(List<PlanesDeClase> eventos)
        {
            for (int i = 0; i < eventos.Count; i++)
            {

                if (eventos[i].created_at > DateTime.Now)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Looks up one attachment by plan id and internal file id.
        /// </summary>
        public PlanesAdjuntos get(int idplan, int internalfileid)
        {
            planesDao = new PlanesClaseDAO();
            PlanesAdjuntos plan = planesDao.getAdjuntos(idplan, internalfileid);
            planesDao = null;
            return plan;
        }
        /// <summary>
        /// Looks up one attachment by subject-plan id and internal file id through a separate DAO
        /// query.
        /// </summary>
        public PlanesAdjuntos GetIdFileAdjunto(int idAsignaturaPlanes, int internalfileid)
        {
            planesDao = new PlanesClaseDAO();
            PlanesAdjuntos plan = planesDao.getIdFileAdjunto(idAsignaturaPlanes, internalfileid);
            planesDao = null;
            return plan;
        }

    }
}
