/*
 * Synchronizes students' observations, subject goals, periods and per-level visibility configs
 * from a remote API into local storage, then serves reads from that storage. updateObservaciones
 * checks connectivity and posts the session user's role and identity. On a processable status it
 * wipes stored observations and periods, then reinserts each response item's data. The getters
 * each open a fresh DAO, so they return whatever the last sync wrote. Visibility decisions in
 * mostrarSeccion and getAlumnoSeleccionado depend on the Publicar flag of the stored level
 * configs.
 */
using Autofac;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoTra
{
    public class ObservacionesController : ControladorSeccionBase
    {
        /// <summary>
        /// The same value is hard-coded in setPosicion and is used as the section id for the
        /// last-update timestamp.
        /// </summary>
        public const int ID_SECCION = 8;

        public const string CODIGO = "observaciones";

        public static int PERIODO_FINAL = -1;

        /// <summary>
        /// Indica que la observacion pertenece a los datos del PJ unicamente (consolidados)
        /// </summary>
        public static int OBSERVACION_PJ = 0;

        /// <summary>
        /// Indica que la observacion pertenece a una asignatura especifica
        /// </summary>
        public static int OBSERVACION_ASIGNATURA = 1;

        private ObservacionesDAO observacionesDao;

        private ConfigObservacionesDAO configDao;

        private MenuController menuDataLayer;

        private VariablesSesionController vs;

        private IUtils utils;

        private Usuario user;

        /// <summary>
        /// Created together with the controller and reused for every sync call.
        /// </summary>
        private Connection2 conn = new Connection2();

        public ObservacionesController()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;
            vs = new VariablesSesionController();
            configDao = new ConfigObservacionesDAO();

            // The session user is read once here, and updateObservaciones builds every request
            // from this reference.
            user = LoginController.Instance.getSession();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                // The resolved instance is kept after the scope block ends and is used to build
                // request headers.
                utils = scope.Resolve<IUtils>();
            }
        }

        /**
         * Actualiza las observaciones sincronizando con la nube
         * 
         * @return Accion del manejador de errores
         */
        public ManejadorDeErrores.Accion updateObservaciones()
        {
            // The HAS_INTERNET session flag is written as 1 or 0 on every call. With no connection
            // nothing is sent, and the same Accion(16, true) used for a null response or missing
            // content is returned.
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);

                return new ManejadorDeErrores.Accion(16, true);
            }

            var rol = user.Rol;
            var idintranet = user.IdIntranetColegio;
            var tipo = user.Tipo;
            // For tipo 1 the person id is the family relation id, otherwise it is the student id.
            // For example, tipo 1 with IdRelFamiliar 55 sends idpersona 55 and passes "55" to the
            // header builder.
            var idTipo = tipo == 1 ? user.IdRelFamiliar : user.IdAlumno;
            var json = new JObject();
            json["rol"] = rol;
            json["idintranet"] = idintranet;
            json["tipo"] = tipo;
            json["idpersona"] = idTipo;

            var codigoPais = user.CodigoPais;
            var headers = utils.getGenericToken(rol, codigoPais, idTipo.ToString());
            var rpta = conn.PostToAPI(json, Connection2.observaciones_url, true, headers);
            if (rpta == null)
            {
                return new ManejadorDeErrores.Accion(16, true);
            }

            
            var estado = (JObject)rpta.GetValue("estado");
            var accion = ManejadorDeErrores.Instance.ProcesarEstado(estado);
            // Local data is touched only when the status says to process; otherwise the Accion
            // from the status is returned and stored rows stay as they were.
            if (accion.Procesar)
            {
                var contenido = (JArray)rpta.GetValue("contenido");
                if (contenido == null)
                {
                    return new ManejadorDeErrores.Accion(16, true);
                }

                var cdao = new SeccionesController();
                // The timestamp is written before the old rows are deleted, so it is recorded even
                // if every item later fails to parse.
                cdao.setLastUpdate(ID_SECCION, DateTime.Now.ToString());
                observacionesDao = new ObservacionesDAO();
                // Both tables are cleared before any item is read, so stored observations and
                // periods come only from this response and are not merged with older rows.
                var periodoDao = new PeriodoDAO();

                //Removemos todos los registros de observaciones previos
                observacionesDao.deleteAll();
                //Removemos todos los registros de periodos previos
                periodoDao.deleteAll();

                foreach (var contJsonItem in contenido)
                {
                    var objectItem = (JObject)contJsonItem;
                    // Any exception in an item ends that item's processing and moves on to the
                    // next, keeping rows already inserted for it. Examples are a missing idalumno
                    // (the int cast throws) or a missing obsProfJefe array (foreach over null).
                    try
                    {
                        int idAlumno = (int)objectItem.SelectToken("idalumno");

                        JArray observacionesPj = (JArray)objectItem.SelectToken("obsProfJefe");
                        // Subject observations sit under the key equal to CODIGO.
                        JArray observacionesAsignatura = (JArray)objectItem.SelectToken(CODIGO);
                        JArray metasAsignatura = (JArray)objectItem.SelectToken("metas");

                        // Periods are nested twice inside the item, as periodos.periodos.
                        var objPeriodos = (JArray)((JObject)objectItem.SelectToken("periodos")).SelectToken("periodos");

                        //Insert observacion pj
                        foreach (var itemJson in observacionesPj)
                        {
                            var observacion = new ObservacionPj((JObject)itemJson, idAlumno);
                            observacionesDao.insertObservacionPj(observacion);
                        }

                        //Insert observacion asignatura
                        foreach (var itemJson in observacionesAsignatura)
                        {
                            var observacion = new Observacion((JObject)itemJson, idAlumno);
                            observacionesDao.insertObservacion(observacion);
                        }

                        //Insert metas asignatura
                        foreach (var itemJson in metasAsignatura)
                        {
                            var observacion = new Meta((JObject)itemJson, idAlumno);
                            observacionesDao.insertMeta(observacion);
                        }

                        //Insert periodo
                        foreach (var jsonPeriodo in objPeriodos)
                        {
                            var periodo = new Periodo((JObject)jsonPeriodo);
                            periodoDao.Upsert(periodo);
                        }

                        // Config de observaciones
                        var jsonConfigVisualizacionObservaciones = (JObject)objectItem.SelectToken("config");
                        // The config is optional per item; when present, it is inserted for its
                        // level.
                        if (jsonConfigVisualizacionObservaciones != null)
                        {
                            var cdao2 = new ConfigObservacionesDAO();
                            var config = new ConfigVisualizacionObservaciones(jsonConfigVisualizacionObservaciones);
                            cdao2.insert(config);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Cleared so that the field refers to a DAO only while a call is running.
                observacionesDao = null;

                // Secciones
                var secciones = contenido.SelectToken("secciones");
                if (secciones != null)
                {
                    new SeccionesController().update(secciones);
                }
            }

            return accion;
        }

        /**
         * Permite obtiene observaciones registradas en base de datos
         * 
         * @param idAlumno
         * @param idPeriodo
         * @return lista de observaciones
         */
        public List<Observacion> getObservaciones(int idAlumno, int idPeriodo)
        {
            // Each getter opens a fresh DAO and clears the field afterwards, so reads see what the
            // last sync wrote.
            observacionesDao = new ObservacionesDAO();
            var list = observacionesDao.getObservaciones(idAlumno, idPeriodo);
            observacionesDao = null;
            return list;
        }

        public ObservacionPj getObservacionesPj(int idAlumno, int idPeriodo)
        {
            observacionesDao = new ObservacionesDAO();
            var obj = observacionesDao.getObservacionPj(idAlumno, idPeriodo);
            observacionesDao = null;
            return obj;
        }

        public Observacion getObservacion(int idAlumno, int idPeriodo, int idObservacion, string nombreInternoAsig)
        {
            observacionesDao = new ObservacionesDAO();
            // The DAO takes the observation id first, so the arguments are reordered here.
            var obs = observacionesDao.getObservacion(idObservacion, idAlumno, idPeriodo, nombreInternoAsig);
            observacionesDao = null;
            return obs;
        }

        public Meta getMeta(string nombreAsignatura, int idAlumno, int idPeriodo)
        {
            observacionesDao = new ObservacionesDAO();
            var meta = observacionesDao.getMeta(nombreAsignatura, idAlumno, idPeriodo);
            observacionesDao = null;
            return meta;
        }

        public override bool mostrarSeccion(bool isEFFM)
        {
            // The section is shown when at least one level publishes. Configs with Publicar 0 and
            // 1 sum to 1, giving true; no configs sum to 0, giving false.
            return GetConfigs().Sum(it => it.Publicar) > 0;
        }

        public override void setPosicion(int posicion)
        {
            var cont = new SeccionesController();
            // 8 equals ID_SECCION.
            cont.updatePosicion(8, posicion);
        }

        /// <summary>
        /// Regresa el alumno actualmente seleccionado.
        /// </summary>
        /// <returns></returns>
        public Alumno getAlumnoSeleccionado()
        {
            this.menuDataLayer = new MenuController();
            List<Alumno> alumnos = this.menuDataLayer.getAlumnos();

            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO);
            Alumno alumno;

            // Session ids -1 and -2, as well as an id not found in the list, fall back to the
            // first student.
            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2) {
                alumno = alumnos.FirstOrDefault();
            } else {
                alumno = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.FirstOrDefault();
            }

            // An empty student list yields null.
            if (alumno == null) {
                return null;
            }

            // Fails if the level has no config row.
            var config = this.GetConfig(alumno.NivelNumero);

            // If the chosen student's level is unpublished, the list is scanned in order for the
            // first student whose level has Publicar 1, and that student is saved as the session
            // selection and returned. For example, selected A (level 1, Publicar 0) with B (level
            // 2, Publicar 1) returns B and stores B.Id. A published selection is returned without
            // changing the session.
            if (config.Publicar == 0) {
                for (int i = 0; i < alumnos.Count; i++) {
                    alumno = alumnos[i];

                    var config2 = this.GetConfig(alumno.NivelNumero);
                    if (config2.Publicar == 1) {
                        this.vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                        return alumno;
                    }
                }
            } else {
                return alumno;
            }

            // Reached only when no student's level config has Publicar 1.
            return null;
        }

        public List<ConfigVisualizacionObservaciones> GetConfigs()
        {
            // Reads the config rows written by updateObservaciones.
            return configDao.get();
        }

        public ConfigVisualizacionObservaciones GetConfig(int nivel)
        {
            return configDao.get(nivel);
        }


    }
}
