/*
 * Wraps the HTTP calls to a mobile JSON API. The constructor resolves IUtils through the Autofac
 * container and builds one HttpClient from its base URL, version and OS. Each request method adds
 * "appversion" and "os", and "tk2" when a token array is given, then returns the parsed JObject,
 * Stream or Coordenadas, or null on any failure. The POST methods can also attach locally stored
 * statistics and clear them after a successful response. If the container or IUtils is missing,
 * client stays null, so every request fails inside its try block and returns null.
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
	public class Connection2{

		/// <summary>
		/// Used only as the prefix of each method's strFunctionName.
		/// </summary>
		private static String CLASS_NAME = "Connection2";

		//URLS de la API
		public static readonly String cambiarcorreo_url = "snt/mobile/api/v2/usuario/cambiarcorreo/";
		public static readonly String login_google_url = "snt/mobile/api/v2/usuario/usuariobyemail/";
		public static readonly String login_url = "snt/mobile/api/v2/usuario/login/";
		public static readonly String user_login_url = "snt/mobile/api/v2/usuario/obtieneusuario/";
		public static readonly String recupera_pass_url = "snt/mobile/api/v2/usuario/recuperapass/";
		public static readonly String menu3_url = "snt/mobile/api/v2/menu3/";
		public static readonly String conducta_url = "snt/mobile/api/v2/conducta/";
		public static readonly String asistencia_url = "snt/mobile/api/v2/asistencia/";
		public static readonly String companeros_url = "snt/mobile/api/v2/companeros/";
		public static readonly String companeros_detalle_url = "snt/mobile/api/v2/companeros/detalle/";
		public static readonly String informes_url = "snt/mobile/api/v2/informes/";
		public static readonly String profesores_url = "snt/mobile/api/v2/profesores/";
		public static readonly String calificaciones_url = "snt/mobile/api/v2/calificaciones/";
		public static readonly String getAliasCalificaciones_url="snt/mobile/api/v2/calificaciones/aliasCalificaciones";
		public static readonly String comunicaciones_url = "snt/mobile/api/v2/comunicaciones/";
		public static readonly String comunicaciones_detalle_url = "snt/mobile/api/v2/comunicaciones/contenido";
		public static readonly String observaciones_url = "snt/mobile/api/v2/observaciones/";
		public static readonly String cobranza_url = "snt/mobile/api/v2/cobranza/";
		public static readonly String payments_tax_documents_url = "snt/mobile/api/v2/payments/taxdocuments";
		public static readonly String payments_summary_url = "snt/mobile/api/v2/payments/summary";
		/// <summary>
		/// Kept private; only GetCobranzaPayUrl exposes it, as an absolute URL with the version
		/// query.
		/// </summary>
		private string CobranzaPayUrl = "snt/mobile/api/web/webpay/cobranzaAvisosActualiza";
		public static readonly String agenda_url = "snt/mobile/api/v2/agenda/";
		public static readonly String salud_url = "snt/mobile/api/v2/salud/";
		public static readonly String horario_url = "snt/mobile/api/v2/horario/";
		public static readonly String personal_data_url = "snt/mobile/api/v2/getPersonalData/";
		public static readonly String personal_data_update_url = "snt/mobile/api/v2/personaldata/update/";
		public static readonly String personal_data_comment_url = "snt/mobile/api/v2/personaldata/sendComment/";
		public static readonly String personal_data_confirm_url = "snt/mobile/api/v2/personaldata/confirm/";
		public static readonly String get_extracurriculars_url = "snt/mobile/api/v2/getExtracurriculars/";
		public static readonly String extracurricular_delete_cart_activity_url = "snt/mobile/api/v2/extracurricular/deleteCartActivity/";
		public static readonly String extracurricular_add_to_cart_url = "snt/mobile/api/v2/extracurricular/addToCart/";
		private String ECPayUrl = "snt/mobile/api/v2/extracurricular/pay";
		public static readonly String ext_get_cart_activities_url = "snt/mobile/api/v2/extracurricular/getCartActivities/";
		public static readonly String ec_delete_postulated_or_enrolled_activity_url = "snt/mobile/api/v2/extracurricular/deletePostulatedOrEnrolledActivity/";
		public static readonly String extracurricular_postulate_or_enroll_activities_url = "snt/mobile/api/v2/extracurricular/postulateOrEnrollActivities/";
		public static readonly String materialdocente_url = "snt/mobile/api/v2/materialdocente/";
		public static readonly String sesiones_de_clase_url = "snt/mobile/api/v2/sesionesdeclase/";
		public static readonly String materialdocente_guias_url = "snt/mobile/api/v2/materialdocente/guia";
		public static readonly String actualizar_datos_personales_basico_url = "snt/mobile/api/v2/datospersonales/basicos";
		public static readonly String EstadisticasInforme_url = "snt/mobile/api/v2/VisualizarInforme";
		public static readonly String PlanesAdjuntos_url = "snt/mobile/api/v2/VisualizarAdjunto";
		public static readonly String novedades_url = "snt/mobile/api/v2/novedades";
		public static readonly String novedades_desde_push_url = "snt/mobile/api/v2/novedades-para-notificacion-push";
		public static readonly String novedades_permisos_url = "snt/mobile/api/v2/PermisoNovedadesPorColegio";
		public static readonly String borrarToken_url = "snt/mobile/api/v2/usuario/cierresesion";
		public static readonly String cambiocontrasena_url = "snt/mobile/api/v2/usuario/cambiarContrasena";
		public static readonly String unificar_cuenta_url = "snt/mobile/api/v2/usuario/UCuenta";
		public static readonly String listar_dispositivos_url = "snt/mobile/api/v2/miCuenta/listaDispositivos";
		public static readonly String planes_clase_url = "snt/mobile/api/v2/planesdeClase";
		public static readonly String insertar_calendario_url = "/snt/mobile/api/v2/agenda/InsertarCalendario";
		public static readonly String buscar_calendario_url = "/snt/mobile/api/v2/agenda/BuscarCalendario";
		public static readonly String marca_ingreso_novedad = "snt/mobile/api/v2/secciones/marcaIngresoNovedad";
		public static readonly String obtener_permiso_valoracion_url = "snt/mobile/api/v2/comun/buscarValoraciones";
		public static readonly String getTokenFenbetorAPI_URL = "snt/mobile/api/v2/tokencloud/obtieneToken";

		public static readonly String login_cambiar_contrasena_EF = "snt/mobile/api/v2/usuarios/actualizarcontrasena";

		/// <summary>
		/// Set once by the constructor from IUtils and prefixed to the service paths by the GET
		/// builders and the pay URL getters.
		/// </summary>
		private string urlBase;
		private HttpClient client;
		private string os;
		private string appversion;

		private IUtils utils;

		/// <summary>
		/// The lifetime scope is disposed right after resolving, but utils stays referenced and is
		/// only read here.
		/// </summary>
		public Connection2() {
			if (AppContainer.Container != null) {
				using (var scope = AppContainer.Container.BeginLifetimeScope ()) {
					utils = scope.Resolve<IUtils> ();
					if (utils != null) {
						urlBase = utils.getDebugUrlBase ();
						client = new HttpClient ();
						client.BaseAddress = new Uri (urlBase);
						// 35000 ms, so a request that takes longer than 35 seconds throws and the
						// caller gets null.
						client.Timeout = TimeSpan.FromMilliseconds (35000);
						//creando json peticiones
						client.DefaultRequestHeaders.Accept.Clear ();
						// Every request from this client asks for JSON, which is what the methods
						// then parse.
						client.DefaultRequestHeaders.Accept.Add (new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue ("application/json"));
						appversion = utils.getVersion ();
						os = utils.getOS ();
					}
				}
			}
		}

		public static readonly String login_SSO_datos_personales = "/login/colegios/index";

		/// <summary>
		/// Builds an absolute URL with unescaped query values, for example urlBase + path +
		/// "?appversion=V&amp;os=O".
		/// </summary>
		public string GetECPayUrl()
		{
			return urlBase+ECPayUrl+"?appversion="+appversion+"&os="+os;
		}

		public string GetCobranzaPayUrl()
		{
			return urlBase + CobranzaPayUrl + "?appversion=" + appversion + "&os=" + os;
		}

		/// <summary>
		/// Blocks on the async POST; url is resolved against client.BaseAddress, not prefixed with
		/// urlBase.
		/// </summary>
		public JObject PostToAPI(JObject pars, string url, bool enviarEstadisticas, JArray tkDataArray = null) {
			string strFunctionName = CLASS_NAME + ".PostToAPI:: ";

			// These keys are written into the caller's JObject, so the caller sees them afterwards
			// and any earlier values are replaced.
			pars ["appversion"] = appversion;
			pars ["os"] = os;

			EstadisticasController estadisticasController = new EstadisticasController ();
			List<Estadistica> listaEstadisticas = null;
			if (enviarEstadisticas) {
				// Reads every stored statistic; a null list leaves the body without
				// "estadisticas".
				listaEstadisticas = estadisticasController.getAll ();
				if (listaEstadisticas != null) {
					pars ["estadisticas"] = JArray.FromObject (listaEstadisticas);
				}
			}

			if (tkDataArray != null) {
				// The token array is embedded as a JSON array, not as a string.
				pars ["tk2"] = tkDataArray;
			}

			var stringContent = new StringContent (JsonConvert.SerializeObject (pars), Encoding.UTF8, "application/json");

			try{

				// Transport errors and the timeout arrive as AggregateException through Result and
				// end in the general catch.
				HttpResponseMessage response = client.PostAsync(url,stringContent).Result;

				if(response != null && response.IsSuccessStatusCode){
					// Statistics are deleted only after a 2xx response, so a failed POST leaves
					// them stored for the next call. They are deleted before the body is read, so
					// a body that then fails to parse still clears them.
					if(enviarEstadisticas && listaEstadisticas != null){
						estadisticasController.deleteAll();
					}
					var content = response.Content;
					if(content != null){
						string json = content.ReadAsStringAsync().Result;
						// An empty 2xx body yields null rather than a parse exception.
						if(!string.IsNullOrEmpty(json)){
							return JObject.Parse(json);
						}
					}
				}
				// Non-success status codes and a null response both return null.
				return null;
			}catch(MemberAccessException ma){

				return null;
			}catch(Exception e){
				
				return null;
			}

		}

		/// <summary>
		/// Adds to the caller's dictionary outside the try block, so passing a dictionary that
		/// already has "appversion", "os" or "tk2" throws ArgumentException instead of returning
		/// null. Reusing one dictionary for two calls fails the same way.
		/// </summary>
		public JObject GetFromAPI(Dictionary<string,string> pars,string service_url,JArray tkDataArray = null)
		{
			string strFunctionName = CLASS_NAME + ".GetFromAPI:: ";

			pars.Add ("appversion", appversion);
			pars.Add ("os", os);

			if (tkDataArray != null) {
				// The array is sent as its JSON text, escaped by the loop below like any other
				// value.
				pars.Add ("tk2", tkDataArray.ToString ());
			}

			// Keys and values are URL-escaped and a trailing '&' is left. For example, {id:5}
			// gives "?id=5&appversion=...&os=...&".
			string url_full = "?";

			foreach (KeyValuePair<string, string> keyValuePair in pars) {
				url_full+= Uri.EscapeDataString(keyValuePair.Key) + "=" + Uri.EscapeDataString(keyValuePair.Value ?? "") + "&";
			}

			string url = urlBase + service_url + url_full;

			try{
				// GetStreamAsync throws on a non-success status, so HTTP errors, network errors
				// and a body that is not a JSON object all return null.
				StreamReader reader = new StreamReader(client.GetStreamAsync(url).Result);
				string json = reader.ReadToEnd();
				return JObject.Parse(json);
			}catch(Exception e){

				return null;
			}
		}

		/// <summary>
		/// Leaves the caller's dictionary untouched and appends the fixed keys after its entries.
		/// For example, {id:3} gives "?id=3&amp;appversion=V&amp;os=O", with no trailing '&amp;'.
		/// Keys and the tk2 text go into the URL as they are.
		/// </summary>
		public JObject GetFromAPI2(Dictionary<string,int> pars, string service_url, JArray tkDataArray = null)
		{
			string strFunctionName = CLASS_NAME + ".GetFromAPI2:: ";

			string url_full = "?";

			foreach (KeyValuePair<string, int> keyValuePair in pars) {
				url_full+= keyValuePair.Key + "=" + keyValuePair.Value.ToString() + "&";
			}

			url_full+= "appversion="+appversion+"&";
			url_full+= "os="+os;

			if (tkDataArray != null) {
				url_full+= "&tk2="+tkDataArray.ToString();
			}

			string url = urlBase + service_url + url_full;

			try{
				StreamReader reader = new StreamReader(client.GetStreamAsync(url).Result);
				string json = reader.ReadToEnd();
				return JObject.Parse(json);
			}catch(Exception e){

				return null;
			}
		}
		/// <summary>
		/// url is used as given; a relative one is resolved against BaseAddress. A non-success
		/// status returns null without reading the body.
		/// </summary>
		public Coordenadas ObtencionCoordenada2(String url)
		{
			string strFunctionName = CLASS_NAME + ".ObtencionCoordenadas2:: ";
			try
			{
				HttpResponseMessage response = client.GetAsync(url).Result;
				if (response.IsSuccessStatusCode)
				{
					
					JObject o=JObject.Parse(response.Content.ReadAsStringAsync().Result);
					// JObject is an IList<JToken>, so its top-level properties become the list
					// walked below.
					return ProcesaLatitudLongitud(o);
				}
				return null;
			}
			catch(MemberAccessException ma){

				return null;
			}
			catch (Exception e)
			{

				return null;
			}
		}
		/// <summary>
		/// Walks six levels below each top-level property looking for a JObject with a "location"
		/// object that has "lat". For {"r":[{"g":{"location":{"lat":1,"lng":2}}}]}, item is
		/// property r, q its array, u the element, h property g, and g its object, which matches.
		/// Every match overwrites the previous one, so the last one wins.
		/// </summary>
		private Coordenadas ProcesaLatitudLongitud(IList<Newtonsoft.Json.Linq.JToken> jArray)
		{
			string strFunctionName = CLASS_NAME + ".ProcesaLatitudLongitud:: ";
			if(jArray == null)
			{
				return null;
			}
			Coordenadas cod = new Coordenadas();
			// Returns a new Coordenadas even when nothing matches, leaving whatever values a fresh
			// instance holds.
			foreach (var item in jArray)
			{
				// An exception, such as a missing "lng", abandons only the current top-level
				// property, keeping values already set.
				try
				{
					foreach (var q in item)
					{
						foreach (var u in q)
						{
							foreach (var h in u)
							{
								foreach (var g in h)
								{
									foreach (var c in g)
									{
										// Checked once for each child c of g; the result depends
										// only on g.
										if (g is JObject && g["location"] is JObject && g["location"]["lat"] != null)
										{
											cod.Latitud = (g["location"]["lat"]).ToString();
											// JValue.ToString formats with the current culture, so
											// a value shown as "-33,45" becomes "-33.45".
											cod.Latitud=cod.Latitud.Replace(",",".");
											cod.Longitud = (g["location"]["lng"]).ToString();
											cod.Longitud=cod.Longitud.Replace(",",".");
								
										}
									}
								}

							}
						}
					}
				}
				catch (Exception e)
				{
				}
			}
			return cod;
		}

		/// <summary>
		/// Returns the open response stream; the caller reads and disposes it. Values are joined
		/// without escaping, and "?" is added when the URL is assembled below.
		/// </summary>
		public Stream GetStreamFromAPI(Dictionary<string,string> pars,string service_url, JArray tkDataArray = null)
		{
			string strFunctionName = CLASS_NAME + ".GetStreamFromAPI:: ";

			string url_full = "";

			foreach (KeyValuePair<string, string> keyValuePair in pars) {
				url_full+= keyValuePair.Key + "=" + keyValuePair.Value + "&";
			}

			url_full+= "appversion="+appversion+"&";
			url_full+= "os="+os;

			if (tkDataArray != null) {
				url_full+= "&tk2="+tkDataArray.ToString();
			}

			string url = urlBase + service_url+ "?" +url_full;

			try{
				return client.GetStreamAsync(url).Result;
			}catch(Exception e){

				return null;
			}

		}

		/// <summary>
		/// Sends url unchanged with no appversion, os or tk2; a relative url is resolved against
		/// BaseAddress.
		/// </summary>
		public Stream GetStreamFromAPI2(String url)
		{
			string strFunctionName = CLASS_NAME + ".GetStreamFromAPI2:: ";


			try{
				return client.GetStreamAsync(url).Result;
			}catch(Exception e){

				return null;
			}

		}

		/// <summary>
		/// Builds the same query shape as GetFromAPI2 from string values and does not modify the
		/// dictionary.
		/// </summary>
		public async Task<JObject>GetFromAPIAsync (Dictionary<string,string> pars,string service_url,JArray tkDataArray = null)
		{
			string strFunctionName = CLASS_NAME + ".GetFromAPIAsync:: ";


			string url_full = "?";

			foreach (KeyValuePair<string, string> keyValuePair in pars) {
				url_full+= keyValuePair.Key + "=" + keyValuePair.Value + "&";
			}

			url_full+= "appversion="+appversion+"&";
			url_full+= "os="+os;
			if (tkDataArray != null) {
				url_full+= "&tk2="+tkDataArray.ToString();
			}

			string url = urlBase + service_url + url_full;

			try{
				// GetStringAsync throws on a non-success status, and an empty or non-object body
				// fails to parse; all of these return null.
				return JObject.Parse(await client.GetStringAsync(url));
			}catch(Exception e){

				return null;
			}

		}

		/// <summary>
		/// Same body, statistics and status handling as PostToAPI, but awaited instead of blocked
		/// on.
		/// </summary>
		public async Task<JObject > PostToAPIAsync(JObject pars,string url, bool enviarEstadisticas, JArray tkDataArray = null) {
			string strFunctionName = CLASS_NAME + ".PostToAPIAsync:: ";

			pars ["appversion"] = appversion;
			pars ["os"] = os;

			EstadisticasController estadisticasController = new EstadisticasController ();
			List<Estadistica> listaEstadisticas = null;
			if (enviarEstadisticas) {
				listaEstadisticas = estadisticasController.getAll ();
				if (listaEstadisticas != null) {
					pars ["estadisticas"] = JArray.FromObject (listaEstadisticas);
				}
			}

			if (tkDataArray != null) {
				pars ["tk2"] = tkDataArray;
			}

			var stringContent = new StringContent (JsonConvert.SerializeObject (pars), Encoding.UTF8, "application/json");

			try{

				HttpResponseMessage response = await client.PostAsync(url,stringContent);

				if(response != null && response.IsSuccessStatusCode){
					if(enviarEstadisticas && listaEstadisticas != null){
						estadisticasController.deleteAll();
					}
					var content = response.Content;
					if(content != null){
						// An empty body makes JObject.Parse throw, and the catch returns null, so
						// the result matches PostToAPI.
						return JObject.Parse(await content.ReadAsStringAsync());
					}
				}
				return null;
			}catch(MemberAccessException ma){

				return null;
			}catch(Exception e){

				return null;
			}

		}
	}
}
