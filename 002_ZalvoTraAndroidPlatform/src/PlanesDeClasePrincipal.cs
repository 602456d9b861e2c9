/*
 * Shows a carousel of the session's children and, for the selected child, a list of subjects that
 * have class plans; tapping a subject opens one of two detail activities. OnCreateView finds the
 * views, reads the selected child, fills the carousel lists and applies the brand colors.
 * OnActivityCreated stores the child id and hooks swipe-to-refresh, and OnResume queues cargaDatos
 * on the thread pool. cargaDatos can first sync plans for every child through updateData, then
 * reads the subjects and rebuilds the list on the UI thread. Two shared flags coordinate this:
 * cargandoDatos turns away a second load while one runs, and haveToCancelTasks, set by OnPause,
 * stops a sync loop and blocks ShowLoading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Com.Airbnb.Lottie;
using static Android.Widget.AdapterView;
using LoginController = ZalvoTra.AL.LoginController;
using AndroidX.RecyclerView.Widget;
using lib_carousel_android;
using AndroidX.Core.Content;
using AndroidX.AppCompat.App;
using ZalvoTra.DAL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Implements IOnItemClickListener so cargaDatos can register the fragment itself as the list's
    /// row-click handler, which routes taps to OnItemClick.
    /// </summary>
    public class PlanesDeClasePrincipal :
        AndroidX.Fragment.App.Fragment, IOnItemClickListener {

        /// <summary>
        /// SECCION and PANTALLA are the section and screen labels passed to registrarEstadistica in
        /// OnActivityCreated.
        /// </summary>
        private const string SECCION = "planes de clase";
        private const string PANTALLA = "principal";
        private PlanesClaseController planesDataLayer;
        private ZalvoTra.AL.MenuController menuDataLayer;
        /// <summary>
        /// Replaced on a worker thread by each cargaDatos run. The adapter reads this field
        /// directly when it was built without its own list, and OnItemClick indexes it by row
        /// position.
        /// </summary>
        private List<Asignatura_Planes> asignaturaList;
        private List<PlanesAdjuntos> planesList;
        private string NombreYCurso = "";
        private ConfigPlanes configPlanes;
        private List<Alumno> alumnos;
        /// <summary>
        /// Read in OnCreateView and again after a carousel change. OnResume and refreshHandle read
        /// its Id when the queued work item runs, not when it is queued.
        /// </summary>
        private Alumno alumnoSeleccionado;
        private int alumnoAntesDeSelector;
        private ZalvoTra.AL.VariablesSesionController vs;
        private AsignaturaListAdapter listAdapter;
        private ListView listView;
        private LinearLayout contenedor;
        private TextView nombreHijo;
        private TextView asignaturas;
        private CustomSwipeRefresh refresher;
        private bool fromDetail = false;
        private PlanesDeClase encabezadoPlanes;
        private View noInternetConnection;
        private Com.Airbnb.Lottie.LottieAnimationView loadingIndicator;
        private Activity _activity;
        private Context _thiscontext;
        private LinearLayout linearLayoutLoadingIndicator;
        private LinearLayout ll_container_empty_main_class_plains;
        private Android.Graphics.Color _colorSeleccionadoCarrusel;
        private Android.Graphics.Color _colorSeleccionadoTextoCarrusel;
        private Android.Graphics.Color _colorNoSeleccionadoCarrusel;
        private Android.Graphics.Color _colorFondoCarrusel;
        private Android.Graphics.Color _colorPrincipal;
        private Android.Graphics.Color _colorSeleccionado;
        private Android.Graphics.Color _colorFooter;
        private TextView textViewEmptyState;
        private ImageView imageViewEmptyState;
        private View _rootView;
        /// <summary>
        /// mNames, mCourses, mImageUrls and mPublic are parallel lists: index i in each describes
        /// alumnos[i]. The carousel click position is used directly as an index into alumnos, so
        /// the four lists must stay in the same order as alumnos.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        private List<int> mPublic = new List<int>();
        private AndroidX.RecyclerView.Widget.RecyclerView carouselRecyclerView;
        private LinearLayout linearLayoutCarouselContainer;

        /// <summary>
        /// Set by OnPause and cleared by OnResume. cargaDatos checks it after each child's sync,
        /// and ShowLoading does nothing while it is true, so a paused fragment does not animate
        /// views.
        /// </summary>
        private bool haveToCancelTasks = false;
        /// <summary>
        /// Set at the start of cargaDatos and cleared when a load finishes, fails or is cancelled.
        /// A call that finds it already true returns at once, so a refresh during a running load is
        /// dropped rather than queued.
        /// </summary>
        private bool cargandoDatos = false;
        private string screenName = "Modulo_Plan_de_Clases_Principal";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this, OnCreateOptionsMenu is not called for the fragment.
            HasOptionsMenu = true;
            ((Activity)this.Activity).Title = String.Empty;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Uses _thiscontext, which OnCreateView assigns, so this call relies on the view
            // having been created before the fragment resumes.
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, this.Activity, screenName);
            // Cleared before queuing so the new load is not cut short by a flag left from the last
            // pause.
            this.haveToCancelTasks = false;
            // Each resume forces a full sync of all children, which shows the loading overlay.
            ThreadPool.QueueUserWorkItem(o => this.cargaDatos(true, alumnoSeleccionado.Id));
        }

        public override void OnPause()
        {
            this.haveToCancelTasks = true;
            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The context is taken from the parent container and later used for colors, the
            // carousel layout manager and its adapter.
            _thiscontext = container.Context;
            _rootView = inflater.Inflate(Resource.Layout.plan_de_clases_fragment_main, container, false);

            listView = _rootView.FindViewById<ListView>(Resource.Id.listview_asignaturas);
            asignaturas = _rootView.FindViewById<TextView>(Resource.Id.textViewTitleMainPlains);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.tv_nombre_hijo);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.ll_container_main_class_plains);
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.swipeRefreshMainClassPlains);
            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.ll_container_loading_indicator);
            ll_container_empty_main_class_plains = _rootView.FindViewById<LinearLayout>(Resource.Id.ll_container_empty_main_class_plains);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.ll_container_carousel_select_child);
            Console.WriteLine("en el oncreateview");
            planesDataLayer = new PlanesClaseController();
            // Assigned before the carousel is built so initialSelect can match it and
            // OnActivityCreated can store its Id.
            alumnoSeleccionado = planesDataLayer.getAlumnoSeleccionado();
            Console.WriteLine("en el oncreateview" + alumnoSeleccionado.Id.ToString());

            // An adapter over an empty list is installed so the list view has one before the first
            // load; cargaDatos later replaces it with a new adapter.
            asignaturaList = new List<Asignatura_Planes>();
            listAdapter = new AsignaturaListAdapter(this, asignaturaList, base.Activity);
            listView.Adapter = listAdapter;
            // Must run after the views above are found and before initCarousel, because it sets
            // the carousel colors the adapter receives and styles the loading indicator and title.
            SetColores();

            SeccionesController secCtrl = new SeccionesController();
            secCtrl.mustSync(planesDataLayer.IdSeccion, 0);

            // The card is inflated without a parent and inserted as the first child of the root
            // view. setUIElement shows or hides it after each load.
            noInternetConnection = inflater.Inflate(Resource.Layout.card_no_internet, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            // Retry only hides the card; it does not start a new load.
            noInternetConnection.FindViewById<Button>(Resource.Id.retry_btn).Click += delegate {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            refresher.SetListView(listView);

            menuDataLayer = new ZalvoTra.AL.MenuController();
            alumnos = menuDataLayer.getAlumnos();
            // Stays 0, the first child, when no child id matches the selected one.
            int initialSelect = 0;
            
            if (alumnos != null)
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // The photo URL is passed only when the photo config for the child's level has
                    // Publicar == 1; otherwise the carousel gets null for that child.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
                    // Example: with children whose ids are 7, 12 and 30 and a selected id of 12,
                    // initialSelect becomes 1.
                    if (alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        initialSelect = i;
                    }
                    // configPlanes is overwritten each pass, so after the loop it holds the last
                    // child's config; each child's own Publicar value is kept in mPublic.
                    configPlanes = planesDataLayer.getConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configPlanes.Publicar);
                }
                // Built only when a children list exists; with null, the carousel is never set up.
                initCarousel(initialSelect);
            }
            // The carousel stays invisible until ShowLoading(false) sets its alpha to 1. If
            // alumnos is null, carouselRecyclerView was never assigned and this line is skipped.
            if (carouselRecyclerView != null)
            {
                carouselRecyclerView.Alpha = 0;
            }
            return _rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Kept in a field so worker threads can post UI work through _activity.RunOnUiThread.
            _activity = this.Activity;
            base.OnActivityCreated(savedInstanceState);
            vs = new ZalvoTra.AL.VariablesSesionController();
            // vs is created here, so methods that read vs, such as setUIElement and
            // OnChildSelected, need this step to have run.
            vs.PutInt(vs.PLANES_ID_ALUMNO, alumnoSeleccionado.Id);
            // Replaces the controller created in OnCreateView.
            planesDataLayer = new PlanesClaseController();
            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            refresher.SetColorScheme(Resource.Color.primary);
            // A pull gesture triggers refreshHandle, which forces a full sync.
            refresher.Refresh += refreshHandle;
        }

        private void refreshHandle(object sender, EventArgs e)
        {
            Console.WriteLine("refreshHandle alumnoSeleccionado.Id: " + alumnoSeleccionado.Id.ToString());
            // Same forced sync as OnResume. The spinner is stopped by cargaDatos when it finishes
            // normally.
            ThreadPool.QueueUserWorkItem(o => this.cargaDatos(true, alumnoSeleccionado.Id));
        }


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            Usuario usuario = LoginController.Instance.getSession();
            // The plans menu is inflated only when a session exists and its user has Tipo 1.
            if (usuario != null && usuario.Tipo == 1)
                { menuInflater.Inflate(Resource.Menu.menu_planes, menu); }
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Console.WriteLine("Item seleccionado: " + item.ItemId);

            // Only logs the item id; handling is left to the base class.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Reads children straight from AlumnoDAO, while the carousel uses
        /// MenuController.getAlumnos.
        /// </summary>
        public List<Alumno> GetAlumnos()
        {
            AlumnoDAO alumnoDao = new AlumnoDAO();
            return alumnoDao.get();
        }

        /// <summary>
        /// Runs on a thread-pool thread. With forceSync true it syncs every child in alumnos
        /// through updateData, then reads the subjects for idAlumno from planesDataLayer. Every
        /// view change is posted with RunOnUiThread. Any exception, including one raised while
        /// syncing, lands in the catch block, which hides the overlay.
        /// </summary>
        private void cargaDatos(bool forceSync, int idAlumno)
        {
            if (cargandoDatos)
            {
                return;
            }
            cargandoDatos = true;
            try
            {
                // Returns before any sync or UI work when no child is selected.
                if (alumnoSeleccionado == null)
                {
                    Console.WriteLine("alumnoSeleccionado null");
                    return;
                }

                if (forceSync)
                {
                    // Posted to the UI thread because this method runs on a worker thread.
                    _activity.RunOnUiThread(() => ShowLoading(true));

                    // Every child is synced, not only the selected one, so a later carousel change
                    // can load without forcing a sync.
                    foreach (Alumno alumno in alumnos)
                    {
                        bool dataUpdateOk;
                        dataUpdateOk = updateData(alumno.Id);
                        // Checked after each child. Returning here leaves the overlay alone
                        // because ShowLoading does nothing while this flag is set.
                        if (haveToCancelTasks)
                        {
                            cargandoDatos = false;
                            return;
                        }
                        // False means updateData already closed or blocked the session, so the
                        // subject list is not rebuilt. The flag is cleared inside the posted
                        // action, so it stays set until the UI thread runs it.
                        if (!dataUpdateOk)
                        {
                            _activity.RunOnUiThread(() =>
                            {
                                ShowLoading(false);
                                cargandoDatos = false;
                            });
                            return;
                        }
                    }
                }
                // Assigned to the field, not a local, so the adapter fallback and OnItemClick see
                // the same list.
                asignaturaList = planesDataLayer.getAsignaturaPlanes(idAlumno);
                _activity.RunOnUiThread(() =>
                {
                    this.setUIElement();

                    // A new adapter is built each time rather than changing the old one, so the
                    // row positions match the new asignaturaList.
                    listAdapter = new AsignaturaListAdapter(this, asignaturaList, _activity);
                    listView.Adapter = listAdapter;
                    listView.OnItemClickListener = this;
                    // An empty result shows the empty-state container in place of the list; a
                    // non-empty one does the reverse.
                    if (asignaturaList.Count == 0)
                    {
                        ll_container_empty_main_class_plains.Visibility = ViewStates.Visible;
                        listView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        ll_container_empty_main_class_plains.Visibility = ViewStates.Gone;
                        listView.Visibility = ViewStates.Visible;
                    }
                    // Stops the swipe spinner whether the load came from a pull, a resume or a
                    // carousel change.
                    refresher.Refreshing = false;
                    if (forceSync)
                    {
                        // This code already runs on the UI thread, and Activity.RunOnUiThread runs
                        // such an action at once.
                        _activity.RunOnUiThread(() => ShowLoading(false));
                    }
                    // Cleared only after the UI has been updated, so loads requested in the
                    // meantime are dropped.
                    cargandoDatos = false;
                });
            }
            catch (Exception e)
            {
                // Hides the overlay and releases the flag so the next refresh can run.
                Console.WriteLine("Error cargaDatos: " + e.Message);
                _activity.RunOnUiThread(() =>
                {
                    ShowLoading(false);
                    cargandoDatos = false;
                });
            }
        }

        private void setUIElement()
        {
            try
            {
                // If HAS_INTERNET was never stored, the default 1 applies and the card stays
                // hidden.
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else
                {
                    noInternetConnection.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error setUIElement: " + e.Message);
            }
        }

        /// <summary>
        /// Asks planesDataLayer to update one child's plans and turns the returned action into UI
        /// work. A close-session action shows an optional message, closes the session and returns
        /// false. A blocked-session action shows a dialog and returns false. A show-message action
        /// shows a toast and returns true, and any other action returns true. It runs on a worker
        /// thread, so all UI goes through RunOnUiThread.
        /// </summary>
        private bool updateData(int idAlumno)
        {
            string TAG = "updateData::";
            Console.WriteLine(TAG + "inicia!");
            ManejadorDeErrores.Accion accion = planesDataLayer.updatePlans(idAlumno);
            Console.WriteLine(TAG + "planes actualizados");
            if (accion.IdAccion == ManejadorDeErrores.accion_cerrar_sesion)
            {
                Console.WriteLine(TAG + "cerrar sesión");
                _activity.RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(accion.Mensaje))
                    {
                        // accion.Mensaje must be the name of a field in Resource.String. A name
                        // that does not exist shows no message.
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Android.Widget.Toast.MakeText(_activity, (int)campo.GetValue(null), Android.Widget.ToastLength.Long).Show();
                    }
                    ((ContainerActivity)_activity).closeSession();
                });

                return false;
            }
            else
            {
                // A blocked session stops the sync but keeps the user signed in; only the dialog
                // is shown.
                if (accion.IdAccion == ManejadorDeErrores.accion_sesion_bloqueada)
                {
                    _activity.RunOnUiThread(() =>
                    {
                        AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this.Context);
                        // Not cancelable, so only the OK button closes the dialog.
                        alert.SetCancelable(false);
                        alert.SetMessage(base.Resources.GetString(Resource.String.session_blocked_sb_forzar_logout));
                        alert.SetPositiveButton(Resource.String.lbl_ok, (senderAlert, args) =>
                        {
                            alert.Dispose();
                        });
                        alert.Show();
                    });
                    return false;
                }
                else
                {
                    // A message does not stop the sync: this path returns true, and cargaDatos
                    // moves on to the next child.
                    if (accion.IdAccion == ManejadorDeErrores.accion_mostrar_mensaje)
                    {
                        if (!string.IsNullOrEmpty(accion.Mensaje))
                        {
                            Console.WriteLine(TAG + "acción mostrar mensaje");
                            var campo = typeof(Resource.String).GetField(accion.Mensaje);
                            if (campo != null)
                                _activity.RunOnUiThread(() => Android.Widget.Toast.MakeText(_activity, (int)campo.GetValue(null), Android.Widget.ToastLength.Long).Show());
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Lays the carousel out horizontally and builds its adapter from the four parallel lists,
        /// the starting selection and the carousel colors chosen by SetColores. The adapter's
        /// CarouselItemClick event reports the tapped position to OnChildSelected.
        /// </summary>
        private void initCarousel(int initialSelect)
        {
            var lm = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)_rootView.FindViewById(Resource.Id.recyclerView);
            carouselRecyclerView.SetLayoutManager(lm);
            CarouselViewAdapter adapter = new CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            adapter.CarouselItemClick += OnChildSelected;
            carouselRecyclerView.SetAdapter(adapter);
        }

        /// <summary>
        /// Handles a carousel tap. The position indexes alumnos. Nothing happens when the child
        /// matches the stored ID_ALUMNO; the -1 default means any id differs when the key is unset.
        /// If the child's level publishes plans, the id is written under ID_ALUMNO and
        /// AGENDA_ID_ALUMNO and its subjects are loaded without a sync. Otherwise the container
        /// activity shows an alert.
        /// </summary>
        private void OnChildSelected(object sender, int position)
        {
            Alumno alumno = alumnos[position];
            if (alumno.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                configPlanes = planesDataLayer.getConfig(alumno.NivelNumero);
                if (configPlanes.Publicar == 1)
                {
                    vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                    vs.PutInt(vs.AGENDA_ID_ALUMNO, alumno.Id);
                    // The field is read again from the data layer for later resumes and refreshes;
                    // the load below uses alumno.Id directly.
                    alumnoSeleccionado = planesDataLayer.getAlumnoSeleccionado();

                    // forceSync false skips the network update and the overlay and only reads the
                    // stored subjects.
                    ThreadPool.QueueUserWorkItem(o => this.cargaDatos(false, alumno.Id));
                }
                else
                {
                    ((ContainerActivity)_activity).ShowAlert();
                }
            }
        }

        /// <summary>
        /// Swaps the content and the loading overlay, and does nothing while the fragment is
        /// paused. slideDown holds the fade_in animation and slideUp holds fade_out. Showing fades
        /// the content out, hides the carousel with alpha 0 and fades the loader in. Hiding does
        /// the reverse and sets the carousel alpha back to 1.
        /// </summary>
        private void ShowLoading(Boolean show)
        {
            if (!this.haveToCancelTasks)
            {

                Android.Views.Animations.Animation slideDown = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);
                Android.Views.Animations.Animation slideUp = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out);
                if (show)
                {
                    // The container is made visible first so the fade-out starts from a shown
                    // view; the final state is Gone.
                    contenedor.Visibility = ViewStates.Visible;
                    contenedor.StartAnimation(slideUp);
                    contenedor.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    // Alpha is used rather than visibility, so the carousel keeps its place in the
                    // layout while hidden.
                    carouselRecyclerView.Alpha = 0;
                    linearLayoutLoadingIndicator.StartAnimation(slideDown);
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                }
                else
                {
                    contenedor.Visibility = ViewStates.Gone;
                    contenedor.StartAnimation(slideDown);
                    contenedor.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    carouselRecyclerView.Alpha = 1;
                    linearLayoutLoadingIndicator.StartAnimation(slideUp);
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Both paths pass the tapped subject's idasig as the "idAsignaturaSeleccionada" extra. The
        /// mode is read from a new PlanesClaseDAO on every tap: 1 opens
        /// PlanDeClaseReferenciasInternetDocumentos, and any other value opens PlanDeClases.
        /// position indexes asignaturaList, which matches the rows because cargaDatos builds the
        /// adapter from that same list.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            Console.WriteLine("ENTRA A ONITENCLICK");
            int get_vs = new PlanesClaseDAO().mostrarPornReferencias();
            Console.WriteLine("ENTRA A ONITENCLICK OBTIENE CONFIGURACION" + get_vs);

            if (get_vs == 1) {

                Console.WriteLine("ENTRA A VALIDACION" + get_vs);
                Asignatura_Planes asignaturaCLick = asignaturaList[position];

                var activity2 = new Intent(_activity, typeof(PlanDeClaseReferenciasInternetDocumentos));
                activity2.PutExtra("idAsignaturaSeleccionada", asignaturaCLick.idasig);
                Console.WriteLine("OBTIENE ID" + asignaturaCLick.idasig);
                fromDetail = true;
                StartActivity(activity2);
            }
            else
            {
                Console.WriteLine("ENTRA EN EL ELSE");
                Asignatura_Planes asignaturaCLick = asignaturaList[position];
                var activity2 = new Intent(_activity, typeof(PlanDeClases));

                activity2.PutExtra("idAsignaturaSeleccionada", asignaturaCLick.idasig);
                fromDetail = true;

                StartActivity(activity2);
            }
        }

        /// <summary>
        /// Chooses carousel colors, the loading background and the Lottie animation by the app's
        /// package name. It writes to linearLayoutLoadingIndicator, loadingIndicator and, through
        /// SetCustomColors, the title, so those views must already be found.
        /// </summary>
        private void SetColores()
        {
            // The brand is chosen by package name, and unknown packages fall back to the SchoolNet
            // colors and animation. School custom colors are applied only to the SchoolNet and
            // default brands, never to Pelrefen.
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_selected);
                    _colorSeleccionadoTextoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_selected_text);
                    _colorNoSeleccionadoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_unselected);
                    _colorFondoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_background);
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_color_principal)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);
                    _colorPrincipal = base.Resources.GetColor(Resource.Color.sn_color_principal);
                    _colorFooter = base.Resources.GetColor(Resource.Color.sn_color_footer);
                    _colorSeleccionado = base.Resources.GetColor(Resource.Color.sn_color_seleccionado);
                    // Runs after the resource colors are set, so custom colors override them.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                // Both package names share one palette. This branch sets only the carousel colors
                // and the loading indicator.
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    _colorSeleccionadoCarrusel = base.Resources.GetColor(Resource.Color.ef_carousel_selected);
                    _colorSeleccionadoTextoCarrusel = base.Resources.GetColor(Resource.Color.ef_carousel_selected_text);
                    _colorNoSeleccionadoCarrusel = base.Resources.GetColor(Resource.Color.ef_carousel_unselected);
                    _colorFondoCarrusel = base.Resources.GetColor(Resource.Color.ef_carousel_background);
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.ef_color_principal)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);
                    break;
                default:
                    _colorSeleccionadoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_selected);
                    _colorSeleccionadoTextoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_selected_text);
                    _colorNoSeleccionadoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_unselected);
                    _colorFondoCarrusel = base.Resources.GetColor(Resource.Color.sn_carousel_background);
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_color_principal)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the palette from LookAndFeelUtils and parses its five hex strings with
        /// Color.ParseColor. The carousel takes the content variants of the principal and dark
        /// colors, while the title and loader background take the principal color.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colores = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
            Android.Graphics.Color principal = Android.Graphics.Color.ParseColor(colores.PrincipalHexColor);
            Android.Graphics.Color seleccionado = Android.Graphics.Color.ParseColor(colores.SelectedHexColor);
            Android.Graphics.Color oscuro = Android.Graphics.Color.ParseColor(colores.DarkHexColor);
            Android.Graphics.Color principalContenido = Android.Graphics.Color.ParseColor(colores.PrincipalHexColorContent);
            Android.Graphics.Color oscuroContenido = Android.Graphics.Color.ParseColor(colores.DarkHexColorContent);

            _colorSeleccionadoCarrusel = principalContenido;
            // Light mode is true only when the night bits equal NightNo. Example: in night mode,
            // modoClaro is false, so the selected carousel text uses the resource color in place
            // of the custom selected color.
            bool modoClaro = (base.Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo;
            _colorSeleccionadoTextoCarrusel = modoClaro ? seleccionado : new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_carousel_selected_text));
            _colorNoSeleccionadoCarrusel = oscuroContenido;
            // The carousel background always comes from the resource, even with custom colors.
            _colorFondoCarrusel = new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_carousel_background));
            _colorPrincipal = principal;
            _colorFooter = oscuro;
            _colorSeleccionado = seleccionado;

            asignaturas.SetTextColor(_colorPrincipal);
            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // RepeatCount Infinite keeps the custom animation looping, as Loop(true) does in the
            // other branches.
            loadingIndicator.RepeatCount = Android.Animation.ValueAnimator.Infinite;
        }


        /// <summary>
        /// Backs the subject list. When listAP is null, as with the one-argument constructor, every
        /// member reads the outer fragment's asignaturaList instead. GetItemId returns the
        /// subject's idasig rather than the position.
        /// </summary>
        public class AsignaturaListAdapter : BaseAdapter<Asignatura_Planes>
        {
            private PlanesDeClasePrincipal ct;
            private List<Asignatura_Planes> listAP;
            private Context sContext;

            /// <summary>
            /// Leaves listAP and sContext null. GetView then reads the fragment's list and sets no
            /// button listener.
            /// </summary>
            public AsignaturaListAdapter(PlanesDeClasePrincipal ct)
            {
                this.ct = ct;
            }

            public AsignaturaListAdapter(PlanesDeClasePrincipal ct, List<Asignatura_Planes> listAP, Context context)
            {
                this.ct = ct;
                this.listAP = listAP;
                Console.WriteLine("Dentro del adaptador.");
                Console.WriteLine("Valida ?" + listAP?.ToString());
                Console.WriteLine("Dentro del adaptador.4");

                this.sContext = context;
            }

            /// <summary>
            /// Wraps a C# Action as an Android click listener. It inherits Java.Lang.Object because
            /// Xamarin.Android needs a Java peer to implement a Java interface.
            /// </summary>
            private class ClickListener : Java.Lang.Object, View.IOnClickListener
            {
                private readonly Action accion;

                public ClickListener(Action accion)
                {
                    this.accion = accion;
                }

                public void OnClick(View v)
                {
                    accion();
                }
            }

            public override long GetItemId(int position)
            {
                if (this.listAP == null)
                {
                    return ct.asignaturaList[position].idasig;
                }
                else
                {
                    return this.listAP[position].idasig;
                }
            }

            public override Asignatura_Planes this[int position]
            {
                get
                {
                    if (this.listAP == null)
                    {
                        return ct.asignaturaList[position];
                    }
                    else 
                    {
                        return this.listAP[position];
                    }
                }
            }

            public override int Count
            {
                get
                {
                    if (this.listAP == null)
                    {
                        return ct.asignaturaList.Count;
                    }
                    else
                    {
                        return this.listAP.Count;
                    }
                }
            }

            /// <summary>
            /// Reads the mode from a new PlanesClaseDAO for every row drawn. Both modes inflate the
            /// same row layout when no recycled view is given. Mode 1 clears the number and makes
            /// the row button open PlanDeClaseReferenciasInternetDocumentos. Any other mode shows
            /// the subject number and opens PlanDeClases. A button listener is attached only when
            /// the adapter has its own list.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                int get_vs = new PlanesClaseDAO().mostrarPornReferencias();
                if (get_vs == 1)
                {
                    Console.WriteLine("Dentro del adaptador20000002");
                    View view = convertView;

                    if (view == null)
                    {
                        // Inflated through the fragment's stored activity, which OnActivityCreated
                        // assigns, and with no parent.
                        view = ct._activity.LayoutInflater.Inflate(Resource.Layout.fsw_item_row_simple_asignaturas_clones, null);
                    }
                    Console.WriteLine("Dentro del adaptador20000003");


                    TextView asignatura = view.FindViewById<TextView>(Resource.Id.item_text);
                    TextView id = view.FindViewById<TextView>(Resource.Id.item_num);
                    TextView btnSeleccionar = view.FindViewById<TextView>(Resource.Id.txt_plans_items_clones);
                    LinearLayout containerBtnSeleccionar = view.FindViewById<LinearLayout>(Resource.Id.ll_plains_container_btn_selection);

                    if (listAP == null)
                    {
                        //set the properties for view
                        if (ct.asignaturaList != null)
                        {
                            if (ct.asignaturaList.Count > 0)
                            {
                                string nombreasig = ct.asignaturaList[position].nombreoficial;
                                if (!string.IsNullOrEmpty(nombreasig))
                                {
                                    // Names of 24 characters or fewer are shown whole in upper
                                    // case. Example: a 30-character name becomes its first 25
                                    // characters in upper case plus "...", 28 characters in all.
                                    asignatura.Text = nombreasig.Length <= 24 ? nombreasig.ToUpper() : nombreasig.Substring(0, 25).ToUpper() + "...";
                                }
                                else
                                {
                                    asignatura.Text = ct.GetString(Resource.String.desconocida);
                                }
                            }
                        }

                        return view;
                    }
                    else
                    {
                        if (listAP != null)
                        {
                            if (listAP.Count > 0)
                            {

                                // Captured by the click closure below, so the button opens the
                                // subject this row was bound to.
                                Asignatura_Planes asignatura_todo = listAP[position];
                                string nombreasig = asignatura_todo.nombreoficial;
                                if (!string.IsNullOrEmpty(nombreasig))
                                {
                                    asignatura.Text = nombreasig.Length <= 24 ? nombreasig.ToUpper() : nombreasig.Substring(0, 25).ToUpper() + "...";
                                    // Cleared so a recycled row shows no number in this mode.
                                    id.Text = "";
                                }
                                else
                                {
                                    asignatura.Text = ct.GetString(Resource.String.desconocida);
                                    id.Text = "";
                                }
                                // Setting the listener replaces the one from earlier calls, so a
                                // recycled row opens only the subject it shows now.
                                containerBtnSeleccionar.SetOnClickListener(new ClickListener(() =>
                                {
                                    Console.WriteLine("ID DE ASIGNATURA ------ IF" + asignatura_todo.idasig);
                                    // Started from sContext, the context given to the constructor,
                                    // not from the fragment.
                                    var activity3 = new Intent(sContext, typeof(PlanDeClaseReferenciasInternetDocumentos));
                                    activity3.PutExtra("idAsignaturaSeleccionada", asignatura_todo.idasig);
                                    sContext.StartActivity(activity3);
                                }));
                            }
                        }

                        return view;

                    }
                }
                else
                {

                    Console.WriteLine("Dentro del adaptador.3");
                    View view = convertView;

                    if (view == null)
                    {
                        view = ct._activity.LayoutInflater.Inflate(Resource.Layout.fsw_item_row_simple_asignaturas_clones, null);
                    }
                    Console.WriteLine("Dentro del adaptador.2");


                    TextView asignatura = view.FindViewById<TextView>(Resource.Id.item_text);
                    TextView id = view.FindViewById<TextView>(Resource.Id.item_num);
                    TextView btnSeleccionar = view.FindViewById<TextView>(Resource.Id.txt_plans_items_clones);
                    LinearLayout containerBtnSeleccionar = view.FindViewById<LinearLayout>(Resource.Id.ll_plains_container_btn_selection);



                    if (listAP == null)
                    {
                        //set the properties for view
                        if (ct.asignaturaList != null)
                        {
                            if (ct.asignaturaList.Count > 0)
                            {
                                string nombreasig = ct.asignaturaList[position].nombreoficial;
                                if (!string.IsNullOrEmpty(nombreasig))
                                {
                                    asignatura.Text = nombreasig.Length <= 24 ? nombreasig.ToUpper() : nombreasig.Substring(0, 25).ToUpper() + "...";
                                }
                                else
                                {
                                    asignatura.Text = ct.GetString(Resource.String.desconocida);
                                }
                            }
                        }

                        return view;
                    }
                    else
                    {
                        if (listAP != null)
                        {
                            if (listAP.Count > 0)
                            {

                                Asignatura_Planes asignatura_todo = listAP[position];
                                string nombreasig = asignatura_todo.nombreoficial;
                                if (!string.IsNullOrEmpty(nombreasig))
                                {
                                    asignatura.Text = nombreasig.Length <= 24 ? nombreasig.ToUpper() : nombreasig.Substring(0, 25).ToUpper() + "...";
                                    // The subject's numero is shown in the number view in this
                                    // mode.
                                    id.Text = Convert.ToString(asignatura_todo.numero);
                                }
                                else
                                {
                                    asignatura.Text = ct.GetString(Resource.String.desconocida);
                                    id.Text = Convert.ToString(asignatura_todo.numero);
                                }
                                // Setting the listener replaces the one from earlier calls, in the
                                // same way as the other branch. One tap opens a single PlanDeClases
                                // activity for the subject this row shows now.
                                containerBtnSeleccionar.SetOnClickListener(new ClickListener(() =>
                                {
                                    Console.WriteLine("ID DE ASIGNATURA ------ ELSE" + asignatura_todo.idasig);

                                    var activity3 = new Intent(sContext, typeof(PlanDeClases));
                                    activity3.PutExtra("idAsignaturaSeleccionada", asignatura_todo.idasig);
                                    sContext.StartActivity(activity3);
                                }));
                            }
                        }

                        return view;

                    }
                }
            }
                

        }
    }
}
