/*
 * Loads and caches the payments section of the app: collection advices, payments, tax documents
 * and a summary that combines them. Each loader checks connectivity, posts to an API through conn2
 * with a token from utils, and writes the results into the local store through cobranzaDao. The
 * loaders also update the public lists that the UI reads. When a sync fails, the code keeps or
 * reloads the cached rows. The constructor must load both visibility configs and the section's
 * IsNew flag before initTabs runs, because the tab list is built from the Show* flags. Per-tab
 * first-load flags let a call skip the network unless forceSync is set.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using ZalvoTra.DAL;
using ZalvoTra.NL;

namespace ZalvoTra
{
	/*
	Esta clase maneja la comunicación con la base de datos y el servicio web de cobranza.
	*/
	public class CobranzaController : ControladorSeccionBase
    {
		/// <summary>
		/// Section id used to look up the section, record its last update time and store its menu
		/// position.
		/// </summary>
		public const int ID_SECCION = 9;
        public const string CODIGO = "cobranza";

		MenuController menuDataLayer;
		VariablesSesionController vs;
		Connection conn = new Connection();
		Connection2 conn2 = new Connection2();
		CobranzaDAO cobranzaDao = new CobranzaDAO();
		IUtils utils;

		public ConfigVisualizacionCobranza ConfigVisualizacionCobranza { get; private set; }
		public ConfigVisualizacionPagos ConfigVisualizacionPagos { get; private set; }
		public bool ShowAdvices { get; private set; }
		public bool ShowPaid { get; private set; }
		public bool ShowTaxDocs { get; private set; }
        public bool ShowNewUI { get; private set; }
        public List<PaymentsTab> Tabs { get; private set; } = new List<PaymentsTab>();
        public PaymentsTabType SelectedTab = PaymentsTabType.Advice;
		RelFam relFam;
		Usuario user;
		public List<TaxDocument> TaxDocuments = new List<TaxDocument>();
		public List<Cobro> SummaryOverdueAdvices = new List<Cobro>();
		public List<Cobro> SummaryNextAdvices = new List<Cobro>();
        public List<Pago> SummaryPayments = new List<Pago>();
		public List<TaxDocument> SummaryTaxDocuments = new List<TaxDocument>();

		/// <summary>
		/// The first-load flags start true so the first call to each loader always syncs; each is
		/// cleared only after a successful sync.
		/// </summary>
		public bool IsFirstLoadOfCollectionAdvicesTab = true;
        bool isFirstLoadOfSummary = true;
		bool isFirstLoadOfTaxDocs = true;

		public CobranzaController() 
		{
			IdSeccion = ID_SECCION;
			Codigo = CODIGO;
			vs = new VariablesSesionController();
			relFam = new MenuController().getRelFam();
			user = LoginController.Instance.getSession();
			// Both configs must be loaded before the setVisibility calls below, since each call
			// reads them and leaves its flag false while a config is null.
			ConfigVisualizacionCobranza = cobranzaDao.getConfig();
			ConfigVisualizacionPagos = cobranzaDao.getConfigPago();
			setVisibilityAdvices();
			setVisibilityPaid();
			setVisibilityTaxDocs();
            var seccionesCtrl = new SeccionesController();
            var seccion = seccionesCtrl.getById(ID_SECCION);
            if (seccion != null)
            {
                ShowNewUI = seccion.IsNew;
            }
            // Runs after ShowNewUI and the visibility flags are set, because the tabs are chosen
            // from them.
            initTabs();

            using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				// The resolved instance is kept in the field after the lifetime scope is disposed.
				utils = scope.Resolve<IUtils>();
			}
		}

        /// <summary>
        /// Adds tabs in the order Summary, Advice, Paid, TaxDoc and selects the first one added.
        /// Summary needs the new UI, and TaxDoc needs both the new UI and ShowTaxDocs. If no tab
        /// qualifies, SelectedTab keeps its default of Advice.
        /// </summary>
        void initTabs()
        {
            if (ShowNewUI) { Tabs.Add(new PaymentsTab(PaymentsTabType.Summary)); }
            if (ShowAdvices) { Tabs.Add(new PaymentsTab(PaymentsTabType.Advice)); }
            if (ShowPaid) { Tabs.Add(new PaymentsTab(PaymentsTabType.Paid)); }
            if (ShowNewUI && ShowTaxDocs) { Tabs.Add(new PaymentsTab(PaymentsTabType.TaxDoc)); }
            if (Tabs.Count > 0) 
            {
                Tabs[0].IsSelected = true;
                SelectedTab = Tabs[0].Type;
            }
        }

		/// <summary>
		/// Visible only when the config is published and either the user is of type 1 with
		/// ApoCuenta set, or is an academic guardian (CantFam at least 1) and the config allows
		/// academic guardians. Because &amp;&amp; binds tighter than ||, the Tipo check applies
		/// only to the first branch.
		/// </summary>
		void setVisibilityAdvices() 
		{
			if (ConfigVisualizacionCobranza != null && user != null && relFam != null && ConfigVisualizacionCobranza.Publicar == 1) 
			{
				if (user.Tipo == 1 && relFam.ApoCuenta == 1 || (relFam.ApoAcademico == 1 && ConfigVisualizacionCobranza.VisibleApoAcademico == 1 && relFam.CantFam >= 1)) 
				{
					ShowAdvices = true;
				}
			}
		}

		/// <summary>
		/// Same rule as for advices, but read from the payments config, whose academic-guardian
		/// setting is a bool.
		/// </summary>
		void setVisibilityPaid()
		{
			if (ConfigVisualizacionPagos != null && user != null && relFam != null && ConfigVisualizacionPagos.Publicar == 1)
			{
				if (user.Tipo == 1 && relFam.ApoCuenta == 1 || (relFam.ApoAcademico == 1 && ConfigVisualizacionPagos.VisibleApoAcademico && relFam.CantFam >= 1))
				{
					ShowPaid = true;
				}
			}
		}

		/// <summary>
		/// Same rule again, using the tax-document publish and academic-guardian settings from the
		/// advices config.
		/// </summary>
		void setVisibilityTaxDocs()
		{
			if (ConfigVisualizacionCobranza != null && user != null && relFam != null && ConfigVisualizacionCobranza.DocsTributariosPublicar)
			{
				if (user.Tipo == 1 && relFam.ApoCuenta == 1 || (relFam.ApoAcademico == 1 && ConfigVisualizacionCobranza.DocsTributariosVisibleApoAcademico && relFam.CantFam >= 1))
				{
					ShowTaxDocs = true;
				}
			}
		}

        #region Tax docs tab

		public ServiceError getTaxDocuments(bool forceSync)
		{
			var functionName = "getTaxDocuments::";
			// A call without forceSync after a successful load does no work.
			if (!forceSync && !isFirstLoadOfTaxDocs) { return ServiceError.None; }
			var error = _getTaxDocuments(functionName);
			if (error != ServiceError.None)
			{
				// On failure, the next call retries the sync, and the list is refilled from the
				// local store so the tab still shows cached documents.
				isFirstLoadOfTaxDocs = true;
				TaxDocuments = cobranzaDao.getTaxDocs(false);
			}
			return error;
		}

		ServiceError _getTaxDocuments(string functionName)
		{
			// The list is cleared before the connectivity check, so on an early return the
			// caller's fallback is what fills it.
			TaxDocuments.Clear();
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				return ServiceError.Internet;
			}
			// Records connectivity in the session variables, 0 or 1, for other screens to read.
			vs.PutInt(vs.HAS_INTERNET, 1);
			var sessionRole = user.Rol;
			var idIntranet = user.IdIntranetColegio;
			var idRelFamiliar = user.IdRelFamiliar;
			var postBody = new JObject();
			postBody["idintranetcolegio"] = idIntranet;
			postBody["idrelacionfamiliar"] = idRelFamiliar;
			postBody["visible_apoacademico"] = ConfigVisualizacionCobranza.DocsTributariosVisibleApoAcademico ? 1 : 0;
			// Offset and limit are both sent as 0.
			postBody["offset"] = 0;
			postBody["limit"] = 0;
			var countryCode = user.CodigoPais;
			var token = utils.getGenericToken(sessionRole, countryCode, idRelFamiliar.ToString());
			JObject requestAnswer = conn2.PostToAPI(postBody, Connection2.payments_tax_documents_url, false, token);
			if (requestAnswer == null) { return ServiceError.Server; }
			var requestEstado = (JObject)requestAnswer.GetValue("estado");
			var accion = ManejadorDeErrores.Instance.ProcesarEstado(requestEstado);
			if (!accion.Procesar)
				return ServiceError.Database; //procesar mensajes de error del response request.

			// The stored tax documents are deleted only after the server's status is accepted, so
			// a rejected response leaves the cache intact.
			cobranzaDao.deleteAllTaxDocs();
			foreach (var jToken in (JArray)requestAnswer.SelectToken("contenido"))
			{
				var jsonTaxDoc = (JObject)jToken;
				var taxDoc = new TaxDocument(jsonTaxDoc);
				cobranzaDao.insertTaxDoc(taxDoc);
				TaxDocuments.Add(taxDoc);
			}
			// The flag is cleared only after every document is stored.
			isFirstLoadOfTaxDocs = false;

			return ServiceError.None;
		}
		#endregion

		#region Summary tab

		public ServiceError getSummary(bool forceSync) 
		{
            if (!forceSync && !isFirstLoadOfSummary) { return ServiceError.None; }
			var error = _getSummary();
			if (error != ServiceError.None)
			{
                // Same fallback as the tax-docs tab: retry on the next call, and meanwhile rebuild
                // all four summary lists from the store by passing true to the DAO reads.
                isFirstLoadOfSummary = true;
				SummaryTaxDocuments = cobranzaDao.getTaxDocs(true);
				SummaryPayments = cobranzaDao.getPagos(true);
				SummaryOverdueAdvices = cobranzaDao.getCobros(true, PaymentsSummarySectionType.OverdueAdvice);
				SummaryNextAdvices = cobranzaDao.getCobros(true, PaymentsSummarySectionType.NextAdvice);
			}
            return error;
        }

		ServiceError _getSummary()
		{
            // All four lists are emptied up front, so on an early return only the caller's
            // fallback fills them.
            SummaryOverdueAdvices.Clear();
            SummaryNextAdvices.Clear();
            SummaryPayments.Clear();
			SummaryTaxDocuments.Clear();
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
                return ServiceError.Internet;
			}
			vs.PutInt(vs.HAS_INTERNET, 1);
			var sessionRole = user.Rol;
			var idIntranet = user.IdIntranetColegio;
			var idRelFamiliar = user.IdRelFamiliar;
			var postBody = new JObject();
			postBody["idintranetcolegio"] = idIntranet;
			postBody["idrelacionfamiliar"] = idRelFamiliar;
			postBody["docs_trib_visible_apoacademico"] = ConfigVisualizacionCobranza.DocsTributariosVisibleApoAcademico ? 1 : 0;
			// Unlike the other two flags, this value is sent as read from the config, without a
			// bool-to-int conversion.
			postBody["avisos_visible_apoacademico"] = ConfigVisualizacionCobranza.VisibleApoAcademico;
			postBody["pagos_visible_apoacademico"] = ConfigVisualizacionPagos.VisibleApoAcademico ? 1 : 0;
			var countryCode = user.CodigoPais;
			var token = utils.getGenericToken(sessionRole, countryCode, idRelFamiliar.ToString());
			JObject requestAnswer = conn2.PostToAPI(postBody, Connection2.payments_summary_url, false, token);
			if (requestAnswer == null) { return ServiceError.Server; }
			// A missing or non-boolean error field is swallowed and leaves error false, so the
			// response is treated as successful.
			var error = false;
			try { error = (bool)requestAnswer.GetValue("error"); }
			catch { }
			if (error) 
			{
				//procesar mensajes de error del response request.
				return ServiceError.Database;
			} 
			// Rows are inserted without first deleting the stored ones. Each of the four arrays
			// fills its own summary list.
			var content = (JObject)requestAnswer.GetValue("contenido");
			foreach (var jToken in (JArray)content.SelectToken("ultimos_pagos"))
			{
				var jsonPayment = (JObject)jToken;
				var payment = new Pago(jsonPayment);
				cobranzaDao.insertPago(payment);
				SummaryPayments.Add(payment);
			}
			foreach (var jToken in (JArray)content.SelectToken("avisos_vencidos"))
			{
				var jsonAdvice = (JObject)jToken;
				var advice = new Cobro(jsonAdvice);
				cobranzaDao.insertCobro(advice);
                SummaryOverdueAdvices.Add(advice);
			}
			foreach (var jToken in (JArray)content.SelectToken("avisos_proximos_a_vencer"))
			{
				var jsonAdvice = (JObject)jToken;
				var advice = new Cobro(jsonAdvice);
				cobranzaDao.insertCobro(advice);
                SummaryNextAdvices.Add(advice);
			}
			foreach (var jToken in (JArray)content.SelectToken("documentos_tributarios"))
			{
				var jsonTaxDoc = (JObject)jToken;
				var taxDoc = new TaxDocument(jsonTaxDoc);
				cobranzaDao.insertTaxDoc(taxDoc);
				SummaryTaxDocuments.Add(taxDoc);
			}

            isFirstLoadOfSummary = false;
            return ServiceError.None;      
		}

		#endregion

		#region Collection Advices Tab

		public ManejadorDeErrores.Accion updateData(bool forceSync) 
		{
			// Without forceSync, a later call syncs again only if the COBRANZA_ACTUALIZA_PAGOS
			// flag is 1, and that flag is reset to 0 here. Otherwise the call returns the same
			// Accion(16, true, "") used below for offline, null and empty responses.
			if (!forceSync && !IsFirstLoadOfCollectionAdvicesTab)
			{
				//reload list of the payments tab
				if (vs.GetInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0) == 1)
					vs.PutInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0);
				else
					return new ManejadorDeErrores.Accion(16, true, "");
			}
			var rol = user.Rol;
			var idIntranet = user.IdIntranetColegio;
			var tipo = user.Tipo;
			// Type 1 users are identified by their family relation id; other users are identified
			// by their student id. The same id also goes into the token.
			var idPersona = tipo == 1 ? user.IdRelFamiliar : user.IdAlumno;
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				vs.PutInt(vs.HAS_INTERNET, 0);
				// Resetting the flag makes the next non-forced call try the network again.
				IsFirstLoadOfCollectionAdvicesTab = true;
				return new ManejadorDeErrores.Accion(16, true, "");
			} 
			vs.PutInt(vs.HAS_INTERNET, 1);
			var getParams = new JObject();
			getParams["rol"] = rol;
			getParams["idintranet"] = idIntranet;
			getParams["tipo"] = tipo;
			getParams["idpersona"] = idPersona;
			var countryCode = user.CodigoPais;
			var token = utils.getGenericToken(rol, countryCode, idPersona.ToString());
			JObject requestAnswer = conn2.PostToAPI(getParams, Connection2.cobranza_url, true, token);
			if (requestAnswer == null)
				return new ManejadorDeErrores.Accion(16, true, "");

			/*
			Analizar si hubo algún error utilizando el procesado del status, si no se pudo completar, quiere decir que no 
			hubo resultados y se mantendrán los que ya están guardados
			*/
			var requestEstado = (JObject)requestAnswer.GetValue("estado");
			//procesar mensajes de error del response request.
			var accion = ManejadorDeErrores.Instance.ProcesarEstado(requestEstado);
			// When the status is not accepted, the stored rows stay as they are, and the processed
			// action is returned for the caller to handle.
			if (accion.Procesar)
			{
				var content = (JObject)requestAnswer.GetValue("contenido");
				if (content == null)
					return new ManejadorDeErrores.Accion(16, true, ""); //mensaje de no hay novedades
				var seccionesCtrl = new SeccionesController();
				// The last-update time is recorded before the stored advices and payments are
				// replaced.
				seccionesCtrl.setLastUpdate(ID_SECCION, DateTime.Now.ToString(), 0);
				new PeriodoDAO();
				// Deletes all stored rows and refills them from the response's avisos and pagos
				// arrays.
				cobranzaDao.deleteAll();
				foreach (var jToken in (JArray)content.SelectToken("avisos"))
				{
					var jsonAdvice = (JObject)jToken;
					var advice = new Cobro(jsonAdvice);
					cobranzaDao.insertCobro(advice);
				}
				foreach (var jToken in (JArray)content.SelectToken("pagos"))
				{
					var jsonPayment = (JObject)jToken;
					var payment = new Pago(jsonPayment);
					cobranzaDao.insertPago(payment);
				}
				var sectionIndex = content.SelectToken("secciones");
				// Section metadata is applied only when the response includes it.
				if (sectionIndex != null)
					new SeccionesController().update(sectionIndex, false);
                IsFirstLoadOfCollectionAdvicesTab = false;
            }
			return accion;
		}

		/*
		Si el cliente tiene internet, regresa el aviso guardado localmente o lo baja del servidor y lo guarda. Si no
		tiene internet, lanza una excepción.
		Regresa el nombre del archivo.
		*/
		public string descargarAvisoDeCobranza(int idIntranet, int idCobro)
		{
			// This local variable hides the utils field and is resolved again from the container
			// on each call.
			IUtils utils;
			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				utils = AppContainer.Container.Resolve<IUtils>();
			}
			if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
			{
				// cargar el pdf del servidor
				var nombreArchivo = "AC_" + idCobro.ToString() + ".pdf";

				// verificar primero si el archivo ya existe
				var fileName = utils.existeArchivo(nombreArchivo, "avisos_de_cobranza");
				// A file already on the device is returned without a download, but this check runs
				// only while connected. Offline, the method throws DataLayerException with code 4
				// even if the file exists.
				if (fileName != null)
					return fileName;
				var respuesta = conn.cobranzaGetCobro(idIntranet.ToString(), idCobro.ToString());
				fileName = utils.creaArchivo(respuesta, nombreArchivo, "avisos_de_cobranza");
				
				return fileName;
			}
			throw new DataLayerException("", 4);
		}

		/// <summary>
		/// Reads the stored advices, passing false and OverdueAdvice to the DAO.
		/// </summary>
		List<Cobro> getCobros() 
		{
			return cobranzaDao.getCobros(false, PaymentsSummarySectionType.OverdueAdvice);
		}

		public Cobro getCobro(int idCobro)
		{
			return cobranzaDao.getCobro(idCobro);
        }
        #endregion

        #region Paid tab
		List<Pago> getPagos() 
		{
			return cobranzaDao.getPagos(false);
		}

		public Pago getPago(int idPago)
		{
			return cobranzaDao.getPago(idPago);
		}
        #endregion

		/// <summary>
		/// Returns false while either config, the user or the family relation is null. Otherwise it
		/// depends only on the Show* flags computed in the constructor.
		/// </summary>
		public override bool mostrarSeccion(bool isEFFM)
		{
			if (ConfigVisualizacionCobranza != null && ConfigVisualizacionPagos != null &&
                user != null && relFam != null) 
			{
                if (ConfigVisualizacionCobranza.Publicar == 1 || ConfigVisualizacionPagos.Publicar == 1)
				{
					// The section is shown when the advices or the payments tab is visible, each
					// judged by its own config's publish and academic-guardian settings.
					if (ShowAdvices || ShowPaid) 
					{
						return true;
					}
				}
				if (ShowTaxDocs)
				{
					return true;
				}
			}
			return false;
		}

		public override void setPosicion(int posicion) 
		{
			var seccionesController = new SeccionesController();
			seccionesController.updatePosicion(ID_SECCION, posicion);
		}

		/// <summary>
		/// Clears the list and refills it from the store. A Cobro list gets advices; any other T
		/// gets payments, so T is expected to be Pago.
		/// </summary>
		public void reloadList<T>(List<T> lista) 
		{
			lista.Clear();
			if (typeof(T) == typeof(Cobro)) 
			{ 
				lista.AddRange((IEnumerable<T>)getCobros());
				return;
			}
			lista.AddRange((IEnumerable<T>)getPagos());
		}

		/// <summary>
		/// Builds the online-payment URL by adding query parameters to the base URL from conn2. Two
		/// tokens are sent: tk from the online-payment token and tk2 from the generic token, both
		/// for the same role, country and person id.
		/// </summary>
		public string GetCobranzaPayUrl(string modoOscuro)
		{
			var sessionRole = user.Rol;
			var countryCode = user.CodigoPais;
			var loginType = user.Tipo;
			var idRelFamiliarOPersona = user.GetIdPersona().ToString();
			var tokenPagoEnLinea = utils.getTokenPagoEnLinea(sessionRole, countryCode, idRelFamiliarOPersona);
			var apocuenta = relFam.ApoCuenta.ToString();
            var loginReal = user.LoginReal; 
            // The login falls back from LoginReal to Login, and then to LoginReal of a fresh
            // session. That last step also replaces the user field that later calls read.
            if (string.IsNullOrEmpty(loginReal)) 
                { loginReal = user.Login; }
            if (string.IsNullOrEmpty(loginReal))
            {
                user = LoginController.Instance.getSession();
                loginReal = user.LoginReal;
            }
            // Values are concatenated as they are, for example
            // "&tipo=1&idpersona=7&apocuenta=1...".
            var urlParams = "&tipo=" + loginType +
                "&idpersona=" + idRelFamiliarOPersona +
                "&apocuenta=" + apocuenta +
				"&idintranet=" + user.IdIntranetColegio.ToString() +
				"&tk=" + tokenPagoEnLinea +
                "&usuario=" + loginReal +
                "&modoOscuro=" + modoOscuro +
                "&culture=" + utils.GetCultureName();
			var cloudConfigCtrl = new CloudConfiguracionController();
			// Partial payment of advices is sent as the literal "true" or "false", taken from the
			// school cloud configuration.
			var esPagoParcialAvisosStr = cloudConfigCtrl.getConfigSchoolNetCloud().PermitePagoParcialAvisos ? "true" : "false";
			urlParams = urlParams + "&permite_pago_parcial=" + esPagoParcialAvisosStr;
			urlParams = urlParams + "&user_uuid=" + user.Uuid;
			urlParams = urlParams + "&src_logo=" + user.LogoColegioURL;
			var token2 = utils.getGenericToken(sessionRole, countryCode, idRelFamiliarOPersona);
			urlParams = urlParams + "&tk2=" + token2.ToString();
			return conn2.GetCobranzaPayUrl() + urlParams;
		}

		/// <summary>
		/// The button is shown only when the advices config is published and either online payment
		/// or payment by reference is enabled.
		/// </summary>
		public bool ShouldShowPayButton()
		{
			if (!((ConfigVisualizacionCobranza.PagoDisponible == 1 || ConfigVisualizacionCobranza.PagoPorReferencias == 1) && ConfigVisualizacionCobranza.Publicar == 1))
			{
				return false;
			}
			return true;
		}
	}
}
