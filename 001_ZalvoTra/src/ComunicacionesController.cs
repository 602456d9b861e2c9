/*
 * Syncs school communications from a remote JSON API into local storage and serves them back to
 * the app. updateComunicaciones posts the session user's identity with a generic token and lets
 * ManejadorDeErrores judge the returned "estado". When that allows processing, it rebuilds the
 * local messages and also stores display config, sections and permissions. updateContent fetches
 * one message's HTML body and attachments, and getContent later marks the message read and
 * base64-decodes the stored body. descargarAdjunto returns an attachment file, taking it from the
 * local cache when present and downloading it otherwise. Comunicacion is the message model, built
 * field by field from JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text;
using Autofac;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;

namespace ZalvoTra
{
    /// <summary>
    /// Section controller for communications, registered under ID_SECCION and CODIGO; the logged-in
    /// user is read once in the constructor and reused by every request.
    /// </summary>
    public class ComunicacionesController : ControladorSeccionBase
    {
        /// <summary>
        /// Section key passed to setLastUpdate and updatePosicion.
        /// </summary>
        public const int ID_SECCION = 7;
        /// <summary>
        /// Also the JSON key for the per-student message groups and their inner lists, and the
        /// permission name looked up by mostrarSeccion.
        /// </summary>
        public const string CODIGO = "comunicaciones";
        private ComunicacionesDAO comunicacionesDao;
        private ConfigComunicacionesDAO configDao;
        private VariablesSesionController vs;
		/// <summary>
		/// Plain connection used only for attachment downloads; conn2 carries the JSON API posts.
		/// </summary>
		private Connection conn = new Connection();
		private Connection2 conn2 = new Connection2();
        private IUtils utils;
        /// <summary>
        /// Assigned only here in the constructor, so a session change after construction is not
        /// seen by this instance.
        /// </summary>
        private Usuario user;

        public ComunicacionesController()
            : base()
        {
            IdSeccion = ID_SECCION;
            Codigo = CODIGO;
            vs = new VariablesSesionController();
            configDao = new ConfigComunicacionesDAO();
            comunicacionesDao = new ComunicacionesDAO();
            user = LoginController.Instance.getSession();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = scope.Resolve<IUtils>(); 
            }
        }

        /// <summary>
        /// Returns an INTERNET action when offline, when the response is null or when "contenido"
        /// is missing; otherwise it returns the processed estado, and local data is replaced only
        /// when that estado says Procesar.
        /// </summary>
        public ManejadorDeErrores.Accion updateComunicaciones()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Session flag: 1 when connected here, 0 in the offline branch.
                vs.PutInt(vs.HAS_INTERNET, 1);
                String rol = user.Rol;
                int idcolegio = user.IdIntranetColegio;
                int tipo = user.Tipo;

                // Tipo 1 uses the family-relation id and any other tipo uses the student id; this
                // id is sent in the body, the token and as owner of the apoderado messages.
                int idpersona = tipo == 1 ? user.IdRelFamiliar : user.IdAlumno;
                String uuid = user.Uuid;
				JObject posting = new JObject();
				posting["rol"] = rol;
				posting["idintranet"] = idcolegio;
				posting["tipo"] = tipo;
				posting["idpersona"] = idpersona;
				posting["uuid"] = uuid;
				//Rescato el codigo del pais desde la sesion del usuario
				String idpais = user.CodigoPais;
				JArray token = utils.getGenericToken(rol,idpais,idpersona.ToString());
				// The token array is built from rol, country code and the person id as text.
				JObject json_response = this.conn2.PostToAPI(posting, Connection2.comunicaciones_url, true, token);
				
                
                // A null response is reported with the same INTERNET action as being offline.
                if (json_response == null)
                {
                    ManejadorDeErrores.Accion accion = new ManejadorDeErrores.Accion((int)ManejadorDeErrores.Errores.INTERNET, true, "");
                    return accion;
                }
                else
                {
                    JObject estado = (JObject)json_response.GetValue("estado");
                    ManejadorDeErrores.Accion estadoProcesar = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                    if (estadoProcesar.Procesar)
                    {
						JObject contenido = (JObject)json_response.GetValue("contenido");
						// Even with an accepted estado, a response without "contenido" is treated
						// as a connection failure.
						if (contenido == null)
						{
							ManejadorDeErrores.Accion accion = new ManejadorDeErrores.Accion((int)ManejadorDeErrores.Errores.INTERNET, true, "");
							return accion;
						}
                        SeccionesController seccionesCtrl = new SeccionesController();
                        int seccionId = ComunicacionesController.ID_SECCION;
                        // The timestamp is written before the local rows are replaced.
                        seccionesCtrl.setLastUpdate(seccionId, DateTime.Now.ToString(), 0);
                        // Cleared first, so after this sync the stored messages come only from
                        // this response.
                        comunicacionesDao.deleteAll();
                        // Every Comunicacion built in this sync shares this school path.
                        string rutaColegio = (string)contenido.SelectToken("ruta_colegio");
                        // Each group holds an "idalumno" and its own "comunicaciones" array,
                        // stored with tipoUsuario 2 under that student's id; the try wraps the
                        // whole inner loop, so a bad idalumno or a bad message stops the rest of
                        // that group but not the next group.
                        foreach (JObject json in (JArray)contenido.SelectToken(CODIGO))
                        {
                            int idAlumno;
                            try
                            {
                                idAlumno = (int)json.SelectToken("idalumno");
                                foreach (JObject comunicacion_json in (JArray)json.SelectToken(CODIGO))
                                {
                                    Comunicacion comm = new Comunicacion(comunicacion_json, idAlumno, rutaColegio, 2);
                                    comunicacionesDao.insert(comm);
                                }
                            }
                            catch (Exception exception) { };
                        }
                        // Messages for the logged-in person, stored with tipoUsuario 1; each entry
                        // has its own try, so one bad entry is skipped alone.
                        foreach (JObject json in (JArray)contenido.SelectToken("comunicacionesApo"))
                        {
                            try
                            {
                                Comunicacion comm = new Comunicacion(json, idpersona, rutaColegio, 1);
                                comunicacionesDao.insert(comm);
                            }
                            catch (Exception exception) { };
                        }
                        try
                        {
                            // Only tipo 2 users get "comunicacioneshijos", stored under their own
                            // id with tipoUsuario 2; the outer try also absorbs a missing array.
                            if (tipo == 2)
                            {
                                foreach (JObject json in (JArray)contenido.SelectToken("comunicacioneshijos"))
                                {
                                    try
                                    {
                                        Comunicacion comm = new Comunicacion(json, idpersona, rutaColegio, 2);
                                        comunicacionesDao.insert(comm);
                                    }
                                    catch (Exception exception) { };
                                }
                            }
                        }
                        catch (Exception exception) { }

                        JArray config = (JArray)contenido.SelectToken("config");
                        // This local DAO hides the configDao field for the rest of the method.
                        ConfigComunicacionesDAO configDao = new ConfigComunicacionesDAO();
                        if (config.Count > 0)
                            foreach (JObject json in config)
                            {
                                ConfigVisualizacionComunicaciones item = new ConfigVisualizacionComunicaciones(json);
                                configDao.insert(item);
                            }

                        // Sections are optional in the response and are forwarded with false as
                        // the second argument.
                        JToken secciones = contenido.SelectToken("secciones");
                        if (secciones != null)
                        {
                            SeccionesController controller = new SeccionesController();

                            controller.update(secciones, false);

                        }
						// Permissions come from the top level of the response, not from
						// "contenido", and are left untouched when absent or JSON null.
						if (json_response.ContainsKey("permisos") && json_response.GetValue("permisos").Type != JTokenType.Null)
						{
							PermisoDao permisoDao = new PermisoDao();
							// Replaced by exactly the six named entries below; CODIGO supplies the
							// "comunicaciones" entry.
							permisoDao.deleteAll();
							JObject permisos = (JObject)json_response.GetValue("permisos");


							permisoDao.insert(new Permiso(permisos, "calificaciones"));
							permisoDao.insert(new Permiso(permisos, "companeros"));
							permisoDao.insert(new Permiso(permisos, CODIGO));
							permisoDao.insert(new Permiso(permisos, "conducta"));
							permisoDao.insert(new Permiso(permisos, "asistencia"));
							permisoDao.insert(new Permiso(permisos, "materiales"));

						}
                    }

                    // Returned whether or not Procesar was true, so the caller sees the status
                    // from ManejadorDeErrores.
                    return estadoProcesar;
                }
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                ManejadorDeErrores.Accion accion = new ManejadorDeErrores.Accion((int)ManejadorDeErrores.Errores.INTERNET, true, "");
                return accion;
            }
        }

        /// <summary>
        /// Delegates to the DAO; the parameterless overload below passes no filter.
        /// </summary>
        public List<Comunicacion> getByPersona(int idPersona, int tipoUsuario)
        {
            return comunicacionesDao.getByPersona(idPersona, tipoUsuario);
        }

        public List<Comunicacion> getByPersona()
        {
            return comunicacionesDao.getByPersona();
        }

        public Comunicacion getComunicacion(int idComunicacion)
        {
            return comunicacionesDao.get(idComunicacion);
        }

        public Comunicacion getComunicacion(string idComunicacionString)
        {
            return comunicacionesDao.get(idComunicacionString);
        }

        /// <summary>
        /// The DAO takes the message id first, then person and user type.
        /// </summary>
        public Comunicacion getComunicacion(int idPersona, int tipoUsuario, int idComunicacion)
        {
            return comunicacionesDao.get(idComunicacion, idPersona, tipoUsuario);
        }

        public ConfigVisualizacionComunicaciones GetConfig(int nivel)
        {
            return configDao.get(nivel);
        }

        public List<ConfigVisualizacionComunicaciones> GetConfigs()
        {
            return configDao.get();
        }

        /// <summary>
        /// With isEFFM the stored permission under CODIGO decides, and no permission row means
        /// hidden. Otherwise the section shows when any config publishes: Publicar values 0, 0, 1
        /// sum to 1 and show it, and an empty config list sums to 0 and hides it.
        /// </summary>
        override public bool mostrarSeccion(bool isEFFM)
        {
            if (isEFFM)
            {
                PermisoDao permisoDao = new PermisoDao();
                Permiso permiso = permisoDao.GetPermisoByNombre(CODIGO);
                if (permiso == null)
                    return false;
                else
                    return permiso.Valor;
            }
            else
            {
                return GetConfigs().Sum(it => it.Publicar) > 0;
            }
        }

        override public void setPosicion(int posicion)
        {
            SeccionesController seccionesCtrl = new SeccionesController();
            // Position is stored under this section's ID_SECCION.
            seccionesCtrl.updatePosicion(ID_SECCION, posicion);
        }

        /// <summary>
        /// Returns without any signal when offline or when the API returns null, so callers cannot
        /// tell a skipped fetch from a completed one.
        /// </summary>
        public void updateContent(Comunicacion comm, int idPersonaSeleccionada, int tipoPersonaSeleccionada)
        {
            if (!CrossConnectivity.Current.IsConnected)
                return;
            string rol = user.Rol;
            int idIntranetColegio = user.IdIntranetColegio;
            int userId = 0;
            // Same id choice as updateComunicaciones: tipo 1 uses IdRelFamiliar, otherwise
            // IdAlumno.
            if (user.Tipo == 1)
            {
                userId = user.IdRelFamiliar;
            }
            else
            {
                userId = user.IdAlumno;
            }
            string codpais = user.CodigoPais;
            // A positive numeric id is sent as text; otherwise the string id is sent, matching the
            // Comunicacion constructor's fallback when id_comunicacion is not an int.
            string idcomunicacion =  comm.IdComunicacion > 0? comm.IdComunicacion.ToString() : comm.IdComunicacionString;
			JObject posting = new JObject();
			posting["rol"] = rol;
			posting["codpais"] = codpais;
			posting["idcomunicacion"] = idcomunicacion;
			// The sender's usuarioct from the list sync is echoed back with the detail request.
			posting["usuarioct"] = comm.UsuarioCt;
			posting["recodificar"] = "1";
			JArray token = utils.getGenericToken(rol,codpais,userId.ToString());
			JObject content = this.conn2.PostToAPI(posting, Connection2.comunicaciones_detalle_url, true, token);
            if (content == null)
                return;
            string contentString;
            // Stored as received; getContent base64-decodes Content when it is read back.
            contentString = (string)content.SelectToken("html");


            // A message with only a string id (IdComunicacion 0) keeps its body under that id, as
            // its attachments below.
            if (comm.IdComunicacion != 0)
                comunicacionesDao.addContent(comm.IdComunicacion, idPersonaSeleccionada, tipoPersonaSeleccionada, contentString);
            else
                comunicacionesDao.addContent(comm.IdComunicacionString, idPersonaSeleccionada, tipoPersonaSeleccionada, contentString);
            JArray adjuntos = (JArray)content.SelectToken("adjuntos");
            // Called with no arguments right before this message's attachments are inserted.
            comunicacionesDao.deleteAdjuntos();
            foreach (JObject adjunto_json in adjuntos)
            {
                // Each attachment has its own try, so a malformed entry is dropped without
                // stopping the rest.
                try
                {
                    ComunicacionAdjunto adjunto;
                    if (comm.IdComunicacion != 0)
                    {
                        // Attachments are keyed by the same id kind as the body: numeric when
                        // nonzero, else the string id.
                        adjunto = new ComunicacionAdjunto(adjunto_json, idPersonaSeleccionada, tipoPersonaSeleccionada, comm.IdComunicacion);
                    }
                    else
                    {
                        adjunto = new ComunicacionAdjunto(adjunto_json, idPersonaSeleccionada, tipoPersonaSeleccionada, comm.IdComunicacionString);
                    }

                    comunicacionesDao.insertAdjunto(adjunto);
                }
                catch (Exception exception) { }
            }
        }







        /// <summary>
        /// Looks the message up by numeric id, person and type, then writes state 2 both on the
        /// object and through the DAO, but only when it is not already 2.
        /// </summary>
        public string getContent(int idComunicacion, int idPersona, int tipoUsuario)
        {
            Comunicacion comm = comunicacionesDao.get(idComunicacion, idPersona, tipoUsuario);
            if (comm.Estado != 2)
            {
                comm.Estado = 2;
                comunicacionesDao.marcarComoLeida(comm.IdComunicacion, comm.IdPersona, comm.TipoUsuario);
            }

            // Content is base64 text of UTF-8 bytes; a null body gives an empty string, and a
            // non-base64 value makes Convert throw FormatException.
            if (comm.Content != null)
            {

                byte[] data = Convert.FromBase64String(comm.Content);
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The lookup uses only the string id; marking it read uses the person and type stored on
        /// the found row.
        /// </summary>
        public string getContent(string idComunicacion, int idPersona, int tipoUsuario)
        {
            Comunicacion comm = comunicacionesDao.get(idComunicacion);
            if (comm.Estado != 2)
            {
                comm.Estado = 2;
                comunicacionesDao.marcarComoLeida(comm.IdComunicacionString, comm.IdPersona, comm.TipoUsuario);
            }

            if (comm.Content != null)
            {

                byte[] data = Convert.FromBase64String(comm.Content);
                return Encoding.UTF8.GetString(data, 0, data.Length);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The DAO expects person and type before the message id.
        /// </summary>
        public List<ComunicacionAdjunto> getAdjuntos(int idComunicacion, int idPersona, int tipoUsuario)
        {
            return comunicacionesDao.getAdjuntos(idPersona, tipoUsuario, idComunicacion);
        }

        public List<ComunicacionAdjunto> getAdjuntos(string idComunicacion, int idPersona, int tipoUsuario)
        {
            return comunicacionesDao.getAdjuntos(idPersona, tipoUsuario, idComunicacion);
        }

        /// <summary>
        /// Resolves its own IUtils from the container, hiding the field.
        /// </summary>
        public string descargarAdjunto(string rutaColegio, string nombre, string ruta)
        {
            IUtils utils;
            using (AppContainer.Container.BeginLifetimeScope())
            {
                utils = AppContainer.Container.Resolve<IUtils>();
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                // A non-null path from the local cache folder is returned without any download;
                // this check runs only while connected.
                string url = utils.existeArchivo(nombre, "comunicaciones_adjuntos");
				if (url != null)
				{
					return url;

				}

                Stream stream;
                // A positive session COMUNICACION_ID downloads through the school path with
                // rutaColegio, nombre and ruta. A missing value, which defaults to -1, or any
                // other non-positive value uses the cloud download with ruta alone.
                if (vs.GetInt(vs.COMUNICACION_ID, -1) > 0)
                {
                    stream = conn.comunicacionesGetAdjunto(rutaColegio, nombre, ruta);
                }
                else
                {
                    stream = conn.comunicacionesCloudGetAdjunto(ruta);
                }

                url = utils.creaArchivo(stream, nombre, "comunicaciones_adjuntos");

                return url;
            }
            else
            {
                // Unlike updateComunicaciones, the offline case here throws instead of returning
                // an action.
                throw new DataLayerException("", DataLayerException.INTERNET_ERROR);
            }
        }
    }

    /// <summary>
    /// Message row. TipoUsuario is set by the caller: 2 for per-student and hijos lists, 1 for
    /// comunicacionesApo.
    /// </summary>
    public class Comunicacion
    {
        public Comunicacion()
        {

        }

        /// <summary>
        /// Each field is read in its own try, so a field that fails conversion keeps its default
        /// while the rest are still filled.
        /// </summary>
        public Comunicacion(JObject json, int idPersona, string rutaColegio, int tipoUsuario)
        {
            try
            {
                this.IdPersona = idPersona;
            }
            catch
            {

            }

            try
            {
                // When the id cannot be read as an int, it is kept as a string and IdComunicacion
                // stays 0, which the controller treats as the signal to use IdComunicacionString.
                this.IdComunicacion = (int)json.SelectToken("id_comunicacion");
            }
            catch
            {
                this.IdComunicacionString = (string)json.SelectToken("id_comunicacion");
            }

            try
            {
                this.TipoUsuario = tipoUsuario;
            }
            catch
            {

            }

            try
            {
                this.Asunto = (string)json.SelectToken("asunto");
            }
            catch
            {

            }

            try
            {
                this.Adjunto = (int)json.SelectToken("adjunto");
            }
            catch
            {

            }

            try
            {
                this.Importancia = (int)json.SelectToken("importancia");
            }
            catch
            {

            }

            try
            {
                this.FechaIngreso = (string)json.SelectToken("fecha_ingreso");
            }
            catch
            {

            }


			try
			{
				this.Estado = (int)json.SelectToken("estado");
			}
			catch
			{

			}

            try
            {
                this.NombreRemitente = (string)json.SelectToken("nombre");
            }
            catch
            {

            }

            try
            {
                this.ApellidoRemitente = (string)json.SelectToken("apellido");
            }
            catch
            {	

            }
            try
            {
                this.MailRemitente = (string)json.SelectToken("mail_replayto");
            }
            catch
            {

            }

            // Taken from the parameter, so it needs no guard.
            this.RutaColegio = rutaColegio;

            try
            {
                this.UsuarioCt = (int)json.SelectToken("usuarioct");
            }
            catch
            {

            }
        }

        public int IdPersona { get; set; }
        public int TipoUsuario { get; set; }
        /// <summary>
        /// Nonzero values identify the message; 0 means IdComunicacionString is the identity
        /// instead.
        /// </summary>
        public int IdComunicacion { get; set; }
        public string IdComunicacionString { get; set; }
        public string Asunto { get; set; }
        public int Adjunto { get; set; }
        public int Importancia { get; set; }
        public string FechaIngreso { get; set; }
        /// <summary>
        /// getContent sets this to 2 when the message is opened.
        /// </summary>
        public int Estado { get; set; }
        public string NombreRemitente { get; set; }
        public string ApellidoRemitente { get; set; }
        public string MailRemitente { get; set; }
        /// <summary>
        /// Base64 body, decoded by getContent; null when no body has been stored.
        /// </summary>
        public string Content { get; set; }
        public string RutaColegio { get; set; }
        /// <summary>
        /// Sent back as "usuarioct" by updateContent when it requests the detail.
        /// </summary>
        public int UsuarioCt { get; set; }
    }
}
