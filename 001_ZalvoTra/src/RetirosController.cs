/*
 * Fetches withdrawal requests, authorised people, reasons, relatives and the initial configuration
 * from a cloud API, stores them in local tables through RetirosDAO, and serves lists from those
 * tables to the screens. Each network method follows the same steps: read the JWT, build a new
 * Connection3, check connectivity and record it in the HAS_INTERNET session variable, send the
 * request, store the returned newToken with updateLocalToken, then parse respuesta.datos. Create,
 * delete and update calls can re-run the fetch methods afterwards so the local tables match the
 * server again. File uploads pick a bucket from the extension, get a signed upload URL, PUT the
 * bytes and register the file record; downloads get a signed download URL and write the stream to
 * a file through IUtils. The conn and tokenHeader fields are overwritten by every call, so calls
 * made on one instance share them.
 */
using ZalvoTra.NL;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using ZalvoTra.AL;

namespace ZalvoTra
{
    /// <summary>
    /// Section controller whose identity (IdSeccion, Codigo) is set in the constructor; visibility
    /// and menu position come from the mostrarSeccion and setPosicion overrides at the end of the
    /// class.
    /// </summary>
    public class RetirosController : ControladorSeccionBase
    {
        /// <summary>
        /// Used both to identify this section to the base class and as the key under which
        /// setPosicion stores the section's position.
        /// </summary>
        public const int ID_SECCION = 20;
        public const string CODIGO = "retiros";

        #region Ionic

        /// <summary>
        /// Read only through getobtenerConfigRetirosCloud, which mostrarSeccion uses to decide
        /// whether the section is enabled.
        /// </summary>
        private RetiroCloudDAO retiroCloudDAO;
        #endregion

        /// <summary>
        /// Replaced by each network method before it sends anything; DescargarArchivo reads it
        /// straight after GetSignedUrl has set it, so that call order matters.
        /// </summary>
        private Connection3 conn;
        /// <summary>
        /// Supplies the JWT read at the start of each call and stores the newToken returned in each
        /// response through updateLocalToken.
        /// </summary>
        private TokenFenbetorAPIController tokenFenbetorAPIController;
        /// <summary>
        /// Session variables holding the HAS_INTERNET flag written by the network methods and the
        /// ID_ALUMNO value read by the student-selection helpers.
        /// </summary>
        private VariablesSesionController vs;
        IUtils utils;
        /// <summary>
        /// Local store for every table this controller fills and reads: initial config, solicitudes
        /// with their personas autorizadas and adjuntos, both autorizado tables with their estados,
        /// motivos and familiares.
        /// </summary>
        private RetirosDAO retiroSolicitudDao;
        /// <summary>
        /// Holds whatever token was last read or returned by updateLocalToken; AgregarPersonas uses
        /// it without reading a fresh one, so it carries the value left by the constructor or the
        /// previous call.
        /// </summary>
        private string tokenHeader;
        public bool publicarSeccion = false;
        /// <summary>
        /// Session captured once at construction; mostrarSeccion reads this copy, so a session
        /// change after the controller is built is not seen by this instance.
        /// </summary>
        private Usuario user;



        /// <summary>
        /// Sets the section identity, creates the DAOs and helper controllers, and reads the token
        /// and session so that methods using the fields before refreshing them have a value.
        /// </summary>
        public RetirosController()
        {
            this.IdSeccion = RetirosController.ID_SECCION;
            this.Codigo = RetirosController.CODIGO;
            retiroSolicitudDao = new RetirosDAO();

            this.retiroCloudDAO = new RetiroCloudDAO();
            tokenFenbetorAPIController = new TokenFenbetorAPIController();
            vs = new VariablesSesionController();
            // Initial token value; most methods read a new one anyway, but AgregarPersonas relies
            // on this or a later stored value.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            user = LoginController.Instance.getSession();
            // IUtils is resolved here because DescargarArchivo needs utils.crearArchivo to write
            // downloaded files; the call is made on AppContainer.Container itself, not on the
            // scope variable.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                utils = AppContainer.Container.Resolve<IUtils>();
            }
        }

        #region Obtiene los datos mediante un Callback desde el API

        /// <summary>
        /// Permite obtener los datos de la carga incial del retiro de un alumno.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetCargaInicialConfig()
        {
            // Label passed to updateLocalToken so the token update can be tagged with the calling
            // method.
            var functionName = "GetCargaInicialConfig::";
            // Read before Task.Run so the background lambda builds its connection with this value.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            // The whole request and parsing run on a thread-pool thread, keeping the blocking
            // query call off the caller's thread; the awaited bool is the only result.
            return await Task.Run(() =>
            {
                conn = new Connection3(tokenHeader, "31");
                // When offline the flag is set to 0 and the method returns false without touching
                // the local tables.
                if (CrossConnectivity.Current.IsConnected)
                {
                    vs.PutInt(vs.HAS_INTERNET, 1);
                    // The initial config query takes no parameters, hence the empty dictionary.
                    JObject respuestaConfigInicial = conn.GetFromAPIFenbetorCloudWithQuery(new Dictionary<string, string>(), Connection3.retiro_cargaInicialConfig);
                    // A null response returns false with HAS_INTERNET already set to 1, so the
                    // flag records connectivity, not a successful call.
                    if (respuestaConfigInicial == null)
                        return false;
                    try
                    {
                        // The new token is stored before the body is inspected, so it is kept even
                        // when respuesta is missing or parsing later fails.
                        var newToken = respuestaConfigInicial["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        // A response without respuesta still ends in true at the return below,
                        // with nothing inserted.
                        if (respuestaConfigInicial.ContainsKey("respuesta"))
                        {
                            JObject respuestaObject = (JObject)respuestaConfigInicial.GetValue("respuesta");
                            var dataObject = (JObject)respuestaObject.GetValue("datos");
                            // Expects respuesta.datos.config to be an array; if datos or config is
                            // absent the foreach hits a null and the catch returns false.
                            var listaSolicitudes = (JArray)dataObject.GetValue("config");
                            foreach (var configInicial in listaSolicitudes)
                            {
                                RetirosCargaInicialConfig retirosCargaInicialConfig = new RetirosCargaInicialConfig((JObject)configInicial);

                                // Rows are only inserted here; clearing them is left to
                                // EliminarConfigsIniciales, and rows inserted before a failing
                                // element stay stored.
                                retiroSolicitudDao.insertConfig(retirosCargaInicialConfig);
                            }
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Any cast or parse exception in the block above ends here, after the
                        // token may already have been updated.
                        return false;
                    }
                }
                else
                {
                    vs.PutInt(vs.HAS_INTERNET, 0);
                }
                return false;
            });
        }

        /// <summary>
        /// Permite obtener la lista de solicitudes de un alumno.
        /// </summary>
        /// <param name="uuidAlumno"></param>
        /// <returns></returns>
        public async Task<bool> GetSolicitudesAlumno(string uuidAlumno, string uuidCategorias, string anio)
        {
            var functionName = "GetSolicitudesAlumno::";
            // Covers exceptions thrown before or while awaiting the task, such as from reading the
            // token; errors inside the lambda are caught by its own try.
            try
            {
                tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
                return await Task.Run(() =>
                {
                    conn = new Connection3(tokenHeader, "26");
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        vs.PutInt(vs.HAS_INTERNET, 1);
                        Dictionary<string,string> parameters = new Dictionary<string,string>();
                        parameters.Add("uuidAlumno", uuidAlumno);
                        // The key carries array-style brackets but a single string value; callers
                        // pass one category UUID.
                        parameters.Add("uuidCategorias[]", uuidCategorias);
                        // Callers in this class pass DateTime.Now.Year, so only the current year
                        // is requested when they trigger a reload.
                        parameters.Add("anio", anio);
                        JObject respuestaSolicitudes = conn.GetFromAPIFenbetorCloudWithQuery(parameters, Connection3.retiro_cargaSolicitudesAlumno);
                        if (respuestaSolicitudes == null)
                            return false;
                        try
                        {
                            var newToken = respuestaSolicitudes["newToken"];
                            tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                            // The whole solicitudes table is cleared before respuesta is checked,
                            // so any response that parses reaches this point and leaves only what
                            // follows. For example, datos.solicitudes = [] leaves the table empty
                            // and the method returns false.
                            retiroSolicitudDao.deleteAllSolicitudes();

                            if (respuestaSolicitudes.ContainsKey("respuesta"))
                            {
                                JObject respuestaObject = (JObject)respuestaSolicitudes.GetValue("respuesta");
                                var dataObject = (JObject)respuestaObject.GetValue("datos");

                                // A missing solicitudes key gives null and takes the false branch
                                // below, after the table was already cleared.
                                var listaSolicitudes = (JArray)dataObject.GetValue("solicitudes");

                                // True is returned only when at least one solicitud was stored; an
                                // empty or missing list gives false even though the cleared table
                                // correctly reflects it.
                                if (listaSolicitudes != null && listaSolicitudes.Count > 0)
                                {
                                    foreach (var solicitud in listaSolicitudes)
                                    {
                                        JObject solicitudObject = (JObject)solicitud;
                                        Solicitud solicitudBD = new Solicitud(solicitudObject);
                                        // The parent row is inserted before its children so its
                                        // Uuid is available to link them.
                                        retiroSolicitudDao.insertSolicitud(solicitudBD);

                                        // The persona_autorizada key must be present, though it
                                        // may be JSON null; if absent, GetValue returns null,
                                        // reading Type throws, and the catch returns false with
                                        // the solicitudes already inserted kept.
                                        if (solicitudObject.GetValue("persona_autorizada").Type != JTokenType.Null)
                                        {
                                            var listaPersonasAutorizadas = (JArray)solicitudObject.GetValue("persona_autorizada");
                                            foreach (var personaAutorizada in listaPersonasAutorizadas)
                                            {
                                                PersonaAutorizada personaAutorizadaBD =
                                                    new PersonaAutorizada((JObject)personaAutorizada);
                                                // The child row is tied to its parent by the
                                                // solicitud's Uuid, which is how
                                                // GetRetiroSolicitudes later finds it.
                                                personaAutorizadaBD.UuidSolicitud = solicitudBD.Uuid;

                                                retiroSolicitudDao.insertPersonaAutorizada(personaAutorizadaBD);
                                            }
                                        }
                                        // Same rule as persona_autorizada: the adjuntos key must
                                        // exist, and a JSON null means no attachments.
                                        if (solicitudObject.GetValue("adjuntos").Type != JTokenType.Null)
                                        {
                                            var listaAdjuntos = (JArray)solicitudObject.GetValue("adjuntos");
                                            foreach (var adjuntos in listaAdjuntos)
                                            {
                                                Adjunto adjuntoBD = new Adjunto((JObject)adjuntos);
                                                // Links each attachment to its solicitud for
                                                // getAllSolicitudesAdjuntoPorAlumno.
                                                adjuntoBD.UuidSolicitud = solicitudBD.Uuid;

                                                retiroSolicitudDao.insertAdjunto(adjuntoBD);
                                            }
                                        }
                                    }
                                    return true;
                                }
                                return false;
                            }
                            // Reached when respuesta is absent: the table has been cleared and the
                            // method still reports true.
                            return true;
                        }
                        catch (Exception e)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        vs.PutInt(vs.HAS_INTERNET, 0);
                    }
                    return false;
                });
            }
            catch (Exception e)
            {
                // Returns false for exceptions outside the lambda; HAS_INTERNET is not changed on
                // this path.
                return false;
            }
        }

        /// <summary>
        /// Permite obtener la lista de autorizado por alumno.
        /// </summary>
        /// <param name="uuidAlumno"></param>
        /// <returns></returns>
        public async Task<bool> GetAutorizadosAlumno(string uuidAlumno, string uuidCategorias, string cargarTodo)
        {
            // Label for the token update in this method.
            var functionName = "GetAutorizadosAlumno::";
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            return await Task.Run(() =>
            {
                conn = new Connection3(tokenHeader, "26");
                if (CrossConnectivity.Current.IsConnected)
                {
                    vs.PutInt(vs.HAS_INTERNET, 1);
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    // Three query parameters: one category, the student UUID under uuid_alumno
                    // (not uuidAlumno as in GetSolicitudesAlumno) and the cargarTodo flag as a
                    // string.
                    parameters.Add("uuidCategorias[]", uuidCategorias);
                    parameters.Add("uuid_alumno", uuidAlumno);
                    parameters.Add("cargarTodo", cargarTodo);
                    JObject respuesta =
                        conn.GetFromAPIFenbetorCloudWithQuery(parameters, Connection3.retiro_autorizadosAlumno);
                    if (respuesta == null)
                        return false;
                    try
                    {
                        var newToken = respuesta["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                        if (respuesta.ContainsKey("respuesta"))
                        {
                            JObject respuestaObject = (JObject)respuesta.GetValue("respuesta");
                            var dataObject = (JObject)respuestaObject.GetValue("datos");

                            var listas = (JArray)dataObject.GetValue("autorizados");

                            // A non-empty list refreshes one of two tables, chosen by cargarTodo;
                            // each branch clears only its own table.
                            if (listas != null && listas.Count > 0)
                            {
                                // Only the exact string "true" selects the full table; any other
                                // value, including "True", takes the else branch.
                                if (cargarTodo == "true")
                                {
                                    // The full table is emptied first, so the list replaces its
                                    // contents.
                                    retiroSolicitudDao.deleteAllAutorizadosTodo();
                                    foreach (var autorizado in listas)
                                    {
                                        JObject jObjectAutorizado = (JObject)autorizado;
                                        // Only entries carrying at least one of the three contact
                                        // keys become AutorizadoTodo rows; the others are skipped
                                        // in this branch.
                                        if (jObjectAutorizado.ContainsKey("telefono_autorizado")
                                            || jObjectAutorizado.ContainsKey("correo_autorizado")
                                            || jObjectAutorizado.ContainsKey("direccion_autorizado")) {
                                            AutorizadoTodo autorizadoTodoBD = new AutorizadoTodo(jObjectAutorizado);
                                            retiroSolicitudDao.insertAutorizadoTodo(autorizadoTodoBD);

                                            // The estado array must be present on every kept
                                            // entry; if it is missing the foreach hits a null, the
                                            // catch returns false, and rows inserted so far stay.
                                            var listaEstados = (JArray)jObjectAutorizado.GetValue("estado");
                                            foreach (var estado in listaEstados)
                                            {
                                                EstadoAutorizado estadoBD = new EstadoAutorizado((JObject)estado);
                                                // Estados are linked by the authorisation UUID so
                                                // GetRetiroAutorizadoTodo can read them back per
                                                // autorizado.
                                                estadoBD.UuidAutorizacion = autorizadoTodoBD.UuidAutorizacion;
                                                retiroSolicitudDao.insertEstadoAutorizado(estadoBD);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The short-list table is emptied before the filtered entries
                                    // below are inserted.
                                    retiroSolicitudDao.deleteAllAutorizados();
                                    foreach (var autorizado in listas)
                                    {
                                        JObject jObjectAutorizado = (JObject)autorizado;
                                        if (!jObjectAutorizado.ContainsKey("telefono_autorizado")
                                            || !jObjectAutorizado.ContainsKey("correo_autorizado")
                                            || !jObjectAutorizado.ContainsKey("direccion_autorizado"))
                                        {
                                            Autorizado autorizadoBD = new Autorizado(jObjectAutorizado);
                                            retiroSolicitudDao.insertAutorizado(autorizadoBD);
                                        } 
                                    }
                                }
                                
                                // True means the list had at least one entry, even if the key
                                // filters inserted none.
                                return true;
                            }
                            else
                            {
                                // An empty or missing list still clears the table chosen by
                                // cargarTodo before returning false. For example, cargarTodo
                                // "false" with autorizados = [] leaves the Autorizado table empty
                                // and the full table untouched.
                                if (cargarTodo == "true")
                                {
                                    retiroSolicitudDao.deleteAllAutorizadosTodo();
                                }
                                else
                                {
                                    retiroSolicitudDao.deleteAllAutorizados();
                                }
                                return false;
                            }
                        }
                        // Without respuesta neither table is touched and the method reports true.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }
                else
                {
                    vs.PutInt(vs.HAS_INTERNET, 0);
                }
                return false;
            });
        }
        #endregion

        #region Carga de archivo
        /// <summary>
        /// Public entry point for uploads; returns the registered file record, or null when the
        /// bytes are empty, the upload fails or the registration is rejected.
        /// </summary>
        public JObject SubirArchivosBucket(string origen, byte[] archivo, string name, string mimeType, int fileSize, string uuidFile)
        {
            return SubirArchivo(origen, archivo, name, mimeType, fileSize, uuidFile);
        }
        /// <summary>
        /// Runs the upload in order: choose a bucket from the extension, ask for a signed upload
        /// URL, PUT the bytes to it, then register the file record with the API. Each step needs
        /// the previous one's result. archivo must not be null, since its Length is read directly.
        /// </summary>
        private JObject SubirArchivo(string origen, byte[] archivo, string name, string mimeType, int fileSize, string uuidFile)
        {
            if (archivo.Length != 0)
            {
                // Splitting on dots and popping the last piece from the stack yields the text
                // after the final dot; "informe.final.PDF" gives "PDF", and a name with no dot
                // gives the whole name.
                Stack<string> splittedName = new Stack<string>(name.Split(new string[1] { "." }, StringSplitOptions.None));
                string ext = splittedName.Pop();
                string mime = mimeType != null || mimeType == "" ? mimeType : GetMimetype(ext) != null || GetMimetype(ext) == "" ? GetMimetype(ext) : "";
                // The bucket depends only on the extension, while uuidFile is passed through
                // unchanged as the object key.
                JObject dataObject = ObtenerBucket(ext, uuidFile);
                // The slash is written as %2F because this path is placed in a query string by
                // GetSecureUploadURL; the record below stores the same path with a plain slash.
                // For origen "docs" and uuid "abc" this gives "docs%2Fabc" here and "docs/abc" in
                // the record.
                string filePath = string.Format("{0}%2F{1}", origen, dataObject["uuidFile"]);
                // The signed URL is requested for the bucket chosen above, with 3600 sent as the
                // expires parameter.
                JObject signedUrl = GetSecureUploadURL(dataObject["bucket"].ToString(), filePath, 3600);
                // A fresh token and connection are needed because GetSecureUploadURL replaced conn
                // with its own.
                this.tokenHeader = this.tokenFenbetorAPIController.getStringTokenJWT();
                this.conn = new Connection3(this.tokenHeader, "26");
                // The byte overload of PutToAPIFenbetorCloud returns a bool, so a failed PUT skips
                // registration and the method returns null.
                if (this.conn.PutToAPIFenbetorCloud(archivo, signedUrl["url"].ToString(), mime, "stream"))
                {
                    string bucketArchivo = mimeType == "video" ? "fenbetor-files" : "fenbetor-files";
                    // The record uses the original-case extension and the caller's mimeType, not
                    // the value computed for the PUT, together with the caller-supplied size.
                    JObject archivoObject = new JObject()
                    {
                        {
                            "uuidArchivo",
                            dataObject["uuidFile"].ToString()
                        },
                        {
                            "bucket",
                            bucketArchivo
                        },
                        {
                            "filePath",
                            string.Format("{0}/{1}", origen, dataObject["uuidFile"])
                        },
                        {
                            "size",
                            fileSize
                        },
                        {
                            "mime",
                            mimeType
                        },
                        {
                            "name",
                            name
                        },
                        {
                            "ext",
                            ext
                        },
                        {
                            "origen",
                            origen
                        }
                    };
                    // The record is returned only when registration yields a non-null response;
                    // its contents are not checked.
                    if (this.conn.PostToAPIFenbetorCloud(archivoObject, "archivos/ingresarBucketArchivo") != null)
                        return archivoObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an object with error and url: an exception yields a message object under error,
        /// while an API-level failure yields error null and url null, so callers must check url
        /// itself.
        /// </summary>
        private JObject GetSecureUploadURL(string bucket, string fileName, int expires)
        {
            var successObject = new JObject() { { "msg", "No fue posible obtener la URL del archivo." } };
            dynamic url = null;
            try
            {
                // Parameters are concatenated without encoding, so bucket and fileName must
                // already be query-safe; SubirArchivo supplies the %2F-encoded path for this
                // reason.
                string queryUrl = "/archivos/getUploadSignedURL?bucketName=" + bucket + "&fileName=" + fileName;

                if ((expires.ToString() ?? "") != "")
                {
                    queryUrl += "&expires=" + expires.ToString();
                }

                this.tokenHeader = this.tokenFenbetorAPIController.getStringTokenJWT();
                conn = new Connection3(tokenHeader, "26");
                // This call takes the full query path instead of a parameter dictionary, and the
                // response's newToken is not stored here.
                JObject cloudJObject = conn.GetFromAPIFenbetorCloudCompleta(queryUrl);
                if (cloudJObject != null)
                {
                    JObject respuestaObject = (JObject)cloudJObject.GetValue("respuesta");
                    if (respuestaObject != null)
                    {
                        dynamic error = (string)respuestaObject.GetValue("error");
                        dynamic urlConnection = (string)respuestaObject.GetValue("url");
                        // The url is accepted only when respuesta has no error string and does
                        // have a url.
                        if (error == null && urlConnection != null)
                        {
                            url = urlConnection;
                        }
                    }
                }

                // url stays null when cloudJObject or respuesta is missing or when the API
                // reported an error.
                return new JObject() { { "error", null }, { "url", url } };
            }
            catch (Exception)
            {
                return new JObject()
                {
                    {"error", successObject},
                    {"url", url}
                };
            }
        }

        /// <summary>
        /// Chooses between two fixed bucket names: extensions found in GetExtensionesConversor use
        /// the second one, all others the first. For example "DOCX" is lowercased to "docx", found,
        /// and gets the second bucket, while "mp4" is not in the list and gets the first.
        /// </summary>
        private JObject ObtenerBucket(string extension, string uuidFile)
        {
            // The list holds lowercase entries, so the extension is lowercased before the
            // exact-match search.
            extension = extension.ToLower();
            string[] extensionesConversor = GetExtensionesConversor();
            if (Array.FindIndex(extensionesConversor, (item => item == extension)) == -1)
            {
                return new JObject()
                {
                    {"bucket", "fenbetor-files-for-check"},
                    {"uuidFile", uuidFile}
                };
            }
            
            return new JObject()
            {
                {"bucket", "fenbetor-files-for-pdf"},
                {"uuidFile", uuidFile}
            };
        }

        /// <summary>
        /// Maps a few office document extensions to MIME types; the table is rebuilt on every call.
        /// Lookup is case-insensitive because the key is lowercased, so "PPTX" finds the
        /// presentation type, while "pdf", an unknown extension or null returns an empty string.
        /// </summary>
        private string GetMimetype(string extension)
        {
            Dictionary<string, string> mimeTypes = new Dictionary<string, string>();
            mimeTypes.Add("doc", "application/msword");
            mimeTypes.Add("dot", "application/msword");
            mimeTypes.Add("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            mimeTypes.Add("dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template");
            mimeTypes.Add("docm", "application/vnd.ms-word.document.macroEnabled.12");
            mimeTypes.Add("dotm", "application/vnd.ms-word.template.macroEnabled.12");
            mimeTypes.Add("xls", "application/vnd.ms-excel");
            mimeTypes.Add("xlt", "application/vnd.ms-excel");
            mimeTypes.Add("xla", "application/vnd.ms-excel");
            mimeTypes.Add("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            mimeTypes.Add("xltx", "application/vnd.openxmlformats-officedocument.spreadsheetml.template");
            mimeTypes.Add("xlsm", "application/vnd.ms-excel.sheet.macroEnabled.12");
            mimeTypes.Add("xltm", "application/vnd.ms-excel.template.macroEnabled.12");
            mimeTypes.Add("xlam", "application/vnd.ms-excel.addin.macroEnabled.12");
            mimeTypes.Add("xlsb", "application/vnd.ms-excel.sheet.binary.macroEnabled.12");
            mimeTypes.Add("ppt", "application/vnd.ms-powerpoint");
            mimeTypes.Add("pot", "application/vnd.ms-powerpoint");
            mimeTypes.Add("pps", "application/vnd.ms-powerpoint");
            mimeTypes.Add("ppa", "application/vnd.ms-powerpoint");
            mimeTypes.Add("pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation");
            mimeTypes.Add("potx", "application/vnd.openxmlformats-officedocument.presentationml.template");
            mimeTypes.Add("ppsx", "application/vnd.openxmlformats-officedocument.presentationml.slideshow");
            mimeTypes.Add("ppam", "application/vnd.ms-powerpoint.addin.macroEnabled.12");
            mimeTypes.Add("pptm", "application/vnd.ms-powerpoint.presentation.macroEnabled.12");
            mimeTypes.Add("potm", "application/vnd.ms-powerpoint.template.macroEnabled.12");
            mimeTypes.Add("ppsm", "application/vnd.ms-powerpoint.slideshow.macroEnabled.12");
            mimeTypes.Add("key", "application/vnd.apple.keynote");
            string mimeType;
            if (extension != null && mimeTypes.TryGetValue(extension.ToLower(), out mimeType))
                return mimeType;
            return "";
        }

        /// <summary>
        /// A new array is built on each call; ObtenerBucket compares entries by exact string
        /// equality.
        /// </summary>
        private string[] GetExtensionesConversor()
        {
            return new string[] { "abw", "zabw", "swf", "pmd", "pm3", "pm4", "pm5", "pm6", "p65", "cwk", "ase", "agd", "fhd", "kth", "key", "numbers", "pages", "pdb", "dxf", "bmp", "csv", "txt", "cdr", " cmx", "cgm", "dif", "dbf", "xml", "eps", "emf", "epub", "fb2", "gpl", "gnm", " gnumeric", "gif", "hwp", "plt", "html", " htm", "jtd", " jtt", "jpg", "jpeg", "wk1", " wks", " 123", " wk3", " wk4", "pct", "mml", "met", "xml", "xls", " xlw", " xlt", "xls", " xlw", " xlt", "xlsx", "iqy", "docx", " xlsx", "pptx", "pxl", "psw", "ppt", " pps", " pot", "pptx", "pub", "rtf", "xml", "doc", " dot", "doc", " dot", "docx", "doc", " dot", "wps", " wks", " wdb", "wri", "vsd", "pgm", " pbm", " ppm", "odt", " fodt", " ods", " fods", " odp", " fodp", " odg", " fodg", " odf", "odb", "sxw", " stw", " sxc", " stc", " sxi", "sti", " sxd", " std", " sxm", "pcx", "pcd", "psd", "txt", "png", "qxp", "wb2", " wq1", " wq2", "svg", "sgv", "602", " txt", "sdc", " vor", "sda", " sdd", "sdp", " vor", "sxm", "sdw", " sgl", " vor", "sgf", "rlf", "ras", "svm", "slk", "tif", " tiff", "tga", "uof", " uot", " uos", " uop", "wmf", "wpd", "wps", "xbm", "xpm", "zmf" };
        }
        #endregion

        /// <summary>
        /// Downloads an attachment and returns what utils.crearArchivo returns for the file name;
        /// an empty or "undefined" bucket, or a missing signed URL, returns an empty string without
        /// any download.
        /// </summary>
        public string DescargarArchivo(Adjunto adjunto)
        {
            string uuid = adjunto.Uuid;
            string file = adjunto.Nombre;
            string mimeType = adjunto.Mime;
            string bucketName = adjunto.Bucket;
            string filePath = adjunto.FilePath;
            if (bucketName != string.Empty && bucketName != "undefined" )
            {
                // Asks for a signed download URL valid under expires 3600; this call also replaces
                // conn, which the stream request below then uses.
                var resultSignedUrl = GetSignedUrl(bucketName, filePath, 3600);
                // When no URL was obtained the stored value is a JSON null, whose ToString is an
                // empty string, so the second test is what rejects that case.
                if (resultSignedUrl.GetValue("url") != null
                    && resultSignedUrl.GetValue("url").ToString() != string.Empty)
                {
                    var archivo = conn.GetStreamFromAPI(
                        resultSignedUrl.GetValue("url").ToString());

                    // The stream is written under the attachment's Nombre.
                    return utils.crearArchivo(archivo, file);
                }
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Requests a signed download URL through the query-dictionary call. A null response or an
        /// exception gives a message object under error; a response with an API error or no url
        /// gives error null with url null, so callers must test url.
        /// </summary>
        public JObject GetSignedUrl(string bucket, string fileName, int expires)
        {
            var successObject = new JObject() { { "msg", "No fue posible obtener la URL del archivo." } };
            dynamic url = null;
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("bucketName", bucket);
                parameters.Add("fileName", fileName);
                parameters.Add("expires", expires.ToString());
                var api_exp = "archivos/getDownloadSignedURL";
                this.tokenHeader = this.tokenFenbetorAPIController.getStringTokenJWT();
                this.conn = new Connection3(this.tokenHeader, "31");
                // Parameters go through the dictionary overload, so they are passed as separate
                // values instead of being concatenated as in GetSecureUploadURL.
                JObject cloudJObject = this.conn.GetFromAPIFenbetorCloudWithQuery(parameters, api_exp);

                if (cloudJObject == null)
                {
                    return new JObject()
                    {
                        {"error", successObject},
                        {"url", url}
                    };
                }

                // The newToken in this response is not stored; only respuesta.error and
                // respuesta.url are read.
                JObject respuestaObject = (JObject)cloudJObject.GetValue("respuesta");
                if (respuestaObject != null)
                {
                    dynamic error = (string)respuestaObject.GetValue("error");
                    dynamic urlConnection = (string)respuestaObject.GetValue("url");
                    if (error == null && urlConnection != null)
                    {
                        url = urlConnection;
                    }
                }

                return new JObject() { { "error", null }, { "url", url } };
            }
            catch (Exception)
            {
                return new JObject()
                {
                    {"error", successObject},
                    {"url", url}
                };
            }
        }

        /// <summary>
        /// Permite obtener la lista de motivos.
        /// </summary>
        /// <param name="uuidCategorias"></param>
        /// <returns></returns>
        public async Task<bool> GetMotivos(string uuidCategorias)
        {
            // Label for the token update in this method.
            var functionName = "GetMotivos::";
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            return await Task.Run(() =>
            {
                conn = new Connection3(tokenHeader, "26");
                if (CrossConnectivity.Current.IsConnected)
                {
                    vs.PutInt(vs.HAS_INTERNET, 1);
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("uuidCategorias[]", uuidCategorias);
                    // Fetches motivos for the given category, on a background thread like the
                    // other fetch methods.
                    JObject respuestaMotivos = conn.GetFromAPIFenbetorCloudWithQuery(parameters, Connection3.retiro_motivos);
                    if (respuestaMotivos == null)
                        return false;
                    try
                    {
                        var newToken = respuestaMotivos["newToken"];
                        tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                        // Without respuesta the method reports true with nothing stored.
                        if (respuestaMotivos.ContainsKey("respuesta"))
                        {
                            JObject respuestaObject = (JObject)respuestaMotivos.GetValue("respuesta");
                            var dataObject = (JObject)respuestaObject.GetValue("datos");

                            var listaMotivos = (JArray)dataObject.GetValue("motivos");

                            if (listaMotivos != null && listaMotivos.Count > 0)
                            {
                                // No delete runs before these inserts, so what repeated calls
                                // leave in the table depends on insertMotivoSolicitud.
                                foreach (var motivos in listaMotivos)
                                {
                                    MotivoSolicitud motivoSolicitud = new MotivoSolicitud((JObject)motivos);
                                    retiroSolicitudDao.insertMotivoSolicitud(motivoSolicitud);
                                }
                                return true;
                            }
                            // An empty or missing motivos list gives false and leaves existing
                            // rows as they are.
                            return false;
                        }
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    vs.PutInt(vs.HAS_INTERNET, 0);
                }
                return false;
            });
        }

        #region Ingresar|Modificar|Eliminar
        /// <summary>
        /// Permite validar y agregar (si no existe) una nueva persona autorizada.
        /// </summary>
        /// <param name="uuidEstudiante"></param>
        /// <param name="familiar"></param>
        /// <param name="uuid_persona"></param>
        /// <returns></returns>
        public async Task<JObject> IngresarNuevoAutorizadoAsync(string uuidEstudiante, bool familiar, string uuid_persona, JObject persona = null, bool reloadDataInitial = true)
        {
            // Returns an object with success and msg instead of a bool so callers can show the
            // server's error message.
            var functionName = "IngresarNuevoAutorizadoAsync::";
            // Unlike the fetch methods there is no Task.Run here, so the post below runs on the
            // caller's thread until the first await.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            
            JObject successObject = new JObject();
            successObject["success"] = false;
            successObject["msg"] = null;

            conn = new Connection3(tokenHeader, "31");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
                JObject parameters = new JObject();
                parameters["alumno"] = uuidEstudiante;
                parameters["familiar"] = familiar;
                // A family member is sent by UUID only; otherwise the caller's full persona object
                // is sent, and a null persona is stored as a JSON null.
                if (familiar)
                {
                    parameters["persona"] = new JObject(){
                        {"uuid_persona", uuid_persona}
                    };
                }
                else
                {
                    parameters["persona"] = persona;
                }
                // The category is sent as a string holding JSON array text, not as a JArray.
                parameters["uuid_categorias"] = "[\"3892625f-a87c-4dba-8ea4-8efdf89993d4\"]";
                JObject JObjectRespuestaIngreso = conn.PostToAPIFenbetorCloud(parameters, Connection3.retiro_ingresarNuevoAutorizado);
                // A null response leaves success false and msg null.
                if (JObjectRespuestaIngreso == null)
                    return successObject;
                var newToken = JObjectRespuestaIngreso["newToken"];
                tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                if (JObjectRespuestaIngreso.ContainsKey("respuesta"))
                {
                    JObject respuestaObject = (JObject)JObjectRespuestaIngreso.GetValue("respuesta");

                    var msg = string.Empty;

                    try
                    {
                        // When error is JSON null the key is present and the value is not a C#
                        // null, so the JObject cast throws; the empty catch then leaves msg null.
                        // An error object with a message fills msg.
                        if (respuestaObject.ContainsKey("error") && respuestaObject.GetValue("error") != null)
                        {
                            JObject errorObject = (JObject)respuestaObject.GetValue("error");
                            if (errorObject != null && errorObject.ContainsKey("message") )
                                successObject["msg"] = (string)errorObject.GetValue("message");
                        }
                    }
                    catch
                    {
                    }

                    // The four fetches run in sequence and their results are ignored; they run
                    // whenever respuesta exists, even if the server reported an error.
                    if (reloadDataInitial) { 
                        await GetSolicitudesAlumno(uuidEstudiante, "3892625f-a87c-4dba-8ea4-8efdf89993d4",  DateTime.Now.Year.ToString());
                        
                        // Both autorizado tables are refreshed, the short one first, then the full
                        // one.
                        await GetAutorizadosAlumno(uuidEstudiante, "58fd64fd-476a-4386-8aca-318bcda674d6","false");
                        await GetAutorizadosAlumno(uuidEstudiante, "58fd64fd-476a-4386-8aca-318bcda674d6", "true");
                        await GetMotivos("58fd64fd-476a-4386-8aca-318bcda674d6");
                    }
                    // success depends only on whether respuesta has a uuid_autorizacion key; any
                    // value under that key counts.
                    successObject["success"] = respuestaObject.GetValue("uuid_autorizacion") == null ? false : true;

                    return successObject;
                }
            }
            return successObject;
        }
        /// <summary>
        /// Permite eliminar a un autorizado.
        /// </summary>
        /// <param name="autorizado"></param>
        /// <returns></returns>
        public async Task<bool> EliminarAutorizadoAsync(AutorizadoTodo autorizado, bool reloadDataInitial = true)
        {
            // Label for the token update in this method.
            var functionName = "EliminarAutorizadoAsync::";
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            conn = new Connection3(tokenHeader, "31");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("uuidCategorias[]", "3892625f-a87c-4dba-8ea4-8efdf89993d4");
                parameters.Add("uuid_persona", autorizado.UuidAutorizado);
                // ConfigureAwait(false) lets the rest of the method, including the reload,
                // continue on a thread-pool thread.
                var JObjectRespuestaIngreso =
                    await conn.DeleteFromAPIFenbetorCloudWithQueryAsync(parameters,
                        Connection3.retiro_eliminarAutorizado).ConfigureAwait(false);

                if (JObjectRespuestaIngreso == null)
                    return false;

                var newToken = JObjectRespuestaIngreso["newToken"];
                tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                if (JObjectRespuestaIngreso.ContainsKey("respuesta"))
                {
                    JObject respuestaObject = (JObject)JObjectRespuestaIngreso.GetValue("respuesta");
                    if (reloadDataInitial)
                        await GetAutorizadosAlumno(autorizado.Alumno, "58fd64fd-476a-4386-8aca-318bcda674d6", "true");
                    // A JSON null error prints as an empty string and counts as success; a missing
                    // error key throws, and there is no catch here, so the exception reaches the
                    // caller.
                    return respuestaObject.GetValue("error").ToString() == string.Empty ? true : false;
                }
            }
            return false;
        }

        public async Task<bool> EliminarSolicitudAsync(Solicitud solicitud, string uuidEstudiante, bool reloadDataInitial = true)
        {
            // Label for the token update in this method.
            var functionName = "EliminarSolicitudAsync::";
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            conn = new Connection3(tokenHeader, "31");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("uuidCategorias[]", "3892625f-a87c-4dba-8ea4-8efdf89993d4");
                parameters.Add("uuidSolicitud", solicitud.Uuid);
                // Deletes by solicitud UUID; continuation and reload may run on a thread-pool
                // thread because of ConfigureAwait(false).
                var JObjectRespuestaIngreso =
                    await conn.DeleteFromAPIFenbetorCloudWithQueryAsync(parameters,
                        Connection3.retiro_eliminarSolicitud).ConfigureAwait(false);

                if (JObjectRespuestaIngreso == null)
                    return false;

                var newToken = JObjectRespuestaIngreso["newToken"];
                tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                if (JObjectRespuestaIngreso.ContainsKey("respuesta"))
                {
                    JObject respuestaObject = (JObject)JObjectRespuestaIngreso.GetValue("respuesta");
                    if (reloadDataInitial)
                        await GetSolicitudesAlumno(uuidEstudiante, "3892625f-a87c-4dba-8ea4-8efdf89993d4", DateTime.Now.Year.ToString());
                    // Same rule as EliminarAutorizadoAsync: null error means success, a missing
                    // error key throws to the caller.
                    return respuestaObject.GetValue("error").ToString() == string.Empty ? true : false;
                }
            }
            return false;
        }
        /// <summary>
        /// Permite ingresar solicitudes de retiro.
        /// </summary>
        /// <param name="uuidEstudiante"></param>
        /// <param name="motivo"></param>
        /// <returns></returns>
        public async Task<bool> CrearSolicitud(string uuidEstudiante, string uuidCurso, string fecha, string horaSalida, string horaEntrada, string motivo, string descripcion, string nombreEvento, string retorno, string uuidApoderado, string uuidAdjunto = null, string typeAdjunto = null, string nameAdjunto = null)
        {
            // A fresh token is read, but the response's newToken is not stored by this method.
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            conn = new Connection3(tokenHeader, "26");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);

                JObject jObjectAdjunto = null;
                // The attachment is sent only when all three values are non-empty; for example a
                // UUID and type with an empty name send no archivo key at all.
                if (!string.IsNullOrEmpty(uuidAdjunto) && !string.IsNullOrEmpty(typeAdjunto) && !string.IsNullOrEmpty(nameAdjunto))
                {
                    jObjectAdjunto = new JObject();
                    jObjectAdjunto["name"] = nameAdjunto;
                    jObjectAdjunto["type"] = typeAdjunto;
                    jObjectAdjunto["uuid"] = uuidAdjunto;
                }

                JObject parameters = new JObject();
                // The category is sent as JSON array text inside a string, as in the other post
                // calls.
                parameters["uuid_categorias"] = "[\"58fd64fd-476a-4386-8aca-318bcda674d6\"]";
                parameters["tipo_retiro"] = "individual";
                parameters["uuid_estudiante"] = uuidEstudiante;
                parameters["uuid_curso"] = uuidCurso;
                parameters["fecha"] = fecha;
                parameters["horaSalida"] = horaSalida;
                parameters["horaEntrada"] = horaEntrada;
                parameters["motivo"] = motivo;
                parameters["descripcion"] = descripcion;
                parameters["nombre_evento"] = nombreEvento;
                parameters["retorno"] = retorno;
                parameters["uuid_apoderado"] = uuidApoderado;
                if (jObjectAdjunto != null)
                {
                    parameters["archivo"] = jObjectAdjunto;
                }
                var JObjectRespuestaIngreso =
                    conn.PostToAPIFenbetorCloud(parameters, Connection3.retiro_ingresarRetiro);
                // Success means only that a response came back; its body is not inspected.
                if (JObjectRespuestaIngreso == null)
                    return false;
                // The reload result is ignored, and the method returns true whenever the post
                // returned something.
                await GetSolicitudesAlumno(uuidEstudiante, "3892625f-a87c-4dba-8ea4-8efdf89993d4", DateTime.Now.Year.ToString());
                return true;
            }
            vs.PutInt(vs.HAS_INTERNET, 0);
            return false;
        }

        public bool AgregarPersonas()
        {
            conn = new Connection3(tokenHeader, "26");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);

                JObject parameters = new JObject();
                var JObjectRespuestaIngreso =
                    conn.PostToAPIFenbetorCloud(parameters, Connection3.retiro_ingresarRetiro);
                if (JObjectRespuestaIngreso == null)
                    return false;
                return true;
            }
            vs.PutInt(vs.HAS_INTERNET, 0);
            return false;
        }


        /// <summary>
        /// Permite actualizar una persona externa.
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="alumno"></param>
        /// <param name="reloadDataInitial"></param>
        /// <returns></returns>
        public async Task<JObject> ActualizarPersonaExterna(JObject parameters, string alumno, bool reloadDataInitial = true)
        {
            // Label for the token update in this method.
            var functionName = "ActualizarPersonaExterna::";
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();

            JObject successObject = new JObject();
            successObject["success"] = false;
            successObject["msg"] = null;

            conn = new Connection3(tokenHeader, "31");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
                // This adds uuid_categorias to the caller's own JObject, so the caller sees the
                // change after the call.
                parameters["uuid_categorias"] = "[\"3892625f-a87c-4dba-8ea4-8efdf89993d4\"]";
                // This overload takes a JObject and returns the response JObject, unlike the byte
                // overload used for uploads.
                JObject respuestaUpdatePersonaExterna = conn.PutToAPIFenbetorCloud(parameters, Connection3.retiro_actualizarPersonaExterna);
                if (respuestaUpdatePersonaExterna == null)
                    return successObject;
                var newToken = respuestaUpdatePersonaExterna["newToken"];
                tokenHeader = tokenFenbetorAPIController.updateLocalToken(newToken, functionName);

                if (respuestaUpdatePersonaExterna.ContainsKey("respuesta"))
                {
                    JObject respuestaObject = (JObject)respuestaUpdatePersonaExterna.GetValue("respuesta");

                    // The full autorizado table is reloaded before the error is examined, so it
                    // happens whether or not the update succeeded.
                    if (reloadDataInitial)
                        await GetAutorizadosAlumno(alumno, "58fd64fd-476a-4386-8aca-318bcda674d6", "true");

                    // The error key must be present; JSON null means success, and a missing key
                    // throws to the caller since there is no catch.
                    if (respuestaObject.GetValue("error").Type == JTokenType.Null)
                    {
                        successObject["success"] = true;
                        successObject["msg"] = null;
                    }
                    else
                    {
                        // A non-null error must be an object; its message becomes msg.
                        JObject errorObject = (JObject)respuestaObject.GetValue("error");
                        successObject["success"] = false;
                        successObject["msg"] = (string)errorObject.GetValue("message");
                    }

                    return successObject;
                }
            }
            return successObject;
        }

        /// <summary>
        /// Permite obtener a familiares de un alumno
        /// </summary>
        /// <param name="uuidAlumno"></param>
        /// <param name="uuidCategorias"></param>
        /// <returns></returns>
        public bool GetObtenerFamiliares(string uuidAlumno, string uuidCategorias)
        {
            // Synchronous, so the request blocks the calling thread.
            var functionName = "GetObtenerFamiliares::";
            tokenHeader = tokenFenbetorAPIController.getStringTokenJWT();
            conn = new Connection3(this.tokenHeader, "31");
            if (CrossConnectivity.Current.IsConnected)
            {
                vs.PutInt(vs.HAS_INTERNET, 1);
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("uuid_alumno", uuidAlumno);
                parameters.Add("uuid_categorias[]", uuidCategorias);
                JObject respuesta =
                    conn.GetFromAPIFenbetorCloudWithQuery(parameters, Connection3.retiro_obtenerFamiliaresAlumno);
                if (respuesta == null)
                    return false;
                try
                {
                    var newToken = respuesta["newToken"];
                    this.tokenHeader = this.tokenFenbetorAPIController.updateLocalToken(newToken, functionName);
                    // Familiares are cleared before respuesta is checked, so a reply without
                    // respuesta leaves the table empty while the method reports true.
                    this.retiroSolicitudDao.deleteAllObtenerFamiliares();
                    if (respuesta.ContainsKey("respuesta"))
                    {
                        JObject respuestaObject = (JObject)respuesta.GetValue("respuesta");
                        JObject dataObject = (JObject)respuestaObject.GetValue("datos");
                        JArray jarrayFamiliares = (JArray)dataObject.GetValue("familiares");
                        if (jarrayFamiliares != null && jarrayFamiliares.Count > 0)
                        {
                            // Each element is cast to JObject by the foreach; a non-object element
                            // throws and the catch returns false, keeping rows already inserted.
                            foreach (JObject familiar in jarrayFamiliares)
                            {
                                Familiar familiarBD = new Familiar(familiar);
                                retiroSolicitudDao.insertFamiliar(familiarBD);
                            }
                            return true;
                        }
                        // An empty or missing familiares list gives false and an empty table.
                        return false;
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                vs.PutInt(vs.HAS_INTERNET, 0);
                return false;
            }
        }
        #endregion

         #region SQLite

        /// <summary>
        /// Obtiene todas las solicitudes de retiro para un alumno específico.
        /// </summary>
        /// <param name="idAlumno"></param>
        /// <returns>Lista de soliciudes</returns>
        public List<Solicitud> GetRetiroSolicitudes(string idAlumno, bool orderByDescending = true)
        {
            // Reads only local rows; nothing here calls the API, so the list reflects the last
            // GetSolicitudesAlumno.
            List<Solicitud> solicitudListOrder;
            if (orderByDescending)
            {
                // Sorting parses Fecha with the exact pattern yyyy-MM-dd; any row whose Fecha has
                // another format or a time part throws FormatException to the caller.
                solicitudListOrder = retiroSolicitudDao.getAllSolicitudesPorAlumno(idAlumno).OrderByDescending(x => DateTime.ParseExact(x.Fecha,"yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList();
            }
            else
            {
                solicitudListOrder = retiroSolicitudDao.getAllSolicitudesPorAlumno(idAlumno).OrderBy(x => DateTime.ParseExact(x.Fecha, "yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList();
            }
            var solicitudList = new List<Solicitud>();
            foreach (Solicitud solicitud in solicitudListOrder)
            {
                Solicitud solicitudTemp = new Solicitud();
                // This makes solicitudTemp the very object returned by the DAO, so the lists below
                // are attached to those objects.
                solicitudTemp = solicitud;
                // Children are looked up by the solicitud's Uuid, the value GetSolicitudesAlumno
                // stored as their UuidSolicitud.
                solicitudTemp.PersonasAutorizadas =
                    retiroSolicitudDao.getAllSolicitudesPersonaAutorizadaPorAlumno(
                        solicitud.Uuid);
                 solicitudTemp.Adjuntos = retiroSolicitudDao.getAllSolicitudesAdjuntoPorAlumno(
                        solicitud.Uuid);
      
                solicitudList.Add(solicitudTemp);
            }

            return solicitudList;
        }

        /// <summary>
        /// Obtiene todos los autorizados para un alumno específico.
        /// </summary>
        /// <param name="idAlumno"></param>
        /// <returns>Lista de autorizados</returns>
        public List<AutorizadoTodo> GetRetiroAutorizadoTodo(string idAlumno)
        {

            // Reads the full autorizado table filled when GetAutorizadosAlumno ran with cargarTodo
            // "true".
            var autorizadoList = retiroSolicitudDao.getAllAutorizadosTodoPorAlumno(idAlumno);

            var autorizadoListCompleta = new List<AutorizadoTodo>();

            foreach (AutorizadoTodo autorizado in autorizadoList)
            {
                AutorizadoTodo autorizadoTemp = new AutorizadoTodo();
                autorizadoTemp = autorizado;

                // Estados are found through the UuidAutorizacion link set when they were inserted.
                autorizadoTemp.Estados =
                    retiroSolicitudDao.getAllSolicitudesEstadoPorAlumno(
                        autorizadoTemp.UuidAutorizacion);
                // The list is reversed in place, so the final order is the opposite of what the
                // DAO returns.
                autorizadoTemp.Estados.Reverse();
                autorizadoListCompleta.Add(autorizadoTemp);
            }
            return autorizadoListCompleta;
            
        }

        /// <summary>
        /// Obtiene toda la lista de personas autorizadas
        /// </summary>
        /// <param name="idAlumno"></param>
        /// <param name="stringSelect"></param>
        /// <returns></returns>
        public List<Autorizado> GetRetiroAutorizado(string idAlumno, string stringSelect = null)
        {
            // Returns every row of the short autorizado table; the idAlumno argument plays no part
            // in the query.
            var autorizadoList = retiroSolicitudDao.getAllAutorizados();
            if (stringSelect != null)
            {
                // The extra entry built from stringSelect is appended, so it ends up last in the
                // list.
                autorizadoList.Add(new Autorizado(stringSelect));
            }

            return autorizadoList;
        }

        /// <summary>
        /// Obtiene toda la lista de motivos
        /// </summary>
        /// <param name="stringSelect"></param>
        /// <returns></returns>
        public List<MotivoSolicitud> GetMotivosSolicitud(string stringSelect = null)
        {
            // Returns all stored motivos, with an optional extra entry from stringSelect appended
            // at the end.
            var motivoSolicitudList = retiroSolicitudDao.getAllMotivoSolicitud();
            
            #region Validaciones
            if (stringSelect != null)
            {
                motivoSolicitudList.Add(new MotivoSolicitud(stringSelect));
            }
            #endregion

            return motivoSolicitudList;
        }

        /// <summary>
        /// Obtiene toda la lista de familiares
        /// </summary>
        /// <param name="stringSelect"></param>
        /// <returns></returns>
        public List<Familiar> GetFamiliares(string stringSelect = null)
        {
            // Returns all stored familiares, with an optional extra entry from stringSelect
            // appended at the end.
            var familiarList = retiroSolicitudDao.getAllFamiliares();

            #region Validaciones
            if (stringSelect != null)
            {
                familiarList.Add(new Familiar(stringSelect));
            }
            #endregion

            return familiarList;
        }

        /// <summary>
        /// Permite eliminar todas las solicitudes realizadas.
        /// </summary>
        public void EliminarSolicitudes()
        {
            // Clears only the solicitudes table; their personas autorizadas and adjuntos rows are
            // not deleted by this call.
            retiroSolicitudDao.deleteAllSolicitudes();
        }

        #region Ionic

        /// <summary>
        /// Obtiene de la base de datos la configuración de retiro cloud
        /// </summary>
        /// <returns></returns>
        private RetiroCloudConfiguracion getobtenerConfigRetirosCloud()
        {
            // Null when no configuration is stored, which mostrarSeccion treats as disabled.
            return this.retiroCloudDAO.obtenerConfigRetiroCloud();
        }


        /// <summary>
        /// Three fixed status filters, each with its status UUID first and its label second.
        /// </summary>
        public List<EstadoFiltro> ListaSelectorEstados()
        {
            var estados = new List<EstadoFiltro>
            {
                new EstadoFiltro("586e1c2d-c745-4804-b973-4a6283be3a2d","Aprobado"),
                new EstadoFiltro("171b6e36-6257-4663-b45a-039df0ee859c","Pendiente"),
                new EstadoFiltro("7f374912-3e81-46e5-bab2-e7dde7ebf9d0","Rechazado"),
            };

            return estados;
        }

        /// <summary>
        /// The same three statuses, preceded by an entry with an empty id and caller-supplied
        /// labels; the empty id is what distinguishes the first entry.
        /// </summary>
        public List<EstadoFiltro> ListaSelectorEstadosAndroid(string estadoTodos, string estadoAprobado, string estadoPendiente, string estadoRechazado)
        {
            var estados = new List<EstadoFiltro>
            {
                new EstadoFiltro("", estadoTodos),
                new EstadoFiltro("586e1c2d-c745-4804-b973-4a6283be3a2d",estadoAprobado),
                new EstadoFiltro("171b6e36-6257-4663-b45a-039df0ee859c",estadoPendiente),
                new EstadoFiltro("7f374912-3e81-46e5-bab2-e7dde7ebf9d0",estadoRechazado),
            };

            return estados;
        }

        /// <summary>
        /// Genero takes the label first and the UUID second, the reverse of EstadoFiltro; an
        /// optional stringSelect entry is appended last with an empty id.
        /// </summary>
        public List<Genero> ListaGenero(string stringSelect = null)
        {
            var generos = new List<Genero>();
            generos.Add(new Genero("Masculino", "e606817b-7ca2-446d-b92b-80cfeb928953"));
            generos.Add(new Genero("Femenino", "67bf4367-0715-4854-9a83-338321040c86"));

            #region Validaciones
            if (stringSelect != null)
            {
                generos.Add(new Genero(stringSelect, ""));
            }
            #endregion

            return generos;
        }

        /// <summary>
        /// Permite el refresco de datos de con respecto a los alumnos.
        /// </summary>
        /// <returns></returns>
        public bool reloadAlumnos(List<Alumno> alumnos)
        {
            var menuController = new MenuController();
            // -1 is the default returned when no student id is stored.
            var idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            Alumno alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
            //Colocamos en el combo de la lista de alumnos el mismo nombre de acuerdo a donde estamos parados.
            if (alumnos != null && alumnos.Count > 0)
            {
                if (idAlumnoSeleccionado != -1 && idAlumnoSeleccionado != -2)
                {
                    alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                    alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
                    for (int i = 0; i < alumnos.Count; i++)
                    {
                        if (alumnoSeleccionado != null)
                            vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                    }
                }
                // True for any non-empty list, whether or not the stored id matched a student.
                return true;
            }
            return false;
        }


        /// <summary>
        /// Permite obtener la configuración seleccionada del alumno, para la seccion mapas de aprendizaje.
        /// </summary>
        /// <param name="idAlumno"></param>
        /// <returns>ConfigVisualizacionMapasDeAprendizaje</returns>
        public ConfigVisualizacionMapasDeAprendizaje GetConfig(string idAlumno)
        {
            // A new DAO is created on each call, and the lookup is keyed by the student id.
            var configMapasAprendizajeSQLite = new ConfigMapasAprendizajeDAO();

            return configMapasAprendizajeSQLite.get(idAlumno);
        }

        /// <summary>
        /// Devuelve la posición del alumno seleccioando en la lista de alumnos. En caso de no existir algún puntero
        /// devuelve la primera posición.
        /// </summary>
        /// <param name="alumnos"></param>
        /// <returns>Alumno</returns>
        public Alumno GetAlumnoSeleccionado(List<Alumno> alumnos)
        {
            // -1 (nothing stored) and -2 are both treated as no selection. For example, with
            // students whose ids are 4 and 7, a stored 7 returns student 7, while -1 returns
            // student 4; an empty list returns null.
            var idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            Alumno alumnoSeleccionado;
            //Colocamos en el combo de la lista de alumnos el mismo nombre de acuerdo a donde estamos parados.
            if (idAlumnoSeleccionado == -1 || idAlumnoSeleccionado == -2)
            {
                alumnoSeleccionado = alumnos.FirstOrDefault();

            }
            else
            {
                // A stored id that is not in the list also gives the first one.
                alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado) ?? alumnos.FirstOrDefault();
            }
            return alumnoSeleccionado;
        }
        #endregion
        #endregion

        #region Eliminar

        /// <summary>
        /// Permite eliminar la Config
        /// </summary>
        public void EliminarConfigsIniciales()
        {
            // Clears the rows that GetCargaInicialConfig inserts; that method never clears them
            // itself.
            retiroSolicitudDao.deleteAllConfigsIniciales();
        }

        #endregion

        #region Obtener Config Inicial

        /// <summary>
        /// Permite obtener la Config inicial
        /// </summary>
        public RetirosCargaInicialConfig GetInicialConfig()
        {
            // Reads back the configuration stored by GetCargaInicialConfig; nothing is fetched
            // here.
            return retiroSolicitudDao.GetCargaInicialConfig();
        }

        #endregion

        /// <summary>
        /// The section shows only when a local cloud configuration exists and is enabled; when
        /// isEFFM is true, it additionally needs the session captured at construction to be
        /// non-null and its IsRelFam to be true.
        /// </summary>
        public override bool mostrarSeccion(bool isEFFM)
        {
            var configuracionRetiro = getobtenerConfigRetirosCloud();
            if (configuracionRetiro != null && configuracionRetiro.habilitado)
            {
                if (isEFFM)
                {
                    if (user != null)
                        return user.IsRelFam();
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the position under this section's fixed id through a new SeccionesController each
        /// time.
        /// </summary>
        public override void setPosicion(int posicion)
        {
            var seccionesController = new SeccionesController();
            seccionesController.updatePosicion(RetirosController.ID_SECCION, posicion);
        }
    }
}
