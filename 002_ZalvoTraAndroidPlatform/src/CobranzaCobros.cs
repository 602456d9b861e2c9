/*
 * Shows a billing screen as a fragment with tabs for a summary, payment advices, paid items and
 * tax documents, all loaded through a shared CobranzaController. Loads run on thread-pool threads
 * in cargaDatos, which calls the controller for the selected tab and then posts the redraw
 * (updateList, ShowLoading, cargaBotonPago) back to the UI thread. The flag cargandoDatos stops a
 * second load from starting while one is running, and haveToCancelTasks, set by OnPause and
 * cleared by OnResume, makes a running load stop early and makes ShowLoading do nothing. The pay
 * button opens a web view with the URL from the last load and sets a session flag that the next
 * OnCreateView reads and resets. Tapping a public advice downloads its attachment and hands it to
 * an external viewer.
 */
namespace ZalvoTra.AndroidPlatform
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using Android.App;
	using Android.Content;
	using Android.Graphics;
	using Android.OS;
	using AndroidX.AppCompat.App;
	using AndroidX.Core.Content;
	using AndroidX.RecyclerView.Widget;
	using Android.Runtime;
	using Android.Views;
	using Android.Views.Animations;
	using Android.Widget;
	using AndroidX.SwipeRefreshLayout.Widget;

	using Google.Android.Material.Button;
	using Google.Android.Material.Tabs;
	using AndroidX.Fragment.App;
	using Com.Airbnb.Lottie;

	using Android.Webkit;
	using static Android.Webkit.MimeTypeMap;
	using Java.IO;

	using Autofac;
	using AndroidX.Core.Content;
	using System.Reflection;

	using ZalvoTra.AL;
	using ZalvoTra.ControllerRealm;
	using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;

	/// <summary>
	/// Fragment for the billing screen; the controller, the two item lists and the session
	/// controller are shared between the UI thread and the thread-pool threads that load data.
	/// </summary>
	public class CobranzaCobros : AndroidX.Fragment.App.Fragment
	{
		/// <summary>
		/// Section and screen names sent to the statistics controller when the view is created.
		/// </summary>
		private const string SECCION = "cobranza", PANTALLA = "principal";
		/// <summary>
		/// Holds the selected tab, the configured tab list and the summary and tax-document data
		/// that updateList reads.
		/// </summary>
		private CobranzaController cobranzaController;
	    /// <summary>
	    /// Filled in place by reloadList while the advices tab is selected, and drawn by updateList
	    /// for that tab.
	    /// </summary>
	    private List<Cobro> cobrosList;
		/// <summary>
		/// Filled in place by reloadList for every non-advice tab that goes through updateData, and
		/// drawn by updateList for the paid tab.
		/// </summary>
		public List<Pago> pagosList;
		private VariablesSesionController vs;
        private PaymentsTaxDocsAdapter taxDocsAdapter;
        private bool fromDetail;
		private RecyclerView rv_payments_main_list;
		private SwipeRefreshLayout refresher;
		private TabLayout tabLayoutCobros;
		private MaterialButton _btnPagoEnLinea;
		private View noInternetConnection;
		private LottieAnimationView loadingIndicator;
		private LinearLayout linearLayoutLoadingIndicator;
		/// <summary>
		/// Read when the pay button is clicked and set by cargaBotonPago or setUrlPagoEnLinea; it
		/// stays empty until one of them runs.
		/// </summary>
		private string _urlPagoEnLinea = "";
		private View ll_payments_emptystate;
	    private Context _thiscontext;
	    private Color _colorPrincipal;
	    private Color _colorSeleccionado;
	    private Color _colorFooter;
		private Utils _utils;
		/// <summary>
		/// setAccionBotonPago runs from OnCreateView and again on every OnResume, so this flag
		/// keeps the click handler from being attached more than once.
		/// </summary>
		private bool _botonPagoSeteado = false;
        /// <summary>
        /// Guard against overlapping loads: set at the start of cargaDatos and cleared in the final
        /// UI-thread block, in the catch block, or on an early return after a pause.
        /// </summary>
        private bool cargandoDatos = false;
        private VariablesGlobalesController vg;
        /// <summary>
        /// True between OnPause and the next OnResume; cargaDatos returns after its controller call
        /// and ShowLoading skips all view work while it is set.
        /// </summary>
        private bool haveToCancelTasks = false;

        private string screenName = "Modulo_Cobranza_Cobros";

		/// <summary>
		/// Finds the views first, because SetColores, setAccionBotonPago and ConfigTabs all touch
		/// them; the controllers are created before ConfigTabs reads the tab list. The container is
		/// expected to be non-null, because its context is kept for colors and analytics.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
		    _thiscontext = container.Context;

			_utils = new Utils();

		    var view = inflater.Inflate(Resource.Layout.cobranza_cobros, container, false);
		    rv_payments_main_list = view.FindViewById<RecyclerView>(Resource.Id.rv_payments_main_list);
		    // Vertical list with a divider drawn between rows.
		    var espacio = new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Vertical };
		    var divider = new DividerItemDecoration(Context, espacio.Orientation);
		    rv_payments_main_list.SetLayoutManager(espacio);
		    rv_payments_main_list.AddItemDecoration(divider);

		    refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshCobranzaCobros);
		    loadingIndicator = view.FindViewById<LottieAnimationView>(Resource.Id.lottieAnimationCobrosLoadingIndicator);
		    _btnPagoEnLinea = view.FindViewById<MaterialButton>(Resource.Id.btn_pago_linea_main);
		    linearLayoutLoadingIndicator = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutCobrosLoadingIndicator);
		    ll_payments_emptystate = view.FindViewById<View>(Resource.Id.ll_payments_emptystate);
		    tabLayoutCobros = view.FindViewById<TabLayout>(Resource.Id.tablayoutCobros);

		    SetColores();

		    refresher.SetColorScheme(new int[] { Resource.Color.progress_color });
		    // A swipe gesture starts a forced reload through refreshHandle.
		    refresher.Refresh += refreshHandle;

		    // Created here and created again in OnResume only if they are null.
		    vs = new VariablesSesionController();
            vg = new VariablesGlobalesController();
            cobranzaController = new CobranzaController();

            cobrosList = new List<Cobro>();
			pagosList = new List<Pago>();

			bool actualizar = false, updateData = false;

            Console.WriteLine("CobranzaCobro::OnCreateView::vs.GetInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0): " + vs.GetInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0));
            // A value of 1 is written by the pay button handler before the payment web view opens;
            // it is set back to 0 here, so it is seen only once per return to this screen.
            if (vs.GetInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0) == 1)
            {
                Console.WriteLine("CobranzaCobro::OnCreateView:: Es necesario actualizar los pagos");
                actualizar = true;
                updateData = true;
                Console.WriteLine("CobranzaCobro::OnCreateView:: actualizar: " + actualizar);
                Console.WriteLine("CobranzaCobro::OnCreateView:: updateData: " + updateData);
                Console.WriteLine("CobranzaCobro::OnCreateView:: cargandoDatos: " + cargandoDatos);


                Console.WriteLine("CobranzaCobro::OnCreateView:: Se setea COBRANZA_ACTUALIZA_PAGOS a 0");
                vs.PutInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0);
            }

            // Attaches the pay button handler; later calls do nothing because of
            // _botonPagoSeteado.
            setAccionBotonPago();
            EstadisticasController estadisticasController = new EstadisticasController();
            estadisticasController.registrarEstadistica(SECCION, PANTALLA);

            // Overlay that cargaDatos shows when the session says there is no connection; its
            // accept button only hides it.
            noInternetConnection = view.FindViewById<View>(Resource.Id.noInternetWrapper);
            var btnAceptar = (Button)noInternetConnection.FindViewById(Resource.Id.btn_acceptButton);
            btnAceptar.Click += delegate
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            // The TabSelected handler is attached at the end of ConfigTabs, after the tabs are
            // added, so building the tabs does not queue a load; OnResume starts the first one.
            ConfigTabs();


            return view;
		}

	    /// <summary>
	    /// Turning on HasOptionsMenu makes the menu callbacks below run; they only call the base
	    /// class.
	    /// </summary>
	    public override void OnCreate(Bundle savedInstanceState)
	    {
	        base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
	    }

	    /// <summary>
	    /// The load runs on a pool thread because the controller calls block; cargaDatos posts its
	    /// own view changes to the UI thread. forceSync is true so the controller is asked to sync.
	    /// </summary>
	    private void refreshHandle(object sender, EventArgs e)
	    {
            Console.WriteLine("CobranzaCobro::refreshHandle:: llama a cargaDatos");
            ThreadPool.QueueUserWorkItem(o => {
                cargaDatos(true, "refreshHandle");
            });
	    }

	    /// <summary>
	    /// The culture is set before the base call and before the summary strings are read, so
	    /// those strings come in the app's culture.
	    /// </summary>
	    public override void OnResume()
	    {
	        Utils.setContextCulture(Activity);
	        base.OnResume();
	        Console.WriteLine("CobranzaCobros::OnResume context.Resources.Configuration.Locales.Get(0): " + Context.Resources.Configuration.Locales.Get(0));
			new UtilesFirebase().trackFirebaseAnalytics( _thiscontext, Activity, screenName );

            if (vs == null)
            {
                vs = new VariablesSesionController();
            }

            if (vg == null)
            {
                vg = new VariablesGlobalesController();
            }

            // Cleared before the load is queued; if it were still true, the new load would stop
            // after its controller call and leave the loading indicator up.
            haveToCancelTasks = false;
            // The section headers and empty texts that updateList puts into the summary list; they
            // stay empty strings until this runs.
            summaryOverdueTitle = Resources.GetString(Resource.String.summary_overdue_title);
            summaryOverdueEmtyText = Resources.GetString(Resource.String.summary_overdue_empty);
            summaryNextTitle = Resources.GetString(Resource.String.summary_next_title);
            summaryNextEmpty = Resources.GetString(Resource.String.summary_next_empty);
            summaryPaidTitle = Resources.GetString(Resource.String.summary_paid_title);
            summaryPaidEmpty = Resources.GetString(Resource.String.summary_paid_empty);
            summaryDocsTitle = Resources.GetString(Resource.String.summary_tax_docs_title);
            summaryDocsEmpty = Resources.GetString(Resource.String.advices_tax_documents_empty);

		    // Forced reload on every resume; if a load from before the pause is still running, the
		    // cargandoDatos guard makes this one return at once.
		    ThreadPool.QueueUserWorkItem(o => {
                cargaDatos(true, "OnResume");
		    });

			setAccionBotonPago();
		}

        public override void OnPause()
        {
            // Tells any running load to stop after its current controller call and makes
            // ShowLoading ignore further calls.
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// Runs on a thread-pool thread. Only one of three controller paths runs, chosen by the
        /// selected tab, and all view work is posted to the UI thread. Example: with the summary
        /// tab selected, getSummary(forceSync) runs, and the final block redraws the list, hides
        /// the loader, updates the pay button and clears cargandoDatos. calledFrom is used only for
        /// logging.
        /// </summary>
        private void cargaDatos(bool forceSync, string calledFrom) {
            string TAG = "cargaDatos::";
            Console.WriteLine(TAG + "Invocado desde: " + calledFrom + ", forceSync: " + forceSync);

            // A second call while a load is running returns without doing anything; that call's
            // request is dropped, not queued.
            if (cargandoDatos) { return; }

            Console.WriteLine(TAG + "Inicia!");
            cargandoDatos = true;

            try { 

                // ShowLoading changes views, so it must run on the UI thread.
                Activity.RunOnUiThread(() =>
                {
                    ShowLoading(true);
                });

                ServiceError serviceError = ServiceError.None;

                Console.WriteLine(TAG + "SelectedTab: " + cobranzaController.SelectedTab);

                // The summary fills the controller's summary lists, which updateList reads
                // directly, so no local list is reloaded.
                if (cobranzaController.SelectedTab == PaymentsTabType.Summary) {
                    ServiceError getSummarySuccess = cobranzaController.getSummary(forceSync);
                    Console.WriteLine(TAG + "success on getting summary: " + getSummarySuccess);
                    // When the fragment has paused mid-load this returns before the UI-thread
                    // block that clears cargandoDatos, so the flag is cleared here before
                    // returning.
                    if (haveToCancelTasks == true)
                    {
                        cargandoDatos = false;
                        return;
                    }
                } else if(cobranzaController.SelectedTab == PaymentsTabType.TaxDoc) {
                    // Tax documents go into cobranzaController.TaxDocuments, which updateList
                    // reads for the tax-document tab.
                    serviceError = cobranzaController.getTaxDocuments( forceSync );
                    Console.WriteLine(TAG + "getting tax documents, serviceError: " + serviceError);
                    if (haveToCancelTasks == true)
                    {
                        cargandoDatos = false;
                        return;
                    }
                } else {
                    // Check if something has changed to update data.
                    ManejadorDeErrores.Accion accion = cobranzaController.updateData(forceSync);
                    if (haveToCancelTasks == true)
                    {
                        cargandoDatos = false;
                        return;
                    }
                    // Action 1 ends the session; the optional message names a Resource.String
                    // field, and the return skips the final UI block.
                    if (accion.IdAccion == 1)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            if (!string.IsNullOrEmpty(accion.Mensaje))
                            {
                                // GetField returns null when the name is not a field of
                                // Resource.String, and then no message shows.
                                var campo = typeof(Resource.String).GetField(accion.Mensaje);
                                if (campo != null)
                                    Toast.MakeText(Activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                            }
                            ((ContainerActivity)Activity).closeSession();
                        });
                        return;
                    }
                    // Action 2 shows its message as literal text in a dialog that cannot be
                    // cancelled. There is no return, so the list is still reloaded and drawn after
                    // it.
                    if (accion.IdAccion == 2)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder builder = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
                            builder.SetCancelable(false);
                            builder.SetTitle(Resources.GetString(Resource.String.consideration_about_schoolnet));
                            builder.SetMessage(accion.Mensaje);
                            builder.SetPositiveButton(Resource.String.acceptButton, (senderAlert, args) =>
                            {
#pragma warning disable XI0001 // Always call base.Dispose() when 'CobranzaCobros' subclasses types in Android.* namespaces
                                // The accept button only disposes the builder; the dialog itself
                                // closes on the button press.
                                builder.Dispose();
#pragma warning restore XI0001 // Always call base.Dispose() when 'CobranzaCobros' subclasses types in Android.* namespaces
                            });
                            builder.Show();
                        });
                    }
                    // The advices tab loads into the Cobro list; every other tab on this path
                    // loads into the Pago list.
                    if (cobranzaController.SelectedTab == PaymentsTabType.Advice)
                    {
                        cobranzaController.reloadList<Cobro>(cobrosList);
                    }
                    else
                    {
                        cobranzaController.reloadList<Pago>(pagosList);
                    }
                }

                // Final UI step: the overlay shows only when HAS_INTERNET is set to something
                // other than 1 (unset counts as 1). cargandoDatos is cleared last, after the list
                // has been redrawn, so a new load cannot start in the middle of the redraw.
                Activity.RunOnUiThread(
                () =>
                {
                    noInternetConnection.Visibility = vs.GetInt(vs.HAS_INTERNET, 1) == 1 ? ViewStates.Gone : ViewStates.Visible;

                    updateList();
                    ShowLoading(false);
                    cargaBotonPago();
                    refresher.Refreshing = false;
                    cargandoDatos = false;
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(TAG + "Exception::cargaDatos: " + e.Message);

                Activity.RunOnUiThread(() => {
                    ShowLoading(false);
                    cargandoDatos = false;
                });
            }
        }

        /// <summary>
        /// Runs on the UI thread. Each list tab either shows the empty-state view or sets a new
        /// adapter built from its data. The summary tab always shows the list, even when every
        /// section is empty.
        /// </summary>
        private void updateList()
            {
                try
                {
                    switch (cobranzaController.SelectedTab)
                    {
                        case PaymentsTabType.Advice:
                            // With no advices the empty-state view takes the list's place;
                            // otherwise a new adapter is created on every load, with OnAdviceClick
                            // as the tap handler.
                            if (cobrosList.Count == 0)
                            {
                                ll_payments_emptystate.Visibility = ViewStates.Visible;
                                rv_payments_main_list.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                rv_payments_main_list.SetAdapter(new PaymentsAdvicesAdapter(cobrosList,
                                    OnAdviceClick));
                                ll_payments_emptystate.Visibility = ViewStates.Gone;
                                rv_payments_main_list.Visibility = ViewStates.Visible;
                            }
                            break;
                        case PaymentsTabType.Paid:
                            if (pagosList.Count == 0)
                            {
                                ll_payments_emptystate.Visibility = ViewStates.Visible;
                                rv_payments_main_list.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                rv_payments_main_list.SetAdapter(new PaymentsPaidAdapter(pagosList));
                                ll_payments_emptystate.Visibility = ViewStates.Gone;
                                rv_payments_main_list.Visibility = ViewStates.Visible;
                            }
                            break;

                        case PaymentsTabType.TaxDoc:
                            // Reads the controller's list directly; it must not be null here, or
                            // the exception is only logged.
                            if (cobranzaController.TaxDocuments.Count == 0)
                            {
                                ll_payments_emptystate.Visibility = ViewStates.Visible;
                                rv_payments_main_list.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                rv_payments_main_list.SetAdapter(new PaymentsTaxDocsAdapter(cobranzaController.TaxDocuments));
                                ll_payments_emptystate.Visibility = ViewStates.Gone;
                                rv_payments_main_list.Visibility = ViewStates.Visible;
                            }
                            break;
                        // Summary and any other tab type. The result is a flat list of section
                        // rows. For each enabled section it adds a title row, then either one
                        // empty-state row or one row per item. Example: advices on, no overdue and
                        // two upcoming, paid and tax docs off, gives overdue title, overdue empty
                        // text, upcoming title and two advice rows, which is five rows.
                        default:
                            var summaryList = new List<PaymentsSummaryItem>();
                            if (cobranzaController.ShowAdvices)
                            {
                                //Overdue advices
                                summaryList.Add(new PaymentsSummaryItem(summaryOverdueTitle, PaymentsSummaryType.Title));
                                if (cobranzaController.SummaryOverdueAdvices.Count == 0)
                                {
                                    summaryList.Add(new PaymentsSummaryItem(summaryOverdueEmtyText,
                                        PaymentsSummaryType.Emptystate));
                                }
                                else
                                {
                                    foreach (var advice in cobranzaController.SummaryOverdueAdvices)
                                    {
                                        // The second argument is true for overdue advices and
                                        // false for upcoming ones, so the adapter can tell the two
                                        // apart.
                                        summaryList.Add(new PaymentsSummaryItem(advice, true));
                                    }
                                }

                                //Next advices
                                summaryList.Add(new PaymentsSummaryItem(summaryNextTitle, PaymentsSummaryType.Title));
                                if (cobranzaController.SummaryNextAdvices.Count == 0)
                                {
                                    summaryList.Add(new PaymentsSummaryItem(summaryNextEmpty, PaymentsSummaryType.Emptystate));
                                }
                                else
                                {
                                    foreach (var advice in cobranzaController.SummaryNextAdvices)
                                    {
                                        summaryList.Add(new PaymentsSummaryItem(advice, false));
                                    }
                                }
                            }

                            if (cobranzaController.ShowPaid)
                            {
                                //Payments
                                summaryList.Add(new PaymentsSummaryItem(summaryPaidTitle, PaymentsSummaryType.Title));
                                if (cobranzaController.SummaryPayments.Count == 0)
                                {
                                    summaryList.Add(new PaymentsSummaryItem(summaryPaidEmpty, PaymentsSummaryType.Emptystate));
                                }
                                else
                                {
                                    foreach (var payment in cobranzaController.SummaryPayments)
                                    {
                                        summaryList.Add(new PaymentsSummaryItem(payment));
                                    }
                                }
                            }

                            if (cobranzaController.ShowTaxDocs)
                            {
                                //Tax documents
                                summaryList.Add(new PaymentsSummaryItem(summaryDocsTitle, PaymentsSummaryType.Title));
                                if (cobranzaController.SummaryTaxDocuments.Count == 0)
                                {
                                    summaryList.Add(new PaymentsSummaryItem(summaryDocsEmpty, PaymentsSummaryType.Emptystate));
                                }
                                else
                                {
                                    foreach (var taxDoc in cobranzaController.SummaryTaxDocuments)
                                    {
                                        summaryList.Add(new PaymentsSummaryItem(taxDoc));
                                    }
                                }
                            }

                            // The summary adapter gets OnAdviceClick too, so advice rows in the
                            // summary open attachments the same way as in the advices tab.
                            rv_payments_main_list.SetAdapter(new PaymentsSummaryAdapter(summaryList, OnAdviceClick));
                            ll_payments_emptystate.Visibility = ViewStates.Gone;
                            rv_payments_main_list.Visibility = ViewStates.Visible;
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("::Exception::setAdapter: " + e.Message);
                }
            }

        /// <summary>
        /// Adds one tab for each entry of the controller's Tabs whose type is one of the four
        /// handled here, in that list's order. OnTabClick maps a tab position back to the same
        /// index in Tabs, so the two orders have to match.
        /// </summary>
        private void ConfigTabs()
        {
            foreach (var tab in cobranzaController.Tabs)
            {
                switch (tab.Type)
                {
                    case PaymentsTabType.Summary:
                        tabLayoutCobros.AddTab(tabLayoutCobros.NewTab().SetText(Resources.GetString(Resource.String.summary_title)));
                        break;
                    case PaymentsTabType.Advice:
                        tabLayoutCobros.AddTab(tabLayoutCobros.NewTab().SetText(Resources.GetString(Resource.String.advices_title)));
                        break;
                    case PaymentsTabType.Paid:
                        tabLayoutCobros.AddTab(tabLayoutCobros.NewTab().SetText(Resources.GetString(Resource.String.paid_title)));
                        break;
                    case PaymentsTabType.TaxDoc:
                        tabLayoutCobros.AddTab(tabLayoutCobros.NewTab().SetText(Resources.GetString(Resource.String.tax_documents_title)));
                        break;
                }
            }

            // Auto mode lets the layout choose between fixed and scrollable tabs depending on how
            // much the titles need.
            tabLayoutCobros.TabMode = TabLayout.ModeAuto;
            tabLayoutCobros.TabSelected += OnTabClick;
        }

        /// <summary>
        /// The selected type is stored before the load is queued, so cargaDatos sees the new tab.
        /// forceSync is false so already-loaded data can be reused.
        /// </summary>
        private void OnTabClick(object sender, TabLayout.TabSelectedEventArgs e)
        {
            Console.WriteLine("OnTabClick::Type" + cobranzaController.Tabs[e.Tab.Position].Type + " e: " + e);
            cobranzaController.SelectedTab = cobranzaController.Tabs[e.Tab.Position].Type;

            // cargaDatos whatever happens so it picks the last available data
            // if it's null it'll request
            ThreadPool.QueueUserWorkItem(o => cargaDatos(false, "OnTabsClick") );
        }

        /// <summary>
        /// Attachments open only for advices marked public (Publica == 1); taps on other advices do
        /// nothing.
        /// </summary>
        private void OnAdviceClick(object sender, Cobro advice)
        {
            if (advice.Publica == 1) //Public advice, allow open attachment
            {
                ThreadPool.QueueUserWorkItem(o => mostrarAvisoAdjunto( advice ));
            }
        }

        /// <summary>
        /// Runs on a pool thread because the download blocks. It saves the advice id in the
        /// session, downloads the file through the controller and builds a view intent. On API 23
        /// and later the file is shared through a FileProvider content URI with a read grant; older
        /// versions use a file URI typed as PDF. The intent is started on the UI thread.
        /// </summary>
        private void mostrarAvisoAdjunto(Cobro cobro)
        {
            if (vs == null)
            {
                vs = new VariablesSesionController();
            }

            //Tomamos el id del avisocobranza y lo guardamos en variables de sesion
            vs.PutInt(vs.COBRANZA_COBRO_ID, cobro.Id);

            Intent intent = new Intent(Intent.ActionView);

            Console.WriteLine(" cobranzaController: " + cobranzaController + " cobro: " + cobro );

            if (cobranzaController != null && cobro != null)
            {
                // The school id for the download comes from the current login session.
                Usuario usuario = AL.LoginController.Instance.getSession();

                try
                {
                    Activity.RunOnUiThread( ()=>{
                        try {
                            ShowLoading(true);
                        }catch(Exception e){
                            Console.WriteLine("Error al mostrarAvisoAdjunto, ShowLoading:" + e);
                        }
                        
                    });

                    // From API 23 on, a content URI from FileProvider is used instead of a plain
                    // file URI.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        //Descargamos el archivo
                        string path = cobranzaController.descargarAvisoDeCobranza(usuario.IdIntranetColegio, cobro.Id);
                        Console.WriteLine("Path:" + path);

                        File file = new File( path );

                        // The authority is the package name followed by a fixed suffix, and it
                        // must match a FileProvider declared for the app; otherwise GetUriForFile
                        // throws and the outer catch logs it.
                        var photoURI = AndroidX.Core.Content.FileProvider.GetUriForFile(Context, Context.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);

                        // The MIME type comes from the file's extension; for example a path ending
                        // in ".pdf" gives "pdf" and then "application/pdf".
                        String extension = MimeTypeMap.GetFileExtensionFromUrl( path );
                        String mimetype = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);


                        intent.SetDataAndType(photoURI, mimetype);
                        // The read grant lets the viewer app open the content URI; NewTask is
                        // added to the flags already set.
                        intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                        intent.AddFlags(ActivityFlags.NewTask);
                        Intent.CreateChooser(intent, "Open File");
                        
                    }
                    else
                    {
                        //Descargamos el archivo
                        string path = cobranzaController.descargarAvisoDeCobranza(usuario.IdIntranetColegio, cobro.Id);
                        Console.WriteLine("Path:" + path);
                        // Older versions use a file URI and always type the file as PDF, whatever
                        // its extension.
                        var uri = Android.Net.Uri.FromFile(new File(path));
                        intent.SetDataAndType(uri, "application/pdf");
                    }

                    Activity.RunOnUiThread( ()=>{
                        try {
                            // If no installed app can handle the intent, the exception is caught
                            // and a toast says so.
                            StartActivity(intent); //mostramos el pdf
                        } catch (Exception imageEx) {
                            Console.WriteLine("Error al lanzar la aplicacion:" + imageEx);
                            Toast.MakeText(Activity, Resource.String.cobranza_no_apps, ToastLength.Long).Show();
                        }
                    });
                }
                catch (Exception e) {
                    Console.WriteLine("Error al leer el archivo:" + e);
                    Activity?.RunOnUiThread( ()=>{
                        try {
                            ShowLoading(false);
                        }catch(Exception ex){
                            Console.WriteLine("Error al mostrarAvisoAdjunto, ShowLoading:" + ex);
                        }
                    });
                }
            }
        }

	    public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
	    {
	        base.OnCreateOptionsMenu(menu, inflater);
	    }

	    public override bool OnOptionsItemSelected(IMenuItem item)
	    {
	        return base.OnOptionsItemSelected(item);
	    }

		/// <summary>
		/// Switches between the list and the Lottie loader with fade animations. Showing the loader
		/// also hides the pay button and the tabs; hiding it brings back only the tabs, and
		/// cargaBotonPago decides the pay button. Needs an attached Activity to load the
		/// animations.
		/// </summary>
		private void ShowLoading(bool show)
		{
            // After a pause nothing is animated or hidden, so a load that finishes in the
            // background leaves the views as they were.
            if (haveToCancelTasks == true)
            {
                return;
            }

			var fadeInAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_in);
			var fadeOutAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_out);

			if (show)
			{
				refresher.Visibility = ViewStates.Visible;
				refresher.StartAnimation(fadeOutAnimation);
				refresher.Visibility = ViewStates.Gone;

				loadingIndicator.Visibility = ViewStates.Gone;
				linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;

				loadingIndicator.StartAnimation(fadeInAnimation);
				loadingIndicator.Visibility = ViewStates.Visible;

				linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
				_btnPagoEnLinea.Visibility = ViewStates.Gone;
				tabLayoutCobros.Visibility = ViewStates.Gone;
				return;
			}

			refresher.Visibility = ViewStates.Gone;
			refresher.StartAnimation(fadeInAnimation);
			refresher.Visibility = ViewStates.Visible;

		    loadingIndicator.Visibility = ViewStates.Visible;
		    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;

			loadingIndicator.StartAnimation(fadeOutAnimation);
			loadingIndicator.Visibility = ViewStates.Gone;
			linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;

			tabLayoutCobros.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Posts to the UI thread; when already on it, as in cargaDatos' final block, the work runs
		/// right away. The button shows only when the controller allows it, and its text depends on
		/// PagoPorReferencias being 1.
		/// </summary>
		private void cargaBotonPago()
		{
			
		    Activity.RunOnUiThread(() =>
		    {
		        if (cobranzaController.ShouldShowPayButton())
		        {
		            if (cobranzaController.ConfigVisualizacionCobranza.PagoPorReferencias == 1)
		            {
		                _btnPagoEnLinea.Text = Resources.GetString(Resource.String.cobranza_pay_button1);
		            }
		            else
		            {
		                _btnPagoEnLinea.Text = Resources.GetString(Resource.String.cobranza_pay_button0);
		            }
		                
		            _btnPagoEnLinea.Visibility = ViewStates.Visible;
		            // The night bits of the UI mode turn into the string "true" or "false" for the
		            // pay URL.
		            string isDarkMode = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes ? "true" : "false";

		            // This is the URL the click handler opens, so each load refreshes it.
		            _urlPagoEnLinea = cobranzaController.GetCobranzaPayUrl( isDarkMode );
		        }
		        else
		        {
		            _btnPagoEnLinea.Visibility = ViewStates.Gone;
		        }
		    });
		}

		/// <summary>
		/// The handler reads _urlPagoEnLinea when it is clicked, not when it is attached, so it
		/// opens the URL from the latest load.
		/// </summary>
		private void setAccionBotonPago()
		{
		    Console.WriteLine("CobranzaCobro::setAccionBotonPago: invocado");
		    if (!_botonPagoSeteado) {
		    	_botonPagoSeteado = true;
			    _btnPagoEnLinea.Click += delegate
			    {
			        Console.WriteLine("CobranzaCobro::setAccionBotonPago: crea Intent");
			        Console.WriteLine("CobranzaCobro::setAccionBotonPago: _urlPagoEnLinea: " + _urlPagoEnLinea);
			        var intent = new Intent(View.Context, typeof(ECPaymentWebViewActivity));
			        intent.PutExtra("UrlInvocacion", _urlPagoEnLinea);
			        // Marks that payments should be reloaded; the next OnCreateView reads this
			        // value and sets it back to 0.
			        if (vs.GetInt(vs.COBRANZA_ACTUALIZA_PAGOS, 0) == 0)
			        {
			            Console.WriteLine("Se setea COBRANZA_ACTUALIZA_PAGOS a 1");
			            vs.PutInt(vs.COBRANZA_ACTUALIZA_PAGOS, 1);
			        }
			        StartActivity(intent);
			    };
			}
		}

		/// <summary>
		/// Builds the pay URL from the debug base URL plus the person, intranet, token, user,
		/// dark-mode flag and culture code as query values, and stores it in _urlPagoEnLinea.
		/// Resolving IUtils needs the app container to be built first.
		/// </summary>
		private void setUrlPagoEnLinea(string idpersona, string idintranet, string tk, string usuario)
		{
            var utilsImplementation = (UtilsInterfaceImplementationAndroid)AppContainer.Container.Resolve<IUtils>() as UtilsInterfaceImplementationAndroid;
            var fileBaseUrl = utilsImplementation.getDebugUrlBase();

		    var isDarkMode = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightYes ? "true" : "false";

		    var currentCulture = Utils.GetCultureCode();
            System.Console.WriteLine("Culture: " + currentCulture);

            System.Console.WriteLine("server: " + fileBaseUrl);

            _urlPagoEnLinea = fileBaseUrl + "snt/mobile/api/web/webpay/cobranzaAvisosActualiza?tipo=1&idpersona=" + idpersona + "&idintranet=" + idintranet + "&tk=" + tk + "&usuario=" + usuario + "&modoOscuro=" + isDarkMode + "&culture=" + currentCulture;
        }

		/// <summary>
		/// Two fixed package names get their own palette and loader animation. Every other package
		/// gets the default colors, and when custom look-and-feel colors are on, generated hex
		/// colors replace them. Whatever ends up in color tints the pay button.
		/// </summary>
		private void SetColores()
		{
			Color color;
			var packageN = _thiscontext.PackageName;
			// Two package names use the pelrefen palette. Every other package uses the default
			// colors, which the custom look-and-feel colors can replace.
			if (packageN == "cl.fenbetor.pelrefenfamilia" || packageN == "com.fenbetor.pelrefenfamilia.huawei")
			{
			    color = Resources.GetColor(Resource.Color.effm_loading);
			    tabLayoutCobros.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.effm_btnPagoEnLinea));
				tabLayoutCobros.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                tabLayoutCobros.SetTabTextColors((int)Resources.GetColor(Resource.Color.backgroundedittext), (int)Resources.GetColor(Resource.Color.effm_btnPagoEnLinea));
                linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.lottie_gifLoadingIndicator_pelrefen)));
                loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
				loadingIndicator.Loop(true);
            }
            else
			{
			    color = Resources.GetColor(Resource.Color.sn_loading);
			    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
				loadingIndicator.Loop(true);

			    _colorPrincipal = Resources.GetColor(Resource.Color.colorPrimary);
			    _colorFooter = Resources.GetColor(Resource.Color.colorPrimaryDark);
			    _colorSeleccionado = Resources.GetColor(Resource.Color.colorAccent);

				tabLayoutCobros.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.sn_btnPagoEnLinea));
                tabLayoutCobros.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                tabLayoutCobros.SetTabTextColors((int)Resources.GetColor(Resource.Color.backgroundedittext), (int)Resources.GetColor(Resource.Color.sn_btnPagoEnLinea));
                linearLayoutLoadingIndicator.SetBackgroundColor(new Color( ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimary) ));

				if (LookAndFeelController.showCustoColors())
				{
					var generatedLookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
			    
			        // Color.ParseColor throws on a hex string it cannot parse; nothing here
			        // catches that, so it reaches OnCreateView.
			        var principalColor = Color.ParseColor( generatedLookAndFeelColors.PrincipalHexColor );
			        var secundaryColor = Color.ParseColor( generatedLookAndFeelColors.SelectedHexColor );
			        var footerColor = Color.ParseColor( generatedLookAndFeelColors.DarkHexColor );
			        var principalColorContrast = Color.ParseColor( generatedLookAndFeelColors.PrincipalHexColorContent );

			        _colorPrincipal = principalColor;
			        _colorFooter = footerColor;
			        _colorSeleccionado = secundaryColor;

			        linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);

			        // With custom colors the pay button is tinted with the main custom color; for
			        // example, a generated main color of red makes the button red.
			        var color2 = principalColor;
					color = color2;

					tabLayoutCobros.SetSelectedTabIndicatorColor((int)principalColorContrast);
					tabLayoutCobros.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
					tabLayoutCobros.SetTabTextColors((int)Resources.GetColor(Resource.Color.backgroundedittext), (int)principalColorContrast);

					loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
					// A repeat count of -1 makes the animation repeat forever, the same effect as
					// Loop(true) in the other branches.
					loadingIndicator.RepeatCount = -1; //loop
				}
			}
			// A single empty state set matches every view state, so the button keeps the same tint
			// whether pressed, disabled or in any other state.
			int[][] states =
			{
			    new int[0]
			};
			int[] colors = { (int)color };
			var csl = new Android.Content.Res.ColorStateList(states, colors);
			_btnPagoEnLinea.BackgroundTintList = csl;
		}

		/// <summary>
		/// Header and empty-state texts for the summary list, filled in OnResume from string
		/// resources.
		/// </summary>
		private string summaryOverdueTitle = "";
		private string summaryOverdueEmtyText = "";
		private string summaryNextTitle = "";
		private string summaryNextEmpty = "";
		private string summaryPaidTitle = "";
		private string summaryPaidEmpty = "";
		private string summaryDocsTitle = "";
		private string summaryDocsEmpty = "";
	}
}
