/*
 * Syncs the agenda section with a web API and reads it back from local SQLite storage. Each update
 * method checks connectivity and records it in session variables. It then builds a JSON body from
 * the logged-in user, posts it with a generic token and, when the returned status allows
 * processing, stamps the section's last update and writes events, display configs or calendars
 * through AgendaDao. The read methods create a fresh AgendaDao for each call. Per-grade display
 * configs decide both whether the section is shown and which student is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Autofac;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using ZalvoTra.AL;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Humanizer;


namespace ZalvoTra
{
    public class AgendaController : ControladorSeccionBase
    {
        /// <summary>
        /// Used as IdSeccion and as the key passed to setLastUpdate and updatePosicion.
        /// </summary>
        public const int ID_SECCION = 10;
        public const String CODIGO = "agenda";

        AgendaDao agendaDao;

        /// <summary>
        /// Session variable store holding the HAS_INTERNET flag and the chosen agenda student id.
        /// </summary>
        VariablesSesionController vs;
        IUtils utils;

        /// <summary>
        /// Captured once in the constructor, so a session change after construction is not seen by
        /// this instance.
        /// </summary>
        Usuario user;

        /// <summary>
        /// One HTTP helper per controller, shared by all three update methods.
        /// </summary>
        ZalvoTra.NL.Connection2 conn = new Connection2();

        public AgendaController()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;

            vs = new VariablesSesionController();
            user = LoginController.Instance.getSession();

            // IUtils is only needed later for token creation; the lifetime scope ends as soon as
            // it has been resolved.
            using (var lifetimeScope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = lifetimeScope.Resolve<IUtils>();
            }
        }

        /// <summary>
        /// Replaces the locally stored agenda events with the server's list and upserts display
        /// configs. It returns the shared error Accion when offline, when the response is null or
        /// has no estado, or when contenido is not an object. Otherwise it returns whatever
        /// ProcesarEstado made of estado, whether or not that allowed processing.
        /// </summary>
        public ManejadorDeErrores.Accion updateAgenda()
        {
            // A single instance is returned by every early exit in this method.
            ManejadorDeErrores.Accion error = new ManejadorDeErrores.Accion(16, true, "");
            // The flag is written before any request, so it reflects connectivity even when the
            // call fails later.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return error;
            }
            vs.PutInt(vs.HAS_INTERNET, 1);

            string rol = user.Rol;
            int colegioId = user.IdIntranetColegio;
            int tipo = user.Tipo;
            int idpersona = user.GetIdPersona();

            //Llamada webservice
            JObject json = new JObject();
            json["rol"] = rol;
            json["idintranet"] = colegioId;
            json["tipo"] = tipo;
            json["idpersona"] = idpersona;



            string pais = user.CodigoPais;
            // The token is built from the role, the country code and the person id as text.
            JArray token = utils.getGenericToken(rol, pais, idpersona.ToString());
            JObject contenido = conn.PostToAPI(json, Connection2.agenda_url, true, token);
            if (contenido == null)
            {
                return error;
            }
            if (!contenido.ContainsKey("estado"))
            {
                return error;
            }
            JObject jsonStatus = (JObject)contenido.GetValue("estado");
            ManejadorDeErrores.Accion estado = ManejadorDeErrores.Instance.ProcesarEstado(jsonStatus);
            if (estado.Procesar)
            {
                // The as-cast yields null both when contenido is missing and when it is not an
                // object, so either case returns the error.
                JObject result = contenido.GetValue("contenido") as JObject;
                if (result == null)
                {
                    return error;
                }


                //Update novedades
                SeccionesController seccionesController = new SeccionesController();
                // The last-update stamp is written before the data, so it is set even if the
                // parsing below fails.
                seccionesController.setLastUpdate(IdSeccion, DateTime.Now.ToString(), 0);

                //insertar eventos y configuraciones en BD
                agendaDao = new AgendaDao();
                // All events are cleared before the response is parsed; if datos is missing or is
                // not an array, the outer catch leaves the table empty.
                agendaDao.deleteAll();

                try
                {
                    JArray datosEventos = (JArray)result.SelectToken("datos");
                    // Each entry groups one student's events under idalumno.
                    foreach (JObject item in datosEventos)
                    {
                        // A failure inside one student's entry stops that student's remaining
                        // events. Examples are a missing idalumno, or a repeated student-event
                        // pair hitting Insert's primary key. Events already inserted stay, and the
                        // next student is still processed.
                        try
                        {
                            int idAlumno = (int)item.SelectToken("idalumno");
                            JArray itemEvento = (JArray)item.SelectToken("eventos");
                            foreach (JObject itemObject in itemEvento)
                            {
                                EventoAgenda eventoAgenda = new EventoAgenda(itemObject, idAlumno);
                                agendaDao.insertEvento(eventoAgenda);
                            }
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                }

                // Configs go through InsertOrReplace and the config table is not cleared first, so
                // stored rows absent from this response remain.
                JArray configVisualizacion = (JArray)result.SelectToken("config");
                foreach (JObject item in configVisualizacion)
                {
                    ConfigVisualizacionAgenda configVisualizacionAgenda = new ConfigVisualizacionAgenda(item);
                    agendaDao.insertConfig(configVisualizacionAgenda);
                }

                //Actualizar Secciones (Si existe “Secciones”, actualizar secciones de tabla en BD)
                JToken sections = result.SelectToken("secciones");
                // Both an absent token and an explicit JSON null are skipped.
                if (sections != null && sections.Type != JTokenType.Null)
                {
                    new SeccionesController().update(sections, false);
                }
            }
            return estado;
        }


        /// <summary>
        /// Reads only the locally stored calendars, ordered by student id, with no network call.
        /// </summary>
        public List<Calendario> getCalendarios()
        {
            agendaDao = new AgendaDao();
            List<Calendario> result = agendaDao.get();
            agendaDao = null;
            return result;
        }

        /// <summary>
        /// Sends a calendar registration for one student and device and stores the calendars the
        /// server returns. Status handling matches updateAgenda, except that a missing estado key
        /// reaches ProcesarEstado as null.
        /// </summary>
        public ManejadorDeErrores.Accion updateCalendarios(String idcalendario, int idalumno, String idDisp)
        {
            if (CrossConnectivity.Current.IsConnected == false)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return new ManejadorDeErrores.Accion(16, true, "");
            }
            vs.PutInt(vs.HAS_INTERNET, 1);

            string rol = user.Rol;
            int colegioId = user.IdIntranetColegio;
            int tipo = user.Tipo;
            int idpersona = user.GetIdPersona();

            //Llamada webservice
            JObject json = new JObject();
            JObject jsondata = new JObject();
            // The body carries the calendar id, student, family relation id, role, school and
            // device id. Unlike updateAgenda, it sends idcolegio rather than idintranet, and no
            // tipo or idpersona.
            json["idcalendario"] = idcalendario;
            json["idalumno"] = idalumno;
            json["idrelfam"] = user.IdRelFamiliar;
            json["rol"] = rol;
            json["idcolegio"] = colegioId;
            json["idDisp"] = idDisp;

            string pais = user.CodigoPais;
            JArray token = utils.getGenericToken(rol, pais, idpersona.ToString());

            JObject contenido = conn.PostToAPI(json, Connection2.insertar_calendario_url, true, token);
            if (contenido == null)
            {
                return new ManejadorDeErrores.Accion(16, true, "");
            }
            JObject jsonStatus = (JObject)contenido.GetValue("estado");
            ManejadorDeErrores.Accion estado = ManejadorDeErrores.Instance.ProcesarEstado(jsonStatus);
            if (estado.Procesar)
            {
                JObject result = (JObject)contenido.GetValue("contenido");
                if (result == null)
                {
                    return new ManejadorDeErrores.Accion(16, true, "");
                }

                //Update novedades
                new SeccionesController().setLastUpdate(IdSeccion, DateTime.Now.ToString(), 0);
                // Calendars are written with InsertOrReplace and the table is not cleared, so
                // stored calendars absent from the response stay.
                AgendaDao agendaDao = new AgendaDao();

                try
                {
                    JArray datosCalendario = (JArray)result.SelectToken("datos");
                    foreach (JObject item in datosCalendario)
                    {
                        try
                        {
                            var token2 = datosCalendario[0];
                            var jArrayData = (JArray)item.SelectToken("datos");
                            // Fields set by the constructor are then reassigned from the same
                            // item. Any cast that fails, such as a missing idalumno or created_at,
                            // drops only this calendar.
                            Calendario calendario = new Calendario(item);
                            calendario.idalumno = (int)item["idalumno"];
                            calendario.idrelfam = (int)item["idrelfam"];
                            calendario.idcolegio = (int)item["idcolegio"];
                            calendario.rol = (String)item["rol"];
                            calendario.idcalendario = (String)item["idcalendario"];
                            calendario.created_at = ((DateTime)item["created_at"]);
                            agendaDao.insertCalendario(calendario);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                }



                //Actualizar Secciones (Si existe “Secciones”, actualizar secciones de tabla en BD)
                JToken sections = result.SelectToken("secciones");
                // Unlike updateAgenda, a JSON null secciones is passed on to update.
                if (sections != null)
                {
                    new SeccionesController().update(sections, false);
                }
            }
            return estado;
        }

        /// <summary>
        /// Fetches the server's calendars for one student and family relation and saves them
        /// locally. Parsing and storage are the same as in updateCalendarios; only the endpoint and
        /// body differ.
        /// </summary>
        public ManejadorDeErrores.Accion obtieneCalendarios(int idalumno)
        {
            if (CrossConnectivity.Current.IsConnected == false)
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return new ManejadorDeErrores.Accion(16, true, "");
            }
            vs.PutInt(vs.HAS_INTERNET, 1);

            string rol = user.Rol;
            int colegioId = user.IdIntranetColegio;
            int tipo = user.Tipo;
            int idpersona = user.GetIdPersona();

            //Llamada webservice
            JObject json = new JObject();
            JObject jsondata = new JObject();
            // Only the student, family relation and school are sent; the role, country and person
            // id go into the token instead.
            json["idalumno"] = idalumno;
            json["idrelfam"] = user.IdRelFamiliar;
            json["idcolegio"] = colegioId;

            string pais = user.CodigoPais;
            JArray token = utils.getGenericToken(rol, pais, idpersona.ToString());

            JObject contenido = conn.PostToAPI(json, Connection2.buscar_calendario_url, true, token);
            if (contenido == null)
            {
                return new ManejadorDeErrores.Accion(16, true, "");
            }
            JObject jsonStatus = (JObject)contenido.GetValue("estado");
            ManejadorDeErrores.Accion estado = ManejadorDeErrores.Instance.ProcesarEstado(jsonStatus);
            if (estado.Procesar)
            {
                JObject result = (JObject)contenido.GetValue("contenido");
                if (result == null)
                {
                    return new ManejadorDeErrores.Accion(16, true, "");
                }

                //Update novedades
                new SeccionesController().setLastUpdate(IdSeccion, DateTime.Now.ToString(), 0);
                AgendaDao agendaDao = new AgendaDao();

                try
                {
                    JArray datosCalendario = (JArray)result.SelectToken("datos");
                    foreach (JObject item in datosCalendario)
                    {
                        try
                        {
                            var token2 = datosCalendario[0];
                            var jArrayData = (JArray)item.SelectToken("datos");
                            Calendario calendario = new Calendario(item);
                            calendario.idalumno = (int)item["idalumno"];
                            calendario.idrelfam = (int)item["idrelfam"];
                            calendario.idcolegio = (int)item["idcolegio"];
                            calendario.rol = (String)item["rol"];
                            calendario.idcalendario = (String)item["idcalendario"];
                            calendario.created_at = ((DateTime)item["created_at"]);
                            agendaDao.insertCalendario(calendario);
                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                }



                //Actualizar Secciones (Si existe “Secciones”, actualizar secciones de tabla en BD)
                JToken sections = result.SelectToken("secciones");
                // Any secciones token present, including a JSON null, refreshes the stored section
                // list.
                if (sections != null)
                {
                    new SeccionesController().update(sections, false);
                }
            }
            return estado;
        }




        /// <summary>
        /// Writes the given event back with InsertOrReplace, keyed by IdAlumnoIdEvento, and returns
        /// the DAO's row count.
        /// </summary>
        public int setSeleccionarEvento(EventoAgenda eventoAgenda)
        {
            agendaDao = new AgendaDao();
            int result = agendaDao.setSeleccionarEvento(eventoAgenda);
            agendaDao = null;
            return result;
        }

        /// <summary>
        /// Returns one student's events, newest date first, which is the order
        /// CalcularPosicionDelProximoEvento relies on.
        /// </summary>
        public List<EventoAgenda> getEventos(int idAlumno)
        {
            agendaDao = new AgendaDao();
            List<EventoAgenda> result = agendaDao.getEventos(idAlumno);
            agendaDao = null;
            return result;
        }

        /// <summary>
        /// Returns only events of students whose grade config has Publicar set to 1; the result is
        /// null if the query fails.
        /// </summary>
        public List<EventoAgenda> getEventos()
        {
            agendaDao = new AgendaDao();
            List<EventoAgenda> result = agendaDao.getEventos();
            agendaDao = null;
            return result;
        }


        /// <summary>
        /// Returns the first event with this id, whichever student it belongs to, or null when
        /// there is none.
        /// </summary>
        public EventoAgenda getEvento(int idEvento)
        {
            agendaDao = new AgendaDao();
            EventoAgenda result = agendaDao.getEvento(idEvento);
            agendaDao = null;
            return result;
        }

        /// <summary>
        /// Selects the row for one student, since the same event id can be stored once per student.
        /// </summary>
        public EventoAgenda getEvento(int idEvento, int idAlumno)
        {
            agendaDao = new AgendaDao();
            EventoAgenda result = agendaDao.getEvento(idEvento, idAlumno);
            agendaDao = null;
            return result;
        }


        /// <summary>
        /// Returns null when no config is stored for that grade.
        /// </summary>
        public ConfigVisualizacionAgenda getConfig(int nivel)
        {
            agendaDao = new AgendaDao();
            ConfigVisualizacionAgenda config = agendaDao.getConfig(nivel);
            agendaDao = null;
            return config;
        }

        public List<ConfigVisualizacionAgenda> getConfigs()
        {
            agendaDao = new AgendaDao();
            List<ConfigVisualizacionAgenda> configs = agendaDao.getConfigs();
            agendaDao = null;
            return configs;
        }

        /// <summary>
        /// The section is shown when the sum of Publicar over all grade configs is above zero.
        /// Example: values 0, 1 and 0 sum to 1, so it is shown. With no configs stored the sum is 0
        /// and the section is hidden.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            int sum = getConfigs().Sum(it => it.Publicar);
            return sum > 0;
        }
        /// <summary>
        /// Stores the section's order through SeccionesController under ID_SECCION.
        /// </summary>
        public override void setPosicion(int posicion)
        {
            SeccionesController seccionesController = new SeccionesController();
            seccionesController.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Returns the stored agenda student when it is still in the list and published. Otherwise
        /// it returns the first published student and stores that choice. It returns null when no
        /// student qualifies.
        /// </summary>
        public Alumno getAlumnoSeleccionado(List<Alumno> alumnos)
        {
            int idAlumnoSeleccionado = vs.GetInt(vs.AGENDA_ID_ALUMNO, -1);
            // The id -1 is the default when nothing is stored. If no student matches, Find returns
            // null and the first published student is picked below.
            var alumno = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
            // A student with id -2 is returned without any config check.
            if (alumno != null && alumno.Id == -2)
            {
                return alumno;
            }
            // getConfig returns null for a grade with no stored config, which counts as published,
            // as on the agenda screen.
            if (alumno == null || getConfig(alumno.NivelNumero)?.Publicar == 0)
            {
                // In this loop a grade with no stored config is not chosen, because null == 1 is
                // false, unlike the check above.
                for (int i = 0; i < alumnos.Count; i++)
                {
                    alumno = alumnos[i];
                    if (getConfig(alumno.NivelNumero)?.Publicar == 1)
                    {
                        // Persisting the choice lets the next call find this student directly.
                        vs.PutInt(vs.AGENDA_ID_ALUMNO, alumno.Id);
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

        /// <summary>
        /// Expects events sorted newest first, as getEventos(int) returns them. It gives the index
        /// of the first event at or before now, where past events begin. Example: events dated next
        /// week, tomorrow and yesterday give 2. An empty list, or one with only future events,
        /// gives 0.
        /// </summary>
        public int CalcularPosicionDelProximoEvento(List<EventoAgenda> eventos)
        {
            for (int i = 0; i < eventos.Count; i++)
            {
                if (eventos[i].Fecha <= DateTime.Now)
                {
                    return i;
                }
            }
            return 0;
        }
    }
}
