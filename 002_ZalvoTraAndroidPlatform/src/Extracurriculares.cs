/*
 * Shows a student's extracurricular activities, with a carousel for picking the student, four
 * tabs, a list with enroll and cart actions, and a cart badge in the options menu. Every data load
 * goes through recargaDatos on a thread-pool thread: it calls the controller's blocking syncData,
 * then rebuilds the list adapter on the UI thread through the captured activity. The flags
 * cargandoDatos, haveToCancelTasks and recargaForzadaPendiente are shared by the lifecycle
 * callbacks and background work. They drop overlapping plain loads, stop UI work after OnPause,
 * and make OnResume repeat a forced load that a pause cut off. Enrolling and adding to the cart
 * also call the controller off the UI thread, report the result in a dialog and then queue a
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using ZalvoTra.AL;
using AndroidX.SwipeRefreshLayout.Widget;
using lib_carousel_android;
using Google.Android.Material.Tabs;
using Android.Content;
using Android.Content.Res;
using Com.Airbnb.Lottie;
using Android.Graphics;
using Android.Views.Animations;
using AndroidX.Core.Content;
using AndroidX.AppCompat.App;
using Android.Graphics.Drawables;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Fragment whose state lives mostly in the shared ExtracurricularesController singleton: the
    /// activity list, the selected tab and the cart. This fragment only renders that state and
    /// sends user actions back to it.
    /// </summary>
    public class Extracurriculares : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Section key passed to EstadisticasController when the view is created.
        /// </summary>
        const string SECCION = "extracurriculares";
        /// <summary>
        /// Singleton controller used by both the UI thread and thread-pool work, so the tab
        /// selection and lists survive rebuilding this view.
        /// </summary>
        private ExtracurricularesController dataLayer;
        /// <summary>
        /// Set at the start of recargaDatos and cleared on every exit path. On success it is
        /// cleared only inside the UI-thread callback, so a plain reload stays blocked until the
        /// list has been rebuilt.
        /// </summary>
        private bool cargandoDatos = false;

        private RecyclerView rv_ext;
        private SwipeRefreshLayout sr_ext;
        /// <summary>
        /// Replaced with a new adapter on every successful reload; its four click events are
        /// unhooked from the old instance first.
        /// </summary>
        private ExtRecyclerAdapter mAdapter;
        private LinearLayout ll_ext_emptystate;
        private LinearLayout contenedor;
        private TabLayout _tabLayoutExtTabs;
        /// <summary>
        /// Session key-value store holding the selected student id and the last shown tab.
        /// </summary>
        private VariablesSesionController vs;
        /// <summary>
        /// Captured in OnActivityCreated; background threads post UI work through it with
        /// RunOnUiThread.
        /// </summary>
        private Activity _activity;
        private Android.Content.Context _thiscontext;
        /// <summary>
        /// Filled by SetColores, and possibly overridden by SetCustomColors; the four carousel
        /// colors are handed to the carousel adapter in initCarousel.
        /// </summary>
        private Android.Graphics.Color _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel,
            _colorFondoCarrusel, _colorPrincipal, _colorSeleccionado, _colorFooter;
        /// <summary>
        /// The four lists run parallel to alumnos, with one entry per student at the same index.
        /// </summary>
        List<string> mNames = new List<string>();
        List<string> mCourses = new List<string>();
        /// <summary>
        /// Holds null for a student whose level has photo publishing turned off, so the carousel
        /// gets no photo URL for that entry.
        /// </summary>
        List<string> mImageUrls = new List<string>();
        /// <summary>
        /// Gets 1 for every student.
        /// </summary>
        List<int> mPublic = new List<int>();
        /// <summary>
        /// A carousel position is used directly as an index into this list.
        /// </summary>
        List<Alumno> alumnos;
        Alumno alumnoSeleccionado;
        MenuController menuDataLayer;
        /// <summary>
        /// Screen name reported to Firebase Analytics on each resume.
        /// </summary>
        string screenName = "Modulo_Extracurriculares";
        View _rootView;
        RecyclerView carouselRecyclerView;
        /// <summary>
        /// Offline banner inserted as the first child of the root view; setUIElement toggles it and
        /// its close button hides it.
        /// </summary>
        View noInternetConnection;
        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator;
        LinearLayout linearLayoutCarouselContainer;
        /// <summary>
        /// Intent extra key; a child screen that returns it as true triggers a forced reload.
        /// </summary>
        public static string MUST_RELOAD = "MUST_RELOAD";
        TextView textCartItemCount;
        IMenuItem actionPayItem;
        View actionPayView;
        /// <summary>
        /// Guards CreateCartIcon so the click handler is attached at most once; cleared in OnPause
        /// so the next reload sets the icon up again.
        /// </summary>
        bool CartIconCreated;
        /// <summary>
        /// Set in OnPause; cleared in OnResume and OnActivityResult. Background work checks it
        /// after its blocking call and skips all UI updates while it is set.
        /// </summary>
        private bool haveToCancelTasks;
        /// <summary>
        /// Set when the pause stopped a load that showed the loading screen; OnResume forces the
        /// next one, which hides it again.
        /// </summary>
        private bool recargaForzadaPendiente;

        /// <summary>
        /// Builds the view tree, applies colors, fills the student carousel and creates the tabs.
        /// Data is not loaded here; the first load is queued from OnActivityCreated.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Uses the container's context, so this relies on a non-null container being passed
            // in.
            _thiscontext = container.Context;
            _rootView = inflater.Inflate(Resource.Layout.fragment_extracurriculares, container, false);
            dataLayer = ExtracurricularesController.Instance;
            vs = new VariablesSesionController();
            rv_ext = _rootView.FindViewById<RecyclerView>(Resource.Id.rv_ext);
            sr_ext = _rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.sr_ext);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.llContenedor);
            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCarouselContainer);

            ll_ext_emptystate = _rootView.FindViewById<LinearLayout>(Resource.Id.ll_ext_emptystate);
            _tabLayoutExtTabs = _rootView.FindViewById<TabLayout>(Resource.Id.tabLayoutExtTabs);

            // Must run after the views above are found, because it colors the loader, carousel
            // container and tabs. It must also run before initCarousel, which reads the carousel
            // colors it sets.
            SetColores();

            // Vertical list with a divider between activity rows.
            LinearLayoutManager mLinearLayoutManager = new LinearLayoutManager(Context);
            DividerItemDecoration mDividerItemDecoration = new DividerItemDecoration(rv_ext.Context, mLinearLayoutManager.Orientation);
            rv_ext.SetLayoutManager(mLinearLayoutManager);
            rv_ext.AddItemDecoration(mDividerItemDecoration);
            new EstadisticasController().registrarEstadistica(SECCION, "principal");
            // Inflated without a parent and then added at index 0, so the banner sits above the
            // rest of the root's children.
            noInternetConnection = inflater.Inflate(Resource.Layout.noInternetConnection, null);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            noInternetConnection.FindViewById<Button>(Resource.Id.noInternetConnection_btn_close).Click += (sender, e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };
            menuDataLayer = new MenuController();
            alumnos = menuDataLayer.getAlumnos();
            // The controller picks the current student from the full list; its Id marks the
            // highlighted carousel entry.
            alumnoSeleccionado = dataLayer.GetAlumnoSeleccionado(alumnos);
            int carouselSelected = 0;
            if (alumnos != null)
            {
                // For example, with three students where the second is selected, the lists get
                // three entries each and carouselSelected ends as 1. If no Id matches, the first
                // student stays highlighted.
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // The photo flag comes from the per-level photo configuration: Publicar equal
                    // to 1 passes the photo, any other value passes null.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
                    if (alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        carouselSelected = i;
                    }
                    mPublic.Add(1);
                }
                initCarousel(carouselSelected);
            }

            // The carousel is hidden until a reload finishes, which sets Alpha back to 1 in
            // recargaDatos and ShowLoading.
            carouselRecyclerView.Alpha = 0;

            // Four fixed tab titles; the tab position becomes dataLayer.TabSelected and picks
            // which list the controller loads.
            List<string> periods = new List<string>()
            {
                Resources.GetString(Resource.String.extracurriculares_tab_1),
                Resources.GetString(Resource.String.extracurriculares_tab_2),
                Resources.GetString(Resource.String.extracurriculares_tab_3),
                Resources.GetString(Resource.String.extracurriculares_tab_4)
            };

            // The tab matching dataLayer.TabSelected is selected after each reload in
            // recargaDatos, not here.
            CreateTabs(periods, dataLayer.TabSelected);
            return _rootView;
        }

        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            // Needed so OnCreateOptionsMenu runs and actionPayItem is found; CreateCartIcon and
            // ShowLoading both use that item.
            this.HasOptionsMenu = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            // Re-arms the work that OnPause cancelled. The reload here forces a sync only when the
            // pause stopped one that showed the loading screen, so that screen is hidden again.
            haveToCancelTasks = false;
            // The pending flag is copied and cleared before the reload is queued, so a pause
            // during this new load can set it again.
            bool forzar = recargaForzadaPendiente;
            recargaForzadaPendiente = false;
            ThreadPool.QueueUserWorkItem(o => recargaDatos(forzar, "OnResume"));
        }
        public override void OnPause()
        {
            // Detaches the cart click handler and marks the icon as not created, so the next
            // successful reload hooks it up again.
            UnregisterCartIcon();
            haveToCancelTasks = true;
            // Unhooks the list events so taps on the stale adapter during the pause do not start
            // enrollments or cart actions.
            if (mAdapter != null)
            {
                mAdapter.CellClick -= OnCellClick;
                mAdapter.AddToCartClick -= OnAddToCartClick;
                mAdapter.AddedToCartClick -= OnAddedToCartClick;
                mAdapter.PostulateClick -= OnPostulateClick;
            }
            base.OnPause();
        }

        public override void OnActivityCreated (Bundle savedInstanceState)
        {
            // Stored before the first reload is queued, because recargaDatos posts every UI change
            // through _activity.
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);
            // The first load is forced, so the loading screen shows while the controller syncs.
            ThreadPool.QueueUserWorkItem(o => recargaDatos(true, "OnActivityCreated"));
            // Pull-to-refresh always forces a sync; recargaDatos clears the spinner with
            // Refreshing = false when it finishes.
            sr_ext.Refresh += refreshHandle;
        }

        private void refreshHandle(object sender, System.EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(o => recargaDatos(true, "refreshHandle"));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It syncs through the controller, exits early on cancel or
        /// session close, reloads students and the activity list, then rebuilds the adapter and
        /// chrome on the UI thread. forceSync controls both the controller sync mode and whether
        /// the loading screen is shown and hidden. calledFrom is not used in the body.
        /// </summary>
        public void recargaDatos(bool forceSync, string calledFrom)
        {
            // A forced load is not dropped for a plain one in flight (OnResume's may start first and would lose the sync).
            if(cargandoDatos && !forceSync)
            {
                return;
            }
            
            // Blocks later plain reloads from tab, carousel and cart events until this one is
            // done.
            cargandoDatos = true;
            try
            {
                if (forceSync)
                {
                    // Only forced loads show the loading screen, and only forced loads hide it
                    // again in the UI callback, so the two calls stay paired.
                    _activity.RunOnUiThread(() =>
                    {
                        ShowLoading(true);
                    });
                }
                // Blocking network or storage call. IdAccion 1 closes the session, IdAccion 2
                // still renders the list but shows an error alert, and any other value renders
                // normally.
                ManejadorDeErrores.Accion ma = dataLayer.syncData(forceSync);

                if (haveToCancelTasks)
                {
                    // The forced flag is kept rather than overwritten, so a plain load cut off
                    // after a forced one does not clear the pending forced reload.
                    recargaForzadaPendiente = recargaForzadaPendiente || forceSync;
                    cargandoDatos = false;
                    return;
                }

                if(ma.IdAccion == 1)
                {
                    _activity.RunOnUiThread(() =>
                    {
                        if (!string.IsNullOrEmpty(ma.Mensaje))
                        {
                            // Mensaje is treated as the name of a field on Resource.String and
                            // resolved by reflection. An unknown name shows no toast, but the
                            // session is still closed.
                            var campo = typeof(Resource.String).GetField(ma.Mensaje);
                            if (campo != null)
                                Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                        }
                        ((ContainerActivity)_activity).closeSession();
                    });
                    cargandoDatos = false;
                    return;
                }                
                
                // A false result skips the list and sends the container back to its main menu
                // instead.
                if (dataLayer.reloadAlumnos())
                {
                    dataLayer.reloadECList();
                    _activity.RunOnUiThread(() =>
                    {
                        if (ma.IdAccion == 2)
                        {
                            ShowReloadErrorAlert();
                        }
                        
                        // Detaches the old adapter before it is replaced, so it stops delivering
                        // clicks.
                        if (mAdapter != null)
                        {
                            mAdapter.CellClick -= OnCellClick;
                            mAdapter.AddToCartClick -= OnAddToCartClick;
	                        mAdapter.AddedToCartClick -= OnAddedToCartClick;
	                        mAdapter.PostulateClick -= OnPostulateClick;
                        }

                        // Drawables, strings and colors are read here on the UI thread and passed
                        // to the adapter, which uses them for the row buttons and footers.
                        Drawable imgBtn31 = Context.GetDrawable(Resource.Drawable.bt_esp);
                        Drawable imgBtn32 = Context.GetDrawable(Resource.Drawable.bt_esp_finalizada);
                        Drawable imgBtn34 = Context.GetDrawable(Resource.Drawable.bt_check);
                        Drawable imgBtn35 = Context.GetDrawable(Resource.Drawable.bt_esp_proceso);

                        String textBtn1 = Context.GetString(Resource.String.extracurriculares_cta_agregarcarro);
                        String textBtn2 = Context.GetString(Resource.String.extracurriculares_cta_encarro);
                        String textBtn4 = Context.GetString(Resource.String.postular);
                        String textBtn5 = Context.GetString(Resource.String.botoninscribirse);
                        String textBtn6 = Context.GetString(Resource.String.extracurriculares_cta_matriculado);

                        Drawable imgBtn7 = Context.GetDrawable(Resource.Drawable.extracurriculares_btn_background_2);
                        String textBtn8 = Context.GetString(Resource.String.sin_costo);
                        String textBtn9 = Context.GetString(Resource.String.extracurriculares_sin_informacion);
                        String textBtn10 = Context.GetString(Resource.String.extracurriculares_fecha_inicio);

                        Android.Graphics.Color colorDarkEx = Resources.GetColor(Resource.Color.colorAccOscDark);
                        String textTitleNormalEX = Context.GetString(Resource.String.extracurriculares_fecha_cierre);
                        Android.Graphics.Color colorLightEx = Resources.GetColor(Resource.Color.colorAccOscLight);
                        
                        Android.Graphics.Color colorDarkEX = Resources.GetColor(Resource.Color.colorAccentEX);
                        Android.Graphics.Color colorDarkEXVariation = Resources.GetColor(Resource.Color.colorAccentEXVariation);
                        Android.Graphics.Color colorFooterEX = Resources.GetColor(Resource.Color.colorFooterEX);
                        Android.Graphics.Color colorPrincipal = Resources.GetColor(Resource.Color.colorAccent);
                        Android.Graphics.Color colorFooter = Resources.GetColor(Resource.Color.colorFooter);
                        Android.Graphics.Color colorPrincipalCustom = Resources.GetColor(Resource.Color.colorAccentGrayCustomPrincipal);
                        Android.Graphics.Color colorSeleccionado = Resources.GetColor(Resource.Color.colorSeleccionado);
                        Android.Graphics.Color colorDarkCustom = Resources.GetColor(Resource.Color.colorAccentGrayCustomSecondary);

                    //ExtRecyclerAdapter
                        mAdapter = new ExtRecyclerAdapter(dataLayer.actividadesList, dataLayer.paymentAllowed(),
                            imgBtn31, imgBtn32, imgBtn34, imgBtn35, textBtn1, textBtn2, textBtn4, textBtn5, textBtn6, imgBtn7, textBtn8, textBtn9, textBtn10,
                            textTitleNormalEX, colorDarkEX, colorDarkEXVariation, colorFooterEX, colorPrincipal, colorFooter, colorPrincipalCustom,
                            colorSeleccionado, colorDarkCustom, colorDarkEx, colorLightEx);

                        // Removing before adding keeps each handler attached once, even if this
                        // code runs again on the same adapter.
                        mAdapter.CellClick -= OnCellClick;
                        mAdapter.AddToCartClick -= OnAddToCartClick;
                        mAdapter.AddedToCartClick -= OnAddedToCartClick;
                        mAdapter.PostulateClick -= OnPostulateClick;

                        mAdapter.CellClick += OnCellClick;
                        mAdapter.AddToCartClick += OnAddToCartClick;
                        mAdapter.AddedToCartClick += OnAddedToCartClick;
                        mAdapter.PostulateClick += OnPostulateClick;
                        rv_ext.SetAdapter(mAdapter);
                        // An empty list for the current tab shows the empty-state layout in place
                        // of the RecyclerView.
                        if (dataLayer.actividadesList.Count == 0)
                        {
                            ll_ext_emptystate.Visibility = ViewStates.Visible;
                            rv_ext.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            ll_ext_emptystate.Visibility = ViewStates.Gone;
                            rv_ext.Visibility = ViewStates.Visible;
                        }
                        // Stores the current tab in the session store under EXT_NOMBRE_ESTADO.
                        vs.PutInt(vs.EXT_NOMBRE_ESTADO, dataLayer.TabSelected);
                        setUIElement();
                        // Select raises TabSelected, which queues another plain reload, so it is
                        // called only when the tab shown is not already the controller's tab. This
                        // matters after enrollment, which changes TabSelected from code.
                        if (_tabLayoutExtTabs != null && _tabLayoutExtTabs.GetTabAt(dataLayer.TabSelected) != null && !_tabLayoutExtTabs.GetTabAt(dataLayer.TabSelected).IsSelected)
                        {
                            _tabLayoutExtTabs.GetTabAt(dataLayer.TabSelected).Select();
                        }
                        Console.WriteLine("recargaDatos::dataLayer.SchoolConfig.PermitirPagoEnLinea: " + dataLayer.paymentAllowed());
                        // The cart icon and badge appear only when the school allows online
                        // payment.
                        if (dataLayer.paymentAllowed())
                        {
                            CreateCartIcon();
                            SetBadgeCount(dataLayer.CartActivitiesList.Count);
                        }
                        if (forceSync)
                        {
                            ShowLoading(false);
                        }                        
                        // Clears the pull-to-refresh spinner whatever started this load, then
                        // releases the loading flag.
                        sr_ext.Refreshing = false;
                        cargandoDatos = false;
                        carouselRecyclerView.Alpha = 1;
                    });
                }
                else
                {
                    // The flag is cleared before the container reloads its menu, so a later load
                    // can still run.
                    cargandoDatos = false;
                    ((ContainerActivity)_activity).ReloadMenuPrincipal();
                }
            }
            catch (Exception e)
            {
                // Any exception still clears the flag; otherwise every later plain reload would be
                // skipped.
                Console.WriteLine("::Exception::recargaDatos: " + e.Message);
                cargandoDatos = false;
            }
        }

        /// <summary>
        /// Shows the offline banner from the HAS_INTERNET session value, which defaults to 1 when
        /// missing. For example, a stored 0 shows the banner and a missing key hides it.
        /// </summary>
        void setUIElement()
        {
            try
            {
                if (dataLayer.vs.GetInt(dataLayer.vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else
                {
                    noInternetConnection.Visibility = ViewStates.Gone;
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("Error setUIElement: " + e.Message); 
            }
        }
        
        /// <summary>
        /// Adds one tab per title in order, so tab positions 0 to 3 match the list of titles. The
        /// tabSelected argument is not read here.
        /// </summary>
        private void CreateTabs(List<string> tabNames, int tabSelected)
        {
            foreach (string tabName in tabNames)
            {
                _tabLayoutExtTabs.AddTab(_tabLayoutExtTabs.NewTab().SetText(tabName));
            }
            _tabLayoutExtTabs.TabMode = Google.Android.Material.Tabs.TabLayout.ModeScrollable;
            // Removing before adding keeps a single subscription if tabs are created again.
            _tabLayoutExtTabs.TabSelected -= _tabLayoutPeriodo_TabSelected;
            _tabLayoutExtTabs.TabSelected += _tabLayoutPeriodo_TabSelected;
        }

        /// <summary>
        /// Stores the tab on the controller first, because recargaDatos loads whatever tab the
        /// controller holds. The plain reload is dropped while another load is running.
        /// </summary>
        private void _tabLayoutPeriodo_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            dataLayer.TabSelected = e.Tab.Position;
            ThreadPool.QueueUserWorkItem(o => recargaDatos(false, "_tabLayoutPeriodo_TabSelected"));
        }

        /// <summary>
        /// The position is an index into dataLayer.actividadesList, the same list the current
        /// adapter was built from.
        /// </summary>
        private void OnCellClick(object sender, int position)
        {
            ExtracurricularesActividad act = dataLayer.actividadesList[position];
            if (act != null)
            {
                dataLayer.SetActividadSeleccionada(act);
                Intent intent = new Intent(View.Context, typeof(ExtracurricularesDetalle));
                // Request code 1 is shared with the cart screen; OnActivityResult does not check
                // it, only the result code and the MUST_RELOAD extra.
                StartActivityForResult(intent, 1);
            }
        }

        private void OnAddToCartClick(object sender, int position)
        {
            // Uses the activity at the adapter position; AddToCart does the closed-date check and
            // confirmation.
            AddToCart(dataLayer.actividadesList[position]);
        }

        private void OnAddedToCartClick (object sender, int position)
        {
            GoToCart();
        }

		/// <summary>
		/// Returns true and shows a non-cancelable notice when today's date is past the application
		/// deadline. DateTime.Today is midnight, so a deadline of today at 18:00 still counts as
		/// open, and so does a deadline of exactly today at midnight.
		/// </summary>
		private bool isActivityClosed(ExtracurricularesActividad activity)
        {
            if (DateTime.Today > activity.CierrePostulaciones)
            {
                string alertMessage = String.Format(Resources.GetString(Resource.String.extracurricularesvencido), activity.Nombre);
                var alertCierre = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
                alertCierre.SetCancelable(false);
                alertCierre.SetMessage(alertMessage);
                alertCierre.SetPositiveButton(Resource.String.aceptar, (EventHandler<DialogClickEventArgs>)((senderAlert, arg) =>
                {
                    alertCierre.Dispose();
                }));

                alertCierre.Show();
                return true;
            }
            return false;
        }
		
        /// <summary>
        /// Checks the deadline, then looks for schedule clashes with the student's other
        /// activities. It then asks the user to confirm before calling EnrollActivity.
        /// </summary>
        private void OnPostulateClick(object sender, int position)
        {
            ExtracurricularesActividad activity = dataLayer.actividadesList[position];
			if (isActivityClosed(activity))
			{
				return;
			}

            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(Context);

            // Day names in Monday-to-Sunday order, passed to the controller, which uses them to
            // build the conflict descriptions.
            List<string> days = new List<string>()
            {
                Resources.GetString(Resource.String.actividad_dias_lunes),
                Resources.GetString(Resource.String.actividad_dias_martes),
                Resources.GetString(Resource.String.actividad_dias_miercoles),
                Resources.GetString(Resource.String.actividad_dias_jueves),
                Resources.GetString(Resource.String.actividad_dias_viernes),
                Resources.GetString(Resource.String.actividad_dias_sabado),
                Resources.GetString(Resource.String.extracurriculares_domingo)
            };

            List<string> ActivityWithScheduleMatch = dataLayer.GetScheduleMatch(activity, days);

            // Clashes are joined with commas into the message. If the school allows overlapping
            // schedules, the user may continue; otherwise the dialog only has an accept button and
            // does not enroll.
            if (ActivityWithScheduleMatch.Count > 0)
            {
                string alertConflictMessage = string.Join(", ", ActivityWithScheduleMatch);
                if (dataLayer.SchoolConfig.PermitirTopeHorario)
                {
                    alert.SetTitle(Resources.GetString(Resource.String.extracurriculares_conflicto_horario));
                    alert.SetMessage(alertConflictMessage + "\n\n" + Resources.GetString(Resource.String.cancelar_inscribir_test));
                    alert.SetNegativeButton(Resource.String.cancelar, (senderAlert, args) =>
                    {
                        alert.Dispose();
                    });
                    alert.SetPositiveButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                    {
                        alert.Dispose();
                        EnrollActivity(activity);
                    });
                }
                else
                {
                    alert.SetTitle(Resources.GetString(Resource.String.extracurriculares_conflicto_horario));
                    alert.SetMessage(alertConflictMessage + "\n\n" + Resources.GetString(Resource.String.sigueintentado_test));
                    alert.SetPositiveButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                    {
                        alert.Dispose();
                    });
                }
            }
            else
            {
                // The cart title is used for a paid, non-application activity when online payment
                // is allowed. The cost is compared as the unformatted string "0", so only that
                // exact text counts as free.
                if (!activity.EsPorPostulacion() && activity.CostoSinFormato != "0" && dataLayer.paymentAllowed())
                {
                    alert.SetTitle(Resources.GetString(Resource.String.agregarcarrito));
                }
                else
                {
                    if (activity.EsPorPostulacion())
                    {
                        alert.SetTitle(Resources.GetString(Resource.String.extracurricularesdialogopostular) + " \"" + activity.Nombre + "\"");
                        alert.SetMessage(Resources.GetString(Resource.String.extracurriculares_confirmación));
                    }
                    else
                    {
                        alert.SetTitle(Resources.GetString(Resource.String.extracurricularesdialogoinscribir) + " \"" + activity.Nombre + "\"");
                        alert.SetMessage(Resources.GetString(Resource.String.extracurriculares_confirmación));
                    }
                }
                // Both the cart and the enroll or apply variants confirm through the same finish
                // button, which calls EnrollActivity.
                alert.SetNegativeButton(Resource.String.cancelar, (senderAlert, args) =>
                {
                    alert.Dispose();
                });
                alert.SetPositiveButton(Resources.GetString(Resource.String.extracurriculares_cta_finalizar), (senderAlert, args) =>
                {
                    alert.Dispose();
                    EnrollActivity(activity);
                });
            }
            alert.Show();
        }

        /// <summary>
        /// Opens the purchase summary screen; its result comes back through OnActivityResult.
        /// </summary>
        void GoToCart()
        {
            Intent intent = new Intent(Activity, typeof(ExtracurricularesResumenCompra));
            StartActivityForResult(intent, 1);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // 0 is the canceled result code, so a canceled child screen never reloads. Any other
            // result reads the MUST_RELOAD extra from data.Extras.
            if (resultCode != 0) /* not canceled*/
            {
                if (data.Extras.GetBoolean(MUST_RELOAD))
                {
                    // The result comes just before OnResume; re-armed here so this reload is not dropped as paused work.
                    haveToCancelTasks = false;
                    ThreadPool.QueueUserWorkItem(o => recargaDatos(true, "OnActivityResult"));
                }
            }
        }

        #region Cart

        /// <summary>
        /// Keeps the pay menu item so CreateCartIcon can show it and ShowLoading can hide it.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_extracurricular, menu);
            actionPayItem = menu.FindItem(Resource.Id.menu_pagar);

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            switch (id)
            {
                // The pay item opens the cart whether it was tapped directly or forwarded from the
                // action view by CartHandler.
                case Resource.Id.menu_pagar:
                    GoToCart();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);

            }
        }

        /// <summary>
        /// The pay item uses a custom action view, so that view's clicks are forwarded here to the
        /// same path as the menu item.
        /// </summary>
        void CartHandler(object sender, EventArgs args)
        {
            OnOptionsItemSelected(actionPayItem);
        }

        /// <summary>
        /// Pairs with CreateCartIcon: detaching the handler and clearing the flag lets the next
        /// call attach exactly one handler.
        /// </summary>
        void UnregisterCartIcon()
        {
            CartIconCreated = false;
            if (actionPayView != null)
            {
                actionPayView.Click -= CartHandler;
            }
        }

        /// <summary>
        /// Shows the pay item, finds the badge text inside its action view and attaches the click
        /// handler. It needs actionPayItem, so the options menu must already be created.
        /// </summary>
        void CreateCartIcon()
        {
            if (CartIconCreated)
            {
                // El icono del carro ya esta creado
                return;
            }

            CartIconCreated = true;
            actionPayItem.SetVisible(true);
            actionPayView = actionPayItem.ActionView;
            textCartItemCount = (TextView)actionPayView.FindViewById(Resource.Id.cart_badge);
            actionPayView.Click += CartHandler;
            // Sets the badge right away from the controller's cart list; recargaDatos sets it
            // again after calling this.
            SetBadgeCount(dataLayer.CartActivitiesList.Count);
        }

        /// <summary>
        /// Does nothing until CreateCartIcon has found the badge. A count of 0 hides the badge, and
        /// larger counts are capped for display, so 120 items shows "99".
        /// </summary>
        void SetBadgeCount(int count)
        {
            if (textCartItemCount != null)
            {
                if (count == 0)
                {
                    //Verificar si existe un cambio en el icono para evitar perdida de recursos
                    if (textCartItemCount.Visibility != ViewStates.Gone)
                    {
                        textCartItemCount.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    textCartItemCount.Text = System.Math.Min(count, 99).ToString();
                    //Verificar si existe un cambio en el icono para evitar perdida de recursos
                    if (textCartItemCount.Visibility != ViewStates.Visible)
                    {
                        textCartItemCount.Visibility = ViewStates.Visible;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Horizontal carousel built from the parallel student lists, with initialSelect
        /// highlighted. Clicks go to OnCarouselItemClick.
        /// </summary>
        private void initCarousel(int initialSelect)
        {
            LinearLayoutManager mLinearLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = _rootView.FindViewById(Resource.Id.recyclerview) as RecyclerView;
            carouselRecyclerView.SetLayoutManager(mLinearLayoutManager);
            CarouselViewAdapter carouselAdapter =
                new CarouselViewAdapter(_thiscontext, 
                                        mNames, 
                                        mImageUrls, 
                                        mCourses, 
                                        mPublic, 
                                        initialSelect, 
                                        _colorSeleccionadoCarrusel, 
                                        _colorSeleccionadoTextoCarrusel, 
                                        _colorNoSeleccionadoCarrusel, 
                                        _colorFondoCarrusel);
            carouselAdapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(carouselAdapter);
        }

        /// <summary>
        /// The position indexes alumnos. A reload is queued only when the tapped student differs
        /// from the stored ID_ALUMNO, which defaults to -1, so any tap counts as a change while no
        /// id is stored.
        /// </summary>
        void OnCarouselItemClick(object sender, int position)
        {
            Alumno alumnoSeleccionado = alumnos[position];
            if (alumnoSeleccionado.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                // Both the module's student id and the agenda's student id are set, so the other
                // screen follows the same student.
                vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                vs.PutInt(vs.AGENDA_ID_ALUMNO, alumnoSeleccionado.Id);
                ThreadPool.QueueUserWorkItem(o => recargaDatos(false, "OnCarouselItemClick"));
            }
        }

        /// <summary>
        /// Must be called on the UI thread. Showing fades the content out and the loader in, hides
        /// the carousel and hides the pay item. Hiding reverses this, but brings the pay item back
        /// only if the cart icon was created.
        /// </summary>
        void ShowLoading(bool show)
        {
            // Ya se solicito cancelar las tareas, por lo tanto no ejecutar cambios en la GUI
            if (haveToCancelTasks)
                return;
            
            Animation fadeInAnimation = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);
            Animation fadeOutAnimation = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out);
            if (show)
            {
                // Visibility is set to Visible before the animation starts and to Gone after it.
                contenedor.Visibility = ViewStates.Visible; contenedor.StartAnimation(fadeOutAnimation); contenedor.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Gone; linearLayoutLoadingIndicator.Visibility = ViewStates.Gone; carouselRecyclerView.Alpha = 0;
                loadingIndicator.StartAnimation(fadeInAnimation); loadingIndicator.Visibility = ViewStates.Visible; linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                actionPayItem.SetVisible(false);
            }
            else
            {
                contenedor.Visibility = ViewStates.Gone; contenedor.StartAnimation(fadeInAnimation); contenedor.Visibility = ViewStates.Visible;
                loadingIndicator.Visibility = ViewStates.Visible; linearLayoutLoadingIndicator.Visibility = ViewStates.Visible; carouselRecyclerView.Alpha = 1;
                loadingIndicator.StartAnimation(fadeOutAnimation); loadingIndicator.Visibility = ViewStates.Gone; linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                if (CartIconCreated) actionPayItem.SetVisible(true);
            }
        }

        /// <summary>
        /// Picks the loader animation, carousel and tab colors by application package name. The
        /// first branch and the default branch may then be overridden by server-driven custom
        /// colors; the second branch sets fewer fields and never applies custom colors.
        /// </summary>
        void SetColores()
        {
			switch (_thiscontext.PackageName)
			{
				case "cl.fenbetor.SchoolNet_Mobile":
                        linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principalColorSchoolNet)));
						_colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.principalColorEfectivoSchoolNet);
						_colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.principalColorEfectivoSchoolNetContent);
						_colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorNoSeleccionadoCarrusel);
						_colorFondoCarrusel = Resources.GetColor(Resource.Color.colorFondoCarrusel);
						linearLayoutCarouselContainer.SetBackgroundColor(Resources.GetColor(Resource.Color.principalColorSchoolNet));
                        loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                        loadingIndicator.Loop(true);
						_colorPrincipal = Resources.GetColor(Resource.Color.principalColorSchoolNet);
						_colorFooter = Resources.GetColor(Resource.Color.colorFooterSchoolNET);
						_colorSeleccionado = Resources.GetColor(Resource.Color.colorSeleccionadoSchoolNET);
						_tabLayoutExtTabs.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tabSelectedColorSchoolNet));
						_tabLayoutExtTabs.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
						_tabLayoutExtTabs.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorSecundaryContentSchoolNet), (int)Resources.GetColor(Resource.Color.tabSelectedColorSchoolNet));
						if (LookAndFeelController.showCustoColors())
						{
							SetCustomColors();
						}
					break;
				case "cl.fenbetor.pelrefenfamilia":
				case "com.fenbetor.pelrefenfamilia.huawei":
						linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principalColorPelrefen)));
						_colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.secundaryColorPelrefen);
						linearLayoutCarouselContainer.SetBackgroundColor(Resources.GetColor(Resource.Color.principalColorPelrefen));
						_tabLayoutExtTabs.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.principalColorEfectivoPelrefenContent));
						_tabLayoutExtTabs.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
						_tabLayoutExtTabs.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorSecundaryContentSchoolNet), (int)Resources.GetColor(Resource.Color.principalColorEfectivoPelrefenContent));
                        loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                        loadingIndicator.Loop(true);
					break;
				default:
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principalColorSchoolNet)));
					_colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.principalColorEfectivoSchoolNet);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.principalColorEfectivoSchoolNetContent);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorNoSeleccionadoCarrusel);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.colorFondoCarrusel);
                    linearLayoutCarouselContainer.SetBackgroundColor(Resources.GetColor(Resource.Color.principalColorSchoolNet));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);
					_tabLayoutExtTabs.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tabSelectedColorSchoolNet));
					_tabLayoutExtTabs.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
					_tabLayoutExtTabs.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorSecundaryContentSchoolNet), (int)Resources.GetColor(Resource.Color.tabSelectedColorSchoolNet));
					if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                break;
            }
        }

        /// <summary>
        /// Builds the colors from the look-and-feel settings and parses them with Color.ParseColor,
        /// which throws on text that is not a valid color. It overwrites the carousel, tab and
        /// principal colors set by SetColores.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            Android.Graphics.Color _colorPrincipalCustom = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            Android.Graphics.Color _colorSeleccionadoCarruselCustom = Android.Graphics.Color.ParseColor(colors.SelectedHexColor);
            Android.Graphics.Color _colorFooterCustom = Android.Graphics.Color.ParseColor(colors.DarkHexColor);
            Android.Graphics.Color _colorPrincipalContentCustom = Android.Graphics.Color.ParseColor(colors.PrincipalHexColorContent);
            Android.Graphics.Color _colorNoSeleccionadoCarruselCustom = Android.Graphics.Color.ParseColor(colors.DarkHexColorContent);
            Android.Graphics.Color _colorFondoCarruselCustom = new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFondoCarrusel));

            _colorSeleccionadoCarrusel = _colorPrincipalContentCustom;
            // In day mode the selected carousel text uses the custom selected color; in night mode
            // it uses a fixed resource color.
            _colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightNo
                    ? _colorSeleccionadoCarruselCustom : new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principalColorEfectivoSchoolNetContent));
            _colorNoSeleccionadoCarrusel = _colorNoSeleccionadoCarruselCustom;
            _colorFondoCarrusel = _colorFondoCarruselCustom;

            _colorPrincipal = _colorPrincipalCustom;
            _colorFooter = _colorFooterCustom;
            _colorSeleccionado = _colorSeleccionadoCarruselCustom;
            

            _tabLayoutExtTabs.SetSelectedTabIndicatorColor((int)_colorPrincipalContentCustom);
            _tabLayoutExtTabs.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
            _tabLayoutExtTabs.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorSecundaryContentSchoolNet), (int)_colorPrincipalContentCustom);

            // Swaps the loader animation and makes it repeat forever, replacing the one chosen in
            // SetColores.
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            loadingIndicator.RepeatCount = LottieDrawable.Infinite;
        }

        /// <summary>
        /// After the deadline check, asks for confirmation, then calls the controller on a
        /// thread-pool thread with the loading screen shown. The result is handled back on the UI
        /// thread.
        /// </summary>
        private void AddToCart(ExtracurricularesActividad activity)
        {
            if (isActivityClosed(activity))
            {
                return;
            }
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
            alert.SetCancelable(false);
            alert.SetTitle(Resources.GetString(Resource.String.agregarcarrito));
            alert.SetPositiveButton(Resource.String.cta_aceptar, (senderAlert, args) =>
            {
                alert.Dispose();
                ShowLoading(true);
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // addToCart returns true when it failed; the failure path only shows an alert
                    // and does not reload.
                    bool error = dataLayer.addToCart(activity);
                    _activity.RunOnUiThread(() =>
                    {
                        if (error)
                        {
                            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
                            alert.SetCancelable(false);
                            alert.SetTitle(Resources.GetString(Resource.String.extracurriculares_error_carrito_title));
                            alert.SetMessage(Resources.GetString(Resource.String.extracurriculares_recarga_error));
                            alert.SetPositiveButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                alert.Dispose();
                            });
                            alert.Show();
                        }
                        else
                        {
                            // On success the badge is updated immediately from the controller's
                            // cart list, before the queued reload rebuilds the list.
                            SetBadgeCount(dataLayer.CartActivitiesList.Count);
                            // Fix desfase del listado de extracurriculares
                            ThreadPool.QueueUserWorkItem(o => recargaDatos(false, "AddToCart"));
                        }
                        // Runs on both paths, so the loading screen shown before the request is
                        // always hidden.
                        ShowLoading(false);
                    });
                });
            });
            alert.SetNegativeButton(Resource.String.cta_cancelar, ( senderAlert,  args) =>
            {
                alert.Dispose();
            });
            alert.Show();
        }

        /// <summary>
        /// Moves the controller to the tab where the new item appears, position 2 for applications
        /// and 0 for enrollments, then forces a reload. The reload selects that tab in the UI.
        /// </summary>
        void SuccessActivityPostulation(bool isPostulation)
        {
            if (isPostulation)
            {
                dataLayer.TabSelected = 2;
            }
            else
            {
                dataLayer.TabSelected = 0;
            }

            ThreadPool.QueueUserWorkItem(o => recargaDatos(true, "SuccessActivityPostulation"));
        }

        /// <summary>
        /// Sends the enrollment or application on a thread-pool thread and shows a dialog chosen by
        /// the response code on the UI thread.
        /// </summary>
        private void EnrollActivity(ExtracurricularesActividad activity)
        {
            System.Console.WriteLine("EnrollActivity::Inicia...");
            // Called from a dialog button, so it runs on the UI thread; the matching hide happens
            // in the UI callback below.
            ShowLoading(true);
            ThreadPool.QueueUserWorkItem(o =>
            {
                ExtracurricularesController.RespuestaPostulacion response = dataLayer.postulateOrEnrollActivities(activity);
                // Skips every UI update if the fragment paused while the request was running, so
                // no result alert is shown; OnResume then reloads with the loading screen.
                if (haveToCancelTasks)
                {
                    recargaForzadaPendiente = true;
                    return;
                }
                _activity.RunOnUiThread(() =>
                {
                    ShowLoading(false);
                    var resultAlert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);

                    switch (response.ResponseCode)
                    {
                        // Code 5 is the success case. The tab is set here, and the accept button
                        // then forces a reload through SuccessActivityPostulation.
                        case 5: // PAGAR
                            {
                                if (activity.EsPorPostulacion())
                                {
                                    resultAlert.SetTitle(Resources.GetString(Resource.String.extracurricularpostulacioncorrecta));
                                    dataLayer.TabSelected = 2;
                                }
                                else
                                {
                                    resultAlert.SetTitle(Resources.GetString(Resource.String.extracurricularcompracorrecta));
                                    dataLayer.TabSelected = 0;
                                }
                                resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                                {
                                    resultAlert.Dispose();
                                    SuccessActivityPostulation(activity.EsPorPostulacion());
                                });

                                var dismissListener = new DismissDelegateListener(() =>
                                {
                                    resultAlert.Dispose();
                                    System.Console.WriteLine("Ejecutando el lambda de la instancia del objeto de la clase que implementa la interfaz **********");
                                    ThreadPool.QueueUserWorkItem(o => recargaDatos(true, "EnrollActivity"));
                                });
                            }
                            break;
                        // Codes 1 to 4 each build a message that names the activity or the limit;
                        // none of them reloads the list.
                        case 1: // ALREADY POSTULATED/BOUGHT
                            resultAlert.SetMessage(Resources.GetString(Resource.String.yasehizolaaccionparaactividad) + " \"" + activity.Nombre + "\" " + Resources.GetString(Resource.String.extracurriculares_en_carrito));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        case 2: // ALREADY APPROVED
                            resultAlert.SetMessage("\"" + activity.Nombre + "\" " + Resources.GetString(Resource.String.extracurriculares_postulación_aprobada));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        case 3: // NO VACANCIES
                            resultAlert.SetMessage("\"" + activity.Nombre + "\" " + Resources.GetString(Resource.String.sincupo));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        case 4: // MAX LIMIT OF ACTIVITIES AT THE SAME TIME
                            // The message combines the limit from the response with a person-type
                            // label: the normal label when IsNormal is true, the substitute label
                            // otherwise.
                            string type = (response.IsNormal ? Resources.GetString(Resource.String.extracurriculares_maximo_inscripcion_person_type_normal) : Resources.GetString(Resource.String.extracurriculares_maximo_inscripcion_person_type_subrogante));
                            resultAlert.SetMessage(Resources.GetString(Resource.String.extracurriculares_maximo_inscripcion_desc) + " " + response.MaxActivities.ToString() + " " + type);
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        // 25003 gets its own connection-error title with a no-vacancy style
                        // message. Any other code falls to the generic error dialog.
                        case 25003: // NO HORARIO
                            resultAlert.SetTitle(Resources.GetString(Resource.String.extracurricularesdialogoerroralconectar));
                            resultAlert.SetMessage(Resources.GetString(Resource.String.extracurriculares_errorsincupo));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        default: // Error Genérico
                            resultAlert.SetTitle(Resources.GetString(Resource.String.extracurricularesdialogoerroralconectar));
                            resultAlert.SetMessage(Resources.GetString(Resource.String.extracurriculares_recarga_error));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.aceptar), (senderAlert, args) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                    }
                    resultAlert.Show();
                });
            });
        }

        /// <summary>
        /// Non-cancelable alert shown when the sync returns IdAccion 2; the list is still rebuilt
        /// from the data that was loaded.
        /// </summary>
        void ShowReloadErrorAlert()
        {
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
            alert.SetCancelable(false);
            alert.SetTitle(Resources.GetString(Resource.String.extracurriculares_recarga_error_title));
            alert.SetMessage(Resources.GetString(Resource.String.extracurriculares_recarga_error));
            alert.SetPositiveButton(Resource.String.aceptar, (senderAlert, args) =>
            {
                alert.Dispose();
            });
            alert.Show();
        }

        #region DelegateListener
        /// <summary>
        /// Java-side listener that runs a managed Action when a dialog is dismissed or canceled.
        /// </summary>
        private class DismissDelegateListener : Java.Lang.Object, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener
        {
            Action _callback;

            public DismissDelegateListener() { }

            public DismissDelegateListener(Action callback)
            {
                // Stores the callback; with the parameterless constructor it stays null and both
                // events do nothing.
                _callback = callback;
            }

            protected override void Dispose(bool disposing)
            {
                // The callback is dropped on dispose, so any later event finds null and does
                // nothing.
                _callback = null;
                base.Dispose(disposing);
            }

            public void OnCancel(IDialogInterface dialog)
            {
                _callback?.Invoke();
            }
            public void OnDismiss(IDialogInterface dialog)
            {
                System.Console.WriteLine("Ejecutando OnDismiss **********");
                _callback?.Invoke();
            }
        }
        #endregion
    }
}
