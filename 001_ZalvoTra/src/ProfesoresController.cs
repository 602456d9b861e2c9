/*
 * Runs the teachers section: it downloads teachers, subjects, student-subject links, schedules and
 * per-level display settings into local storage, then answers lookups for the selected student
 * from that storage. updateProfesores is the only writer; every get method builds a fresh
 * ProfesorDAO, reads from it and drops it. Queries that depend on the student read the id saved
 * under ID_ALUMNO, which getAlumnoSeleccionado may overwrite.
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
using System.Linq;

namespace ZalvoTra
{
    public class ProfesoresController:ControladorSeccionBase
    {
        public const int ID_SECCION = 6;
        public const string CODIGO = "profesores";
        private ProfesorDAO profesorDao;
        private ConfigProfesoresDAO configDao;
        private MenuController menuDataLayer;
        private VariablesSesionController vs;
        private IUtils utils;
        private Usuario user;
        /// <summary>
        /// The only connection object here; its requests carry a token built from the session user
        /// captured in the constructor.
        /// </summary>
        private Connection2 conn = new Connection2();

        public ProfesoresController()
        {
            this.IdSeccion = ID_SECCION;
            this.Codigo = CODIGO;
            this.vs = new VariablesSesionController();
            this.configDao = new ConfigProfesoresDAO();
            user = LoginController.Instance.getSession();
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                this.utils = scope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Runs only when forceSync is set or the sections store says section 6 is due. When no
        /// sync is due it returns SIN_INTERNET with an empty message, the same value as being
        /// offline.
        /// </summary>
        public Accion updateProfesores(bool forceSync)
        {
            if (forceSync || new SeccionesController().mustSync(ID_SECCION, 0))
            {
                if (CrossConnectivity.Current.IsConnected)
                {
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

                    JObject result = conn.PostToAPI(json, Connection2.profesores_url, true, postToken);
                    // A null reply is reported as SIN_INTERNET here, whereas the reports section
                    // treats it as an internal error.
                    if (result == null)
                        return new Accion(Accion.SIN_INTERNET, true, "");
                    JObject estado = (JObject)result.GetValue("estado");

                    Accion res = ManejadorDeErrores.Instance.ProcesarEstado(estado);

                    // When ProcesarEstado says not to process, nothing is written and its Accion
                    // is returned below.
                    if (res.Procesar)
                    {
                        JObject content = (JObject)result.GetValue("contenido");
                        if (content == null)
                        {
                            return new Accion(Accion.SIN_INTERNET, true, "");
                        }
                        SeccionesController c = new SeccionesController();
                        // The sync time is stamped before the tables are rewritten.
                        c.setLastUpdate(ID_SECCION, DateTime.Now.ToString(), 0);

                        profesorDao = new ProfesorDAO();

                        // deleteAll runs on every processed reply, whatever the list sizes, and
                        // before any list is read, so all four arrays are expected in contenido:
                        // if one is missing, iterating it throws and only the lists before it have
                        // been inserted. Order is links, subjects, teachers, schedules.
                        profesorDao.deleteAll();

                        JArray alumnosAsignaturasArray = (JArray)content.SelectToken("alumnosAsignaturas");
                        foreach (JObject j in alumnosAsignaturasArray)
                        {
                            IdAlumnoIdAsignatura p = new IdAlumnoIdAsignatura(j);
                            
                            profesorDao.insertAlumnoAsignatura(p);
                        }

                        JArray asignaturasArray = (JArray)content.SelectToken("asignaturas");
                        foreach (JObject j in asignaturasArray)
                        {
                            Asignatura p = new Asignatura(j);

                            profesorDao.insertAsignatura(p);
                        }
                         

                        JArray profesoresArray = (JArray)content.SelectToken(ProfesoresController.CODIGO);
                        foreach (JObject j in profesoresArray)
                        {
                            Profesor p = new Profesor(j);

                            profesorDao.insertProfesor(p);

                        }

                        JArray horariosArray = (JArray)content.SelectToken("horarios");
                        foreach (JObject j in horariosArray)
                        {
                            Horario p = new Horario(j);

                            profesorDao.insertHorario(p);
                        }

                        profesorDao = null;

                        JArray arrayConfig = (JArray)content.SelectToken("config");
                        ConfigProfesoresDAO dao = new ConfigProfesoresDAO();
                        // Config rows are inserted one per level object, with no delete of earlier
                        // rows beforehand.
                        if (arrayConfig.Count > 0)
                        {
                            foreach (JObject j in arrayConfig)
                            {
                                ConfigVisualizacionProfesores cf = new ConfigVisualizacionProfesores(j);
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
                    return res;
                }
                else
                {
                    vs.PutInt(vs.HAS_INTERNET, 0);
                    return new Accion(Accion.SIN_INTERNET, true, "");
                }
            }
            else
            {
                return new Accion(Accion.SIN_INTERNET, true, "");
            }
        }

        public List<Profesor> getProfesoresByAlumno(int idAlumno)
        {
            profesorDao = new ProfesorDAO();
            List<Profesor> profesores = profesorDao.getProfesoresByAlumno(idAlumno);
            profesorDao = null;
            return profesores;
        }

        /// <summary>
        /// The second argument is a student id, passed straight to the DAO as given.
        /// </summary>
        public List<Asignatura> getAsignaturasByProfesorByNivel(int idProfesor, int idAlumno)
        {
            profesorDao = new ProfesorDAO();
            List<Asignatura> asignaturas = profesorDao.getAsignaturasByProfesorByNivel(idProfesor, idAlumno);
            profesorDao = null;
            return asignaturas;
        }

        /// <summary>
        /// Joins the subject names for this teacher and the stored student (-1 when none is
        /// stored), each with its first character upper-cased and the rest lower-cased: MATEMÁTICA
        /// and lenguaje give "Matemática, Lenguaje". An empty list gives an empty string, and every
        /// NombreOficial must be non-empty because str[0] is read.
        /// </summary>
        public String getAsignaturasStringByProfesor(int idProfesor)
        {
            int idAlumno = vs.GetInt(vs.ID_ALUMNO, -1);
            List<Asignatura> asignaturas = getAsignaturasByProfesorByNivel(idProfesor, idAlumno);
            if (asignaturas.Count > 0)
            {
                String result = "";
                for (int i=0; i<asignaturas.Count; i++) {
                    String str = asignaturas[i].NombreOficial;
                    str = str[0].ToString().ToUpper() + str.Substring(1).ToLower();
                    result += str + ", ";
                }
                // Drops the trailing comma and space left by the last iteration.
                result = result.Remove(result.Length - 2);
                return result;
            }
            return "";
        }

        /// <summary>
        /// Uses the stored student id rather than a parameter, so results follow the last
        /// selection.
        /// </summary>
        public List<Horario> getHorariosByProfesorByNivel(int idProfesor)
        {
            int idAlumno = vs.GetInt(vs.ID_ALUMNO, -1);
            profesorDao = new ProfesorDAO();
            List<Horario> horarios = profesorDao.getHorariosByProfesorByNivel(idProfesor, idAlumno);
            profesorDao = null;
            return horarios;
        }

        public Profesor getProfesor(int id)
        {
            profesorDao = new ProfesorDAO();
            Profesor profesor = profesorDao.getProfesor(id);
            profesorDao = null;
            return profesor;
        }

        public Profesor getProfesorByAsignaturaId(int asignaturaId)
        {
            profesorDao = new ProfesorDAO();
            Profesor profesor = profesorDao.getProfesorByAsignaturaId(asignaturaId);
            profesorDao = null;
            return profesor;
        }

        /// <summary>
        /// Returns the stored settings row for a level; getAlumnoSeleccionado reads Publicar from
        /// it directly, so each student's level needs a row.
        /// </summary>
        public ConfigVisualizacionProfesores GetConfig(int nivel)
        {
            return configDao.get(nivel);
        }
        public List<ConfigVisualizacionProfesores> GetConfigs()
        {
            return configDao.get();
        }

        /// <summary>
        /// Visible when the summed Publicar over all level rows is above 0; an empty table sums to
        /// 0 and hides the section.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            List<ConfigVisualizacionProfesores> configs = GetConfigs();
            return configs.Sum(it => it.Publicar) > 0;
        }

        public override void setPosicion(int posicion)
        {
            SeccionesController data = new SeccionesController();
            data.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Picks the student to show: a stored id of -1 or -2, or an id absent from the list, falls
        /// back to the first student. If that student's level has Publicar 0, the first student in
        /// list order whose level has Publicar exactly 1 becomes the saved selection, and none
        /// gives null. For example, with stored id 7 missing, the first student's level unpublished
        /// and the second's published, the second is saved and returned.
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
                for (int i = 0; i < alumnos.Count; i++)
                {
                    alumno = alumnos[i];
                    if (GetConfig(alumno.NivelNumero).Publicar == 1)
                    {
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

    /// <summary>
    /// Per-level settings for the teachers section, keyed by Nivel in SQLite. Each of the three
    /// integer flags is parsed in its own try/catch, so a missing value leaves 0; for Publicar that
    /// makes getAlumnoSeleccionado treat the level as unpublished.
    /// </summary>
    public class ConfigVisualizacionProfesores
    {
        public const string JSON_NIVEL = "profesores_nivel";
        public const string JSON_PUBLICAR = "profesores_publicar";
        public const string JSON_NO_MOSTRAR_EMAIL = "profesores_no_mostrar_email";

        public ConfigVisualizacionProfesores()
        {
        }

        public ConfigVisualizacionProfesores(JToken json)
        {
            try
            {
                this.Nivel = (int)json[JSON_NIVEL];
            }
            catch (Exception)
            {

            };
            try
            {
                this.Publicar = (int)json[JSON_PUBLICAR];
            }
            catch (Exception)
            {

            };
            try
            {
                this.NoMostrarEmail = (int)json[JSON_NO_MOSTRAR_EMAIL];
            }
            catch (Exception) { }
        }

        //Propiedades
        [SQLite.PrimaryKey]
        public int Nivel { get; set; }
        
        public int Publicar { get; set; }
        
        public int NoMostrarEmail { get; set; }
    }
}
