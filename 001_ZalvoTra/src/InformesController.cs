/*
 * Runs the reports section: it fetches report metadata from the server into local storage,
 * downloads single report files, and answers the menu's questions about visibility, position and
 * which student to show. getInformesByAlumno, get and the config lookups only read what
 * updateInformes last stored. The session user captured at construction supplies the identity and
 * token sent with every request. The selected student id is shared with other sections through
 * VariablesSesionController under ID_ALUMNO.
 */
using Autofac;
using static ZalvoTra.ManejadorDeErrores;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZalvoTra
{
    public class InformesController : ControladorSeccionBase
    {
        public const int ID_SECCION = 5;
        public const string CODIGO = "informes";
        /// <summary>
        /// Created fresh for each operation and set back to null afterwards, so it holds nothing
        /// between calls.
        /// </summary>
        private InformeDAO informeDao;
        private ConfigInformeDAO configDao;
        private MenuController menuDataLayer;
        private VariablesSesionController vs;
        private IUtils utils;
        /// <summary>
        /// Session user taken once in the constructor; a later login is not seen by this instance,
        /// except in mostrarSeccion, which re-reads the session.
        /// </summary>
        private Usuario user;
        private Connection2 conn2 = new Connection2();
        private Connection conn = new Connection();

        public InformesController()
        {
            this.user = LoginController.Instance.getSession();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                this.utils = scope.Resolve<IUtils>();
            }

            this.IdSeccion = ID_SECCION;
            this.Codigo = CODIGO;
            this.vs = new VariablesSesionController();
            this.configDao = new ConfigInformeDAO();
        }

        /// <summary>
        /// Sends rol, idintranet, tipo and idpersona with a generic token built from the user's
        /// role, country code and person id, then checks the reply in layers: a null reply, a
        /// missing or non-object estado, or a missing or non-object contenido all return the same
        /// internal-error Accion. A rejecting estado returns ProcesarEstado's own Accion instead.
        /// </summary>
        public Accion updateInformes()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Connectivity is recorded for the rest of the app on both paths: 1 here, 0 in the
                // offline branch.
                vs.PutInt(vs.HAS_INTERNET, 1);

                String rol = user.Rol;
                int idIntranet = user.IdIntranetColegio;
                int tipo = user.Tipo;
                int idPersona = user.GetIdPersona();

                JObject json = new JObject();
                json["rol"] = rol;
                json["idintranet"] = idIntranet;
                json["tipo"] = tipo;
                json["idpersona"] = idPersona;

                string paisCodigo = user.CodigoPais;
                JArray postToken = utils.getGenericToken(rol, paisCodigo, idPersona.ToString());

                JObject result = conn2.PostToAPI(json, Connection2.informes_url, true, postToken);
                Accion a = new Accion(Accion.ERROR_INTERNO, true, "msj_error_conectar_server");
                if (result == null)
                    return a;
                if (!result.ContainsKey("estado"))
                    return a;
                JObject estado = result.GetValue("estado") as JObject;
                if (estado == null)
                    return a;
                Accion res = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                if (!res.Procesar)
                {
                    return res;
                }
                if (!result.ContainsKey("contenido"))
                {
                    return a;
                }
                JObject content = result.GetValue("contenido") as JObject;
                if (content == null)
                    return a;
                SeccionesController c = new SeccionesController();
                // The update time is stamped as soon as contenido is present, before any row is
                // written.
                c.setLastUpdate(ID_SECCION, DateTime.Now.ToString(), 0);

                this.informeDao = new InformeDAO();

                JArray array = (JArray)content.SelectToken(InformesController.CODIGO);
                // Stored reports are replaced only when the list has entries; an empty list keeps
                // the previous rows and also skips the config and sections updates below.
                if (array.Count > 0)
                {
                    informeDao.deleteAll();
                    
                    for (int i = 0; i < array.Count; i++)
                    {
						// Each element carries its own informe array; only objects with a publica
						// key become rows, so entries without it are dropped silently.
						foreach (JObject j in (JArray)array[i].SelectToken("informe"))
						{
							if (j ["publica"] != null) {
								Informe p = new Informe (j);
								informeDao.insert (p);
							}
						}	                    	
                    }
                    informeDao = null;
                    // Config rows are inserted one per object, with no delete of earlier rows
                    // beforehand.
                    JArray arrayConfig = (JArray)content.SelectToken("config");
                    ConfigInformeDAO dao = new ConfigInformeDAO();
                    if (arrayConfig.Count > 0)
                    {
                        foreach (JObject j in arrayConfig)
                        {
                            ConfigVisualizacionInformes cf = new ConfigVisualizacionInformes(j);

                            dao.insert(cf);
                        }
                    }
                    JToken seccionesToken = content.SelectToken("secciones");
                    if (seccionesToken != null)
                    {
                        SeccionesController data = new SeccionesController();
                        data.update(seccionesToken, false);
                    }
                }
                // On success the caller gets the Accion from ProcesarEstado, not a separate
                // success value.
                return res;
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return new Accion(Accion.SIN_INTERNET, true, "");
            }
        }

        /// <summary>
        /// Returns the local path of the report file, or null when offline, when the download
        /// yields no stream, or when a DataLayerException occurs; other exceptions reach the
        /// caller.
        /// </summary>
        public String descargarInforme(Informe informe)
        {
            string result;
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // The stored file name is IdAlumno, a dot and IdEvento, e.g. 12.345 for
                    // student 12 and event 345; it is deleted before the existence check, and a
                    // non-null path from that check is returned without downloading.
                    this.eliminarInformes(informe.IdAlumno + "." + informe.IdEvento);
                    result = this.utils.existeArchivoInforme(informe.IdAlumno, informe.IdEvento);
                    if (result != null)
                    {
                        return result;
                    }

                    String rol = user.Rol;
                    int idpersona = user.GetIdPersona();

                    Dictionary<string, string> post = new Dictionary<string, string>();
                    post.Add("tipo", "" + user.Tipo);
                    post.Add("idalumno", "" + informe.IdAlumno);
                    post.Add("idevento", "" + informe.IdEvento);
                    post.Add("idintranet", "" + user.IdIntranetColegio);
                    post.Add("idpersona", "" + idpersona);

                    string paisCodigo = user.CodigoPais;
                    JArray postToken = utils.getGenericToken(rol, paisCodigo, idpersona.ToString());

                    Stream s = this.conn2.GetStreamFromAPI(post, Connection2.EstadisticasInforme_url, postToken);
                    if (s != null)
                    {
                        result = this.utils.crearArchivoInforme(s, informe);
                        return result;
                    }
                    result = null;
                }
                else
                {
                    result = null;
                }
            }
            catch (DataLayerException)
            {
                new DataLayerException("", 4);
                result = null;
            }
            return result;
        }

        private void updateArchivosInformes(List<Informe> informes)
        {
            this.utils.updateArchivosInformes(informes);
        }

        public void eliminarInformes(String NombreArchivo)
        {
            this.utils.eliminarArchivo(NombreArchivo, InformesController.CODIGO);
        }

        public List<Informe> getInformesByAlumno(int idAlumno)
        {
            this.informeDao = new InformeDAO();
            List<Informe> result = this.informeDao.getByAlumno(idAlumno);
            this.informeDao = null;
            return result;
        }

        public Informe get(int idAlumno, long idEvento)
        {
            this.informeDao = new InformeDAO();
            Informe result = this.informeDao.getInforme(idAlumno, idEvento);
            this.informeDao = null;
            return result;
        }

        /// <summary>
        /// Returns the display config for one level as stored by updateInformes;
        /// getAlumnoSeleccionado dereferences the result directly.
        /// </summary>
        public ConfigVisualizacionInformes GetConfig(int nivel)
        {
            return this.configDao.get(nivel);
        }

        public List<ConfigVisualizacionInformes> GetConfigs()
        {
            return this.configDao.get();
        }

        /// <summary>
        /// Hidden unless the Publicar values of all stored level configs add up to more than 0, so
        /// an empty config table hides it. Past that, a null session hides it and any other user
        /// type shows it.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            List<ConfigVisualizacionInformes> configs = GetConfigs();
            int idIntranet = this.user?.IdIntranetColegio ?? 0;
            if (configs.Sum(it => it.Publicar) > 0)
            {
                Usuario user = LoginController.Instance.getSession();
                if (user != null)
                {
                    if (user.Tipo == LoginController.TIPO_APODERADO)
                    {
                        RelFam relFam = new RelFamDAO().get();
                        // In this branch the first clause is already true, so the condition holds
                        // and the later clauses are not evaluated, though RelFam is still loaded
                        // above. idIntranet comes from the user captured in the constructor, not
                        // the session just read.
                        if (user.Tipo == LoginController.TIPO_APODERADO || user.Tipo == 2 || relFam.ApoAcademico == 1 || relFam.ApoCuenta == 1 || (idIntranet == 4413 && user.Tipo == LoginController.TIPO_APODERADO) || idIntranet == 1071 || idIntranet == 1180 || idIntranet == 1327 || idIntranet == 1145)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stores this section's menu position under section id 5.
        /// </summary>
        public override void setPosicion(int posicion)
        {
            SeccionesController data = new SeccionesController();
            data.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Picks the student to show: the stored selection, or the first student when the stored id
        /// is -1 or -2. If that student's level does not publish, the first student whose level
        /// publishes is saved as the new selection and returned. The result is null when none
        /// qualifies. A stored id missing from the list falls back to the first student, and every
        /// level needs a config row.
        /// </summary>
        public Alumno getAlumnoSeleccionado()
        {
            menuDataLayer = new MenuController();
            List<Alumno> alumnos = menuDataLayer.getAlumnos();
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            Alumno alumno;
            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                alumno = alumnos.FirstOrDefault();
            }
            else
            {
                alumno = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.FirstOrDefault();
            }

            if (alumno == null)
            {
                return null;
            }

            //Verifica que el alumno está publicado para ser visible, sino obtiene al primer alumno publicado
            if (GetConfig(alumno.NivelNumero).Publicar == 0)
            {
                // The scan restarts at index 0 and accepts only Publicar equal to 1: with levels
                // publishing 0, 2 and 1 in list order, the third student is chosen, since 2 is
                // neither the 0 that starts the scan nor the 1 it looks for.
                for (int i = 0; i < alumnos.Count; i++)
                {
                    alumno = alumnos[i];
                    if (GetConfig(alumno.NivelNumero).Publicar == 1)
                    {
                        // Saving the id makes later reads of ID_ALUMNO, including those in
                        // ProfesoresController, see the same student.
                        vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                        return alumno;
                    }
                }
            }
            else
            {
                return alumno;
            }
            return null;
        }
    }
}
