/*
 * Wraps a single HttpClient that talks to a JSON web service. Each public method builds a request
 * body or query string from its arguments plus the app version and OS, which the constructor reads
 * once. It sends the request and returns parsed JSON, a raw response stream or a flag. Most POST
 * calls go through createPostData and post, which attach pending usage statistics from an
 * EstadisticasController and delete them only after a response parses, and only when a controller
 * is passed. GET URLs are built by string concatenation, and query values are percent-encoded by
 * queryValue.
 */
namespace ZalvoTra.NL {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;
    using Autofac;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Connection {

        private const string JsonMediaType = "application/json";

        public string urlBase;
        /// <summary>
        /// Shared scratch field: recuperaContrasena and descargarInforme build their request URL
        /// here, while the other methods use local variables.
        /// </summary>
        public string url;
        /// <summary>
        /// One client is reused for every request. Its BaseAddress resolves the relative paths
        /// passed to PostAsync, and absolute URLs bypass it.
        /// </summary>
        public HttpClient client;
        /// <summary>
        /// Set once in the constructor from IUtils and copied into every request body or query
        /// string built below.
        /// </summary>
        public string appversion;
        public string os;
        private IUtils utils;

        /// <summary>
        /// Resolves IUtils from the application container and reads the base URL, version and OS
        /// once. Relative paths keep the base's last segment only if the base ends with a slash: a
        /// base ending in /app/ yields /app/api/snt/menu, whereas /app yields /api/snt/menu. The
        /// string concatenations with urlBase further down rely on the same trailing slash.
        /// </summary>
        public Connection() {
            using (AppContainer.Container.BeginLifetimeScope()) {
                utils = AppContainer.Container.Resolve<IUtils>();
            }
            urlBase = utils.getDebugUrlBase();
            client = new HttpClient();
            client.BaseAddress = new Uri(urlBase);
            client.DefaultRequestHeaders.Accept.Clear();
            // Every request advertises JSON as the accepted response type.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(JsonMediaType));
            appversion = utils.getVersion();
            os = utils.getOS();
        }

        /// <summary>
        /// Posts the credentials as a JSON body and has three outcomes. It returns null when the
        /// HTTP status is not a success code, and the parsed object when its status field is the
        /// string "0". Any other status value throws a DataLayerException with code 1, so callers
        /// must handle both null and the exception. Transport and parse errors are not caught here.
        /// </summary>
        public JObject login(string usr, string pass, string localizacion, string tk, string device_token) {
            PostDataLogin data = new PostDataLogin {
                usr = usr,
                pass = pass,
                localizacion = localizacion,
                tk = tk,
                appversion = appversion,
                os = os,
                device_token = device_token
            };
            StringContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, JsonMediaType);
            HttpResponseMessage response = client.PostAsync("api/snt/usuarios/u/p", content).Result;
            if (!response.IsSuccessStatusCode) {
                return null;
            }
            JObject result = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            if (((string)result["status"]).Equals("0")) {
                return result;
            }
            throw new DataLayerException("", 1);
        }

        /// <summary>
        /// Sends a GET with every value in the query string, and a null argument becomes an empty
        /// parameter. GetStreamAsync throws on a non-success status, so that case surfaces as an
        /// exception rather than false. False means the service answered with a status other than
        /// "0".
        /// </summary>
        public async Task<bool> recuperaContrasena(string email, string localizacion, string tk) {
            url = urlBase + "api/snt/usuarios/u/recuperapass?";
            url = url + "email=" + queryValue(email);
            url = url + "&tk=" + queryValue(tk);
            url = url + "&cultura=" + queryValue(localizacion);
            url = url + "&os=" + queryValue(os);
            url = url + "&appversion=" + queryValue(appversion);
            Stream stream = await client.GetStreamAsync(url);
            string body = new StreamReader(stream).ReadToEnd();
            return ((string)JObject.Parse(body)["status"]).Equals("0");
        }

        /// <summary>
        /// Follows the same pattern as conducta, asistencia, companeros, informes, profesores,
        /// comunicaciones and observaciones. It builds the common body with pending statistics,
        /// posts it, and lets post clear those statistics once the response parses. It returns null
        /// on any failure.
        /// </summary>
        public JObject menu(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/menu", data, estadisticasController, JObject.Parse);
        }

        public JObject conducta(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/conducta", data, estadisticasController, JObject.Parse);
        }

        public JObject asistencia(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/asistencia", data, estadisticasController, JObject.Parse);
        }

        public JObject companeros(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/companerosheader", data, estadisticasController, JObject.Parse);
        }

        public JObject informes(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/informes", data, estadisticasController, JObject.Parse);
        }

        /// <summary>
        /// Uses an absolute URL on a separate host, so BaseAddress plays no part. Any failure,
        /// including a non-success status, returns null instead of throwing.
        /// </summary>
        public Stream descargarInforme(string idEvento, string idColegio, string idAlumno, string nombre, string llave) {
            url = "https://reports.example/webapp/es_CL/informes/descargarexterno?";
            url = url + "idevento=" + queryValue(idEvento);
            url = url + "&idcolegio=" + queryValue(idColegio);
            url = url + "&idalumno=" + queryValue(idAlumno);
            url = url + "&nombre=" + queryValue(nombre);
            url = url + "&llave=" + queryValue(llave);
            url = url + "&os=" + queryValue(os);
            url = url + "&appversion=" + queryValue(appversion);
            try {
                return client.GetStreamAsync(url).Result;
            } catch (Exception) {
                return null;
            }
        }

        public JObject profesores(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/profesores", data, estadisticasController, JObject.Parse);
        }

        /// <summary>
        /// Adds the grade type and period to the common body, with periodo sent as text, e.g. 2
        /// becomes "2". The response is expected to be an array and is parsed with JArray.Parse. A
        /// JSON object body would fail that parse, so post returns null.
        /// </summary>
        public JArray calificaciones(string rol, string idintranet, string tipo, string idpersona, string tipocalificacion, int periodo) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            data.tipocalificacion = tipocalificacion;
            data.periodo = periodo.ToString();
            return post("api/snt/calificaciones", data, estadisticasController, JArray.Parse);
        }

        public JObject comunicaciones(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/comunicaciones", data, estadisticasController, JObject.Parse);
        }

        /// <summary>
        /// Builds its own body instead of using createPostData and always sends recodificar as "1".
        /// It attaches pending statistics the same way and deletes them after a parsed response.
        /// </summary>
        public JObject comunicacionesGetContentNuevasComunicaciones(string rol, string codpais, string idcomunicacion, int usuarioct) {
            PostDataComunicacionContent data = new PostDataComunicacionContent {
                rol = rol,
                codpais = codpais,
                idcomunicacion = idcomunicacion,
                usuarioct = usuarioct,
                recodificar = "1",
                os = os,
                appversion = appversion
            };
            EstadisticasController estadisticasController = new EstadisticasController();
            List<Estadistica> estadisticas = estadisticasController.getAll();
            if (estadisticas != null) {
                data.estadisticas = estadisticas;
            }
            return post("api/snt/contenidocomunicacion", data, estadisticasController, JObject.Parse);
        }

        /// <summary>
        /// Unlike the POST helpers, this method and the other downloads below do not catch errors.
        /// A failed request or non-success status surfaces as an exception, wrapped in
        /// AggregateException by .Result.
        /// </summary>
        public Stream comunicacionesGetAdjunto(string rutaColegio, string nombre, string ruta) {
            string adjuntoUrl = urlBase + "api/snt/obtieneadjunto";
            adjuntoUrl = adjuntoUrl + "?rutacolegio=" + queryValue(rutaColegio);
            adjuntoUrl = adjuntoUrl + "&nombre=" + queryValue(nombre);
            adjuntoUrl = adjuntoUrl + "&ruta=" + queryValue(ruta);
            return client.GetStreamAsync(adjuntoUrl).Result;
        }

        /// <summary>
        /// The download address is passed as a single encoded query parameter, so characters such
        /// as &amp; or ? inside it stay part of the value.
        /// </summary>
        public Stream comunicacionesGetAdjuntoComm(string urlDescarga) {
            string adjuntoUrl = urlBase + "snt/mobile/api/v2/comunicaciones/descargarAdjuntoNuevaComm/";
            adjuntoUrl = adjuntoUrl + "?url=" + queryValue(urlDescarga);
            return client.GetStreamAsync(adjuntoUrl).Result;
        }

        /// <summary>
        /// ruta is used as given: an absolute address is fetched directly, and a relative one is
        /// resolved against BaseAddress.
        /// </summary>
        public Stream comunicacionesCloudGetAdjunto(string ruta) {
            return client.GetStreamAsync(ruta).Result;
        }

        public JArray observaciones(string rol, string idintranet, string tipo, string idpersona) {
            EstadisticasController estadisticasController = new EstadisticasController();
            PostData data = createPostData(rol, idintranet, tipo, idpersona, estadisticasController);
            return post("api/snt/observaciones", data, estadisticasController, JArray.Parse);
        }

        /// <summary>
        /// Fetches the billing notice as a stream, and errors propagate as in the attachment
        /// downloads.
        /// </summary>
        public Stream cobranzaGetCobro(string idintranet, string idcobro) {
            string cobroUrl = urlBase + "api/snt/obtieneavisocobranza";
            cobroUrl = cobroUrl + "?idintranet=" + queryValue(idintranet);
            cobroUrl = cobroUrl + "&idcobro=" + queryValue(idcobro);
            return client.GetStreamAsync(cobroUrl).Result;
        }

        /// <summary>
        /// Passing null to post means the statistics attached to the body are never deleted here.
        /// They stay stored and are sent again with the next call. The same holds for salud and
        /// horario.
        /// </summary>
        public JObject agenda(string rol, string idintranet, string tipo, string idpersona) {
            PostData data = createPostData(rol, idintranet, tipo, idpersona, new EstadisticasController());
            return post("api/snt/agenda", data, null, JObject.Parse);
        }

        public JObject salud(string rol, string idintranet, string tipo, string idpersona) {
            PostData data = createPostData(rol, idintranet, tipo, idpersona, new EstadisticasController());
            return post("api/snt/salud", data, null, JObject.Parse);
        }

        public JObject horario(string rol, string idintranet, string tipo, string idpersona) {
            PostData data = createPostData(rol, idintranet, tipo, idpersona, new EstadisticasController());
            return post("api/snt/horario", data, null, JObject.Parse);
        }

        /// <summary>
        /// The response and any exception are discarded, so the caller cannot tell whether the
        /// token was saved. usr is left out of the JSON when username is null or empty, leaving
        /// only the device_token and os keys.
        /// </summary>
        public void SendDeviceToken(string username, string deviceToken) {
            Dictionary<string, string> data = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(username)) {
                data.Add("usr", username);
            }
            data.Add("device_token", deviceToken);
            data.Add("os", os);
            HttpContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, JsonMediaType);
            try {
                HttpResponseMessage response = client.PostAsync("api/snt/savedevicetoken", content).Result;
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Percent-encodes one query value so reserved characters cannot split parameters: "a
        /// b&amp;c" becomes "a%20b%26c", and null becomes an empty string.
        /// </summary>
        private static string queryValue(string value) {
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// The estadisticas list stays null when getAll returns null, and Json.NET then writes it
        /// as null. tipocalificacion and periodo are left unset for callers such as calificaciones
        /// to fill.
        /// </summary>
        private PostData createPostData(string rol, string idintranet, string tipo, string idpersona, EstadisticasController estadisticasController) {
            PostData data = new PostData {
                rol = rol,
                idintranet = idintranet,
                tipo = tipo,
                idpersona = idpersona,
                os = os,
                appversion = appversion
            };
            List<Estadistica> estadisticas = estadisticasController.getAll();
            if (estadisticas != null) {
                data.estadisticas = estadisticas;
            }
            return data;
        }

        /// <summary>
        /// Serializes the body, posts it to a path relative to BaseAddress and parses the response
        /// text with the given parser. It returns null for a non-success status and for any
        /// exception, including parse failures. Statistics are deleted only after the parse
        /// succeeds, so a failed call leaves them to be resent with a later request.
        /// </summary>
        private T post<T>(string path, object data, EstadisticasController estadisticasController, Func<string, T> parse) where T : class {
            HttpContent content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, JsonMediaType);
            try {
                HttpResponseMessage response = client.PostAsync(path, content).Result;
                if (!response.IsSuccessStatusCode) {
                    return null;
                }
                T result = parse(response.Content.ReadAsStringAsync().Result);
                if (estadisticasController != null) {
                    estadisticasController.deleteAll();
                }
                return result;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Field names are serialized as they stand and become the JSON property names the service
        /// reads, so renaming a field here or in the classes below changes the request format.
        /// </summary>
        private class PostData {
            public string rol;
            public string idintranet;
            public string tipo;
            public string idpersona;
            public string os;
            public string appversion;
            public string tipocalificacion;
            public string periodo;
            public List<Estadistica> estadisticas;
        }

        private class PostDataLogin {
            public string usr;
            public string pass;
            public string localizacion;
            public string tk;
            public string appversion;
            public string os;
            public string device_token;
        }

        private class PostDataComunicacionContent {
            public string rol;
            public string codpais;
            public string idcomunicacion;
            public int usuarioct;
            public string recodificar;
            public string os;
            public string appversion;
            public List<Estadistica> estadisticas;
        }

        private class PostDataExtracurriculares {
            public string uuid_alumno;
            public string uuid_actividad;
            public string token;
        }
    }
}
