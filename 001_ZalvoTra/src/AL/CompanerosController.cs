/*
 * Synchronises the classmates section with a remote API and answers queries for it from local
 * storage. updateCompaneros posts the session user's role, school intranet id, type and person id
 * with a generic token. On a processable estado it replaces the stored classmates, inserts
 * per-student display configs, refreshes menu section data and replaces the stored permissions.
 * getClassmatesByConfig later reads those configs and rows to build a school-wide, level-wide or
 * course-wide list, sorted by cleaned surnames and names. mostrarSeccion decides visibility from
 * the stored permission named by CODIGO or from the stored configs, so both rely on an earlier
 * successful update, while the selected student comes from the session variable ID_ALUMNO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.DAL;

namespace ZalvoTra.AL
{
    /// <summary>
    /// Section controller whose IdSeccion and Codigo are set from the two constants below when it
    /// is constructed.
    /// </summary>
    public class CompanerosController : ControladorSeccionBase
    {
        /// <summary>
        /// Section id used for IdSeccion, for the last-update timestamp written after a sync and
        /// for menu position updates through SeccionesController.
        /// </summary>
        public const int ID_SECCION = 3;
        /// <summary>
        /// Doubles as the JSON key of the classmate array inside each datos entry and as the
        /// permission name that is stored in updateCompaneros and looked up in mostrarSeccion.
        /// </summary>
        public const string CODIGO = "companeros";

        /// <summary>
        /// Each method that uses this field first assigns a fresh CompanerosDAO, and the read
        /// methods set it back to null, so nothing depends on its value between calls.
        /// </summary>
        private CompanerosDAO companerosDao;
        private ConfigCompanerosDAO configDao;
        private MenuController menuDataLayer;
        private VariablesSesionController vs;
        private IUtils utils;

        /// <summary>
        /// One HTTP helper per controller, used for both the list endpoint and the single-classmate
        /// endpoint.
        /// </summary>
        private ZalvoTra.NL.Connection2 conn2 = new ZalvoTra.NL.Connection2();
        /// <summary>
        /// Session captured once in the constructor; a login change after construction is not seen
        /// by this instance.
        /// </summary>
        Usuario user;

        public CompanerosController()
        {
            this.IdSeccion = ID_SECCION;
            this.Codigo = CODIGO;
            this.vs = new VariablesSesionController();
            this.configDao = new ConfigCompanerosDAO();
            this.companerosDao = new CompanerosDAO();
            user = LoginController.Instance.getSession();
            // IUtils is resolved inside a lifetime scope that is disposed when the using block
            // closes; the resolved instance stays in the field and supplies the token for both API
            // calls.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                this.utils = scope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Refreshes all classmate data from the server. Offline it records HAS_INTERNET as 0 and
        /// returns the same Accion(16, true, "") that is used for a null response or a missing
        /// contenido; otherwise it returns the Accion from ProcesarEstado whether or not data were
        /// stored.
        /// </summary>
        public ManejadorDeErrores.Accion updateCompaneros()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Connectivity flag kept as an int session variable so other code can read it with
                // GetInt.
                vs.PutInt(vs.HAS_INTERNET, 1);
                // Obtenemos variables de session
                string rol = user.Rol;
                int idIntranetColegio = user.IdIntranetColegio;
                int tipo = user.Tipo;
                int idPersona = user.GetIdPersona();

                JObject jsonContent = new JObject();
                jsonContent["rol"] = rol;
                jsonContent["idintranet"] = idIntranetColegio;
                jsonContent["tipo"] = tipo;
                jsonContent["idpersona"] = idPersona;

                String codigoPais = user.CodigoPais;
                // Token is built from role, country code and the person id as text, e.g. idPersona
                // 42 is passed as "42".
                var t = utils.getGenericToken(rol, codigoPais, idPersona.ToString());

                JObject response = conn2.PostToAPI(jsonContent, ZalvoTra.NL.Connection2.companeros_url, true, t);

                if (response == null)
                {
                    return new ManejadorDeErrores.Accion(16, true, "");
                }
                else
                {
                    JObject estado = (JObject)response.GetValue("estado");
                    ManejadorDeErrores.Accion respuestaError = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                    // Local data change only when the server status says to process it; otherwise
                    // the error action is returned as is and the stored rows stay untouched.
                    if (respuestaError.Procesar)
                    {
                        JObject jsonData = (JObject)response.GetValue("contenido");
                        if (jsonData == null)
                        {
                            return new ManejadorDeErrores.Accion(16, true, "");
                        }

                        SeccionesController seccionesController = new SeccionesController();
                        // The timestamp is written before the old rows are deleted, so it is
                        // already set if an exception occurs while the new data are parsed below.
                        seccionesController.setLastUpdate(ID_SECCION, DateTime.Now.ToString(), 0);

                        companerosDao = new CompanerosDAO();
                        // Full replace: every stored classmate is removed and then rows from all
                        // students in datos are inserted, so a classmate missing from the response
                        // also disappears locally.
                        companerosDao.deleteAll();

                        // Each datos entry holds one student's classmate array under CODIGO and an
                        // optional config; a parent with two students produces two batches of
                        // inserts into the same table.
                        foreach (JObject obj in (JArray)jsonData.SelectToken("datos"))
                        {
                            int idalumno = (int)obj.SelectToken("idalumno");

                            foreach (JObject d in (JArray)obj.SelectToken(CODIGO))
                            {
                                Companeros companero = new Companeros(d);
                                companerosDao.insert(companero);
                            }

                            // Carga del Config.
                            JObject jo = (JObject)obj.SelectToken("config");
                            ConfigCompanerosDAO configCompanerosDao = new ConfigCompanerosDAO();
                            // No config rows are deleted in this method, and an entry without
                            // config adds none.
                            if (jo != null)
                            {
                                ConfigVisualizacionCompaneros config = new ConfigVisualizacionCompaneros(jo);
                                configCompanerosDao.insert(config);
                            }
                        }

                        // Se actualiza la posicion en el menu.
                        JToken jp = jsonData.SelectToken("secciones");
                        
                        // Menu section data are updated only when the server sends secciones.
                        if (jp != null)
                        {
                            SeccionesController seccionController = new SeccionesController();
                            seccionController.update(jp, false);
                        }

                        // Permissions are read from the top level of the response, not from
                        // contenido; a missing key and an explicit JSON null both leave the stored
                        // permissions as they are.
                        if (response.ContainsKey("permisos") && response.GetValue("permisos").Type != JTokenType.Null)
                        {
                            PermisoDao permisoDao = new PermisoDao();
                            // Replaced as a set of six named entries, including this section's own
                            // CODIGO, which mostrarSeccion later looks up.
                            permisoDao.deleteAll();
                            JObject jPermisos = (JObject)response.GetValue("permisos");
                            permisoDao.insert(new Permiso(jPermisos, "calificaciones"));
                            permisoDao.insert(new Permiso(jPermisos, CompanerosController.CODIGO));
                            permisoDao.insert(new Permiso(jPermisos, "comunicaciones"));
                            permisoDao.insert(new Permiso(jPermisos, "conducta"));
                            permisoDao.insert(new Permiso(jPermisos, "asistencia"));
                            permisoDao.insert(new Permiso(jPermisos, "materiales"));
                        }
                    }
                    return respuestaError;
                }
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
            }

            return new ManejadorDeErrores.Accion(16, true, "");
        }

        /// <summary>
        /// Fetches one classmate by id and stores it locally. The result is never null: offline, on
        /// a null response or without a companero object it is a Companeros built from an empty
        /// JObject.
        /// </summary>
        public Companeros updateAndGetCompanero(int idCompanero)
        {
            Companeros defaultReturn = new Companeros(new JObject());
            if (CrossConnectivity.Current.IsConnected)
            {
                // Obtenemos variables de session
                string rol = user.Rol;
                int idIntranetColegio = user.IdIntranetColegio;
                int idPersona = user.GetIdPersona();

                JObject jsonContent = new JObject();
                jsonContent["idintranet"] = idIntranetColegio;
                jsonContent["idcompanero"] = idCompanero;

                String codigoPais = user.CodigoPais;
                var t = utils.getGenericToken(rol, codigoPais, idPersona.ToString());

                JObject response = conn2.PostToAPI(jsonContent, ZalvoTra.NL.Connection2.companeros_detalle_url, true, t);

                if (response == null)
                {
                    return defaultReturn;
                }

                // The companero object is read from the top level of the response, and estado is
                // not processed on this path.
                JObject jodatos = (JObject)response.SelectToken("companero");
                if (jodatos != null)
                {
                    defaultReturn = new Companeros(jodatos);
                    companerosDao = new CompanerosDAO();
                    companerosDao.insert(defaultReturn);
                }
            }

            return defaultReturn;
        }

        /// <summary>
        /// Lista de compañeros para mostrar en los detalles, dependiendo de la configuración
        /// seleccionada para cada nivel.
        /// </summary>
        /// <returns></returns>
        public List<Companeros> getClassmatesByConfig()
        {
            List<Companeros> classmatesToReturn = new List<Companeros>();
            Alumno alumno = getAlumnoSeleccionado();
            // Config is looked up by the selected student's level number, so a selected student
            // must exist for this call.
            ConfigVisualizacionCompaneros config = GetConfig(alumno.NivelNumero);

            // Publicar must equal 1 for any list at all; then school-wide wins over level-wide,
            // and course-wide is the fallback. E.g. Publicar 1, PublicarColegio 0, PublicarNivel 1
            // gives the level list, and Publicar 0 gives an empty list.
            if (config.Publicar == 1)
            {
                if (config.PublicarColegio == 1)
                {
                    classmatesToReturn.AddRange(getCompanerosByColegio());
                }
                else if (config.PublicarNivel == 1)
                {
                    classmatesToReturn.AddRange(getCompanerosByNivel(alumno.NivelNumero));
                }
                else
                {
                    classmatesToReturn.AddRange(getCompanerosByCurso(alumno.CursoReal));
                }
            }

            return classmatesToReturn;
        }

        /// <summary>
        /// Returns the stored classmates whose course matches curso, ordered by paternal surname,
        /// then maternal surname, then given names, each compared after Util.EliminarCaracteres.
        /// </summary>
        private List<Companeros> getCompanerosByCurso(String curso)
        {
            companerosDao = new CompanerosDAO();
            List<Companeros> pristineCompaneros = companerosDao.getByCurso(curso);
            var pristineCompaneros2 = companerosDao.getByCurso(curso);
            companerosDao = null;
            foreach (var compa in pristineCompaneros2)
            {
                compa.AlumApPaterno = Util.EliminarCaracteres(compa.AlumApPaterno);
            }

            // OrderBy and ThenBy are stable sorts, so classmates whose three cleaned names are
            // identical keep the order the DAO returned them in.
            return pristineCompaneros.OrderBy(a => Util.EliminarCaracteres(a.AlumApPaterno)).ThenBy(a => Util.EliminarCaracteres(a.AlumApMaterno)).ThenBy(a => Util.EliminarCaracteres(a.AlumNombres)).ToList();
        }

        /// <summary>
        /// Same query and ordering as the course lookup, but filtered by level number.
        /// </summary>
        private List<Companeros> getCompanerosByNivel(int nivel)
        {
            companerosDao = new CompanerosDAO();
            List<Companeros> pristineCompaneros = companerosDao.getByNivel(nivel);
            var pristineCompaneros2 = companerosDao.getByNivel(nivel);
            companerosDao = null;
            foreach (var compa in pristineCompaneros2)
            {
                compa.AlumApPaterno = Util.EliminarCaracteres(compa.AlumApPaterno);
            }

            return pristineCompaneros.OrderBy(a => Util.EliminarCaracteres(a.AlumApPaterno)).ThenBy(a => Util.EliminarCaracteres(a.AlumApMaterno)).ThenBy(a => Util.EliminarCaracteres(a.AlumNombres)).ToList();
        }

        /// <summary>
        /// Same ordering over every stored classmate; used when the config publishes the list to
        /// the whole school.
        /// </summary>
        private List<Companeros> getCompanerosByColegio()
        {
            companerosDao = new CompanerosDAO();
            List<Companeros> pristineCompaneros = companerosDao.get();
            var pristineCompaneros2 = companerosDao.get();
            companerosDao = null;
            foreach (var compa in pristineCompaneros2)
            {
                compa.AlumApPaterno = Util.EliminarCaracteres(compa.AlumApPaterno);
            }

            return pristineCompaneros.OrderBy(a => Util.EliminarCaracteres(a.AlumApPaterno)).ThenBy(a => Util.EliminarCaracteres(a.AlumApMaterno)).ThenBy(a => Util.EliminarCaracteres(a.AlumNombres)).ToList();
        }

        /// <summary>
        /// Reads one classmate from local storage only; there is no network call on this path.
        /// </summary>
        public Companeros getCompaneroById(int id)
        {
            companerosDao = new CompanerosDAO();
            Companeros companero = companerosDao.getById(id);
            companerosDao = null;
            return companero;
        }

        /// <returns>
        /// Lista de las configuraciones de visualizacion de compañeros por nivel
        /// </returns>
        public List<ConfigVisualizacionCompaneros> GetConfigs()
        {
            return this.configDao.get();
        }

        /// <summary>
        /// Obtiene la configuracion de visualizacion de compañeros del alumno,
        /// dependiendo del nivel del alumno
        /// </summary>
        /// <param name="nivel">Nivel en el cual esta cursando el alumno</param>
        /// <returns>
        /// Configuracion de visualizacion de compañeros
        /// </returns>
        public ConfigVisualizacionCompaneros GetConfig(int nivel)
        {
            return this.configDao.get(nivel);
        }

        /// <summary>
        /// With isEFFM it trusts the stored permission named companeros and returns false when none
        /// was stored. Otherwise the section shows if any stored config has Publicar above zero,
        /// e.g. configs with Publicar 0, 1, 0 sum to 1 and show it, and no configs sum to 0 and
        /// hide it.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            if (isEFFM)
            {
                PermisoDao permisoDao = new PermisoDao();
                Permiso permiso = permisoDao.GetPermisoByNombre(CODIGO);
                if (permiso == null)
                {
                    return false;
                }
                else
                {
                    return permiso.Valor;
                }
            }
            else
            {
                return GetConfigs().Sum(it => it.Publicar) > 0;
            }
        }

        /// <summary>
        /// Persists the menu position for this section's id through SeccionesController.
        /// </summary>
        public override void setPosicion(int posicion)
        {
            SeccionesController sc = new SeccionesController();
            sc.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Resolves the student the session points at. ID_ALUMNO defaults to 0 when unset or
        /// unparseable; -1 and -2 select the first student in the menu list, or null if that list
        /// is empty; any other id is matched with List.Find, which yields null when no student has
        /// that Id.
        /// </summary>
        public Alumno getAlumnoSeleccionado()
        {
            menuDataLayer = new MenuController();
            List<Alumno> alumnosList = menuDataLayer.getAlumnos();

            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, 0);
            if (idAlumnoSeleccionado == -1 ||
               idAlumnoSeleccionado == -2
               )
            {
                return alumnosList.FirstOrDefault();
            }
            else
            {
                return alumnosList.Find(x => x.Id == idAlumnoSeleccionado);
            }
        }
    }
}
