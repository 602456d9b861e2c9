/*
 * Downloads a student's or family's health data from the salud web service, stores it locally
 * through SaludDao and serves it to the health section's screens, filtered by per-level visibility
 * settings. updateData is the only path here that fills storage: it posts the session's role,
 * school and person, and replaces the stored nurse visits and medical checks with the received
 * ones. It also saves the visibility settings and passes any section data on to
 * SeccionesController. GetAlumnoSeleccionado picks a student whose level is published and
 * remembers it in session variables. The reload methods refill a caller's list only when that
 * level's settings allow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoTra.NL;
using Plugin.Connectivity;
using Newtonsoft.Json.Linq;
using SQLite;
using ZalvoTra.AL;
using Autofac;
using System.Globalization;

namespace ZalvoTra
{
	public class SaludController : ControladorSeccionBase
	{

		public const  int ID_SECCION = 11;
		public const string CODIGO = "salud";
		public const int MENU_ACTUALES = 0;
		public const int MENU_PASADAS = 1;
	    SaludDao saludDao;
	    VariablesSesionController vs;
        private IUtils utils;
        private Usuario user;
        Connection2 conn = new Connection2();

		/// <summary>
		/// The session user is read once here, so this instance keeps using it even if the session
		/// changes later. IUtils is resolved from a lifetime scope that is disposed as soon as the
		/// block ends.
		/// </summary>
		public SaludController() 
		{
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;
            vs = new VariablesSesionController();
            saludDao = new SaludDao();
            user = LoginController.Instance.getSession();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>();
            }
		}

		/// <summary>
		/// Actualiza los datos de salud (visitas a enfermeria) y la configuración de visibilidad de la sección de salud.
		/// </summary>
		/// <returns>The data.</returns>
        public ManejadorDeErrores.Accion updateData()
		{
			if (CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt (vs.HAS_INTERNET, 1);

                // Obtengo parámetro local según sesión
                String rol = user.Rol;

                int idIntranet = user.IdIntranetColegio;
                int tipo = user.Tipo;
                // A family user (Tipo 1) is identified by IdRelFamiliar, any other type by
                // IdAlumno. For example, Tipo 1 with IdRelFamiliar 55 sends idpersona 55, and the
                // same id goes into the token request.
                int idpersona = (tipo == 1) ? user.IdRelFamiliar : user.IdAlumno;
              
                // Obtengo parámetro local según sesión
                JObject post = new JObject()
                    {
                        {"rol"      , rol},
                        {"idintranet" , idIntranet},
                        {"tipo"     , tipo},
                        {"idpersona", idpersona}
                    };

                // Obtengo token para validar acceso a web service "salud"
                String codigoPais = user.CodigoPais;
                JArray gToken = utils.getGenericToken(rol, codigoPais, idpersona.ToString());

                // invoco al metodo del servicio que obtiene datos de Salud
                JObject res = conn.PostToAPI(post, Connection2.salud_url, true, gToken);
                
                // This fallback (code 2, connection error message) is returned when the response
                // is null, lacks estado, or lacks a usable contenido.
                ManejadorDeErrores.Accion ret = new ManejadorDeErrores.Accion(2, true, "msj_error_conectar_server");

                if (res == null)
                {
                    return ret;
                }

				if (!res.ContainsKey ("estado"))
				{
					return ret;
				}

                // obtenemos el estado de la respuesta del web service
                JObject estado = (JObject)res.GetValue("estado");

				// When this action says not to process, it is returned as is and no stored data is
				// touched.
				ManejadorDeErrores.Accion accion = ManejadorDeErrores.Instance.ProcesarEstado(estado);

				if (accion.Procesar) 
				{
					if (!res.ContainsKey ("contenido"))
					{
						return ret;
					}

                    JToken contenidoToken = res.GetValue("contenido");
                    if (contenidoToken == null || contenidoToken.Type == JTokenType.Null)
					{
                        return ret;
					}
                    JObject contenido = (JObject)contenidoToken;

                    // The last-update time is recorded before any content is parsed, so it is set
                    // even if the parsing below fails.
                    new SeccionesController().setLastUpdate(SaludController.ID_SECCION, System.DateTime.Now.ToString(), 0);

					try
					{
                        // SelectToken with false gives null for an absent key, and the foreach
                        // then throws. The outer catch ends the update at that point, skipping
                        // checks, settings and sections, while the visits have already been
                        // deleted.
                        JArray visitas = (JArray)contenido.SelectToken("visitasenfermeria", false);

						saludDao.DeleteAllVisitas ();

						foreach (JObject visita in visitas)
						{
                            // A malformed visit is dropped on its own, so the remaining visits are
                            // still stored.
                            try { 
                                VisitaEnfermeria v = new VisitaEnfermeria(visita);
                                saludDao.InsertVisita (v);
                            }
                            catch (Exception ex) { }
						}

                        JArray controles = (JArray)contenido.SelectToken("controles", false);

                        saludDao.DeleteAllControles();

                        foreach (JObject control in controles)
                        {
                            try
                            {
                                ControlMedico c = new ControlMedico(control);
                                saludDao.InsertControl(c);
                            }
                            catch (Exception ex) { }
                        }

						//Guardando configuraciones de salud
						JArray configs = (JArray)contenido.SelectToken ("config", false);

						// Settings are saved without clearing the table first and without a
						// per-item catch, so one failing entry stops the remaining settings and
						// the section update.
						foreach (JObject config in configs)
						{
							ConfigVisualizacionSalud configuracion = new ConfigVisualizacionSalud(config);
							saludDao.InsertConfig (configuracion);
						}

						JToken seccionesJson = contenido.SelectToken("secciones");
						//Guardando configuraciones de seccion
						if (seccionesJson != null)
						{
							SeccionesController scont = new SeccionesController ();
							scont.update (seccionesJson, false);
						}
					}
					catch (Exception e) { }
				}

				// This is returned even if the storage step failed, because errors there are
				// swallowed.
				return accion;
			}

			vs.PutInt (vs.HAS_INTERNET, 0);
            // Without a connection no request is made; code 16 with an empty message is returned
            // and stored data stays as it was.
            ManejadorDeErrores.Accion accionNoData = new ManejadorDeErrores.Accion(16, true, "");
            return accionNoData;
		}

		public ConfigVisualizacionSalud GetConfig(int nivel)
		{
			return saludDao.GetConfig (nivel);
		}

        public List<ConfigVisualizacionSalud> GetConfigs()
		{
			return saludDao.GetConfigs ();
		}

		public List<VisitaEnfermeria> getVisitasActuales(int idAlumno, DateTime inicioPeriodo, DateTime finPeriodo)
		{
            return saludDao.GetVisitas(idAlumno, inicioPeriodo, finPeriodo);
		}

		public List<VisitaEnfermeria> getVisitasPasadas(int idAlumno, DateTime inicioPeriodoActual)
		{
            return saludDao.GetVisitasPasadas(idAlumno, inicioPeriodoActual);
		}

        public VisitaEnfermeria getVisita(int idVisita)
        {
            return saludDao.GetVisitas(idVisita);
        }

        public List<ControlMedico> getControles(int idAlumno)
        {
            return saludDao.GetControles(idAlumno);
        }

        public ControlMedico getControl(int idControl)
        {
            return saludDao.GetControl(idControl);
        }

		public override bool mostrarSeccion(bool isEFFM)
		{
			// The section is shown when the summed Publicar values of all stored settings are
			// above zero. With no settings the sum is 0 and the section is hidden; isEFFM is not
			// used.
			return (from it in GetConfigs() select it.Publicar).Sum() > 0;
		}

		public override void setPosicion(int posicion)
		{
			SeccionesController sc = new SeccionesController ();
			sc.updatePosicion (SaludController.ID_SECCION, posicion);
		}

        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);

            Alumno alumnoSeleccionado;

            // The stored id -1 or -2 means there is no specific student, so the first one is used.
            // An empty list gives null, and null is returned.
            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                alumnoSeleccionado = alumnos.FirstOrDefault();
            }
            else
            {
                // A stored id that matches no student falls back to the first one. For example,
                // stored id 7 with students 3 and 4 gives student 3.
                alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.FirstOrDefault();
            }

            if (alumnoSeleccionado == null)
            {
                return null;
            }

            // Throws if the selected student's grade has no stored config.
            ConfigVisualizacionSalud configuracionSaludAlSeleccionado = GetConfig(alumnoSeleccionado.NivelNumero);

            // If the chosen student's level is unpublished, the list is scanned from the start for
            // the first student whose level has Publicar 1. That student is saved as the new
            // selection; if none qualifies, null is returned. A Publicar value other than 0
            // returns the chosen student directly.
            if (configuracionSaludAlSeleccionado.Publicar == 0)
            {
                for (int i = 0; i < alumnos.Count; ++i)
                {
                    alumnoSeleccionado = alumnos[i];
                    configuracionSaludAlSeleccionado = GetConfig(alumnoSeleccionado.NivelNumero);
                    if (configuracionSaludAlSeleccionado.Publicar == 1)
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

            return null;
        }

        public List<VisitaEnfermeria> reloadVisitasList(List<VisitaEnfermeria> visitasList, Alumno alumnoSeleccionado, bool actual)
        {
            // The caller's list is cleared and refilled in place, and the same instance is
            // returned.
            visitasList.Clear();

            ConfigVisualizacionSalud config = this.GetConfig(alumnoSeleccionado.NivelNumero);

            List<Periodo> periodos = new MenuController().getPeriodos(alumnoSeleccionado.NivelNumero);

            if (config.Publicar == 1 && config.Visitas == 1 && periodos != null && periodos.Count > 0)
            {
                // Dates are parsed with en-US rules. The range runs from the first period's start
                // to the last period's end.
                DateTime inicioPeriodoActual = Convert.ToDateTime(periodos[0].FechaInicio, new CultureInfo("en-US"));
                DateTime finPeriodo2 = Convert.ToDateTime(periodos[periodos.Count - 1].FechaTermino, new CultureInfo("en-US"));

                if (actual)
                {
                    visitasList.AddRange(this.getVisitasActuales(alumnoSeleccionado.Id, inicioPeriodoActual, finPeriodo2));
                }
                else
                {
                    // Past mode passes only the first period's start as the boundary.
                    visitasList.AddRange(this.getVisitasPasadas(alumnoSeleccionado.Id, inicioPeriodoActual));
                }
            }

            return visitasList;
        }

        public List<ControlMedico> reloadControlesList(List<ControlMedico> controlesList, Alumno alumnoSeleccionado)
        {
            controlesList.Clear();

            ConfigVisualizacionSalud config = this.GetConfig(alumnoSeleccionado.NivelNumero);

            // Checks are added only when the level is published and its Controles flag is 1;
            // otherwise the cleared list comes back empty.
            if (config.Publicar == 1 && config.Controles == 1)
            {
                controlesList.AddRange(this.getControles(alumnoSeleccionado.Id));
            }

            return controlesList;
        }
	}
}
