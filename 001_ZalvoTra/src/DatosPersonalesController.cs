/*
 * getPersonalData first flushes pending changes through sendAllDataPending, then posts to the
 * download url. When the answer is accepted, guardarDatos empties each local list and refills it
 * from the matching array of contenido. updatePersonalData posts edits at once when online;
 * offline, or with no answer, it stores them locally: fields with newValue set, and list items
 * flagged isNewLocalData with negative local ids. Every request goes through enviar, which adds
 * the session fields and token, and esExitosa decides whether an answer counts as accepted.
 * ActualizacionPendiente is recomputed from the DAOs after each of these steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autofac;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;

namespace ZalvoTra
{
	/// <summary>
	/// Personal-data section (21): downloads the fields, catalogues and health lists of the pupils
	/// and, for a guardian's session, of the guardian too; sends updates, confirmation and comments.
	/// Updates made offline stay in the DAOs as pending and go out with sendAllDataPending.
	/// </summary>
	public class DatosPersonalesController : ControladorSeccionBase
	{
		public const int ID_SECCION = 21;
		public const string CODIGO = "datos_personales";

		// Grupos de campos (CampoDP.IdGrupo); salud es el 4 fijado en CampoDPDAO
		public const int GRUPO_ALUMNO = 1;
		/// <summary>
		/// obtenerCampos chooses between GRUPO_ALUMNO and GRUPO_RELFAM from its esAlumno flag;
		/// health fields come through obtenerCamposSalud instead.
		/// </summary>
		public const int GRUPO_RELFAM = 3;
		public const int GRUPO_SALUD = 4;

		/// <summary>
		/// One DAO per local table; guardarDatos empties and refills all of them except configDao,
		/// which only receives inserts.
		/// </summary>
		private CampoDPDAO campoDao;
		private CatalogoDPDAO catalogoDao;
		private TratamientoDPDAO tratamientoDao;
		private VacunaDPDAO vacunaDao;
		private AlergiasDPDAO alergiasDao;
		private ContactoEmergenciaDPDAO contactoDao;
		private EnfermedadesDPDAO enfermedadesDao;
		private ConfigDatosPersonalesDAO configDao;

		private VariablesSesionController vs;
		private IUtils utils;
		/// <summary>
		/// Taken once in the constructor. When it is null, enviar returns null, so every request
		/// behaves as if the server gave no answer, and personas adds no guardian.
		/// </summary>
		private Usuario user;
		private Connection2 conn = new Connection2();

		/// <summary>
		/// Built on the first read of personas and kept for the life of this controller.
		/// </summary>
		private List<Alumno> _personas;
		private Alumno _personaSeleccionada;

		public DatosPersonalesController()
		{
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;
			vs = new VariablesSesionController();
			campoDao = new CampoDPDAO();
			catalogoDao = new CatalogoDPDAO();
			tratamientoDao = new TratamientoDPDAO();
			vacunaDao = new VacunaDPDAO();
			alergiasDao = new AlergiasDPDAO();
			contactoDao = new ContactoEmergenciaDPDAO();
			enfermedadesDao = new EnfermedadesDPDAO();
			configDao = new ConfigDatosPersonalesDAO();

			user = LoginController.Instance.getSession();
			// IUtils is resolved inside a short lifetime scope, and the instance is kept after the
			// scope ends; enviar uses it for the request token.
			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				utils = scope.Resolve<IUtils>();
			}
		}

		/// <summary>
		/// The pupils stored by the menu and, when the session is a guardian's, the guardian as an
		/// Alumno with isRelFam set, last.
		/// </summary>
		public List<Alumno> personas
		{
			get
			{
				if (_personas == null)
				{
					_personas = new AlumnoDAO().get();
					RelFam relFam = new RelFamDAO().get();
					// The guardian is appended only for a guardian's session that has a stored
					// RelFam. Its Id comes from RelFam and may equal a pupil's Id, which is why
					// personaSeleccionada also checks isRelFam.
					if (user != null && user.IsRelFam() && relFam != null)
					{
						_personas.Add(new Alumno
						{
							Id = relFam.Id,
							Nombres = relFam.Nombres,
							NombreCompleto = relFam.NombreCompleto,
							Email = relFam.Email,
							Celular = relFam.Celular,
							Curso = "",
							CursoReal = "",
							isRelFam = true
						});
					}
				}
				return _personas;
			}
		}

		/// <summary>
		/// Starts on the pupil selected in the session, or on the first person.
		/// </summary>
		public Alumno personaSeleccionada
		{
			get
			{
				if (_personaSeleccionada == null)
				{
					// -1 when the session holds no pupil id. Example: with pupils 10 and 11,
					// ID_ALUMNO 11 selects pupil 11, and -1 falls back to the first entry, pupil
					// 10. With no pupils stored, the guardian, if present, is first and is
					// selected; an empty list gives null.
					int idAlumno = vs.GetInt(vs.ID_ALUMNO, -1);
					_personaSeleccionada = personas.FirstOrDefault(p => !p.isRelFam && p.Id == idAlumno) ?? personas.FirstOrDefault();
				}
				return _personaSeleccionada;
			}
			set
			{
				// Setting null makes the next read choose again from the session and the list.
				_personaSeleccionada = value;
			}
		}

		/// <summary>
		/// True while changes saved offline wait to be sent.
		/// </summary>
		public bool ActualizacionPendiente { get; private set; }

		public ConfigVisualizacionDatosPersonales getConfig(int nivel)
		{
			return configDao.GetConfig(nivel);
		}

		public List<ConfigVisualizacionDatosPersonales> GetConfigs()
		{
			return configDao.get();
		}

		public List<CatalogosDP> obtenerOpts(string tag)
		{
			return catalogoDao.obtenerOpciones(tag);
		}

		/// <summary>
		/// esAlumno picks the pupil's group (true) or the guardian's group (false).
		/// </summary>
		public IEnumerable<CampoDP> obtenerCampos(int id, bool esAlumno)
		{
			return conOpciones(campoDao.obtenerCampos(id, esAlumno ? GRUPO_ALUMNO : GRUPO_RELFAM));
		}

		public List<CampoDP> obtenerCamposSalud(int id)
		{
			return conOpciones(campoDao.obtenerCamposSalud(id));
		}

		public List<TratamientosDP> obtenerTratamientos(int idAlumno)
		{
			return tratamientoDao.obtenerTratamientos(idAlumno);
		}

		public List<ContactoEmergenciaDP> obtenerContactosEmergencia(int idAlumno)
		{
			return contactoDao.obtenerContactos(idAlumno);
		}

		public List<AlergiasDP> obtenerAlergias(int idAlumno)
		{
			return alergiasDao.obtenerAlergias(idAlumno);
		}

		public List<EnfermedadesDP> obtenerEnfermedades(int idAlumno)
		{
			return enfermedadesDao.obtenerEnfermedades(idAlumno);
		}

		public List<VacunaDP> obtenerVacunas(int idAlumno)
		{
			return vacunaDao.obtenerVacunas(idAlumno);
		}

		/// <summary>
		/// Sends what is pending, then replaces the local copy with the server's. Offline, or with
		/// no answer, the local copy stays.
		/// </summary>
		public ManejadorDeErrores.Accion getPersonalData()
		{
			// Offline, the download is skipped: HAS_INTERNET is stored as 0 and the same
			// Accion(16, true) is returned as when no answer arrives.
			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				ActualizacionPendiente = hayDatosPendientes();
				return new ManejadorDeErrores.Accion(16, true);
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			// Pending changes go out before the download. The result is not checked; whatever is
			// still pending shows up in ActualizacionPendiente at the end.
			sendAllDataPending();

			JObject rpta = enviar(new JObject(), Connection2.personal_data_url);
			if (rpta == null)
			{
				ActualizacionPendiente = hayDatosPendientes();
				return new ManejadorDeErrores.Accion(16, true);
			}

			// ProcesarEstado turns the estado object into the Accion returned to the caller. Data
			// is stored only when that Accion allows processing and contenido is an object.
			ManejadorDeErrores.Accion accion = ManejadorDeErrores.Instance.ProcesarEstado(rpta.GetValue("estado") as JObject);
			JObject contenido = rpta.GetValue("contenido") as JObject;
			if (accion.Procesar && contenido != null)
			{
				try
				{
					// Exceptions here are only logged. Because guardarDatos empties each table
					// right before refilling it, a failure midway leaves the earlier lists new,
					// the current one partly filled and the later ones unchanged.
					guardarDatos(contenido);
				}
				catch (Exception e)
				{
					Console.WriteLine("DatosPersonalesController.getPersonalData:: " + e.Message);
				}
			}

			ActualizacionPendiente = hayDatosPendientes();
			return accion;
		}

		/// <summary>
		/// Sends the edited data. Offline, or with no answer, it is kept as pending and true is
		/// returned; a server answer other than codigo 0 returns false.
		/// </summary>
		public bool updatePersonalData(List<CampoDP> campos, List<ContactoEmergenciaDP> contactos, List<AlergiasDP> alergias, List<EnfermedadesDP> enfermedades, List<VacunaDP> vacunas, List<TratamientosDP> tratamientos)
		{
			if (CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 1);
				JObject peticion = peticionActualizacion(campos.Select(c => c.toJson(valorEnviar(c))), contactos.Select(c => c.toJSON()),
					alergias.Select(a => a.toJSON()), enfermedades.Select(e => e.toJSON()), vacunas.Select(v => v.toJSON()), tratamientos.Select(t => t.toJSON()));
				JObject rpta = enviar(peticion, Connection2.personal_data_update_url);
				// Any answer, accepted or not, returns esExitosa's verdict and stores nothing
				// locally; only a null answer falls through to the offline storage below.
				if (rpta != null)
				{
					return esExitosa(rpta);
				}
			}
			else
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
			}

			foreach (CampoDP campo in campos)
			{
				// A copy made through toJson is stored, so the caller's CampoDP is left untouched.
				// Its newValue already holds the converted value, which sendAllDataPending sends
				// as is.
				CampoDP pendiente = new CampoDP(campo.toJson());
				pendiente.newValue = valorEnviar(campo);
				campoDao.insertarCampo(pendiente);
			}

			// New items get negative ids below every pending one. Example: pending contacts -1 and
			// -3 give idLocal -4, so two new contacts with Id 0 become -4 and -5; items that
			// already have an Id keep it.
			int id = idLocal(contactoDao.obtenerContactosPendientesEnviar().Select(i => i.Id));
			foreach (ContactoEmergenciaDP item in contactos)
			{
				if (item.Id == 0) item.Id = id--;
				// Every item passed in is flagged, including edited ones that keep a server Id.
				item.isNewLocalData = true;
				contactoDao.insertarContacto(item);
			}

			id = idLocal(alergiasDao.obtenerAlergiasPendientesEnviar().Select(i => i.Id));
			foreach (AlergiasDP item in alergias)
			{
				if (item.Id == 0) item.Id = id--;
				item.isNewLocalData = true;
				alergiasDao.insertarAlergia(item);
			}

			id = idLocal(enfermedadesDao.obtenerEnfermedadesPendientesEnviar().Select(i => i.Id));
			foreach (EnfermedadesDP item in enfermedades)
			{
				if (item.Id == 0) item.Id = id--;
				item.isNewLocalData = true;
				enfermedadesDao.insertarEnfermedad(item);
			}

			id = idLocal(vacunaDao.obtenerVacunasPendientesEnviar().Select(i => i.Id));
			foreach (VacunaDP item in vacunas)
			{
				if (item.Id == 0) item.Id = id--;
				item.isNewLocalData = true;
				vacunaDao.insertarVacuna(item);
			}

			id = idLocal(tratamientoDao.obtenerTratamientosPendientesEnviar().Select(i => i.Id));
			foreach (TratamientosDP item in tratamientos)
			{
				if (item.Id == 0) item.Id = id--;
				item.isNewLocalData = true;
				tratamientoDao.insertarTratamiento(item);
			}

			// Storing offline counts as success: true here means kept for later, not sent.
			ActualizacionPendiente = true;
			return true;
		}

		/// <summary>
		/// Sends every pending change in one update request and clears them once the server
		/// accepts (codigo 0).
		/// </summary>
		public bool sendAllDataPending()
		{
			// Only modified fields whose newValue is set are sent, the same selection
			// hayDatosPendientes makes.
			List<CampoDP> campos = campoDao.obtenerTodosLosCamposModificados().Where(c => c.newValue != null).ToList();
			List<ContactoEmergenciaDP> contactos = contactoDao.obtenerContactosPendientesEnviar();
			List<AlergiasDP> alergias = alergiasDao.obtenerAlergiasPendientesEnviar();
			List<EnfermedadesDP> enfermedades = enfermedadesDao.obtenerEnfermedadesPendientesEnviar();
			List<VacunaDP> vacunas = vacunaDao.obtenerVacunasPendientesEnviar();
			List<TratamientosDP> tratamientos = tratamientoDao.obtenerTratamientosPendientesEnviar();

			// Nothing pending gives true, even without a network.
			if (campos.Count + contactos.Count + alergias.Count + enfermedades.Count + vacunas.Count + tratamientos.Count == 0)
			{
				ActualizacionPendiente = false;
				return true;
			}

			ActualizacionPendiente = true;
			// Pending but offline returns false, and the flag stays true.
			if (!CrossConnectivity.Current.IsConnected)
			{
				return false;
			}

			JObject peticion = peticionActualizacion(campos.Select(c => c.toJson(c.newValue)), contactos.Select(c => c.toJSON()),
				alergias.Select(a => a.toJSON()), enfermedades.Select(e => e.toJSON()), vacunas.Select(v => v.toJSON()), tratamientos.Select(t => t.toJSON()));
			// A null or refused answer keeps all six kinds pending; only an accepted one clears
			// them all.
			if (!esExitosa(enviar(peticion, Connection2.personal_data_update_url)))
			{
				return false;
			}

			campoDao.eliminarCamposPendientesEnviar();
			contactoDao.eliminarContactosPendientesDeEnviar();
			alergiasDao.eliminarAlergiasPendientesDeEnviar();
			enfermedadesDao.eliminarEnfermedadesPendientesDeEnviar();
			vacunaDao.eliminarVacunasPendientesDeEnviar();
			tratamientoDao.eliminarTratamientosPendientesDeEnviar();
			ActualizacionPendiente = false;
			return true;
		}

		public bool confirmPersonalData()
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				return false;
			}
			// The confirmation carries only the session fields that enviar adds.
			return esExitosa(enviar(new JObject(), Connection2.personal_data_confirm_url));
		}

		public bool sendComment(string comment, string email, string phone)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				return false;
			}
			JObject peticion = new JObject
			{
				{"comentario", comment},
				{"email", email},
				{"telefono", phone}
			};
			return esExitosa(enviar(peticion, Connection2.personal_data_comment_url));
		}

		/// <summary>
		/// A pupil is published when its level's config has Publicar 1; the guardian whenever the
		/// section is shown.
		/// </summary>
		public bool publicaPersonaSeleccionada()
		{
			// Null when personas is empty, which gives false.
			Alumno persona = personaSeleccionada;
			if (persona == null)
			{
				return false;
			}
			if (persona.isRelFam)
			{
				// For the guardian the answer is mostrarSeccion's: true when any level publishes.
				return mostrarSeccion(false);
			}
			ConfigVisualizacionDatosPersonales config = getConfig(persona.NivelNumero);
			// A level with no stored config counts as not published.
			return config != null && config.Publicar == 1;
		}

		public override bool mostrarSeccion(bool isEFFM)
		{
			// Same rule as the drawer's query in SeccionDao: some level publishes with 1.
			return GetConfigs().Any(it => it.Publicar == 1);
		}

		public override void setPosicion(int posicion)
		{
			SeccionesController sc = new SeccionesController();
			sc.updatePosicion(ID_SECCION, posicion);
		}

		private void guardarDatos(JObject contenido)
		{
			// Each list is emptied right before its array is read, so a key missing from contenido
			// leaves that local list empty. Example: a contenido with only campos and contactos
			// still clears the catalogue options, alergias, enfermedades, vacunas and
			// tratamientos, and refills none of them.
			campoDao.eliminarCampos();
			foreach (JObject item in arreglo(contenido, "campos"))
			{
				campoDao.insertarCampo(new CampoDP(item));
			}

			catalogoDao.eliminarOpciones();
			foreach (JObject item in arreglo(contenido, "catalogos"))
			{
				foreach (CatalogosDP opcion in CatalogosDP.parserCatalogo(item))
				{
					catalogoDao.insertarOpcion(opcion);
				}
			}

			contactoDao.eliminarContactos();
			foreach (JObject item in arreglo(contenido, "contactos"))
			{
				contactoDao.insertarContacto(new ContactoEmergenciaDP(item));
			}

			alergiasDao.eliminarAlergias();
			foreach (JObject item in arreglo(contenido, "alergias"))
			{
				alergiasDao.insertarAlergia(new AlergiasDP(item));
			}

			enfermedadesDao.eliminarEnfermedades();
			foreach (JObject item in arreglo(contenido, "enfermedades"))
			{
				enfermedadesDao.insertarEnfermedad(new EnfermedadesDP(item));
			}

			vacunaDao.eliminarVacunas();
			foreach (JObject item in arreglo(contenido, "vacunas"))
			{
				vacunaDao.insertarVacuna(new VacunaDP(item));
			}

			tratamientoDao.eliminarTratamientos();
			foreach (JObject item in arreglo(contenido, "tratamientos"))
			{
				// The pupil id comes from the item itself; a missing or null value becomes 0.
				tratamientoDao.insertarTratamiento(new TratamientosDP(item, item.Value<int?>(TratamientosDP.JSON_ID_ALUMNO) ?? 0));
			}

			// Config rows are inserted without clearing the old ones first.
			foreach (JObject item in arreglo(contenido, "config"))
			{
				configDao.insert(new ConfigVisualizacionDatosPersonales(item));
			}
		}

		private static IEnumerable<JObject> arreglo(JObject contenido, string clave)
		{
			// A missing key, or a value that is not an array, gives an empty sequence; array
			// entries that are not objects are skipped.
			JArray lista = contenido.GetValue(clave) as JArray;
			return lista == null ? Enumerable.Empty<JObject>() : lista.OfType<JObject>();
		}

		/// <summary>
		/// List fields get their catalogue options (opts is not stored); fields come in Orden.
		/// </summary>
		private List<CampoDP> conOpciones(List<CampoDP> campos)
		{
			// Options are set on the objects passed in, and those same objects are returned,
			// sorted ascending by Orden.
			foreach (CampoDP campo in campos)
			{
				if (campo.Tipo == "list")
				{
					campo.opts = catalogoDao.obtenerOpciones(campo.Tag);
				}
			}
			return campos.OrderBy(c => c.Orden).ToList();
		}

		/// <summary>
		/// The value the server receives: the free text when "other" was chosen, and dates picked as
		/// dd-MM-yyyy turned into yyyy-MM-dd.
		/// </summary>
		private static string valorEnviar(CampoDP campo)
		{
			// newValue wins over the stored Valor; choosing the other option sends the typed text,
			// or an empty string when none was typed.
			string valor = campo.newValue ?? campo.Valor;
			if (valor == CatalogosDP.TEXT_OTHER)
			{
				return campo.otherNewValue ?? "";
			}
			DateTime fecha;
			// A string that does not match dd-MM-yyyy exactly, such as one already in yyyy-MM-dd,
			// is returned unchanged, and a null value stays null.
			if (campo.Tipo == "date" && DateTime.TryParseExact(valor, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
			{
				return fecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			return valor;
		}

		private static int idLocal(IEnumerable<int> ids)
		{
			// Example: ids {-2, -7} give min -7 and so -8; ids {5} give Math.Min(0, 5) = 0 and so
			// -1; no ids give -1. The result is below 0 and below each id given.
			return Math.Min(0, ids.DefaultIfEmpty(0).Min()) - 1;
		}

		private bool hayDatosPendientes()
		{
			// Uses the same selection as sendAllDataPending, so the flag is true exactly when that
			// method would have something to send.
			return campoDao.obtenerTodosLosCamposModificados().Any(c => c.newValue != null)
				|| contactoDao.obtenerContactosPendientesEnviar().Count > 0
				|| alergiasDao.obtenerAlergiasPendientesEnviar().Count > 0
				|| enfermedadesDao.obtenerEnfermedadesPendientesEnviar().Count > 0
				|| vacunaDao.obtenerVacunasPendientesEnviar().Count > 0
				|| tratamientoDao.obtenerTratamientosPendientesEnviar().Count > 0;
		}

		private JObject nuevaPeticion()
		{
			// Session identification that every request starts with; it needs a non-null user,
			// which enviar checks before calling it.
			return new JObject
			{
				{"rol", user.Rol},
				{"idintranet", user.IdIntranetColegio},
				{"tipo", user.Tipo},
				{"idpersona", user.GetIdPersona()}
			};
		}

		private static JObject peticionActualizacion(IEnumerable<JObject> campos, IEnumerable<JObject> contactos, IEnumerable<JObject> alergias, IEnumerable<JObject> enfermedades, IEnumerable<JObject> vacunas, IEnumerable<JObject> tratamientos)
		{
			// All six keys are always present; a list with nothing to send goes as an empty array.
			return new JObject
			{
				{"campos", new JArray(campos)},
				{"contactos", new JArray(contactos)},
				{"alergias", new JArray(alergias)},
				{"enfermedades", new JArray(enfermedades)},
				{"vacunas", new JArray(vacunas)},
				{"tratamientos", new JArray(tratamientos)}
			};
		}

		/// <summary>
		/// Posts with the session's data and tk2; null when there is no session or no answer.
		/// </summary>
		private JObject enviar(JObject peticion, string url)
		{
			if (user == null)
			{
				return null;
			}
			JObject datos = nuevaPeticion();
			// The request's properties are merged into the session object, so a key present in
			// both takes the request's value.
			datos.Merge(peticion);
			// The token is built from the session's role, country code and person id as text.
			JArray token = utils.getGenericToken(user.Rol, user.CodigoPais, user.GetIdPersona().ToString());
			return conn.PostToAPI(datos, url, true, token);
		}

		/// <summary>
		/// Accepted only when the answer has an estado with codigo 0.
		/// </summary>
		private static bool esExitosa(JObject rpta)
		{
			// A null answer, or one with no estado object, is refused without calling
			// ProcesarEstado.
			JObject estado = rpta == null ? null : rpta.GetValue("estado") as JObject;
			if (estado == null)
			{
				return false;
			}
			ManejadorDeErrores.Accion accion = ManejadorDeErrores.Instance.ProcesarEstado(estado);
			// A missing codigo reads as 0 before the comparison with respuesta_exitosa.
			return accion.Procesar && (estado.Value<int?>("codigo") ?? 0) == ManejadorDeErrores.respuesta_exitosa;
		}
	}
}
