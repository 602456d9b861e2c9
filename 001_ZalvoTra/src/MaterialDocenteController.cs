/*
 * Holds teaching-material state for the logged-in user: the student list, the selected student,
 * and the subject and guide lists, together with the server sync that fills the local store. A
 * single lazily created instance reads the session and resolves IUtils and its data-access objects
 * in _resetInstance; ResetInstance rebuilds these and reloads the students. SyncData sends the
 * user's identity to the API, passes "estado" through ManejadorDeErrores.ProcesarEstado, and only
 * when Procesar is true replaces the stored material and inserts display configs and section
 * updates. The per-level Publicar flags in those configs decide whether the section is shown and
 * which student may be selected. The chosen student id is kept in VariablesSesionController under
 * ID_ALUMNO.
 */
using Autofac;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.NL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalvoTra
{
	public class MaterialDocenteController : ControladorSeccionBase
	{
		private static MaterialDocenteController instance;
		public const int ID_SECCION = 14;
		public const string CODIGO = "material_docente";
		private Connection2 conn;
		private MaterialDocenteDao mdDao;
		public VariablesSesionController vs;
		public List<Alumno> alumnos;
		public Alumno alumnoSeleccionado;
		public List<MaterialDocente> asignaturasList { get; set; }
		/// <summary>
		/// -1 means no subject is selected; ReloadGuiasList returns false while it holds this
		/// value.
		/// </summary>
		public int asignaturaSeleccionadaId;
		public List<MaterialDocente> guiasAsignaturaList { get; set; }
		public MaterialDocente guiaSeleccionada;
		private MenuController menuDataLayer;
		private IUtils utils;
		private Usuario user;

		/// <summary>
		/// Private, so the first read of Instance runs _resetInstance: it reads the session,
		/// resolves IUtils and loads the students.
		/// </summary>
		private MaterialDocenteController()
		{
			_resetInstance();
		}

		public static MaterialDocenteController Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new MaterialDocenteController();
				}
				return instance;
			}
		}

		/// <summary>
		/// On first use the instance is created, which resets it once, and is then reset a second
		/// time.
		/// </summary>
		public static void ResetInstance()
		{
			Instance._resetInstance();
		}

		private void _resetInstance()
		{
			// The session is captured here; every later call uses this user until the next reset.
			user = LoginController.Instance.getSession();
			// IUtils is resolved inside a scope that is disposed at the end of this block; utils
			// keeps the resolved object.
			using (ILifetimeScope scope = AppContainer.Container.BeginLifetimeScope())
			{
				utils = scope.Resolve<IUtils>();
			}
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;
			conn = new Connection2();
			mdDao = new MaterialDocenteDao();
			vs = new VariablesSesionController();

			asignaturasList = new List<MaterialDocente>();
			guiasAsignaturaList = new List<MaterialDocente>();
			// This must run after mdDao and vs are created, because reloadAlumnos reads the stored
			// student id and the level configs.
			reloadAlumnos();
			asignaturaSeleccionadaId = -1;
		}

		/// <summary>
		/// Works on the given list and returns a student without setting the alumnoSeleccionado
		/// field. The stored ids -1 and -2 mean no choice, so the first student is used. A stored
		/// id not in the list also falls back to the first student. If that student's level does
		/// not publish, the list is scanned from the start and the first publishing student is
		/// stored and returned; if none publishes, the result is null.
		/// </summary>
		public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
		{
			int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
			Alumno alumnoSeleccionado;

			if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
			{
				alumnoSeleccionado = alumnos.FirstOrDefault();
			}
			else
			{
				alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.FirstOrDefault();
			}

			if (GetConfig(alumnoSeleccionado.NivelNumero).Publicar == 0)
			{
				for (int i = 0; i < alumnos.Count; i++)
				{
					alumnoSeleccionado = alumnos[i];
					if (GetConfig(alumnoSeleccionado.NivelNumero).Publicar == 1)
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

		/// <summary>
		/// Offline, or after any exception, this returns accion_ninguna with Procesar true and
		/// leaves local data untouched.
		/// </summary>
		public ManejadorDeErrores.Accion SyncData()
		{
			try
			{
				if (CrossConnectivity.Current.IsConnected)
				{
					vs.PutInt(vs.HAS_INTERNET, 1);
					string rol = user.Rol;
					int idintranet = user.IdIntranetColegio;
					int tipo = user.Tipo;
					// Tipo 1 identifies the person by the family-relation id, any other tipo by
					// the student id; descargarGuia uses the same rule for the token.
					int idpersona = tipo == 1 ? user.IdRelFamiliar : user.IdAlumno;

					JObject param = new JObject();
					param["rol"] = rol;
					param["idintranet"] = idintranet;
					param["tipo"] = tipo;
					param["idpersona"] = idpersona;

					string code = user.CodigoPais;
					JArray token = utils.getGenericToken(rol, code, idpersona.ToString());

					JObject postResult = conn.PostToAPI(param, Connection2.materialdocente_url, true, token);
					// This fallback is returned when the reply, its "estado" or its "contenido" is
					// missing.
					var retorno = new ManejadorDeErrores.Accion(ManejadorDeErrores.accion_mostrar_mensaje, true, "msj_error_conectar_server");
					if (postResult == null)
						return retorno;

					if (!postResult.ContainsKey("estado"))
						return retorno;

					JObject estado = (JObject)postResult.GetValue("estado");
					var result = ManejadorDeErrores.Instance.ProcesarEstado(estado);

					if (result.Procesar)
					{
						if (!postResult.ContainsKey("contenido"))
							return retorno;

						JObject contenido = (JObject)postResult.GetValue("contenido");
						// The last-update time is recorded before the old rows are deleted.
						new SeccionesController().setLastUpdate(ID_SECCION, DateTime.Now.ToString(), 0);
						// All rows are deleted first so the table mirrors this reply. A bad item
						// is skipped by the inner catch, but a failing config insert goes to the
						// outer catch after the material has already been replaced.
						mdDao.DeleteMaterialDocente();

						foreach (JObject item in (JArray)contenido.SelectToken("datos"))
						{
							try
							{
								MaterialDocente md = new MaterialDocente(item);
								mdDao.insertMaterialDocente(md);
							}
							catch (Exception) { }
						}
						foreach (JObject item in (JArray)contenido.SelectToken("config"))
						{
							ConfigVisualizacionMaterialDocente config = new ConfigVisualizacionMaterialDocente(item);
							mdDao.InsertConfig(config);
						}

						// "secciones" is optional in the reply.
						JToken secciones = contenido.SelectToken("secciones");
						if (secciones != null)
						{
							new SeccionesController().update(secciones, false);
						}
					}

					return result;
				}
				else
				{
					return new ManejadorDeErrores.Accion(ManejadorDeErrores.accion_ninguna, true, "");
				}
			}
			catch (Exception) { return new ManejadorDeErrores.Accion(ManejadorDeErrores.accion_ninguna, true, ""); }
		}

		/// <summary>
		/// Returns the local path of the guide: the cached file if it exists under "md_guias",
		/// otherwise the downloaded file. It returns "" when no stream is received and null when
		/// offline. The connectivity check comes first, so an already cached file is not returned
		/// while offline.
		/// </summary>
		public string descargarGuia(int IdDocumento, string NombreArchivo)
		{
			int idintranet = user.IdIntranetColegio;
			Dictionary<string, string> content = new Dictionary<string, string>();
			content.Add("idintranet", idintranet.ToString());
			content.Add("iddocumento", IdDocumento.ToString());
			content.Add("nombrearchivo", NombreArchivo);

			if (CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 1);
				string existePath = utils.existeArchivo(NombreArchivo, "md_guias");
				if (existePath != null)
				{
					return existePath;
				}
				else
				{
					string rol = user.Rol;
					int idpersona = user.Tipo == 1 ? user.IdRelFamiliar : user.IdAlumno;
					string code = user.CodigoPais;
					JArray token = utils.getGenericToken(rol, code, idpersona.ToString());

					Stream stream = conn.GetStreamFromAPI(content, Connection2.materialdocente_guias_url, token);
					if (stream != null)
					{
						existePath = utils.creaArchivo(stream, NombreArchivo, "md_guias");
					}
					else
					{
						existePath = "";
					}

					return existePath;
				}
			}
			else
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return null;
			}
		}
		public void eliminarGuia(int IdDocumento, string NombreArchivo)
		{
			utils.eliminarArchivo(NombreArchivo, "md_guias");
		}

		public ConfigVisualizacionMaterialDocente GetConfig(int nivel)
		{
			return mdDao.GetConfig(nivel);
		}

		public List<ConfigVisualizacionMaterialDocente> GetConfigs()
		{
			return mdDao.GetConfigs();
		}

		/// <summary>
		/// Shown when at least one level publishes; for example, Publicar values 0, 1, 0 sum to 1,
		/// giving true. An empty or null config list gives false.
		/// </summary>
		public override bool mostrarSeccion(bool isEffm = false)
		{
			List<ConfigVisualizacionMaterialDocente> configs = this.GetConfigs();
			if (configs != null && configs.Count > 0)
			{
				return configs.Sum(config => config.Publicar) > 0;
			}
			return false;
		}

		public override void setPosicion(int posicion)
		{
			var seccionesMenu = new SeccionesController();
			seccionesMenu.updatePosicion(ID_SECCION, posicion);
		}

		/// <summary>
		/// Refreshes the alumnos field and returns false when there are no students. When the
		/// stored id is positive and found but its level does not publish, the first publishing
		/// student is selected and stored; if none publishes, the result is false and the field is
		/// left at the last student. A positive id that is not in the list sets the field to null.
		/// A stored id of zero or less leaves the field unchanged.
		/// </summary>
		public bool reloadAlumnos()
		{
			var menuACL = new MenuController();
			alumnos = menuACL.getAlumnos();

			if (alumnos != null && alumnos.Count > 0)
			{
				int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
				if (idAlumnoSeleccionado > 0)
				{
					alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
					if (alumnoSeleccionado != null)
					{
						ConfigVisualizacionMaterialDocente config = GetConfig(alumnoSeleccionado.NivelNumero);
						if (config != null && config.Publicar == 0)
						{
							for (int i = 0; i < alumnos.Count; i++)
							{
								alumnoSeleccionado = alumnos[i];
								config = GetConfig(alumnoSeleccionado.NivelNumero);
								if (config != null && config.Publicar == 1)
								{
									vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
									return true;
								}
							}
							return false;
						}
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Always returns true. The list is replaced by the object the DAO returns, not refilled,
		/// and it stays empty while the section is hidden. It relies on alumnoSeleccionado having
		/// been set.
		/// </summary>
		public bool ReloadAsignaturasList()
		{
			asignaturasList.Clear();
			if (mostrarSeccion())
			{
				asignaturasList = mdDao.GetAsignaturas(this.alumnoSeleccionado.Id);
			}
			return true;
		}

		/// <summary>
		/// Unlike ReloadAsignaturasList, this refills the same list object, so any reference to
		/// guiasAsignaturaList sees the new guides.
		/// </summary>
		public bool ReloadGuiasList()
		{
			guiasAsignaturaList.Clear();
			if (asignaturaSeleccionadaId != -1)
			{
				guiasAsignaturaList.AddRange(mdDao.GetGuiasPorAsignatura(asignaturaSeleccionadaId));
				return true;
			}
			return false;
		}
	}
}
