/*
 * Drives the cloud communications section: it calls the remote communication service, caches the
 * results through ComunicacionCloudDAO and returns cached rows to callers. The service methods
 * share one sequence: check connectivity and store the result in the HAS_INTERNET session flag,
 * make sure a token is held, build a JSON body, call through a new Connection3, require a
 * "respuesta" object and stop on a reported error. They then replace tokenHeader with the
 * response's newToken before reading the payload. These methods swallow exceptions and report
 * failure as false, 0 or an early return; descargarArchivo instead throws when offline.
 */
using ZalvoTra;
using Autofac;
using System;
using System.Collections.Generic;
using ZalvoTra.AL;
using Plugin.Connectivity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using ZalvoTra.NL;
using System.IO;

namespace ZalvoTra
{
	//short-desc: controlador para seccion comunicaciones cloud
	public class ComunicacionCloudController : ControladorSeccionBase
	{
		/// <summary>
		/// CODIGO also serves as the response key that holds the communications list, and as the
		/// second argument passed to the file utilities.
		/// </summary>
		public const int ID_SECCION = 7;
		public const string CODIGO = "comunicaciones";

        /// <summary>
        /// Longer timeout given to Connection3 for the reply and send calls, which can carry base64
        /// file attachments.
        /// </summary>
        public const long timeoutRequest = 300000;

		VariablesSesionController vs;
		ComunicacionCloudDAO comunicacionCloudDAO;
		/// <summary>
		/// Each service method reassigns this with the current tokenHeader, so every call uses the
		/// token held at that moment.
		/// </summary>
		Connection3 conn;

        /// <summary>
        /// Token sent with requests. It is loaded once in the constructor, filled by getToken when
        /// empty, and replaced by the newToken of each response that reports no error.
        /// </summary>
        string tokenHeader;

        //Dependencia Android
        IUtils utils;

        TokenFenbetorAPIController tokenFenbetorAPIController;
				
		public ComunicacionCloudController()
		{
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;

			comunicacionCloudDAO = new ComunicacionCloudDAO();
			vs = new VariablesSesionController();
			// IUtils is resolved from the Autofac container, so an implementation must be
			// registered before this controller is built.
			utils = AppContainer.Container.Resolve<IUtils>();
            tokenFenbetorAPIController = new TokenFenbetorAPIController();
            // The stored token is read only here; if it is empty, getToken fetches one on the
            // first service call.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
		}

		//long-desc: se obtiene la configuración de comunicaciones cloud
		public ComunicacionCloudConfiguracion getobtenerConfigComCloud()
		{
			return comunicacionCloudDAO.obtenerConfigComCloud();
		}
		//SNMOBILE-1212
		public override bool mostrarSeccion(bool isEFFM)
		{
			// The section is shown regardless of isEFFM.
			return true;
		}

		//SNMOBILE-1729 - permite cambiar la posicion actual en BD de una seccion
		public override void setPosicion(int posicion)
		{
			// Saves the new position for this section's id through SeccionesController.
			var controller = new SeccionesController();
			controller.updatePosicion(ID_SECCION, posicion);
		}

		public List<ComunicacionCloud> getComunicacionesUsuarioBD(int idPersona, int tipoUsuario)
		{
			return comunicacionCloudDAO.getByPersona(idPersona, tipoUsuario);
		}

		public ComunicacionCloud getComunicacionEspecificaBD(string uuidComunicacion, int idPersona, int tipoUsuario)
		{
			return comunicacionCloudDAO.getComunicacion(uuidComunicacion, idPersona, tipoUsuario);
		}

		/// <summary>
		/// Downloads one page of communications for the session user and caches it. Returns true
		/// only when the page had items and all were stored. False means one of: offline, no token,
		/// a bad or error response, or an empty page, so a caller can stop paging on false.
		/// Example: offset 0 clears the cache and stores items 1–10; offset 10 then adds items
		/// 11–20 without clearing.
		/// </summary>
		public bool getComunicacionesServicio(string app, int offset)
		{
			string functionName = "CloudConfiguracionController.getComunicacionesServicio::";

			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return false;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			if (!getToken(functionName, app))
			{
				return false;
			}

			conn = new Connection3(tokenHeader);
			Usuario user = LoginController.Instance.getSession();
			int idColegioUsuario = user.IdIntranetColegio;
			int tipoPersonaUsuario = user.Tipo;
            // The person id depends on the user type: Tipo 1 uses IdRelFamiliar and any other type
            // uses IdAlumno. For the two app identifiers checked below, IdEF replaces it.
            int idPersonaUsuario = tipoPersonaUsuario == 1 ? user.IdRelFamiliar : user.IdAlumno;
            if (app == "cl.fenbetor.pelrefenfamilia" || app == "com.fenbetor.pelrefenfamilia.huawei")
            {
                idPersonaUsuario = user.IdEF;
            }

            JObject json = new JObject();
			json["idSt"] = idPersonaUsuario;
			json["idCliente"] = idColegioUsuario;
			json["tipoPersona"] = tipoPersonaUsuario;
			// The page size of 10 is fixed here; the offset comes from the caller.
			json["limit"] = 10;
			json["mobile"] = true;
			json["offset"] = offset;

			JObject response = conn.PostToAPIFenbetorCloud(json, Connection3.comunicacion_getComunicacionesExterno_url);

			if (response == null)
			{
				return false;
			}

			try
			{
				if (!response.ContainsKey("respuesta"))
				{
					return false;
				}

				JObject respuesta = (JObject)response.GetValue("respuesta");
				JToken errorToken = respuesta["error"];

				if (tokenFenbetorAPIController.thereIsError(errorToken, functionName))
				{
					return false;
				}

				try
				{
					JToken newToken = response["newToken"];
					tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);


					if (!respuesta.ContainsKey(CODIGO))
					{
						return false;
					}

					// The cache is emptied only for the first page, and before the empty-page
					// check. A first page with no items therefore leaves the cache empty and
					// returns false.
					if (offset == 0)
					{
						comunicacionCloudDAO.deleteAllComunicacionesCloud();
					}

					JArray comunicaciones = (JArray)respuesta.GetValue(CODIGO);

					if (comunicaciones.Count == 0)
					{
						return false;
					}

					foreach (var c in comunicaciones)
					{
						// Items are stamped with the same person id sent in the request, including
						// the IdEF substitution.
						var comunicacion = (JObject)c;
						if (comunicacion != null && comunicacion.Type != JTokenType.Null)
						{
							ComunicacionCloud comunicacionLocal = new ComunicacionCloud(comunicacion, idPersonaUsuario, tipoPersonaUsuario, idColegioUsuario);
							comunicacionCloudDAO.insert(comunicacionLocal);
						}
					}

					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Posts a reply to an existing communication, optionally with base64 files. Returns 1 when
		/// the service answers with a non-empty uuidComunicacion, otherwise 0. For the two app
		/// identifiers checked, user.IdEF replaces the idPersona argument. idCliente always comes
		/// from the session.
		/// </summary>
		public int postResponderComunicacionServicio(int idPersona, string asunto, string mensaje, string remitente, string label, string uuidComunicacion, int tipoUsuario, List<ComunicacionCloudAdjuntoEnviar> files, string app)
		{
			string functionName = "postResponderComunicacionServicio::";

			int result = 0;

			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return 0;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			if (!getToken(functionName, app))
			{
				return 0;
			}

			conn = new Connection3(tokenHeader, timeoutRequest);
			Usuario user = LoginController.Instance.getSession();
			int idColegio = user.IdIntranetColegio;
      if (app == "cl.fenbetor.pelrefenfamilia" || app == "com.fenbetor.pelrefenfamilia.huawei")
      {
          idPersona = user.IdEF;
      }
            JObject response;
			JObject json = new JObject();
			json["idSt"] = idPersona;
			json["idCliente"] = idColegio;
			json["asunto"] = asunto;
			json["mensaje"] = mensaje;
			json["remitente"] = remitente;
			json["label"] = label;
			json["uuidComunicacion"] = uuidComunicacion;
			json["tipoPersona"] = tipoUsuario;

			JArray filesArray = null;
			// A null list omits the "files" key; an empty list sends an empty array.
			if (files != null)
			{
				filesArray = new JArray();
				foreach (ComunicacionCloudAdjuntoEnviar f in files)
				{
					JObject jobjF = new JObject();
					jobjF["name"] = f.name;
					jobjF["type"] = f.type;
					jobjF["b64"] = f.b64;
					filesArray.Add(jobjF);
				}
				json["files"] = filesArray;
			}

			response = conn.PostToAPIFenbetorCloud(json, Connection3.comunicacion_responderComunicacion_url);

			if (response == null)
			{
				return 0;
			}

			try
			{
				if (!response.ContainsKey("respuesta"))
				{
					return 0;
				}

				JObject respuesta = (JObject)response.GetValue("respuesta");
				JToken errorToken = respuesta["error"];

				if (tokenFenbetorAPIController.thereIsError(errorToken, functionName))
				{
					return 0;
				}

				try
				{
					JToken newToken = response["newToken"];
					tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
		
					if (!respuesta.ContainsKey("uuidComunicacion"))
					{
						return 0;
					}

					// A uuidComunicacion that is present but empty counts as failure.
					if ((string)respuesta.GetValue("uuidComunicacion") != "")
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Marks a communication as read, first on the server and then in the local cache, and
		/// returns 1 on success. The local update runs only after the server reports no error.
		/// idPersona and tipoUsuario are not sent; they serve only to locate the local row.
		/// </summary>
		public int postMarcarComoLeidaServicio(string uuidComunicacion, int idColegio, int idPersona, int tipoUsuario, string app)
		{
			int result = 0;
			string functionName = "postMarcarComoLeidaServicio::";

			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return 0;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			if (!getToken(functionName, app))
			{
				return 0;
			}

			conn = new Connection3(tokenHeader);

			JObject json = new JObject();
			json["idCliente"] = idColegio;
			json["uuidComunicacion"] = uuidComunicacion;
			json["mobile"] = true;

			JObject response = conn.PostToAPIFenbetorCloud(json, Connection3.comunicacion_marcarComoLeido_url);

			if (response == null)
			{
				return 0;
			}

			try
			{
				if (!response.ContainsKey("respuesta"))
				{
					return 0;
				}

				JObject respuesta = (JObject)response.GetValue("respuesta");
				JToken errorToken = respuesta["error"];

				if (tokenFenbetorAPIController.thereIsError(errorToken, functionName))
				{
					return 0;
				}

				try
				{
					JToken newToken = response["newToken"];
					tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

					// The local update comes after the token refresh. If it throws, result stays 0
					// even though the server accepted the call.
					comunicacionCloudDAO.marcarComoLeida(uuidComunicacion, idPersona, tipoUsuario);

					result = 1;
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Fetches the full communication from its url_comunicacion with a GET, and caches its
		/// HTML, attachments and thread messages for the given person. Nothing is returned; the
		/// cached data can be read back with getComunicacionEspecificaBD, getAdjuntosBD and
		/// getHilosBD.
		/// </summary>
		public void getHTMLComunicacionMobileServicio(string url_comunicacion, int idPersona, int idColegio, int tipoUsuario, string uuidComunicacion, string app)
		{
			string functionName = "getHTMLComunicacionMobileServicio::";

			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			if (!getToken(functionName, app))
			{
				return;
			}

			conn = new Connection3(tokenHeader);

			JObject response = conn.GetFromAPIFenbetorCloudCompleta(url_comunicacion);

			if (response == null)
			{
				return;
			}

			try
			{
				if (!response.ContainsKey("respuesta"))
				{
					return;
				}

				JObject respuesta = (JObject)response.GetValue("respuesta");
				JToken errorToken = respuesta["error"];
				if (tokenFenbetorAPIController.thereIsError(errorToken, functionName))
				{
					return;
				}

				try
				{
					JToken newToken = response["newToken"];
					tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

					if (!respuesta.ContainsKey("html_sin_escapar"))
					{
						return;
					}

					string htmlComunicacion = (string)respuesta.GetValue("html_sin_escapar");

					// The HTML is saved before attachments and threads are handled, so it stays
					// stored even if a later step throws.
					comunicacionCloudDAO.setHtmlComunicacion(uuidComunicacion, idPersona, tipoUsuario, htmlComunicacion);

					JArray adjuntos = (JArray)respuesta.GetValue("adjuntos");
					// Attachment rows are cleared before the new list is inserted. Each insert has
					// its own try block, so a bad item is skipped without stopping the rest.
					comunicacionCloudDAO.deleteAdjuntos();
					foreach (var a in adjuntos)
					{
						var adjunto = (JObject)a;
						try
						{
							ComunicacionCloudAdjunto comunicacionAdjunto = new ComunicacionCloudAdjunto(adjunto, idPersona, tipoUsuario, idColegio);
							comunicacionCloudDAO.insertAdjunto(comunicacionAdjunto);
						}
						catch (Exception)
						{
						}
					}

					JArray hilos = (JArray)respuesta.GetValue("hilo");
					// Thread rows are cleared in the same way. Each message is stamped with this
					// communication's uuid as uuid_comunicacion_hilo.
					comunicacionCloudDAO.deleteHilos();
					foreach (var h in hilos)
					{
						var hilo = (JObject)h;
						try
						{
							ComunicacionCloudHilo comunicacionHilo = new ComunicacionCloudHilo(hilo, idPersona, tipoUsuario, idColegio, uuidComunicacion);
							comunicacionCloudDAO.insertHilo(comunicacionHilo);
						}
						catch (Exception)
						{
						}
					}

				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}
		}

		public List<ComunicacionCloudAdjunto> getAdjuntosBD(string idComunicacion, int idPersona, int tipoUsuario)
		{
			return comunicacionCloudDAO.getAdjuntos(idPersona, tipoUsuario, idComunicacion);
		}

		/// <summary>
		/// Returns a local path to the attachment. An existing file with the same name is reused
		/// without any request; otherwise the file is downloaded with the held token. Returns null
		/// when offline and an empty string when the download yields no stream. No token fetch is
		/// attempted, so the download depends on tokenHeader already being set.
		/// </summary>
		public string descargarAdjuntoComunicacion(string IdDocumento, string NombreArchivo, string urlDescarga)
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return null;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			conn = new Connection3(tokenHeader);

			// Verifica existencia del archivo por nombre
			string existArchivo = utils.existeArchivo(NombreArchivo, CODIGO);
			if (existArchivo != null)
			{
				return existArchivo;// Existe --> Abre
			}
			else
			{
				// Hace peticion web
				Stream stream = conn.comunicacionesGetAdjuntoComCloud(urlDescarga);
				if (stream != null)
				{
					existArchivo = utils.creaArchivo(stream, NombreArchivo, CODIGO);
				}
				else
				{
					existArchivo = "";
				}
			}
			return existArchivo;
		}

		public List<ComunicacionCloudHilo> getHilosBD(string uuid_comunicacion_hilo, int idPersona, int tipoUsuario)
		{
			return comunicacionCloudDAO.getHilos(idPersona, tipoUsuario, uuid_comunicacion_hilo);
		}

		/// <summary>
		/// Fetches the recipients available to the user and inserts them into the cache. Existing
		/// recipient rows are not cleared first.
		/// </summary>
		public void getDestinatariosUsuarioSNServicio(int idColegio, int idPersona, int tipoUsuario, string app)
		{
			string functionName = "getDestinatariosUsuarioSNServicio::";

			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			if (!getToken(functionName, app))
			{
				return;
			}

			conn = new Connection3(tokenHeader);

			JObject json = new JObject();
			json["idSt"] = idPersona;
			json["idCliente"] = idColegio;
			json["tipoPersona"] = tipoUsuario;


			JObject response = conn.PostToAPIFenbetorCloud(json, Connection3.comunicacion_getDestinatariosUsuarioSN_url);

			if (response == null)
			{
				return;
			}

			try
			{
				if (!response.ContainsKey("respuesta"))
				{
					return;
				}

				JObject respuesta = (JObject)response.GetValue("respuesta");
				JToken errorToken = respuesta["error"];

				if (tokenFenbetorAPIController.thereIsError(errorToken, functionName))
				{
					return;
				}

				try
				{
					JToken newToken = response["newToken"];
					tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

					if (!respuesta.ContainsKey("destinatarios"))
					{
						return;
					}

					foreach (var d in (JArray)respuesta.GetValue("destinatarios"))
					{
						var dest = (JObject)d;
						if (dest != null)
						{
							var destinatario = new ComunicacionCloudDestinatario(dest, idPersona, tipoUsuario, idColegio);
							comunicacionCloudDAO.insertDestinatario(destinatario);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}


		}

		public List<ComunicacionCloudDestinatario> getDestinatariosBD(int idPersona, int tipoUsuario)
		{
			return comunicacionCloudDAO.getDestinatarios(idPersona, tipoUsuario);
		}

		/// <summary>
		/// Sends a new communication to the given recipients and optional copies, with optional
		/// base64 files. destinatarios and copia are iterated directly, so both lists must be
		/// non-null. An empty copia omits the "cc" key. Returns 1 when the service reports no
		/// error, without checking the payload, and 0 otherwise.
		/// </summary>
		public int sendComunicacionExternoMultipleServicio(int idIntranetColegio, int idPersona, int tipoPersona,
													string asunto, string mensaje, string remitente, string label,
													List<ComunicacionCloudDestinatario> destinatarios, List<ComunicacionCloudDestinatario> copia,
													List<ComunicacionCloudAdjuntoEnviar> files, string app)
		{
			string functionName = "sendComunicacionExternoMultipleServicio::";

			if (!CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return 0;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);

			if (!getToken(functionName, app))
			{
				return 0;
			}

			int result = 0;

			JArray destinatariosToSend = new JArray();
			foreach (ComunicacionCloudDestinatario d in destinatarios)
			{
				JObject jdest = new JObject();
				jdest["uuidDestino"] = d.uuid;
				jdest["claseDestino"] = d.tipo;
				destinatariosToSend.Add(jdest);
			}

			JArray copiaToSend = new JArray();
			foreach (ComunicacionCloudDestinatario c in copia)
			{
				JObject jdest = new JObject();
				jdest["uuidDestino"] = c.uuid;
				jdest["claseDestino"] = c.tipo;
				copiaToSend.Add(jdest);
			}

			JArray filesArray = null;
			if (files != null)
			{
				filesArray = new JArray();
				foreach (ComunicacionCloudAdjuntoEnviar f in files)
				{
					JObject jobjF = new JObject();
					jobjF["name"] = f.name;
					jobjF["type"] = f.type;
					jobjF["b64"] = f.b64;
					filesArray.Add(jobjF);
				}
			}

			conn = new Connection3(tokenHeader, timeoutRequest);

			JObject json = new JObject();
			json["idSt"] = idPersona;
			json["idCliente"] = idIntranetColegio;
			json["tipoPersona"] = tipoPersona;
			json["asunto"] = asunto;
			json["mensaje"] = mensaje;
			json["remitente"] = remitente;
			json["label"] = label;
			json["destinatarios"] = destinatariosToSend;
            if (copiaToSend.Count > 0)
            {
                json["cc"] = copiaToSend;
            }
			if (files != null) {
				json["files"] = filesArray;
			}

			// This endpoint has its own post method and uses the long timeout, as the body may
			// carry base64 files.
			JObject response = conn.PostToAPICloudEnviarComunicacion(json, Connection3.comunicacion_sendComunicacionExternoMultiple);

			// A JSON null response is treated the same as no response.
			if (response == null || response.Type == JTokenType.Null)
			{
				return 0;
			}

			try
			{
				if (!response.ContainsKey("respuesta"))
				{
					return 0;
				}

				JObject respuesta = (JObject)response.GetValue("respuesta");
				JToken errorToken = respuesta["error"];

				if (tokenFenbetorAPIController.thereIsError(errorToken, functionName))
				{
					return 0;
				}

				try
				{
					JToken newToken = response["newToken"];
					tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

					result = 1;
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Makes sure tokenHeader is set, requesting a new token for app only when the field is
		/// null or empty. A token already held is reused without being checked. Returns false only
		/// when that request fails.
		/// </summary>
		private bool getToken(string functionName, string app)
        {
            if (String.IsNullOrEmpty(tokenHeader))
            {
                if (!tokenFenbetorAPIController.getTokenServicio(app, false))
                {
                    return false;
                }
                else
                {
                    tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
                }
            }

            return true;
        }

		/// <summary>
		/// Downloads a file from a plain URL through Connection2, without the token, and saves it.
		/// Returns the saved path, or null when no stream comes back. Unlike the other methods, it
		/// throws DataLayerException when offline instead of returning.
		/// </summary>
		public string descargarArchivo(string url, string nombreArchivo) {
			if (!CrossConnectivity.Current.IsConnected) {
				throw new DataLayerException("", 4);
			}
			Connection2 conn = new Connection2();
			Stream str = conn.GetStreamFromAPI2(url);
			if (str != null) {
				return utils.crearArchivo(str, nombreArchivo);//guardo y devuelvo la ruta del archivo
			}
			return null;
		}
	}
}
