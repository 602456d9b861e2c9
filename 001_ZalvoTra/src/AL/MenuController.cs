/*
 * Pulls the signed-in user's school data from a remote API into local tables and serves read and
 * notification helpers over those tables. updateMenu3 posts the user's identity and device details
 * and gates on the response status and permission flags. It then empties and refills the school,
 * family relation, student, summary, period, head teacher and module configuration tables, and
 * finally hands section visibility to SeccionesController. updateCambioCuenta,
 * marcaNovedadesServicio and obtienePermisoValoracion2 call other endpoints through the same
 * Connection2 instance. The DAOs and the session user are created once in the constructor and
 * shared by the sync and the getters.
 */
using Autofac;
using static ZalvoTra.ManejadorDeErrores;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Humanizer;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using ZalvoTra.ControllerRealm;
using System.Globalization;

namespace ZalvoTra.AL
{
    /// <summary>
    /// Overrides mostrarSeccion to return false and setPosicion to do nothing, while using
    /// IdSeccion when stamping last-update times after marking news or rating data.
    /// </summary>
    public class MenuController : ControladorSeccionBase
    {
        /// <summary>
        /// One Connection2 is shared by every PostToAPI call in this class.
        /// </summary>
        Connection2 conn = new Connection2();
        AlumnoDAO alumnoDao;
        ResumenDAO resumenDao;
        ColegioDAO colegioDao;
        ConfigCalificacionesDAO configCalificacionesDao;
        ConfigCompanerosDAO configCompanerosDao;
        ConfigConductaDAO configConductaDao;
        ConfigFotosDAO configFotosDao;
        ConfigInformeDAO configInformeDao;
        ConfigProfesoresDAO configProfesoresDao;
        ConfigComunicacionesDAO configComunicacionesDao;
        ConfigObservacionesDAO configObservacionesDao;
        ConfigDatosPersonalesDAO configDatosPersonalesDao;
        CobranzaDAO cobranzaDao;
        AgendaDao agendaDao;
        SaludDao saludDao;
        HorarioDao horarioDao;
        MaterialDocenteDao mdDao;
        SesionesDeClaseDAO scDao;
        IdRelFamIdFamiliaDAO idRelFamDao;
        PeriodoDAO periodoDao;
        ProfJefeDAO profJefeDao;
        RelFamDAO relFamDao;
        PlanesClaseDAO planesDao;
        /// <summary>
        /// Session variable store; the sync writes the server timestamp into it under HORASERVICIO.
        /// </summary>
        VariablesSesionController vs;
        UsuarioDAO usuarioDao;
        IUtils utils;
        /// <summary>
        /// Captured at construction and may be null if no session existed yet; only updateMenu3
        /// re-reads it, while the other network methods dereference it directly.
        /// </summary>
        Usuario user;


        public MenuController()
        {
            usuarioDao = new UsuarioDAO(1);
            colegioDao = new ColegioDAO();
            relFamDao = new RelFamDAO();
            alumnoDao = new AlumnoDAO();
            resumenDao = new ResumenDAO();
            idRelFamDao = new IdRelFamIdFamiliaDAO();
            profJefeDao = new ProfJefeDAO();
            periodoDao = new PeriodoDAO();
            configCalificacionesDao = new ConfigCalificacionesDAO();
            configCompanerosDao = new ConfigCompanerosDAO();
            configConductaDao = new ConfigConductaDAO();
            configFotosDao = new ConfigFotosDAO();
            configInformeDao = new ConfigInformeDAO();
            configProfesoresDao = new ConfigProfesoresDAO();
            configComunicacionesDao = new ConfigComunicacionesDAO();
            configObservacionesDao = new ConfigObservacionesDAO();
            configDatosPersonalesDao = new ConfigDatosPersonalesDAO();
            cobranzaDao = new CobranzaDAO();
            agendaDao = new AgendaDao();
            saludDao = new SaludDao();
            horarioDao = new HorarioDao();
            mdDao = new MaterialDocenteDao();
            scDao = new SesionesDeClaseDAO();
            planesDao = new PlanesClaseDAO();
            vs = new VariablesSesionController();
            // The session is read after all DAOs exist, so the DAO fields are set even when this
            // returns null.
            user = LoginController.Instance.getSession();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                // IUtils is resolved inside a short lifetime scope and kept in the field for the
                // device token, device name and header token calls below.
                utils = scope.Resolve<IUtils>();
            }
        }
        /// <summary>
        /// Returns the Accion to perform and whether section visibility changed. Being offline, a
        /// null response or any exception all give Accion(16, true, "") with false. Status code 5,
        /// or five permission flags that are all false, give Accion 5 with the not-publishing
        /// message key. Otherwise the result comes from ProcesarEstado, and local tables are
        /// rewritten only when its Procesar is true.
        /// </summary>
        public Tuple<Accion, bool> updateMenu3()
        {
            try
            {
                // The connectivity check comes first so nothing is posted or deleted while
                // offline.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    return Tuple.Create(new Accion(16, true, ""), false);
                }

                //updates info from the server

                if (user == null)
                {
                    // Covers a controller built before login finished; if this is still null, the
                    // next line throws and the outer catch returns the failure tuple.
                    user = LoginController.Instance.getSession();
                }
                string rol = user.Rol;
                int idColegio = user.IdIntranetColegio;
                int tipo = user.Tipo;
                int idPersona = user.GetIdPersona();
                string token = utils.GetDeviceToken();
                // Despite the variable name, this holds the device name and is sent as
                // nombre_disp.
                string appVersion = utils.GetNombreDispositivo();

                JObject parameters = new JObject();
                parameters["rol"] = rol;
                parameters["idintranet"] = idColegio;
                parameters["tipo"] = tipo;
                parameters["idpersona"] = idPersona;
                parameters["device_token"] = token;
                parameters["nombre_disp"] = appVersion;
                parameters["usr"] = user.LoginReal;

                string deviceCountry = user.CodigoPais;

                // The header token is built from role, country code and the person id converted to
                // a string.
                JArray encabezadoToken = utils.getGenericToken(rol, deviceCountry, idPersona + "");

                // This call passes true plus the header token, whereas the login call in
                // updateCambioCuenta passes false and null.
                JObject response = conn.PostToAPI(parameters, Connection2.menu3_url, true, encabezadoToken);
                if (response == null)
                {
                    return Tuple.Create(new Accion(16, true, ""), false);
                }
                // If estado is absent, the cast yields null and reading codigo throws, which ends
                // in the outer catch's failure tuple.
                JObject estado = (JObject)response.GetValue("estado");
                //Status code 5 es un colegio no publica
                if ((int)estado.GetValue("codigo") == 5)
                {
                    return Tuple.Create(new Accion(5, true, "msj_el_colegio_no_publica"), false);
                }
                // The permission gate runs only when permisos is present and not null. For
                // example, permisos {"calificaciones": false, "conducta": null} counts every one
                // of the five flags as false and is reported like a school that does not publish.
                if (response.ContainsKey("permisos") && response.GetValue("permisos").Type != JTokenType.Null)
                {
                    //Uso esto para hacer el cambio en el menu de secciones
                    JObject permisos = (JObject)response.GetValue("permisos");
                    // A missing or null flag counts as false, and a value that cannot be cast to
                    // bool throws into the outer catch; the same pattern repeats for the next four
                    // flags.
                    bool calificacionesPermiso = permisos.ContainsKey("calificaciones") && permisos.GetValue("calificaciones").Type != JTokenType.Null ? (bool)permisos["calificaciones"] : false;
                    bool companerosPermiso = permisos.ContainsKey("companeros") && permisos.GetValue("companeros").Type != JTokenType.Null ? (bool)permisos["companeros"] : false;
                    bool comunicacionesPermiso = permisos.ContainsKey("comunicaciones") && permisos.GetValue("comunicaciones").Type != JTokenType.Null ? (bool)permisos["comunicaciones"] : false;
                    bool conductaPermiso = permisos.ContainsKey("conducta") && permisos.GetValue("conducta").Type != JTokenType.Null ? (bool)permisos["conducta"] : false;
                    bool asistenciaPermiso = permisos.ContainsKey("asistencia") && permisos.GetValue("asistencia").Type != JTokenType.Null ? (bool)permisos["asistencia"] : false;

                    if (!calificacionesPermiso && !companerosPermiso && !comunicacionesPermiso && !conductaPermiso && !asistenciaPermiso)
                    {
                        return Tuple.Create(new Accion(5, true, "msj_el_colegio_no_publica"), false);
                    }
                }

                //Modulos que cambian de visibilidad
                bool visibilitychange = false;
                // visibilitychange stays false whenever Procesar is false, because the section
                // update is inside the guarded block.
                Accion menuAction = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                // The tables are emptied and filled again under the database's lock, so a screen reading them on another thread never finds them empty.
                lock (SNMobileDatabase.getInstance().getLocker())
                if (menuAction.Procesar)
                {
                    // The rest of the block reads sections of contenido by key, and most of them
                    // are dereferenced without null checks, so a missing section throws into the
                    // outer catch.
                    JObject contenido = (JObject)response.GetValue("contenido");

                    //Obtengo los id originales de los alumnos, para futuros inserts
                    List<Alumno> originalAlumnos = alumnoDao.get();


                    //Delete all: limpia las tablas colegio y relfam en toda circunstancia
                    //Limpia todas las tablas de los datos de un usuario anterior si cambia el usuario
                    colegioDao.deleteAll();
                    relFamDao.deleteAll();
                    // Student rows are deleted only after originalAlumnos has been read, so the
                    // cloud UUIDs of returning students can be copied onto their re-inserted rows
                    // below.
                    alumnoDao.deleteAll();
                    resumenDao.deleteAll();
                    idRelFamDao.deleteAll();
                    profJefeDao.deleteAll();
                    periodoDao.deleteAll();
                    planesDao.deleteAllConfigsPlanes();


                    // The module configuration tables emptied here are refilled from configmodulos
                    // further down.
                    configCalificacionesDao.deleteAll();
                    configCompanerosDao.deleteAll();
                    configConductaDao.deleteAll();
                    configFotosDao.deleteAll();
                    configInformeDao.deleteAll();
                    configProfesoresDao.deleteAll();
                    configComunicacionesDao.deleteAll();
                    configObservacionesDao.deleteAll();
                    cobranzaDao.deleteAllConfigs();
                    cobranzaDao.deleteAllConfigsPagos();
                    agendaDao.deleteAllConfigs();
                    saludDao.DeleteAllConfigs();
                    horarioDao.DeleteAllConfigs();


                    //Colegio
                    Colegio colegio = new Colegio(contenido.SelectToken("colegio"));
                    // The school row is written right after the wipe, before any optional section
                    // is parsed.
                    colegioDao.insert(colegio);

                    //Notificaciones
                    if (contenido.ContainsKey("notificaciones") && contenido.GetValue("notificaciones").Type != JTokenType.Null)
                    {
                        // Stored notifications are replaced only when the response carries a
                        // non-null notificaciones value; without it the existing ones are kept.
                        new NotificacionDao().deleteAllNotificaciones();
                        // A parse or insert error stops the loop silently, so notifications
                        // inserted before the error stay and the later ones are dropped.
                        try
                        {
                            var notificaciones = contenido.SelectToken("notificaciones").Children();
                            foreach (JToken jNotificacion in notificaciones)
                            {
                                Notificacion notificacion = new Notificacion(jNotificacion);
                                new NotificacionDao().InsertOrUpdateNotificacion(notificacion);
                            }
                        }
                        catch (Exception) { }

                    }

                    //Horas
                    try
                    {
                        // If horaservidor or its timestamp is absent, the indexer throws, the
                        // catch ignores it and the previously stored server time stays.
                        JToken timestamp = contenido["horaservidor"]["timestamp"];
                        vs.PutString(vs.HORASERVICIO, timestamp + "");
                    }
                    catch (Exception) { }

                    //relfam
                    int apocuenta = (int)contenido["apocuenta"];
                    // These integer reads have no guard, so a missing key ends the whole sync
                    // through the outer catch.
                    int apoacademico = (int)contenido["apoacademico"];
                    int tiporelfam = (int)contenido["tiporelfam"];
                    // A family relation row is written only when the server reports at least one,
                    // and it carries the three integer flags read above.
                    if ((int)contenido["totalrelfam"] > 0)
                    {
                        RelFam relFam = new RelFam(contenido.SelectToken("relfam"), apocuenta, apoacademico, tiporelfam);
                        relFamDao.insert(relFam);
                    }

                    //De alumnos
                    JArray jsonIsSN = (JArray)contenido.SelectToken("esNivelSN");
                    // esNivelSN is a flag list matched to students by position: the n-th non-empty
                    // student takes the n-th flag.
                    int[] isAlumnoSN = new int[jsonIsSN.Count];
                    for (int i = 0; i < jsonIsSN.Count; i++)
                    {
                        isAlumnoSN[i] = (int)jsonIsSN[i];
                    }

                    var alumnos = contenido.SelectToken("alumnos").Children();

                    int i2 = 0;
                    // Sized like esNivelSN and filled in the same order, so the relation loop
                    // further down can pair entries with student ids by position.
                    int[] idAlumnos = new int[jsonIsSN.Count];
                    foreach (JToken jAlumno in alumnos)
                    {
                        // Empty student tokens are skipped without advancing i2. Example: alumnos
                        // [{}, {id:7}, {id:9}] with esNivelSN [1, 0] gives student 7 flag 1 and
                        // student 9 flag 0.
                        if (jAlumno.HasValues)
                        {
                            idAlumnos[i2] = (int)jAlumno["id"];
                            Alumno alumno = new Alumno(jAlumno, isAlumnoSN[i2]);

                            // Matched by Id against the list read before the wipe; an id not found
                            // there gives -1.
                            int index = originalAlumnos.FindIndex(x => x.Id == idAlumnos[i2]);
                            //Si no se encuentra, i e es un alumno eliminado, o nuevo.
                            if (index >= 0)
                            {
                                // Copying both cloud UUIDs keeps a returning student's identifiers
                                // stable across syncs; a student not found keeps whatever the
                                // Alumno constructor set.
                                alumno.IDCloudUUIDAlumno = originalAlumnos[index].IDCloudUUIDAlumno;
                                alumno.IDCloudUUIDCurso = originalAlumnos[index].IDCloudUUIDCurso;
                            }
                            alumnoDao.insert(alumno);
                            i2++;
                        }
                    }

                    //resumen
                    var resumenes = contenido.SelectToken("resumen").Children();
                    foreach (JToken jResumen in resumenes)
                    {
                        Resumen resumen = new Resumen(jResumen);
                        resumenDao.insert(resumen);
                    }

                    //relacion id alumno-id familia
                    var relaciones = contenido.SelectToken("idrelfamidfamilia").Children();
                    // The counter is reset so the n-th relation is paired with the n-th stored
                    // student id.
                    i2 = 0;

                    foreach (JToken jRelacion in relaciones)
                    {
                        IdRelFamIdFamilia relacion = new IdRelFamIdFamilia(jRelacion, idAlumnos[i2]);
                        idRelFamDao.insert(relacion);
                        i2++;
                    }

                    var profesoresJefe = contenido.SelectToken("profjefe").Children();
                    foreach (JToken jProfJefe in profesoresJefe)
                    {
                        // Empty head-teacher entries are skipped; only populated objects become
                        // rows.
                        if (jProfJefe.HasValues)
                        {
                            ProfJefe profJefe = new ProfJefe(jProfJefe);
                            profJefeDao.insert(profJefe);
                        }
                    }

                    var periodosc = contenido.SelectToken("periodos").Children();
                    foreach (JToken jPeriodoc in periodosc)
                    {
                        if (jPeriodoc.HasValues)
                        {
                            Periodo periodo = new Periodo(jPeriodoc);
                            // Periods go through Upsert rather than insert, writing into a table
                            // that was emptied at the start of the block.
                            periodoDao.Upsert(periodo);
                        }
                    }

                    //configs
                    var configs = contenido.SelectToken("configmodulos").Children();
                    // Each config entry is parsed once per module, so every entry yields one row
                    // in each module's configuration table.
                    foreach (JToken jConfig in configs)
                    {
                        ConfigVisualizacionCalificaciones config1 = new ConfigVisualizacionCalificaciones(jConfig);
                        ConfigVisualizacionCompaneros config2 = new ConfigVisualizacionCompaneros(jConfig);
                        ConfigVisualizacionConducta config3 = new ConfigVisualizacionConducta(jConfig);
                        ConfigVisualizacionFotografias config4 = new ConfigVisualizacionFotografias(jConfig);
                        ConfigVisualizacionInformes config5 = new ConfigVisualizacionInformes(jConfig);
                        ConfigVisualizacionProfesores config6 = new ConfigVisualizacionProfesores(jConfig);
                        ConfigVisualizacionComunicaciones config7 = new ConfigVisualizacionComunicaciones(jConfig);
                        ConfigVisualizacionObservaciones config8 = new ConfigVisualizacionObservaciones(jConfig);
                        ConfigVisualizacionCobranza config9 = new ConfigVisualizacionCobranza(jConfig);
                        ConfigVisualizacionPagos config11 = new ConfigVisualizacionPagos(jConfig);
                        ConfigVisualizacionAgenda agendaC = new ConfigVisualizacionAgenda(jConfig);
                        ConfigPlanes config10 = new ConfigPlanes(jConfig);
                        ConfigVisualizacionSalud configSalud = new ConfigVisualizacionSalud(jConfig);
                        ConfigVisualizacionHorario configHorario = new ConfigVisualizacionHorario(jConfig);
                        // The material and class-session configs are built through static factory
                        // methods instead of constructors.
                        ConfigVisualizacionMaterialDocente configMateriales = ConfigVisualizacionMaterialDocente.BuildMaterialDocenteConfig(jConfig);
                        ConfigVisualizacionSesionesDeClase configSesiones = ConfigVisualizacionSesionesDeClase.BuildSesionesDeClaseConfig(jConfig);
                        ConfigVisualizacionDatosPersonales configDatosPersonales = new ConfigVisualizacionDatosPersonales(jConfig);

                        configCalificacionesDao.insert(config1);
                        configCompanerosDao.insert(config2);
                        configConductaDao.insert(config3);
                        configFotosDao.insert(config4);
                        configInformeDao.insert(config5);
                        configProfesoresDao.insert(config6);
                        configComunicacionesDao.insert(config7);
                        configObservacionesDao.insert(config8);
                        cobranzaDao.insertConfig(config9);
                        agendaDao.insertConfig(agendaC);
                        planesDao.insertConfig(config10);
                        saludDao.InsertConfig(configSalud);
                        horarioDao.InsertConfig(configHorario);
                        mdDao.InsertConfig(configMateriales);
                        scDao.InsertConfig(configSesiones);
                        cobranzaDao.insertConfigPago(config11);
                        configDatosPersonalesDao.insert(configDatosPersonales);
                    }


                    //----------Menu secciones

                    JToken secciones = contenido.SelectToken("secciones");
                    if (secciones != null)
                    {
                        // The boolean from SeccionesController.update becomes the second tuple
                        // value; without a secciones token it stays false.
                        visibilitychange = new SeccionesController().update(secciones, true);
                    }


                    // The stored permissions are rebuilt with six entries, including materiales,
                    // which the five-flag gate above does not consider.
                    if (response.ContainsKey("permisos") && response.GetValue("permisos").Type != JTokenType.Null)
                    {
                        PermisoDao permisoDao = new PermisoDao();
                        permisoDao.deleteAll();
                        JObject permisos = (JObject)response.GetValue("permisos");
                        permisoDao.insert(new Permiso(permisos, "calificaciones"));
                        permisoDao.insert(new Permiso(permisos, "companeros"));
                        permisoDao.insert(new Permiso(permisos, "comunicaciones"));
                        permisoDao.insert(new Permiso(permisos, "conducta"));
                        permisoDao.insert(new Permiso(permisos, "asistencia"));
                        permisoDao.insert(new Permiso(permisos, "materiales"));
                    }
                }

                //Acción a realizar y si visibility change
                return Tuple.Create(menuAction, visibilitychange);

            }
            catch (Exception)
            {
                // Any exception, including a failure partway through the refill, yields the same
                // tuple as being offline.
                return Tuple.Create(new Accion(16, true, ""), false);
            }
        }


        //Últimas cuentas utilizadas
        public Accion updateCambioCuenta(string usuario, string contrasena, string token, string localizacion, string deviceToken)
        {
            //Cuando se actualice el dispositivo con una nueva cuenta del login
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    // The deviceToken argument is overwritten with the token from utils, so the
                    // value the caller passes is never sent.
                    deviceToken = utils.GetDeviceToken();


                    //Arma el JSON
                    JObject parameters = new JObject();
                    parameters["usr"] = usuario;
                    parameters["pass"] = contrasena;
                    parameters["localizacion"] = localizacion;
                    parameters["tk"] = token;
                    parameters["device_token"] = deviceToken;

                    //Envía y trae el JSON
                    JObject response = conn.PostToAPI(parameters, Connection2.login_url, false, null);
                    // Unlike the other methods, a null response here gives Accion(1, false,
                    // "msj_error_conectar_server") rather than the code-16 result.
                    if (response == null)
                    {
                        return new Accion(1, false, "msj_error_conectar_server");
                    }

                    //Prepara para leer el mensaje de estado
                    JObject estado = (JObject)response.GetValue("estado");

                    //Filtra el mensaje de estado                
                    Accion action = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                    // Accounts are stored only when ProcesarEstado allows processing; the action
                    // is returned either way.
                    if (action.Procesar)
                    {

                        //Prepara para leer el objeto contenido
                        JObject contenido = (JObject)response.GetValue("contenido");

                        JObject userObject = (JObject)contenido.GetValue("usuario");
                        Usuario jUsuario = new Usuario(userObject, true, false);
                        JToken jOtrasCuentas = contenido.GetValue("otras_cuentas");
                        if (jOtrasCuentas != null)
                        {
                            // Each entry of otras_cuentas is cast to JObject and inserted as a
                            // Usuario; a non-object entry throws into the catch, and a missing key
                            // skips the loop.
                            foreach (JObject userObjects in jOtrasCuentas)
                            {

                                Usuario jUsuario2 = new Usuario(userObjects, false, false);

                                usuarioDao.insertaUsuario(jUsuario2);
                            }
                        }
                    }

                    return action;


                }
                catch (Exception)
                {
                    return new Accion(16, true, "");
                }
            }
            else
            {
                // Being offline gives the same Accion(16, true, "") as an exception.
                return new Accion(16, true, "");
            }
        }


        /// <summary>
        /// Marks a module's news as seen on the server and, on a non-empty reply, stamps this
        /// section's last update. Before posting, the module name is translated to the server's
        /// name: for example "salud" becomes "enfermeria" and "guias" becomes "material_docente",
        /// while unlisted names are sent unchanged.
        /// </summary>
        public Accion marcaNovedadesServicio(string modulo)
        {

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {

                    //Agregadas por el cambio de tutoría a planes de clase
                    if (modulo == "cobranza")
                    {
                        modulo = "avisos";
                    }
                    if (modulo == "salud")
                    {
                        modulo = "enfermeria";
                    }

                    //Cambios por el módulo de Compañeros y Planes de Clase, y material_docente, sesiones_de_clase
                    if (modulo == "compañeros")
                    {
                        modulo = "companeros";
                    }
                    if (modulo == "planes de clase")
                    {
                        modulo = "planes";
                    }
                    if (modulo == "guias")
                    {
                        modulo = "material_docente";
                    }

                    if(modulo == "sesiones")
                    {
                        modulo = "sesiones_de_clase";
                    }

                    string deviceToken = utils.GetDeviceToken();
                    string appVersion = utils.GetNombreDispositivo();

                    string rol = user.Rol;
                    int idColegio = user.IdIntranetColegio;
                    int tipo = user.Tipo;
                    int idPersona = user.GetIdPersona();
                    string countryCode = user.CodigoPais;

                    JObject parameters = new JObject();
                    parameters["idintranet"] = idColegio;
                    parameters["rol"] = rol;
                    parameters["codigopais"] = countryCode;

                    // The student and family relation ids come from the session user captured at
                    // construction.
                    parameters["idalumno"] = user.IdAlumno;
                    parameters["idrelfamiliar"] = user.IdRelFamiliar;
                    parameters["tipo"] = tipo;
                    parameters["modulo"] = modulo;

                    JArray encabezadoToken = utils.getGenericToken(rol, countryCode, idPersona + "");

                    JObject response = conn.PostToAPI(parameters, Connection2.marca_ingreso_novedad, true, encabezadoToken);
                    if (response == null)
                    {
                        return new Accion(16, true, "");
                    }

                    // The whole response is passed to ProcesarEstado here, whereas updateMenu3
                    // passes its estado object.
                    Accion menuAction = ManejadorDeErrores.Instance.ProcesarEstado(response);
                    if (menuAction.Procesar)
                    {
                        JObject content = (JObject)response.GetValue("contenido");
                        // Even with an accepted status, a reply without contenido is reported as
                        // Accion(16, true, "") and no date is stamped.
                        if (content == null)
                        {
                            return new Accion(16, true, "");
                        }
                        else
                        {
                            // The last-update value is DateTime.Now in the current culture's
                            // default string format, with 0 as the third argument.
                            new SeccionesController().setLastUpdate(IdSeccion, DateTime.Now.ToString(), 0);
                        }

                    }
                    return menuAction;
                }
                else
                {
                    return new Accion(16, true, "");
                }
            }
            catch (Exception)
            {
                return new Accion(16, true, "");
            }
        }


        /// <summary>
        /// The return type is object, and callers must check what they get: null when offline,
        /// Accion(16, true, "") for a null response or empty contenido, and the contenido JObject
        /// otherwise.
        /// </summary>
        public object obtienePermisoValoracion2(string appversion, string sistoperativo)
        {
            ControllerRealm.VariablesGlobalesController globalController = new ControllerRealm.VariablesGlobalesController();
            JObject jsonretorno;
            jsonretorno = new JObject();
            if (CrossConnectivity.Current.IsConnected)
            {
                string rol = user.Rol;
                int idColegio = user.IdIntranetColegio;
                int idPersona = user.GetIdPersona();

                JObject parameters = new JObject();
                parameters["idintranet"] = idColegio;
                parameters["appversion"] = appversion;

                string deviceCountry = user.CodigoPais;
                JArray encabezadoToken = utils.getGenericToken(rol, deviceCountry, idPersona + "");

                JObject response = conn.PostToAPI(parameters, Connection2.obtener_permiso_valoracion_url, true, encabezadoToken);
                if (response == null)
                {
                    return new Accion(16, true, "");
                }
                JObject contenido = (JObject)response.GetValue("contenido");
                if (contenido == null || contenido.Count == 0)
                {
                    return new Accion(16, true, "");
                }

                //Actualiza la fecha de la sección valoracion
                new SeccionesController().setLastUpdate(IdSeccion, DateTime.Now.ToString(), 0);

                try
                {
                    if (response.ContainsKey("dts") && response.GetValue("dts").Type != JTokenType.Null)
                    {
                        string jsDTS = (string)contenido.SelectToken("dts", false);
                        // The initial rating value is written only while the stored one,
                        // defaulting to "0", is shorter than four characters; "0" has length 1 and
                        // is overwritten, and any later stored value of four or more characters is
                        // kept.
                        if (globalController.GetString(globalController.DTS_INIT_VALORACION, "0").Length < 4)
                        {
                            globalController.PutString(globalController.DTS_INIT_VALORACION, jsDTS, sistoperativo);
                        }
                        jsonretorno.Add("dts", jsDTS);

                        if (response.ContainsKey("datos") && response.GetValue("datos").Type != JTokenType.Null)
                        {
                            JObject parameters2 = (JObject)contenido.SelectToken("datos", false);
                            // Reading these fields can throw if datos lacks them, and the empty
                            // catch below swallows that, so contenido is still returned.
                            bool despvaloracion = Convert.ToBoolean(parameters2.GetValue("desp_valoracion"));
                            string versionstore = globalController.GetString(globalController.VERSION_VALORACION, "");
                            string versionactual = parameters2.GetValue("version_app").ToString();
                            if (parameters2 != null)
                            {
                                jsonretorno.Add("datos", parameters2);
                            }

                        }
                    }

                }
                catch (Exception)
                {

                }


                // contenido is returned as received from the server.
                return contenido;
            }
            // Offline gives null here, unlike the Accion results used for other failures.
            return null;
        }





        public Colegio getColegio()
        {
            return colegioDao.get();
        }

        public RelFam getRelFam()
        {
            return relFamDao.get();
        }

        public List<Alumno> getAlumnos()
        {
            return alumnoDao.get();
        }

        public Alumno getAlumno(int idAlumno)
        {
            return alumnoDao.getById(idAlumno);
        }

        public List<Resumen> getResumenes()
        {
            // A null from the DAO becomes an empty list, so callers can iterate without a null
            // check.
            List<Resumen> resumenes = resumenDao.get();
            if (resumenes == null)
            {
                resumenes = new List<Resumen>();
            }
            return resumenes;
        }

        public List<IdRelFamIdFamilia> getIdRelFam()
        {
            return idRelFamDao.get();
        }

        public List<ProfJefe> getProfJefes()
        {
            return profJefeDao.get();
        }

        public ProfJefe getProfJefeByCurso(string curso)
        {
            return profJefeDao.getByCurso(curso);
        }
        public List<Periodo> getPeriodos(int nivel)
        {
            return periodoDao.getByNivel(nivel);
        }

        /// <summary>
        /// Returns the first period of the level whose start is strictly before now and whose end
        /// is strictly after it, or null if none matches. Dates are parsed with en-US culture, so a
        /// month/day/year text reads with the month first.
        /// </summary>
        public Periodo getPeriodoActual(int nivel)
        {
            List<Periodo> periodos = periodoDao.getByNivel(nivel);
            foreach (Periodo p in periodos)
            {
                DateTime fechaInicio = Convert.ToDateTime(p.FechaInicio, new System.Globalization.CultureInfo("en-US"));
                DateTime fechaTermino = Convert.ToDateTime(p.FechaTermino, new System.Globalization.CultureInfo("en-US"));
                if (fechaInicio < DateTime.Now && fechaTermino > DateTime.Now)
                {
                    return p;
                }
            }
            return null;
        }

        public List<ConfigVisualizacionFotografias> getConfigFotos()
        {
            return configFotosDao.get();
        }

        public ConfigVisualizacionFotografias getConfigFotos(int nivel)
        {
            return configFotosDao.get(nivel);
        }

        public bool InsertOrUpdateAlumno(Alumno alumno)
        {
            // True only when the DAO's insert reports exactly one affected row.
            return alumnoDao.insert(alumno) == 1;
        }

        public override bool mostrarSeccion(bool isEFFM) {
            // Returns false for every input.
            return false;
        }

        public override void setPosicion(int posicion)
        {
            
        }

        public void renameDB() {
            // ISQLite is resolved from the root container on each call rather than held in a
            // field.
            AppContainer.Container.Resolve<ISQLite>().renameDB();
        }

        public void deleteDB() {
            AppContainer.Container.Resolve<ISQLite>().deleteDB();
        }

        public List<Notificacion> getNotificaciones()
        {
            List<Notificacion> resultados = new List<Notificacion>();
            List<Notificacion> notificaciones = new NotificacionDao().getNotificaciones();


            var sortedNotificaciones = notificaciones.OrderByDescending(t => Convert.ToDateTime(t.Fecha, CultureInfo.InvariantCulture));
            // The list is iterated and returned in the reverse of the order the DAO gave.
            notificaciones.Reverse();

            foreach (Notificacion n in notificaciones)
            {
                DateTime fecha;
                // Parsing uses the current culture; a date that does not parse is left as its
                // stored text.
                bool parsed = DateTime.TryParse(n.Fecha, out fecha);
                if (parsed)
                {
                    // The parsed date is humanized against now and title-cased, e.g. "2 hours ago"
                    // becomes "2 Hours Ago"; the Notificacion objects from the DAO are changed in
                    // place.
                    n.Fecha = fecha.Humanize(true, DateTime.Now).Transform(To.LowerCase, To.TitleCase);
                }
                resultados.Add(n);
            }

            return resultados;
        }

        public Notificacion getNotificacionesByUuid(string uuid)
        {
            try
            {
                Notificacion notificacion = new Notificacion();
                // Any exception, such as a lookup that yields null and then fails on Fecha, ends
                // in an empty Notificacion being returned.
                notificacion = new NotificacionDao().getNotificacionesByUuid(uuid);

                DateTime fecha;
                bool parsed = DateTime.TryParse(notificacion.Fecha, out fecha);
                if (parsed)
                {
                    notificacion.Fecha = fecha.Humanize(true, DateTime.Now).Transform(To.LowerCase, To.TitleCase);
                }
                return notificacion;
            }
            catch
            {
                return new Notificacion();
            }
        }

        public void insertarNotificacionPush(string uuid, string mensaje)
        {
            try
            {
                // Both uuid and mensaje must be non-empty; otherwise nothing is stored.
                if(!(string.IsNullOrEmpty(uuid) || string.IsNullOrEmpty(mensaje)))
                {
                    Notificacion notificacion = new Notificacion();
                    notificacion.Uuid = uuid;
                    notificacion.Mensaje = mensaje;
                    // The stored timestamp uses getFechaInsert's "yyyy-MM-dd HH:mm:ss" format,
                    // which the TryParse in getNotificaciones can read back for humanizing.
                    notificacion.Fecha = getFechaInsert();
                    new NotificacionDao().InsertOrUpdateNotificacion(notificacion);
                }
            }
            catch(Exception)
            {
                //Nothing to do
            }
        }

        /// <summary>
        /// The returned string is the local time when the method runs, formatted as "yyyy-MM-dd
        /// HH:mm:ss", such as "2000-01-02 03:04:05" style text.
        /// </summary>
        public string getFechaInsert()
        {
            DateTime time1 = DateTime.Now;
            DateTime time2 = Convert.ToDateTime(time1.ToString("yyyy-MM-dd HH:mm:ss"));
            DateTime time3 = new DateTime(); //00:00:00
            TimeSpan ts = time2 - time3;
            int days = (int)ts.TotalDays;


            string date;
            date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return date;
        }

        public string getFechaActual()
        {
            // The current time is formatted and parsed back, dropping fractions of a second, then
            // humanized against DateTime.Now in the current culture and title-cased like the
            // notification dates.
            return Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")).Humanize(true, DateTime.Now, CultureInfo.CurrentCulture).Transform(To.LowerCase, To.TitleCase);
        }

    }
}
