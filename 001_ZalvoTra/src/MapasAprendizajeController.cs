/*
 * Manages the learning-maps section. It downloads a student's subject and period filters and map
 * tree from the cloud API, replaces the local SQLite tables with the result, and serves the stored
 * rows back through thin DAO wrappers. Each network call first reads the current JWT from
 * TokenFenbetorAPIController, builds a new Connection3, records connectivity in the session, and
 * keeps the token returned by updateLocalToken for the server's newToken. Unless forced,
 * UpdateMapsFilter is throttled either by the section's sync configuration or by a 300-second
 * timer. It also sets publicarSeccion, which decides whether the filters are rewritten.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using ZalvoTra.DAL;

using Plugin.Connectivity;
using ZalvoTra.NL;

namespace ZalvoTra
{
    public class MapasAprendizajeController : ControladorSeccionBase
    {
        public const int ID_SECCION = 18;
        public const string CODIGO = "mapas";

        private Connection3 conn;

        private AsignaturaMPADao asignaturaMPADao;
        private MapaMPADao mapaDao;
        private MapaAprendizajeCloudDAO mapaAprendizajeCloudDAO;
        private PeriodoMPADao periodoMPADao;
        private TokenFenbetorAPIController tokenFenbetorAPIController;

        private VariablesSesionController vs;
        private string tokenHeader;

        /// <summary>
        /// Set from the "publicar" flag of the last parsed filter response.
        /// </summary>
        public bool publicarSeccion = false;

        /// <summary>
        /// Start of the default throttle window; it is set at construction and again after each
        /// filter response that is parsed to the end.
        /// </summary>
        private DateTime lastFilterSyncDefault;
        private int defaultSyncFrecuencySeconds = 300;

        public MapasAprendizajeController() : base()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;

            asignaturaMPADao = new AsignaturaMPADao();
            mapaDao = new MapaMPADao();
            periodoMPADao = new PeriodoMPADao();
            mapaAprendizajeCloudDAO = new MapaAprendizajeCloudDAO();
            tokenFenbetorAPIController = new TokenFenbetorAPIController();

             tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();

            vs = new VariablesSesionController();

            lastFilterSyncDefault = DateTime.Now;

        }
        
        /// <summary>
        /// Returns false when the call is skipped as not yet due, or when the response was
        /// processed. Returns true when offline, when the response or its keys are missing, when
        /// the server reports an error, or when parsing throws.
        /// </summary>
        public bool UpdateMapsFilter(string idAlumno, bool forceSync)
        {
            var prefix = "UpdateMapsFilter::";

            // forceSync bypasses both throttles. Otherwise, a section with its own sync
            // configuration syncs only when mustSync allows it; without one, calls made less than
            // defaultSyncFrecuencySeconds after lastFilterSyncDefault are skipped. Example: a
            // controller built at t=0 and called unforced at t=120 s returns false without a
            // request, since 120 < 300.
            if (!forceSync)
            {

            
            SeccionesController seccionesController = new SeccionesController();
            if ( seccionesController.sectionHaveSyncConfig(ID_SECCION, 0) )
            {
                if (!seccionesController.mustSync(ID_SECCION, 0))
                {
                        return false;
                }
            }
            else
            {
                if ((DateTime.Now - lastFilterSyncDefault).TotalSeconds < defaultSyncFrecuencySeconds)
                    return false;

            }
            }

            // The token is read again here so the request carries the latest stored JWT rather
            // than the one read in the constructor.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            conn = new Connection3(tokenHeader);

            if (CrossConnectivity.Current.IsConnected)
            {

                vs.PutInt(vs.HAS_INTERNET, 1);

                Dictionary<string, string> parametros = new Dictionary<string, string>
                {
                            { "idAlumno", idAlumno }
                };

                JObject response = conn.GetFromAPIFenbetorCloud(parametros, Connection3.mpa_obtenerFiltrosMapasAprendizaje);

                if (response == null)
                    return true;

                try
                {
                    // Both keys are needed before anything is written, and newToken is stored
                    // before the payload is examined.
                    if (!response.ContainsKey("respuesta") || !response.ContainsKey("newToken"))
                        return true;

                    var newToken = response["newToken"];
                    this.tokenHeader = this.tokenFenbetorAPIController.updateLocalToken(newToken, prefix);

                    var respuesta = (JObject)response.GetValue("respuesta");



                    // Processing continues only when "error" exists and is null or false. A
                    // missing "error" key or error: true leaves registro true and returns true. A
                    // value that cannot convert to bool throws, and the catch turns that into the
                    // final return true.
                    bool registro = true;

                    if (respuesta.ContainsKey("error"))
                    {
                        if (respuesta.GetValue("error").Type == JTokenType.Null)
                        {
                            registro = false;

                        }
                        else if ((bool)respuesta.GetValue("error") == false)
                        {
                            registro = false;

                        }
                    }

                    if (registro)
                        return true;

                    // All three keys must be present, even when publicar turns out to be false.
                    if ( !respuesta.ContainsKey("asignaturas") || !respuesta.ContainsKey("periodos") || !respuesta.ContainsKey("publicar") )
                        return true;

                    var asignaturas = (JArray)respuesta.GetValue("asignaturas");
                    var periodos = (JArray)respuesta.GetValue("periodos");

                    var publicar = respuesta.GetValue("publicar");
                    bool publicarSeccionAlumno = false;

                    // A null publicar counts as false.
                    if (publicar.Type != JTokenType.Null)

                        publicarSeccionAlumno = (bool)respuesta.GetValue("publicar");
                    

                 
                    setpublicarSeccionAlumno(publicarSeccionAlumno);

                    // When publishing is off, the stored subjects and periods are left as they
                    // are. When it is on, each table is emptied for every student before the new
                    // rows are inserted, tagged with idAlumno. An exception partway through keeps
                    // the rows inserted so far.
                    if (publicarSeccionAlumno)
                    {

                        if (asignaturas != null)
                        {
                            asignaturaMPADao.deleteAll();
                            foreach (JToken obj in asignaturas)
                            {
                                var asignaturaMPA = new AsignaturaMPA((JObject)obj);
                                asignaturaMPA.IdAlumno = idAlumno;
                                asignaturaMPADao.insert(asignaturaMPA);
                            }
                        }

                        if (periodos != null)
                        {
                            periodoMPADao.deleteAll();
                            foreach (JToken obj in periodos)
                            {
                                var periodoMPA = new PeriodoMPA((JObject)obj);
                                periodoMPA.IdAlumno = idAlumno;
                                periodoMPADao.insert(periodoMPA);
                            }
                        }

                    }

                    // The default timer restarts only on this path, so failed or errored requests
                    // can run again on the next call.
                    lastFilterSyncDefault = DateTime.Now;

                    return false;
                }
                catch (Exception)
                {

                }
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
            }

            return true;
        }


        /// <summary>
        /// Returns true only after at least one map was downloaded and stored. Returns false when
        /// offline, when the response or its keys are missing, when the mapas array is absent or
        /// empty, or when parsing throws.
        /// </summary>
        public bool GetMapasAprendizaje(string idAlumno, string idAsignatura, string idPeriodo)
        {
            const string prefix = "GetMapasAprendizaje";

            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            conn = new Connection3(tokenHeader);

            if (!CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return false;
            }
            vs.PutInt(vs.HAS_INTERNET, 1);

            Dictionary<string, string> parametros = new Dictionary<string, string>
                {
                { "idAlumno", idAlumno },
                { "idAsignatura", idAsignatura },
                { "idPeriodo", idPeriodo }
                };

            JObject response = conn.GetFromAPIFenbetorCloud(parametros, Connection3.mpa_obtenerMapasAprendizaje);

            if (response == null)
                return false;

            try
            {
                if (!response.ContainsKey("respuesta") || !response.ContainsKey("newToken"))
                    return false;

                var newToken = response["newToken"];
                this.tokenHeader = this.tokenFenbetorAPIController.updateLocalToken(newToken, prefix);

                var respuesta = (JObject)response.GetValue("respuesta");
            
                // The array is read under the key CODIGO, "mapas".
                var mapas = (JArray)respuesta.GetValue(CODIGO);

                // Checking for an empty list before deleteAll keeps the previously stored maps
                // when the server returns none.
                if (mapas == null || mapas.Count == 0)
                    return false;

                // Removes the maps of all students, not only those of idAlumno.
                mapaDao.deleteAll();

                // The tree is flattened into rows three levels deep: each map, its "aprendizajes",
                // and their "aprendizajes"; the hierarchy survives only through each row's Padre.
                // InsertOrReplace keeps one row per Id, so a repeated Id overwrites the earlier
                // row.
                foreach (JToken obj in mapas)
                {
                    var jObject = (JObject)obj;
                    var mapaMPA = new MapaMPA(jObject);
                    mapaMPA.IdAlumno = idAlumno;
                    mapaDao.insert(mapaMPA);

                    if (jObject.GetValue("aprendizajes") != null)
                    {

                        foreach (JObject obj2 in jObject.GetValue("aprendizajes"))
                        {
                            var mapaMPA2 = new MapaMPA(obj2);
                            mapaMPA2.IdAlumno = idAlumno;
                            mapaDao.insert(mapaMPA2);

                            if (obj2.GetValue("aprendizajes") != null)
                            { 
                                foreach (JToken obj3 in obj2.GetValue("aprendizajes"))
                                {
                                    var mapaMPA3 = new MapaMPA((JObject)obj3);
                                    mapaMPA3.IdAlumno = idAlumno;
                                    mapaDao.insert(mapaMPA3);
                                }
                           
                            }

                            
                        }
                    }

                }
                return true;
            }
            catch (Exception)
            {

            }
            return false;

        }

        /// <summary>
        /// Uses the same selection rule as ActEscolarController.GetAlumnoSeleccionado. Stored ids
        /// -1 (the default) and -2 pick the first student, an id not in the list also falls back to
        /// the first, and an empty list gives null.
        /// </summary>
        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
                        // recuperar id del alumno seleccionado
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);

            Alumno alumnoSeleccionado;

            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {

                alumnoSeleccionado = alumnos.Find(x => true);

            }
            else
            {
                alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.Find(x => true);
            }
            return alumnoSeleccionado;
        }

        /// <summary>
        /// Returns true whenever the list is non-empty and false for an empty list. When the stored
        /// id is neither -1 nor -2 and matches a student, that id is written back to the session.
        /// </summary>
        public bool reloadAlumnos(List<Alumno> alumnos)
        {
            MenuController menuController = new MenuController();
            

            // recuperar id del alumno seleccionado

            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);

            Alumno alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);

            
            if (alumnos != null && alumnos.Count > 0 )
            {
                if (idAlumnoSeleccionado != -1 && idAlumnoSeleccionado != -2)
                {
                    alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);




                    alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);

                    for (int j = 0; j < alumnos.Count; j++)
                    {
                        // If the stored id matches no student, alumnoSeleccionado is null and the
                        // stored id is left as it is.
                        if (alumnoSeleccionado != null)
                            vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                    }
                }
                return true;
            }

            return false;

        }

        /// Asignaturas

        public AsignaturaMPA GetAsignatura(int id)
        {
            return asignaturaMPADao.GetAsignatura(id);
        }

        public List<AsignaturaMPA> GetAsignaturas(string idAlumno)
        {
            return asignaturaMPADao.GetAsignaturas(idAlumno);
        }

        /// Periodos

        public PeriodoMPA GetPeriodo(int numero)
        {
            // Looks up by Numero alone, across all students, and returns null when no period
            // matches.
            return periodoMPADao.GetPeriodo(numero);
        }

        public List<PeriodoMPA> GetPeriodos(string idAlumno)
        {
            return periodoMPADao.GetPeriodos(idAlumno);
        }

        // Mapas 

        public MapaMPA GetMapa(string idAlumno, int id)
        {
            // Throws when no map with this id is stored for the student, because the DAO uses
            // Single.
            return mapaDao.GetMapa(idAlumno, id);
        }

        public List<MapaMPA> GetMapas(string idAlumno, int padre)
        {
            // Pass a node's Id as padre to get its children ordered by Orden.
            return mapaDao.GetMapaByPadre(idAlumno, padre);
        }

        public void DeleteMapas()
        {
             mapaDao.deleteAll();
        }


        public MapaAprendizajeCloudConfiguracion getobtenerConfigMapaAprendizajeCloud()
        {
            return mapaAprendizajeCloudDAO.obtenerConfigActEscolarCloud();
        }

        /// <summary>
        /// Unlike ActEscolarController, there is no try block and no version check, so an exception
        /// while loading the configuration reaches the caller.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            
            bool mostrarSeccion = true;


 
            if (getobtenerConfigMapaAprendizajeCloud().habilitado)
            {
                mostrarSeccion = true;
            }
            else
            {
                mostrarSeccion = false;
            }

            return mostrarSeccion;
        }

        public override void setPosicion(int posicion)
        {
            SeccionesController sc = new SeccionesController();
            sc.updatePosicion(ID_SECCION, posicion);
        }

        public ConfigVisualizacionMapasDeAprendizaje GetConfig(string idAlumno)
        {
            var confDao = new ConfigMapasAprendizajeDAO();
            return confDao.get(idAlumno);
        }
        



        public void setpublicarSeccionAlumno(bool respuestaServicio)
        {
            this.publicarSeccion = respuestaServicio;

        }

        public bool getpublicarSeccionAlumno()
        {
            return this.publicarSeccion;
        }
    }
}
