/*
 * Manages the class sessions section as a lazily created singleton. It syncs session data from a
 * remote API into a local store, then serves subject, date and detail lists for the selected
 * student. SyncData posts the user's role, intranet id, type and person id with a generic token.
 * When the returned status is processable, it replaces the stored sessions and adds visibility
 * configs and section updates. Section visibility and student selection read those stored configs,
 * so they reflect the last completed sync. Selected student and subject ids are kept in the
 * session variables held by vs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using ZalvoTra.NL;
using Plugin.Connectivity;
using Autofac;


namespace ZalvoTra
{
    /// <summary>
    /// Este controlador es el Manager para Sesiones de Clase.
    /// </summary>
    public class SesionesDeClaseController:ControladorSeccionBase
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards; ResetInstance reinitialises
        /// this same object instead of replacing it.
        /// </summary>
        private static SesionesDeClaseController instance;
        public const int ID_SECCION = 16;
        public const string CODIGO = "sesiones_de_clase";
        private Connection2 conn;
        private SesionesDeClaseDAO sdcDao;
        public VariablesSesionController vs;
        public List<Alumno> alumnos;

        /// <summary>
        /// These lists are cleared and refilled in place by the reload methods, so each list object
        /// keeps its identity across reloads.
        /// </summary>
        public List<SesionesDeClase> asignaturasList { get; set; } 
        public List<SesionesDeClase> fechasList { get; set; } 
        public List<SesionesDeClase> datosList { get; set; } 

        public Alumno alumnoSeleccionado;
        /// <summary>
        /// Holds -1 after a reset, meaning no subject has been chosen.
        /// </summary>
        public int asignaturaSeleccionadaId;
        public String fechaSeleccionada;
        
        IUtils utils;
        Usuario user;

        public SesionesDeClaseController()
        {
            this._resetInstance();
        }

        /// <summary>
        /// Obtiene o establece la unica instancia del controlador
        /// </summary>
        public static SesionesDeClaseController Instance 
        {
            get
            {
                if (instance == null)
                    instance = new SesionesDeClaseController();
                return instance;
            }
        }

        /// <summary>
        /// Reset de instancia
        /// </summary>
        public static void ResetInstance()
        {
            // Goes through Instance, so if no controller exists yet, the constructor resets it and
            // this call resets it a second time.
            Instance._resetInstance();
        }

        /// <summary>
        /// The helpers must be created before reloadAlumnos runs, because it reads the student id
        /// through vs and checks level configs through sdcDao. The subject and date selection is
        /// cleared afterwards.
        /// </summary>
        private void _resetInstance()
        {
            user = LoginController.Instance.getSession();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
            this.IdSeccion = SesionesDeClaseController.ID_SECCION;
            this.Codigo = SesionesDeClaseController.CODIGO;
            this.conn = new Connection2();
            this.sdcDao = new SesionesDeClaseDAO();
            this.vs = new VariablesSesionController();
            this.asignaturasList = new List<SesionesDeClase>();
            this.fechasList = new List<SesionesDeClase>();
            this.datosList = new List<SesionesDeClase>();
            reloadAlumnos();
            asignaturaSeleccionadaId = -1;
            fechaSeleccionada = "";
        }
    
        /// <summary>
        /// A stored id of -1 (the default when unset) or -2 picks the first student; any other id
        /// is looked up. The loop body runs at most once: an unmatched id falls back to alumnos[0].
        /// The chosen id is saved and the student returned, and an empty list returns null.
        /// Example: stored id 7 with students [3, 5] returns student 3 and stores 3.
        /// </summary>
        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);

            Alumno alumnoSeleccionado = (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2) ? alumnos.FirstOrDefault() :
                alumnos.Find(x => x.Id == idAlumnoSeleccionado);

            for (int i = 0; i < alumnos.Count; i++)
            {
                alumnoSeleccionado = alumnoSeleccionado ?? (Alumno)alumnos[i];
                vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                return alumnoSeleccionado;

            }

            return null;
        }

        public ManejadorDeErrores.Accion SyncData(bool forceSync = false)
        {
            // Without forceSync, returns an empty-message result when SeccionesController reports
            // that no sync is due.
            if (!forceSync && !new SeccionesController().mustSync(ID_SECCION,0))
            {
                return new ManejadorDeErrores.Accion(ID_SECCION, true,"");
            }
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    vs.PutInt(vs.HAS_INTERNET, 1);
                    string rol = user.Rol;
                    int idintranet = user.IdIntranetColegio;
                    int tipo = user.Tipo;
                    int idPersona = user.GetIdPersona();
                    JObject jsonSend = new JObject();
                    jsonSend["rol"] = rol;
                    jsonSend["idintranet"] = idintranet;
                    jsonSend["tipo"] = tipo;
                    jsonSend["idpersona"] = idPersona;
                    var codigoPais = user.CodigoPais;
                    var tokenResult = utils.getGenericToken(rol, codigoPais, idPersona.ToString());
                    var jsonResult = conn.PostToAPI(jsonSend, Connection2.sesiones_de_clase_url, true, tokenResult);
                    // This result (id 2, connection-error key) is returned when the response, its
                    // estado, its contenido, or a non-null contenido is missing.
                    var result = new ManejadorDeErrores.Accion(2, true, "msj_error_conectar_server");
                    if (jsonResult == null)
                    {
                        return result;
                    }
                    if (!jsonResult.ContainsKey("estado"))
                    {
                        return result;
                    }
                    var estado = (JObject)jsonResult.GetValue("estado");
                    // When ProcesarEstado says not to process, its Accion is returned and local
                    // data stays untouched.
                    var accion = ManejadorDeErrores.Instance.ProcesarEstado(estado);

                    if (accion.Procesar)
                    {

                        if (!jsonResult.ContainsKey("contenido"))
                        {
                            return result;
                        }
                        var contenido = (JObject)jsonResult.GetValue("contenido");

                        if (contenido.Type == JTokenType.Null)
                        {
                            return result;
                        }

                        // The timestamp is set first, then every stored session is deleted, so a
                        // sync replaces the data rather than merging into it.
                        new SeccionesController().setLastUpdate(ID_SECCION, DateTime.Now.ToString(),0);
                        sdcDao.DeleteSesionesDeClase();

                        foreach (JObject itemJson in contenido.SelectToken("datos", false))
                        {
                            // Each datos item is parsed and inserted on its own; an item that
                            // throws is skipped and the rest still load.
                            try
                            {
                                var item = new SesionesDeClase(itemJson);
                                sdcDao.insertSesionesDeClase(item);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Config items have no per-item catch, so one failure jumps to the outer
                        // catch after the sessions were already replaced.
                        foreach (JObject itemJson in contenido.SelectToken("config", false))
                        {
                            var item = new ConfigVisualizacionSesionesDeClase(itemJson);
                            sdcDao.InsertConfig(item);
                        }

                        var secciones_list_json = contenido.SelectToken("secciones");
                        if (secciones_list_json != null)
                            new SeccionesController().update(secciones_list_json, false);
                    }

                    return accion;
                }
                return new ManejadorDeErrores.Accion(ID_SECCION, true, "");
            }
            catch (Exception)
            {
                // Any exception, including from the token or network call, gives the same result
                // as the offline path.
                return new ManejadorDeErrores.Accion(ID_SECCION, true, "");
            }
        }

        public ConfigVisualizacionSesionesDeClase GetConfig(int nivel)
        {
            return sdcDao.GetConfig(nivel);
        }

        public List<ConfigVisualizacionSesionesDeClase> GetConfigs()
        {
            return sdcDao.GetConfigs();
        }

        /// <summary>
        /// Shown when the Publicar values summed over all configs exceed zero, e.g. 0, 1, 0 sums to
        /// 1. A null or empty config list hides the section.
        /// </summary>
        public override bool mostrarSeccion(bool isEffm = false)
        {
            var configs = GetConfigs();
            if (configs != null && configs.Count > 0)
            {
                return configs.Sum(config => config.Publicar) > 0;
            }
            return false;
        }

        public override void setPosicion(int posicion)
        {
            SeccionesController sc = new SeccionesController();
            sc.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Returns true whenever at least one student exists. The selection changes only for a
        /// positive stored id. An unmatched id leaves alumnoSeleccionado null. If the found
        /// student's level config has Publicar 0, the first student whose level has Publicar 1 is
        /// chosen and stored. With no published level, or no config for the level, the found
        /// student stays selected.
        /// </summary>
        public bool reloadAlumnos()
        {
            MenuController menuController = new MenuController();
            this.alumnos = menuController.getAlumnos();
            if (alumnos != null && alumnos.Count > 0)
            {
                int idAlumnoSeleccionado = this.vs.GetInt(this.vs.ID_ALUMNO);
                if (idAlumnoSeleccionado > 0)
                {
                    this.alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                    if (this.alumnoSeleccionado != null)
                    {
                        var config = GetConfig(alumnoSeleccionado.NivelNumero);
                        this.alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                        if (config != null && config.Publicar == 0)
                        {
                            for (int i = 0; i < alumnos.Count; i++)
                            {
                                config = GetConfig(alumnos[i].NivelNumero);
                                if (config != null && config.Publicar == 1)
                                {
                                    this.alumnoSeleccionado = alumnos[i];
                                    this.vs.PutInt(this.vs.ID_ALUMNO, alumnoSeleccionado.Id);
                                    break;
                                }
                            }
                        }
                    }
                }
                return true;
            }
            return false;
        }

        public bool ReloadAsignaturasList()
        {
            if (mostrarSeccion(false))
            {
                this.asignaturasList.Clear();
                // Needs a selected student; the visibility check means nothing is queried when no
                // config is published.
                this.asignaturasList.AddRange(this.sdcDao.GetAsignaturas(alumnoSeleccionado.Id));
                
            }
            // Returns true whether or not the list was reloaded.
            return true;
        }

        public bool ReloadFechasList()
        {
            if (mostrarSeccion(false))
            {
                this.fechasList.Clear();
                // The subject comes from the SC_ASIGNATURA_ID session variable, not from
                // asignaturaSeleccionadaId.
                this.fechasList.AddRange(this.sdcDao.GetFechas(vs.GetInt(vs.SC_ASIGNATURA_ID)));

            }
            // Like ReloadAsignaturasList, reports true even when the section is hidden and the
            // list is left as it was.
            return true;
        }

        public SesionesDeClase getDatos(int idasignatura, String fecha)
        {
            // Looks up the single stored session detail for this subject and date.
            return this.sdcDao.GetDatos(idasignatura, fecha);

        }

    }
}
