/*
 * Handles sign-in, account switching and sign-out against the remote API, and keeps the local user
 * and Google-school tables in step with what the server returns. Each network method first checks
 * CrossConnectivity and throws DataLayerException code 4 when offline. Each one posts a JObject
 * through the shared Connection2 instance and turns the response's "estado" into an Accion via
 * ManejadorDeErrores. On success it rewrites rows through UsuarioDAO or GooleColegioDao. Calls
 * made after login read the stored session with getSession to build the generic token from role,
 * country code and person id, so they need a stored user to exist first.
 */
using System;
using ZalvoTra.DAL;
using ZalvoTra.NL;
using Plugin.Connectivity;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using static ZalvoTra.ManejadorDeErrores;
using ZalvoTra.ControllerRealm;
using System.Threading.Tasks;
using Autofac;

namespace ZalvoTra.AL
{
	public class LoginController : ILoginController
	{
		/// <summary>
		/// Created lazily on the first read of Instance and then shared by all callers.
		/// </summary>
		private static LoginController instance = null;
		/// <summary>
		/// This field and the two DAO fields are replaced whenever _resetInstance runs.
		/// </summary>
		private Connection2 conn;
		private UsuarioDAO usuarioDao;
		private GooleColegioDao gooleColegioDao;
		private VariablesGlobalesController vg;
		public const int TIPO_APODERADO = 1;
		public const int TIPO_ALUMNO = 2;
		private IUtils utils;
		private LoginController ()
		{
			_resetInstance ();
		}

		/// <summary>
		/// The first access runs the private constructor, which fills every dependency through
		/// _resetInstance.
		/// </summary>
		public static LoginController Instance {
			get {
				if (instance == null) {
					instance = new LoginController ();
				}  
				return instance; 
			} 
		}

		/// <summary>
		/// Rebuilds the dependencies of the existing instance without creating a new object, so
		/// code already holding Instance picks up the new connection and DAOs.
		/// </summary>
		public static void ResetInstance ()
		{
			Instance._resetInstance ();
		}

		private void _resetInstance ()
		{
			conn = new Connection2 ();
			usuarioDao = new UsuarioDAO (1);
			gooleColegioDao = new GooleColegioDao ();
			// The IUtils is resolved inside a short-lived Autofac scope and kept in the field
			// after the scope ends.
			using (var scope = AppContainer.Container.BeginLifetimeScope ()) {
				utils = scope.Resolve<IUtils> ();
			}
		}

		#region ILoginController implementation

		public void elegirIdiomaAction ()
		{
			// Any call to this method throws NotSupportedException.
			throw new NotSupportedException ();
		}

		#endregion

		/// <summary>
		/// Login with user and password. The main account is built with its second argument true
		/// and each linked account with false, and isCALREVO is passed to all of them. A null
		/// response returns Accion 1 with a message key instead of throwing.
		/// </summary>
		public Accion openSession (string usuario, string contrasena, string token, string localizacion, string deviceToken, bool isCALREVO)
		{
			if (CrossConnectivity.Current.IsConnected) {
				try {
					JObject contenido = new JObject ();
					contenido ["usr"] = usuario;
					contenido ["pass"] = contrasena;
					contenido ["localizacion"] = localizacion;
					contenido ["tk"] = token;
					contenido ["device_token"] = deviceToken;
					JObject jsonresponse = conn.PostToAPI (contenido, Connection2.login_url, false, null);
					if (jsonresponse == null) {
						return new Accion (1, false, "msj_error_conectar_server");
					}
					JObject estado = (JObject)jsonresponse.GetValue ("estado");
					Accion accion = ManejadorDeErrores.Instance.ProcesarEstado (estado);
					if (accion.Procesar) {
						JObject contenidoJSON = (JObject)jsonresponse.GetValue ("contenido");
						// Stored users are deleted only after the server's estado allows
						// processing, so a rejected login leaves the previous accounts in place.
						usuarioDao.borraUsuarios();
						Usuario nuevo = new Usuario (contenidoJSON.GetValue ("usuario"), true, isCALREVO);
						usuarioDao.insertaUsuario (nuevo);
						JToken cuentas = contenidoJSON.GetValue ("otras_cuentas");
						if (cuentas != null) {
							foreach (JToken cuenta in cuentas) {
								Usuario nuevocuenta = new Usuario (cuenta, false, isCALREVO);
								usuarioDao.insertaUsuario (nuevocuenta);
							}
						} 
						return accion;
					}
					return accion;
				} catch (DataLayerException dle) {
					throw;
				}
			} else {
				throw new DataLayerException ("", 4);
			}
		}

		/// <summary>
		/// Google login. It stores the main account, any linked accounts and the "infocolegio"
		/// schools. It then decides between Accion 12 and 15 from whether any stored account
		/// belongs to a school marked with googlesignin 0.
		/// </summary>
		public Accion openSessionGoogle (string correo, string token, string localizacion, string deviceToken, bool isCALREVO)
		{
			if (CrossConnectivity.Current.IsConnected) {
				try {
					JObject contenido = new JObject ();
					contenido ["correo"] = correo;
					contenido ["localizacion"] = localizacion;
					contenido ["tk"] = token;
					contenido ["device_token"] = deviceToken;
					JObject jsonresponse = conn.PostToAPI (contenido, Connection2.login_google_url, false, null);
					if (jsonresponse == null) {
						return new Accion (1, false, "msj_error_conectar_server");
					}
					// Unlike openSession, both tables are cleared before estado is checked, so
					// even a rejected Google login empties the stored users and schools.
					gooleColegioDao.borraColegiosGoogle ();
					usuarioDao.borraUsuarios ();
					JObject estado = (JObject)jsonresponse.GetValue ("estado");
					Accion accion = ManejadorDeErrores.Instance.ProcesarEstado (estado);
					if (accion.Procesar) {
						JObject contenidoJSON = (JObject)jsonresponse.GetValue ("contenido");
						Usuario nuevo = new Usuario (contenidoJSON.GetValue ("usuario"), false, false);
						usuarioDao.insertaUsuario (nuevo);
						// With isCALREVO set, only the main account is stored and linked accounts
						// are ignored.
						if (!isCALREVO) {
							JToken cuentas = contenidoJSON.GetValue ("otras_cuentas");
							if (cuentas != null) {
								foreach (JToken cuenta in cuentas) {
									Usuario nuevocuenta = new Usuario (cuenta, false, false);
									usuarioDao.insertaUsuario (nuevocuenta);
								}
							} 
						}
						//INFO COLEGIO (GOOGLE)					
						JToken infocolegio = contenidoJSON.GetValue ("infocolegio");
						if (infocolegio != null) {
							foreach (JToken infocolegiotoken in infocolegio) {
								GoogleColegio nuevoColegio = new GoogleColegio (infocolegiotoken);
								gooleColegioDao.insertaColegioGoogle (nuevoColegio);
							}
						}
						// aux stays an empty Usuario unless a match is found. It ends up holding
						// the account matched for the last school that has one.
						Usuario aux = new Usuario ();
						List<GoogleColegio> googlerArray = this.getColegiosGoogle ();
						int cantHabilitados = 0;
						// The inner break stops at the first matching account for each school, so
						// cantHabilitados counts schools, not accounts. For example, with schools
						// ("10", googlesignin 0) and ("20", googlesignin 1) and accounts for
						// colleges 10 and 20, the count is 1 and aux is the college-10 account.
						for (int a = 0; a < googlerArray.Count; a++) {
							for (int b = 0; b < usuarioDao.getCuentas ().Count; b++) {
								if (googlerArray [a].idintranet.Equals (usuarioDao.getCuentas () [b].IdIntranetColegio.ToString ()) && googlerArray [a].googlesignin == 0) {
									aux = usuarioDao.getCuentas () [b];
									cantHabilitados++;
									break;
								}
							}
						}
						if (cantHabilitados > 0) {
							accion.IdAccion = 12;
							accion.Procesar = true;
							accion.Mensaje = "Login con Google correcto. Colegio con Google Habilitado.";
							// Every stored account is rewritten so that only the one whose Login
							// equals aux.Login is marked Seleccionada.
							for (int a = 0; a < usuarioDao.getCuentas ().Count; a++) {
								Usuario b = usuarioDao.getCuentas () [a];
								if (b.Login.Equals (aux.Login)) {
									b.Seleccionada = true;
								} else {
									b.Seleccionada = false;
								}
								usuarioDao.actualizaSeleccionado (b);
							}
						} else {
							// Accion 15 with Procesar false is returned even though the server
							// accepted the login. The users and schools already stored by this
							// call stay in the tables.
							accion.IdAccion = 15;
							accion.Procesar = false;
							accion.Mensaje = "El establecimiento educativo ha deshabilitado el acceso mediante Google Log-In para iniciar sesión. Le solicitamos que utilice el usuario y la contraseña entregados por la institución para acceder a SchoolNet.";
						}
						return accion;
					}
					return accion;
				} catch (DataLayerException dle) {
					throw;
				}
			} else {
				throw new DataLayerException ("", 4);
			}
		}

		/// <summary>
		/// Sends the new e-mail with the current session's LoginReal and school id. The generic
		/// token is built from that same session, so a stored session must exist.
		/// </summary>
		public Accion cambiarCorreo (string correo)
		{
			if (CrossConnectivity.Current.IsConnected) {
				try {
					Usuario actual = this.getSession ();
					JObject body = new JObject ();
					body ["email"] = correo;
					body ["login"] = actual.LoginReal;
					body ["idintranetcolegio"] = actual.IdIntranetColegio;
					string rol = actual.Rol;
					int idPersona = actual.GetIdPersona ();
					string codigoPais = actual.CodigoPais;
					JArray generic = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());
					JObject jsonresponse = conn.PostToAPI (body, Connection2.cambiarcorreo_url, false, generic);
					if (jsonresponse == null) {
						return new Accion (1, false, "msj_error_conectar_server");
					}
					JObject respuesta = (JObject)jsonresponse.GetValue ("respuesta");
					JObject total = (JObject)jsonresponse.GetValue ("total");
					// A change the server rejects comes back with its estado's action. Otherwise
					// 16 tells the caller the session will be closed.
					Accion accion = ManejadorDeErrores.Instance.ProcesarEstado ((JObject)jsonresponse.GetValue ("estado"));
					if (!accion.Procesar) {
						return accion;
					}
					return new Accion (16, true, "Se cerrará sesión");
				} catch (DataLayerException dle) {
					throw;
				}
			} else {
				throw new DataLayerException ("", 4);
			}
		}

		/// <summary>
		/// Requests a password-recovery e-mail through a GET. Any exception is turned into a null
		/// return. That includes the DataLayerException thrown when offline, so callers get null
		/// rather than an exception in that case.
		/// </summary>
		public Accion olvidoButtonAction (string email, string localizacion, string token)
		{
			try {
				if (CrossConnectivity.Current.IsConnected) {
					Dictionary<string, string> dic = new Dictionary<string, string> ();
					dic.Add ("email", email);
					dic.Add ("cultura", localizacion);
					dic.Add ("tk", token);
					JObject jsonresponse = conn.GetFromAPI (dic, Connection2.recupera_pass_url, null);
					// A response that arrives is passed to ManejadorDeErrores. A missing response
					// gives Accion 1 with a literal message.
					if (jsonresponse != null) {
						JObject estado = (JObject)jsonresponse.GetValue ("estado");
						Accion accion = ManejadorDeErrores.Instance.ProcesarEstado (estado);
						return accion;
					}
					try {
						return new Accion (1, false, "Se ha producido un error al enviar el e-mail");
					} catch (NullReferenceException nre) {
						return null;
					} catch (Exception e) {
						return null;
					}
				} else {
					throw new DataLayerException ("", 4);
				}
			} catch (NullReferenceException nre) {
				return null;
			} catch (Exception e) {
				return null;
			}
		}

		/// <summary>
		/// The login is passed in explicitly, but the token still comes from the stored session.
		/// </summary>
		public async Task<int> cambiarContrasena (string login, string old_password, string new_password)
		{
			int estado = 2;
			if (CrossConnectivity.Current.IsConnected) {
				try {
					JObject contenido = new JObject ();
					contenido.Add ("login", login);
					contenido.Add ("old_password", old_password);
					contenido.Add ("new_password", new_password);
					Usuario actual = this.getSession ();
					string rol = actual.Rol;
					int idPersona = actual.GetIdPersona ();
					string codigoPais = actual.CodigoPais;
					JArray generic = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());
					// Returns the server's estado.codigo. The initial value 2 is returned when the
					// response or its estado object is missing.
					JObject respuestaCambio = await conn.PostToAPIAsync (contenido, Connection2.cambiocontrasena_url, false, generic);
					JObject estadoJson = respuestaCambio != null ? respuestaCambio.Value<JObject> ("estado") : null;
					if (estadoJson != null) {
						estado = (int)estadoJson.GetValue ("codigo");
					}
				} catch (DataLayerException dle) {
					throw;
				}
			} else {
				throw new DataLayerException ("", 4);
			}
			return estado;
		}

		/// <summary>
		/// Password change for the CALREVO flavour. The body carries school id, tipo and person id
		/// from the stored session, and the new password is sent twice as both confirmation fields.
		/// </summary>
		public async Task<int> cambiarContrasenaCALREVO (string old_password, string new_password)
		{
			if (CrossConnectivity.Current.IsConnected) {
				try {
					Usuario actual = this.getSession ();
					string rol = actual.Rol;
					int idPersona = actual.GetIdPersona ();
					int tipo = actual.Tipo;
					int idIntranet = actual.IdIntranetColegio;
					string codigoPais = actual.CodigoPais;
					JArray generic = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());
					JObject body = new JObject ();
					body.Add ("idintranet", idIntranet);
					body.Add ("tipo", tipo);
					body.Add ("idpersona", idPersona);
					body.Add ("claveactual", old_password);
					body.Add ("clavenueva1", new_password);
					body.Add ("clavenueva2", new_password);
					JObject jsonresponse = await conn.PostToAPIAsync (body, Connection2.login_cambiar_contrasena_EF, false, generic);
					// A null response is reported with the same exception as being offline.
					if (jsonresponse == null) {
						throw new DataLayerException ("", 4);
					}
					// The result is read from a top-level "codigo", not from an estado object as
					// in cambiarContrasena. If the key is absent, the cast fails.
					int codigo_int = (int)jsonresponse ["codigo"];
					return codigo_int;
				} catch (DataLayerException dle) {
					throw;
				}
			} else {
				throw new DataLayerException ("", 4);
			}
		}

		#region ILoginController 
		public Usuario getSession ()
		{
			return usuarioDao.get ();
		}

		public void updateDatabase ()
		{
			SNMobileDatabase.updateDatabase ();
		}

		public List<Usuario> getOtrasCuentas ()
		{
			return usuarioDao.getOtrasCuentas ();
		}

		public Usuario getSessionByLogin (string login)
		{
			return usuarioDao.getCuentaByLogin (login);
		}

		/// <summary>
		/// Clears the user's documents, drops all tables, blocks the calling thread for 1.5
		/// seconds, then rebuilds the schema.
		/// </summary>
		public void resetTablas ()
		{
			using (var scope = AppContainer.Container.BeginLifetimeScope ()) {
				ISQLite sqlite = AppContainer.Container.Resolve<ISQLite> ();
				sqlite.ClearUserDocuments ();
				SNMobileDatabase.deleteTables ();
				Task.Delay (1500).Wait ();
				SNMobileDatabase.updateDatabase ();
			}
		}

		/// <summary>
		/// Lighter than resetTablas: the documents are cleared and the section sync state is reset,
		/// but the tables are kept.
		/// </summary>
		public void resetSync ()
		{
			using (var scope = AppContainer.Container.BeginLifetimeScope ()) {
				ISQLite sqlite = AppContainer.Container.Resolve<ISQLite> ();
				sqlite.ClearUserDocuments ();
				SNMobileDatabase.resetSeccionesSync ();
			}
		}

		/// <summary>
		/// Sign-out. The device token is removed on the server unless utils.isEFFM() is true, then
		/// local data is wiped and the two other controllers are reset.
		/// </summary>
		public void closeSession (Action<string> afterCloseSession)
		{
			// The login is read before resetTablas deletes the tables, because the callback still
			// needs it afterwards.
			string nLogin = "";
			Usuario actual = getSession ();
			if (actual != null && actual.LoginReal != null) {
				nLogin = actual.LoginReal;
			}
			if (!utils.isEFFM ()) {
				try {
					var token = utils.GetDeviceToken ();
					JObject body = new JObject ();
					body ["login"] = nLogin;
					body ["device_token"] = token;
					string rol = actual.Rol;
					int idPersona = actual.GetIdPersona ();
					string codigoPais = actual.CodigoPais;
					JArray generic = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());
					// The server response is ignored, and any exception here is swallowed so the
					// local reset always runs.
					conn.PostToAPI (body, Connection2.borrarToken_url, false, generic);
				} catch (Exception e) {
				}
			}
			resetTablas ();
			ExtracurricularesController.ResetInstance ();
			MaterialDocenteController.ResetInstance ();
			if (afterCloseSession != null) {
				// The callback receives the login, or an empty string when there was no session or
				// LoginReal was null.
				afterCloseSession (nLogin);
			}
		}

		public void renameDB ()
		{
			ISQLite sqlite = AppContainer.Container.Resolve<ISQLite> ();
			sqlite.renameDB ();
		}

		/// <summary>
		/// Switches the active account by comparing Login values with ordinal-style CompareTo. All
		/// accounts are loaded into memory and their selection flags are set before resetSync runs.
		/// After that, every account is written back with insertaUsuario.
		/// </summary>
		public void cambiarCuenta (Usuario cuentaSeleccionada)
		{
			// Replaces the shared DAO field, so later calls on this controller use the new
			// instance too.
			usuarioDao = new UsuarioDAO (1);
			List<Usuario> listaUsuario = usuarioDao.getCuentas ();
			foreach (Usuario user in listaUsuario) {
				if (user.Login.CompareTo (cuentaSeleccionada.Login) == 0) {
					user.Seleccionada = true;
				} else {
					user.Seleccionada = false;
				}
			}
			resetSync ();
			foreach (Usuario user in listaUsuario) {
				usuarioDao.insertaUsuario (user);
			}
		}

		public void newDatabase ()
		{
			// Token removal has its own try block, so if it throws, the database is still
			// recreated and the controllers are reset. Errors are swallowed silently.
			try {
				var token = utils.GetDeviceToken ();
				var actual = getSession ();
				string nLogin = "";
				if (actual != null && actual.LoginReal != null) {
					nLogin = actual.LoginReal;
				}
				JObject body = new JObject ();
				body ["login"] = nLogin;
				body ["device_token"] = token;
				string rol = actual.Rol;
				int idPersona = actual.GetIdPersona ();
				string codigoPais = actual.CodigoPais;
				JArray generic = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());

				conn.PostToAPI (body, Connection2.borrarToken_url, false,generic);
			} catch (Exception e) {
			}
			try {
				using (var scope = AppContainer.Container.BeginLifetimeScope ()) {
					ISQLite sqlite = AppContainer.Container.Resolve<ISQLite> ();
					sqlite.ClearUserDocuments ();
					Task.Delay (1500).Wait ();
					// Calls createDatabase directly, unlike resetTablas, which deletes the tables
					// and then runs updateDatabase.
					SNMobileDatabase.createDatabase ();
				}
				ExtracurricularesController.ResetInstance ();
				MaterialDocenteController.ResetInstance ();
			} catch (Exception e) {
			}
		}

		/// <summary>
		/// True only for a stored user with Inactivo 0, ActivoColegio 1 and DesactivaPub 0. For
		/// example, a user with Inactivo 0, ActivoColegio 1 and DesactivaPub 1 gives false.
		/// </summary>
		public bool TieneSesionActiva ()
		{
			Usuario usuario = usuarioDao.get ();
			return usuario != null && usuario.Inactivo == 0 && usuario.ActivoColegio == 1 && usuario.DesactivaPub == 0;
		}

		public List<GoogleColegio> getColegiosGoogle ()
		{
			return gooleColegioDao.get ();
		}

		public Usuario getUsuarioInicial ()
		{
			return usuarioDao.get ();
		}

		/// <summary>
		/// Looks up another user on the server. It has no connectivity check, returns null on an
		/// empty response and builds the Usuario from "usuarios" with flags true and false.
		/// </summary>
		public Usuario getUsuarioByLogin (string login)
		{
			try {
				JObject contenido = new JObject ();
				contenido ["login"] = login;
				var actual = getSession ();
				string rol = actual.Rol;
				int idPersona = actual.GetIdPersona ();
				string codigoPais = actual.CodigoPais;
				JArray generic = utils.getGenericToken (rol, codigoPais, idPersona.ToString ());
				JObject jsonresponse = conn.PostToAPI (contenido, Connection2.user_login_url, false, generic);
				if (jsonresponse == null) {
					return null;
				}
				return new Usuario (jsonresponse.GetValue ("usuarios"), true, false);
			} catch (DataLayerException dle) {
				throw;
			}
		}

		/// <summary>
		/// Replaces the linked accounts. The result of usuarioDao.get() is saved, all users are
		/// deleted, and that saved user is re-inserted before the new accounts from the array are
		/// added.
		/// </summary>
		public void actualizarOtrasCuentas (JArray otrasCuentasJArrray)
		{
			Usuario apoderado = usuarioDao.get ();
			usuarioDao.borraUsuarios ();
			usuarioDao.insertaUsuario (apoderado);
			if (otrasCuentasJArrray != null) {
				foreach (JToken cuenta in otrasCuentasJArrray) {
					Usuario nuevocuenta = new Usuario (cuenta, false, false);
					usuarioDao.insertaUsuario (nuevocuenta);
				}
			}
		}

		/// <summary>
		/// Local-only update passed straight to the DAO. No request reaches the server.
		/// </summary>
		public void updateDatoUsuario (string user, string pass, string passnueva)
		{
			usuarioDao.updateUsuarioLocal (user, pass, passnueva);
		}
		#endregion

	}
}
