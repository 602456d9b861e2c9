/*
 * Syncs the conduct section with the remote API and serves the stored results back to the screens.
 * updateConducta posts the session user's identity with generic tokens. When the response can be
 * processed, it empties the header, annotation, punishment, suspension and conditionality tables
 * and refills them from "contenido", then adds config rows, section data and permissions. The read
 * methods open a DAO per call over those same tables. mostrarSeccion and getAlumnoSeleccionado use
 * the stored config's Publicar flags to decide whether the section shows and for which student.
 * The user is read once at construction, so every request uses the session that was active then.
 */
using Autofac;
using static ZalvoTra.ManejadorDeErrores;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ZalvoTra.AL
{
    public class ConductaController : ControladorSeccionBase
    {
        
        /// <summary>
        /// Section id passed to setPosicion. updateConducta passes the same value as the literal 1
        /// to setLastUpdate, so the two must be changed together.
        /// </summary>
        public const int ID_SECCION = 1;
        /// <summary>
        /// Also serves as the permission name: it is inserted as a Permiso by updateConducta and
        /// looked up by mostrarSeccion.
        /// </summary>
        public const string CODIGO = "conducta";
        /// <summary>
        /// Most DAO and entity fields below are scratch slots: methods assign a fresh instance
        /// before use, so a caller should not rely on a value left by an earlier call. configDao is
        /// the exception, created once in the constructor and reused by GetConfig and GetConfigs.
        /// </summary>
        EncabezadoConductaDAO encConductaDAO;
        ConfigConductaDAO configDao;
        Anotaciones anotaciones;
        AnotacionesDAO anotacionesDao;
        Castigos castigos;
        CastigosDAO castigosDao;
        Suspensiones suspensiones;
        SuspensionesDAO suspensionesDao;
        Condicionalidad condicionalidad;
        CondicionalidadDAO condicionalidadDao;
        MenuController menuDataLayer;
        VariablesSesionController vs;

        /// <summary>
        /// Resolved once in the constructor and used to build the token array sent with each
        /// request.
        /// </summary>
        IUtils utils;
        Connection2 conn = new Connection2();
        /// <summary>
        /// Snapshot of the logged-in session taken at construction; identity fields for requests
        /// come from here.
        /// </summary>
        Usuario user;


        /// <summary>
        /// Sets the base section id and code, creates the session-variable and config helpers, and
        /// resolves IUtils through a short Autofac lifetime scope, keeping the resolved instance.
        /// </summary>
        public ConductaController()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;
            vs = new VariablesSesionController();
            configDao = new ConfigConductaDAO();
            user = LoginController.Instance.getSession();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Offline, it records HAS_INTERNET as 0 and returns code 16 without touching data. Online,
        /// it returns the default connection error when the response is null or lacks "estado".
        /// When ProcesarEstado says not to process, it returns that result and leaves the stored
        /// data as it is. Otherwise it replaces the local conduct data and returns the processed
        /// result.
        /// </summary>
        public Accion updateConducta()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);

                string rol = user.Rol;
                int idintranet = user.IdIntranetColegio;
                int tipoUsuario = user.Tipo;
                // Tipo 1 sends the family-relation id as the person id; any other tipo sends the
                // student id. The same value is used for the tokens.
                int idpersona = tipoUsuario == 1 ? user.IdRelFamiliar : user.IdAlumno;
                JObject dataRequest = new JObject();
                dataRequest["rol"] = rol;
                dataRequest["idintranet"] = idintranet;
                dataRequest["tipo"] = tipoUsuario;
                dataRequest["idpersona"] = idpersona;

                String codigopais = user.CodigoPais;
                JArray tokensRequest = utils.getGenericToken(rol, codigopais, idpersona.ToString());

                JObject joResponse = conn.PostToAPI(dataRequest, Connection2.conducta_url, true, tokensRequest);
                // Returned for a null response, a missing "estado", or a processable state whose
                // "contenido" is absent or null, so those cases look like a connection failure to
                // the caller.
                Accion accion = new Accion(2, true, "msj_error_conectar_server");

                if (joResponse != null)
                {
                    if (joResponse.ContainsKey("estado"))
                    {
                        JObject joEstado = (JObject)joResponse.GetValue("estado");
                        // ProcesarEstado turns the response state into the Accion returned at the
                        // end. Its Procesar flag alone decides whether local data is rewritten.
                        Accion resultado = ManejadorDeErrores.Instance.ProcesarEstado(joEstado);
                        if (resultado.Procesar)
                        {
                            // These early exits happen before any delete, so missing or null
                            // content keeps the previous local data intact.
                            if (!joResponse.ContainsKey("contenido")) return accion;

                            if (joResponse.GetValue("contenido").Type == JTokenType.Null) return accion;
                            JObject contenido = (JObject)joResponse.GetValue("contenido");

                            SeccionesController seccionesController = new SeccionesController();
                            // The last-update mark is written before the tables are replaced,
                            // using the device's local time and default string format.
                            seccionesController.setLastUpdate(1, DateTime.Now.ToString(), 0);

                            encConductaDAO = new EncabezadoConductaDAO();
                            anotacionesDao = new AnotacionesDAO();
                            castigosDao = new CastigosDAO();
                            suspensionesDao = new SuspensionesDAO();
                            condicionalidadDao = new CondicionalidadDAO();
                            // All five tables are emptied before any insert. An exception while
                            // reading a later item leaves them partly filled, because nothing
                            // restores the deleted rows.
                            encConductaDAO.deleteAll();
                            anotacionesDao.deleteAll();
                            castigosDao.deleteAll();
                            suspensionesDao.deleteAll();
                            condicionalidadDao.deleteAll();

                            // Every listed field except the two "_aldia" ones is read with an
                            // explicit cast. An int field that is missing or null therefore throws
                            // and stops the sync at this item.
                            foreach (JToken jt in contenido.GetValue("encConducta"))
                            {
                                EncabezadoConducta enc = new EncabezadoConducta();

                                enc.IdAlumno = (int)jt["idalumno"];
                                enc.CreatedAt = (String)jt["created_at"];
                                enc.UpdatedAt = (String)jt["updated_at"];
                                enc.AnotNeg = (int)jt["anotneg"];
                                enc.AnotPos = (int)jt["anotpos"];
                                enc.AnotNeutra = (int)jt["anotneutra"];
                                enc.Suspensiones = (int)jt["suspensiones"];
                                enc.Castigos = (int)jt["castigos"];
                                enc.Atrasos = (int)jt["atrasos"];
                                enc.PorcAsist = (String)jt["porcasist"];
                                enc.TotalInasistencias = (String)jt["totalinasistencias"];
                                enc.Dts = (String)jt["dts"];
                                enc.ModoAsistencia = (int)jt["modoasistencia"];
                                // The "al día" values are optional. When they are absent or null,
                                // the property keeps whatever default EncabezadoConducta gives it.
                                if (jt["porcasist_aldia"] != null && jt["porcasist_aldia"].Type != JTokenType.Null)
                                {
                                    enc.PorcentajeAsistenciaAlDia = (String)jt["porcasist_aldia"];
                                }
                                if (jt["totalinasistencias_aldia"] != null && jt["totalinasistencias_aldia"].Type != JTokenType.Null)
                                {
                                    enc.TotalInasistenciasAlDia = (String)jt["totalinasistencias_aldia"];
                                }
                                enc.PorcentajeAsistenciaPeriodo1 = (String)jt["porcasistperiodo1"];
                                enc.PorcentajeAsistenciaPeriodo2 = (String)jt["porcasistperiodo2"];
                                enc.PorcentajeAsistenciaPeriodo3 = (String)jt["porcasistperiodo3"];
                                enc.PorcentajeAsistenciaPeriodo4 = (String)jt["porcasistperiodo4"];
                                enc.PorcentajeAsistenciaPeriodo5 = (String)jt["porcasistperiodo5"];

                                encConductaDAO.insert(enc);
                                enc = null;
                            }
                            encConductaDAO = null;

                            // anotaciones
                            JArray numfotos = (JArray)contenido.SelectToken("anotaciones");
                            // A fresh DAO reads back the headers just inserted, so the header loop
                            // must finish before annotations are processed.
                            encConductaDAO = new EncabezadoConductaDAO();
                            // Sentinel date prefix. Any annotation whose fecha starts with it, for
                            // example the sentinel followed by " 00:00:00", is stored with a null
                            // Fecha, and getByIdalumnoBySigno later lists such entries last.
                            string datemin = "01/01/1900";
                            // "anotaciones" is an array of arrays of objects, one inner array per
                            // group. The key must be present, since SelectToken returns null for a
                            // missing path and Count would then fail.
                            if (numfotos.Count > 0)
                            {
                                foreach (JArray nfoto in numfotos)
                                {
                                    foreach (JObject nfoto2 in (JArray)nfoto)
                                    {
                                        anotaciones = new Anotaciones();
                                        anotaciones.Id = (int)nfoto2["id"];
                                        anotaciones.IdAlumno = (int)nfoto2["idalumno"];
                                        // The student's header is needed only to gate negative
                                        // annotations below.
                                        EncabezadoConducta ec = encConductaDAO.getXIdalumno((int)nfoto2["idalumno"]);
                                        anotaciones.Fecha = (String)nfoto2["fecha"];
                                        if (anotaciones.Fecha.Split(' ')[0] == datemin) anotaciones.Fecha = null;
                                        anotaciones.Motivo = (String)nfoto2["motivo"];

                                        String idprofesorstr = (String)nfoto2["idprofesor"];
                                        // The professor id may come as an empty string. Null or
                                        // empty gives 0, while a value such as "15" is converted
                                        // by the int cast to 15.
                                        anotaciones.IdProfesor = (idprofesorstr != null && idprofesorstr != String.Empty) ? (int)nfoto2["idprofesor"] : 0;
                                        anotaciones.Observacion = (String)nfoto2["observacion"];
                                        anotaciones.Signo = (String)nfoto2["signo"];
                                        anotaciones.Categoria = (String)nfoto2["categoria"];
                                        anotaciones.NombreComunProf = (String)nfoto2["nombrecomunprof"];
                                        anotaciones.EmailProf = (String)nfoto2["emailprof"];
                                        anotaciones.FotoProf = (String)nfoto2["fotoprof"];
                                        anotaciones.Dtss = (String)nfoto2["dtss"];
                                        anotaciones.NombreAsignatura = (String)nfoto2["nombreasignatura"];
                                        // Negative annotations are kept only when the student's
                                        // header reports AnotNeg above 0. Annotations with any
                                        // other signo are always stored.
                                        if (anotaciones.Signo == "-")
                                        {
                                            if (ec.AnotNeg > 0) anotacionesDao.insert(anotaciones);
                                        }
                                        else
                                        {
                                            anotacionesDao.insert(anotaciones);
                                        }

                                        anotaciones = null;
                                    }
                                }
                            }

                            // castigos
                            JArray cast = (JArray)contenido.SelectToken("castigos");
                            // Same nested array-of-arrays shape as annotations, but idprofesor,
                            // horas and cumplido are cast directly, so an empty or null value
                            // throws instead of becoming 0.
                            if (cast.Count > 0)
                            {
                                foreach (JArray cast2 in cast)
                                {
                                    foreach (JObject cast3 in (JArray)cast2)
                                    {
                                        castigos = new Castigos();
                                        castigos.Id = (int)cast3["id"];
                                        castigos.IdAlumno = (int)cast3["idalumno"];
                                        castigos.Fecha = (String)cast3["fecha"];
                                        castigos.Motivo = (String)cast3["motivo"];
                                        castigos.IdProfesor = (int)cast3["idprofesor"];
                                        castigos.Observacion = (String)cast3["observacion"];
                                        castigos.Horas = (int)cast3["horas"];
                                        castigos.Cumplido = (int)cast3["cumplido"];
                                        castigos.NombreComunProf = (String)cast3["nombrecomunprof"];
                                        castigos.EmailProf = (String)cast3["emailprof"];
                                        castigos.FotoProf = (String)cast3["fotoprof"];

                                        castigos.Dtss = (String)cast3["dtss"];

                                        castigosDao.insert(castigos);
                                    }
                                }
                            }
                            // suspensiones
                            JArray susp = (JArray)contenido.SelectToken("suspensiones");
                            // Suspensions follow the same nested shape, and every field is taken
                            // as given without any sentinel handling.
                            if (susp.Count > 0)
                            {
                                foreach (JArray susp1 in susp)
                                {
                                    foreach (JObject susp2 in (JArray)susp1)
                                    {
                                        suspensiones = new Suspensiones();
                                        suspensiones.Id = (int)susp2["id"];
                                        suspensiones.IdAlumno = (int)susp2["idalumno"];
                                        suspensiones.FechaDesde = (String)susp2["fechadesde"];
                                        suspensiones.FechaHasta = (String)susp2["fechahasta"];
                                        suspensiones.Motivo = (String)susp2["motivo"];
                                        suspensiones.Observacion = (String)susp2["observacion"];
                                        suspensiones.IdProfesor = (int)susp2["idprofesor"];
                                        suspensiones.NombreComunProf = (String)susp2["nombrecomunprof"];
                                        suspensiones.EmailProf = (String)susp2["emailprof"];
                                        suspensiones.FotoProf = (String)susp2["fotoprof"];
                                        suspensiones.Dtss = (String)susp2["dtss"];

                                        suspensionesDao.insert(suspensiones);
                                        suspensiones = null;
                                    }
                                }
                            }
                            // condicionalidad
                            JArray cond = (JArray)contenido.SelectToken("condicionalidad");
                            // Conditionality rows carry no id of their own and are keyed only by
                            // idalumno in what is read here.
                            if (cond.Count > 0)
                            {
                                foreach (JArray cond1 in cond)
                                {
                                    foreach (JObject cond2 in (JArray)cond1)
                                    {
                                        condicionalidad = new Condicionalidad();
                                        condicionalidad.IdAlumno = (int)cond2["idalumno"];
                                        condicionalidad.CreatedAt = (String)cond2["created_at"];
                                        condicionalidad.UpdatedAt = (String)cond2["updated_at"];
                                        condicionalidad.TieneCondicionalidad = (int)cond2["tienecondicionalidad"];
                                        condicionalidad.Hasta = (String)cond2["hasta"];
                                        condicionalidad.Motivo = (String)cond2["motivo"];
                                        condicionalidad.Dts = (String)cond2["dts"];
                                        condicionalidadDao.insert(condicionalidad);
                                        condicionalidad = null;
                                    }
                                }
                            }

                            // config

                            JArray config = (JArray)contenido.SelectToken("config");
                            // Each config object is turned into ConfigVisualizacionConducta by its
                            // JObject constructor and inserted. This table is not among those
                            // emptied above.
                            ConfigConductaDAO cdao = new ConfigConductaDAO();
                            if (config.Count > 0)
                            {
                                foreach (JObject obj in config)
                                {
                                    ConfigVisualizacionConducta conduct = new ConfigVisualizacionConducta(obj);
                                    cdao.insert(conduct);
                                }
                            }

                            // Section data is optional and is handed to SeccionesController only
                            // when present.
                            var secciones = contenido.SelectToken("secciones");
                            if (secciones != null)
                            {
                                new SeccionesController().update(secciones);
                            }


                            // permisos secciones
                            if (joResponse.ContainsKey("permisos") && joResponse.GetValue("permisos").Type != JTokenType.Null)
                            {
                                // The permission table is emptied and refilled with exactly six
                                // named entries, including this section's CODIGO that
                                // mostrarSeccion reads.
                                PermisoDao dao = new PermisoDao();
                                dao.deleteAll();

                                JObject jsonPermisos = (JObject)joResponse.GetValue("permisos");
                                dao.insert(new Permiso(jsonPermisos, "calificaciones"));
                                dao.insert(new Permiso(jsonPermisos, "companeros"));
                                dao.insert(new Permiso(jsonPermisos, "comunicaciones"));
                                dao.insert(new Permiso(jsonPermisos, CODIGO));
                                dao.insert(new Permiso(jsonPermisos, "asistencia"));
                                dao.insert(new Permiso(jsonPermisos, "materiales"));
                            }
                        }
                        return resultado;
                    }
                }
                return accion;
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                // Offline result code 16 carries an empty message key.
                return new Accion(16, true, "");
            }
        }

        /// <summary>
        /// Returns the student's annotations with the given sign. Dated ones are sorted newest
        /// first after parsing Fecha as "MM/dd/yyyy HH:mm:ss" with invariant culture, and undated
        /// ones follow in the DAO's order. A non-empty Fecha in another format makes ParseExact
        /// throw.
        /// </summary>
        public List<Anotaciones> getByIdalumnoBySigno(int idalumno, string signo)
        {
            anotacionesDao = new AnotacionesDAO();
            List<Anotaciones> elements = anotacionesDao.getByIdalumnoBySigno(idalumno, signo);

            // Undated entries are pulled out first because ParseExact cannot parse a null or empty
            // Fecha.
            List<Anotaciones> elementsWithoutDate = elements.FindAll(x => string.IsNullOrEmpty(x.Fecha));
            elements.RemoveAll(x => string.IsNullOrEmpty(x.Fecha));

            var sortedAnotaciones = elements.OrderByDescending(x => DateTime.ParseExact(x.Fecha, "MM/dd/yyyy HH:mm:ss",
                                               System.Globalization.CultureInfo.InvariantCulture)).ToList();

            sortedAnotaciones.AddRange(elementsWithoutDate);

            anotacionesDao = null;
            return sortedAnotaciones;
        }
        /// <summary>
        /// Returns the stored suspensions for one student as the DAO lists them, with no extra
        /// sorting.
        /// </summary>
        public List<Suspensiones> getSuspensionesByAlumno(int idAlumno)
        {
            suspensionesDao = new SuspensionesDAO();
            List<Suspensiones> elements = suspensionesDao.getXIdalumno(idAlumno);
            suspensionesDao = null;
            return elements;
        }
        /// <summary>
        /// Returns the stored punishments for one student as the DAO lists them, with no extra
        /// sorting.
        /// </summary>
        public List<Castigos> getCastigosByAlumno(int idAlumno)
        {
            castigosDao = new CastigosDAO();
            List<Castigos> elements = castigosDao.getXIdalumno(idAlumno);
            castigosDao = null;
            return elements;
        }
        /// <summary>
        /// Looks up a single annotation by its server id, the Id filled from "id" during sync.
        /// </summary>
        public Anotaciones getAnotacionById(int id)
        {
            anotacionesDao = new AnotacionesDAO();
            Anotaciones anota = anotacionesDao.getAnotacionesXid(id);
            anotacionesDao = null;
            return anota;
        }
        public Suspensiones getSuspensionById(int id)
        {
            suspensionesDao = new SuspensionesDAO();
            Suspensiones susp = suspensionesDao.getSuspensionesXid(id);
            suspensionesDao = null;
            return susp;
        }
        public Castigos getCastigoById(int id)
        {
            castigosDao = new CastigosDAO();
            Castigos casti = castigosDao.getCastigosXid(id);
            castigosDao = null;
            return casti;
        }

        /// <summary>
        /// Gets the visibility config for one level number through the configDao created in the
        /// constructor.
        /// </summary>
        public ConfigVisualizacionConducta GetConfig(int nivel)
        {
            return configDao.getXnivel(nivel);
        }
        public List<ConfigVisualizacionConducta> GetConfigs()
        {
            return configDao.getAll();
        }

        /// <summary>
        /// With isEFFM, visibility comes from the stored permission named CODIGO, and a missing
        /// permission hides the section. Otherwise the Publicar values of all configs are summed:
        /// values 0, 1 and 0 give 1 and show the section, while an empty config list gives 0 and
        /// hides it.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            if (isEFFM)
            {
                Permiso p = new PermisoDao().GetPermisoByNombre(CODIGO);
                if (p == null) return false;
                return p.Valor;
            }
            else
            {
                var configList = GetConfigs();
                bool seccionEdForma = configList.Sum(it =>  it.Publicar) > 0;
                return seccionEdForma;
            }
        }

        /// <summary>
        /// Stores the section's display order under ID_SECCION.
        /// </summary>
        public override void setPosicion(int posicion)
        {
            SeccionesController sCtr = new SeccionesController();
            sCtr.updatePosicion(ID_SECCION, posicion);
        }


        /// <summary>
        /// Chooses the student to show. A stored id of -1 (the unset default) or -2 means the first
        /// student, and an id not in the list also falls back to the first. If that student's level
        /// config has Publicar 0, the list is scanned in order for the first student whose config
        /// has Publicar 1, and that student's id is saved. It expects a non-empty list and a config
        /// for every level read.
        /// </summary>
        public Alumno getAlumnoSeleccionado()
        {
            menuDataLayer = new MenuController();
            List<Alumno> lstAlumnos = menuDataLayer.getAlumnos();
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            Alumno alumnoSeleccionado = null;

            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                alumnoSeleccionado = lstAlumnos.FirstOrDefault();
            }
            else
            {
                alumnoSeleccionado = lstAlumnos.Find(x => x.Id == idAlumnoSeleccionado);
                if (alumnoSeleccionado == null)
                {
                    alumnoSeleccionado = lstAlumnos.FirstOrDefault();
                }
            }

            // Example: the stored id points to a student whose level has Publicar 0, and the list
            // is A (Publicar 0) then B (Publicar 1). The loop skips A, saves B's id and returns B.
            if ((this.GetConfig(alumnoSeleccionado.NivelNumero)).Publicar == 0)
            {
                for (int i = 0; i < lstAlumnos.Count; i++)
                {
                    alumnoSeleccionado = lstAlumnos[i];
                    if ((this.GetConfig(alumnoSeleccionado.NivelNumero)).Publicar == 1)
                    {
                        vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                        return alumnoSeleccionado;
                    }
                }
            }
            else
            {
                return alumnoSeleccionado;
            }
            // Reached only when no student's level is published; the first student is returned and
            // the stored id is left unchanged.
            return lstAlumnos.FirstOrDefault();

        }
    }
}
