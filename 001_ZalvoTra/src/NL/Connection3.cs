/*
 * Wraps one HttpClient per instance for calls to the cloud API. Its base address comes from
 * IUtils, and its Accept, Authorization and optional idApp headers are set once in the
 * constructor. The GET, POST, PUT and DELETE helpers build a request from the static relative urls
 * plus path segments or a query string. All but the DELETE variant block on the task, and each
 * passes the response to Read, which yields a JObject only for a successful status with a
 * non-empty body. Exceptions, from timeouts to a null client or a body that is not a JSON object,
 * are caught and become null, or false for the byte upload.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using Autofac;

namespace ZalvoTra.NL{
	/// <summary>
	/// HTTP client for the cloud API. The JWT goes as a Bearer token and the app id, when given,
	/// as the idApp header on every request. Every request method returns null (or false) on any
	/// failure instead of throwing, as Connection2 does.
	/// </summary>
	public class Connection3{

		private static String CLASS_NAME = "Connection3";

		//URLS de la API cloud
		public static readonly String obtenerConfigCloud = "configuracion/obtenerConfiguracion";
		public static readonly String obtenerConfigCloud_EFFM = "configuracion/obtenerConfiguracionEFFM";
		public static readonly String getUUID = "personas/obtenerUUID";
		public static readonly String obtenerCodigoBeneficio_url = "beneficios/obtenerCodigo";
		public static readonly String comunicacion_getComunicacionesExterno_url = "comunicaciones/obtenerComunicacionesExterno";
		public static readonly String comunicacion_responderComunicacion_url = "comunicaciones/responderComunicacion";
		public static readonly String comunicacion_marcarComoLeido_url = "comunicaciones/marcarComoLeido";
		public static readonly String comunicacion_getDestinatariosUsuarioSN_url = "comunicaciones/obtenerDestinatariosUsuario";
		public static readonly String comunicacion_sendComunicacionExternoMultiple = "comunicaciones/enviarComunicacionExternoMultiple";
		public static readonly String mpa_obtenerFiltrosMapasAprendizaje = "mapasAprendizaje/obtenerFiltros";
		public static readonly String mpa_obtenerMapasAprendizaje = "mapasAprendizaje/obtenerMapas";
		public static readonly String actividades_escolares_cargaInicial = "actividadesEscolares/cargaInicial";
		public static readonly String actividades_escolares_marcar_como_visto = "actividadesEscolares/marcarComoVisto";
		public static readonly String actividades_escolares_obtenerProfesorJefe = "actividadesEscolares/profesorJefe/";
		public static readonly String actividades_escolares_filtroAsignatura = "actividadesEscolares/filtroAsignatura/";
		public static readonly String actividades_escolares_obtenerActividades = "actividadesEscolares/actividades/";
		public static readonly String actividades_escolares_obtenerRevisiones = "actividadesEscolares/revisiones";
		public static readonly String actividades_escolares_obtenerDatosArchivoCorreccion = "actividadesEscolares/datosArchivoCorreccion";
		public static readonly String actividades_escolares_obtenerDatosCorrecciones = "actividadesEscolares/datosCorrecciones";
		public static readonly String actividades_escolares_subirTarea = "actividadesEscolares/subirTarea";
		public static readonly String actividades_escolares_eliminarArchivoAdjuntoRevision = "actividadesEscolares/eliminarArchivoAdjuntoRevision";
		public static readonly String actividades_escolares_deleteAdjEntregaSN4Revision = "entregas/eliminarAdjuntoRevision";
		public static readonly String actividades_escolares_subirActividadRevisada = "actividadesEscolares/subirActividadRevisada";
		public static readonly String retiro_cargaInicialConfig = "retiros/cargaInicialConfig";
		public static readonly String retiro_cargaSolicitudesAlumno = "retiros/solicitudesAlumno";
		public static readonly String retiro_autorizadosAlumno = "retiros/autorizadosAlumno";
		public static readonly String retiro_motivos = "retiros/motivos";
		public static readonly String retiro_ingresarNuevoAutorizado = "retiros/ingresarNuevoAutorizado";
		public static readonly String retiro_eliminarAutorizado = "retiros/eliminarAutorizado";
		public static readonly String retiro_eliminarSolicitud = "retiros/eliminarSolicitud";
		public static readonly String retiro_ingresarRetiro = "retiros/ingresarRetiro";
		public static readonly String retiro_actualizarPersonaExterna = "retiros/actualizarPersonaExterna";
		public static readonly String retiro_obtenerFamiliaresAlumno = "retiros/familiaresAlumno";

		/// <summary>
		/// Created once in the constructor and reused, so its default headers go with every
		/// request, the signed-url upload included.
		/// </summary>
		private HttpClient client;

		/// <summary>
		/// 35000 ms, that is 35 seconds, is the default timeout.
		/// </summary>
		public Connection3(string tokenHeader) : this(tokenHeader, null, 35000) {
		}

		public Connection3(string tokenHeader, string idApp) : this(tokenHeader, idApp, 35000) {
		}

		/// <summary>
		/// timeoutRequest is in milliseconds.
		/// </summary>
		public Connection3(string tokenHeader, long timeoutRequest) : this(tokenHeader, null, timeoutRequest) {
		}

		/// <summary>
		/// Nothing is set up when the container or IUtils is missing; client then stays null and
		/// each request method returns null.
		/// </summary>
		private Connection3(string tokenHeader, string idApp, long timeoutRequest) {
			if (AppContainer.Container != null) {
				using (var scope = AppContainer.Container.BeginLifetimeScope ()) {
					IUtils utils = scope.Resolve<IUtils> ();
					if (utils != null) {
						client = new HttpClient ();
						// A url that Uri cannot parse throws here and the constructor fails,
						// whereas a missing container only leaves client null.
						client.BaseAddress = new Uri (utils.getUrlFenbetorCloud ());
						client.Timeout = TimeSpan.FromMilliseconds (timeoutRequest);
						client.DefaultRequestHeaders.Accept.Add (new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue ("application/json"));
						// TryAddWithoutValidation stores the value without parsing it, so a null
						// or empty token still yields the header, as "Bearer " alone.
						client.DefaultRequestHeaders.TryAddWithoutValidation ("Authorization", "Bearer " + tokenHeader);
						if (!string.IsNullOrEmpty (idApp)) {
							client.DefaultRequestHeaders.Add ("idApp", idApp);
						}
					}
				}
			}
		}

		/// <summary>
		/// The values of pars are appended as path segments, in order.
		/// </summary>
		public JObject GetFromAPIFenbetorCloud(Dictionary<string,string> pars, string service_url) {
			string url = service_url;
			// Keys are ignored, and values are escaped in the dictionary's enumeration order.
			// Example: values "5" and "a b" on "retiros/motivos" give "retiros/motivos/5/a%20b"; a
			// null value adds an empty segment, so the url ends with a slash.
			foreach (KeyValuePair<string, string> keyValuePair in pars) {
				url += "/" + Uri.EscapeDataString (keyValuePair.Value ?? "");
			}
			return GetFromAPIFenbetorCloudCompleta (url);
		}

		/// <summary>
		/// The pars go as an escaped query string.
		/// </summary>
		public JObject GetFromAPIFenbetorCloudWithQuery(Dictionary<string,string> pars, string service_url) {
			// Example: {id: "7", q: "a&b"} on "retiros/motivos" gives
			// "retiros/motivos?id=7&q=a%26b"; an empty dictionary adds nothing.
			return GetFromAPIFenbetorCloudCompleta (service_url + Query (pars));
		}

		/// <summary>
		/// The url is used as is, so it can be absolute or relative to the cloud base.
		/// </summary>
		public JObject GetFromAPIFenbetorCloudCompleta(string url) {
			try{
				// .Result blocks the calling thread until the response arrives or the timeout
				// ends; any exception is caught below.
				HttpResponseMessage response = client.GetAsync(url).Result;
				return Read (response);
			}catch(Exception e){
				return null;
			}
		}

		public JObject PostToAPIFenbetorCloud(JObject pars, string service_url) {
			// PostToAPIFenbetorCloud, PostToAPICompleta and PostToAPICloudEnviarComunicacion all
			// call Send with POST and the same arguments, so they behave alike.
			return Send (HttpMethod.Post, pars, service_url);
		}

		public JObject PostToAPICompleta(JObject pars, string url) {
			return Send (HttpMethod.Post, pars, url);
		}

		public JObject PostToAPICloudEnviarComunicacion(JObject pars, string service_url) {
			return Send (HttpMethod.Post, pars, service_url);
		}

		public JObject PutToAPIFenbetorCloud(JObject pars, string service_url) {
			// Same as the POSTs, but with the PUT method.
			return Send (HttpMethod.Put, pars, service_url);
		}

		/// <summary>
		/// Sends the bytes as they are to a signed url; true when the server accepts them.
		/// </summary>
		public bool PutToAPIFenbetorCloud(byte[] data, string signedUrl, string mime, string mode) {
			try{
				var content = new ByteArrayContent (data);
				// The content type is set only for a mime containing a slash; otherwise the body
				// goes without one.
				if (!string.IsNullOrEmpty (mime) && mime.Contains ("/")) {
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue (mime);
				}
				HttpResponseMessage response = client.PutAsync(signedUrl, content).Result;
				// Only the status is checked; the response body is not read.
				return response.IsSuccessStatusCode;
			}catch(Exception e){
				return false;
			}
		}

		public async Task<JObject> DeleteFromAPIFenbetorCloudWithQueryAsync(Dictionary<string,string> pars, string service_url) {
			try{
				// The only awaited call: ConfigureAwait(false) lets the rest run without returning
				// to the caller's context, while Read still blocks on the body.
				HttpResponseMessage response = await client.DeleteAsync(service_url + Query (pars)).ConfigureAwait(false);
				return Read (response);
			}catch(Exception e){
				return null;
			}
		}

		/// <summary>
		/// The caller owns the returned stream and must dispose it.
		/// </summary>
		public Stream GetStreamFromAPI(string url) {
			try{
				// GetStreamAsync throws on an unsuccessful status, so that case also returns null.
				return client.GetStreamAsync(url).Result;
			}catch(Exception e){
				return null;
			}
		}

		public Stream comunicacionesGetAdjuntoComCloud(string url) {
			// Same as GetStreamFromAPI; the url is passed through unchanged.
			return GetStreamFromAPI (url);
		}

		private JObject Send(HttpMethod method, JObject pars, string url) {
			try{
				var request = new HttpRequestMessage (method, url);
				// pars is serialized whole as the UTF-8 JSON body; a null pars becomes the literal
				// null.
				request.Content = new StringContent (JsonConvert.SerializeObject (pars), Encoding.UTF8, "application/json");
				HttpResponseMessage response = client.SendAsync(request).Result;
				return Read (response);
			}catch(Exception e){
				return null;
			}
		}

		private static JObject Read(HttpResponseMessage response) {
			if (response == null || !response.IsSuccessStatusCode) {
				return null;
			}
			string json = response.Content.ReadAsStringAsync ().Result;
			// A body that is not a JSON object makes JObject.Parse throw; every caller catches
			// that and returns null.
			return string.IsNullOrEmpty (json) ? null : JObject.Parse (json);
		}

		private static string Query(Dictionary<string,string> pars) {
			string url_full = "";
			foreach (KeyValuePair<string, string> keyValuePair in pars) {
				// The first pair opens with "?" and the rest with "&"; keys and values are both
				// escaped, and a null value becomes an empty one.
				url_full += (url_full == "" ? "?" : "&") + Uri.EscapeDataString (keyValuePair.Key) + "=" + Uri.EscapeDataString (keyValuePair.Value ?? "");
			}
			return url_full;
		}
	}
}
