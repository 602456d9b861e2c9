/*
 * Shows a student's grades as an AndroidX fragment, with a carousel of students, a row of period
 * tabs, a display-mode spinner, a subject list and an average box. OnCreateView builds the views
 * from local controllers: it fills the carousel lists, builds the period tabs through
 * setPeriodosData and MostrarPeriodos, and fills the mode spinner. Loads run on thread-pool
 * threads through updateData, which can sync with the server, rebuild
 * asignaturasCalificacionesList with reloadList and post the new adapter and average back to the
 * UI thread. The chosen period and student are stored in VariablesSesionController under
 * CALIFICACIONES_PERIODO and ID_ALUMNO. OnPause raises haveToCancelTasks so that a running load
 * stops early and sets pendingReload, and OnResume then starts the load again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZalvoTra.AL;
using AndroidX.Core.Content;
using Com.Airbnb.Lottie;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{

    /// <summary>
    /// The fragment is also the ListView's item-click listener. It is assigned again as the
    /// listener each time a load installs a new CalificacionesListAdapter.
    /// </summary>
    public class Calificaciones : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Display-mode code for the current load. It is "nota", "notanum", "porcentaje", "simbolo"
        /// or "puntos", set from the spinner label in Spinner_ItemSelected. It is sent to
        /// updateCalificaciones and getPromedios and passed to the detail screen as an intent
        /// extra.
        /// </summary>
        private string tipoCalificacion = "nota"; //por defecto nota oficial

        /// <summary>
        /// Section and screen keys sent once to EstadisticasController.registrarEstadistica when
        /// the view is created.
        /// </summary>
        private const string SECCION = "calificaciones";

        private const string PANTALLA = "principal";

        private AliasCalificacionesController aliasCalificacionesController;
        private CalificacionesController calificacionesDataLayer;
        private ProfesoresController profesoresDataLayer;
        private MenuController menuDataLayer;
        private Usuario session;
        /// <summary>
        /// Rows shown in the list. reloadList replaces this list on each load, and OnItemClick
        /// indexes it by list position, so it must match the adapter built from it.
        /// </summary>
        private List<CalificacionesRow> asignaturasCalificacionesList;
        /// <summary>
        /// Averages for the selected student and display mode. It is null when grades are not
        /// published, and setUIElement only reads it when the list is not empty.
        /// </summary>
        private CalificacionesPromedios2 calificacionesPromedios;
        private LinearLayout linearLayoutCalificaciones;
        private AndroidX.RecyclerView.Widget.RecyclerView carouselRecyclerView;
        private ListView listView;
        private CalificacionesListAdapter listAdapter;
        private LinearLayout contenedor;
        private View noInternetConnection;
        private List<Alumno> alumnos;
        private Alumno alumnoSeleccionado;
        private TextView nombreHijo;
        private List<Periodo> periodoslist;
        private Periodo periodoSeleccionado;
        private LinearLayout promedioLayout;
        private TextView promedioLabel;
        private TextView promedioText;
        private TextView profesorEtiqueta, profesorText;
        private AndroidX.RecyclerView.Widget.RecyclerView _recyclerViewPeriodos;
        private Google.Android.Material.Tabs.TabLayout _tabLayoutPeriodos;
        private TextView textViewEmptyState;
        private ImageView imageViewEmptyState;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator, linearLayoutCarouselContainer;
        /// <summary>
        /// These four lists run parallel to alumnos: entry i in each belongs to alumnos[i]. They
        /// are filled once in OnCreateView and handed to the carousel adapter, so a carousel
        /// position maps straight to an index in alumnos.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        private List<int> mPublic = new List<int>();
        /// <summary>
        /// Labels shown by the mode spinner, in spinner order. Spinner_ItemSelected maps a spinner
        /// position back to a label through this list.
        /// </summary>
        private List<String> modosVisualizacion = new List<string> { };
        /// <summary>
        /// Localised labels for each display mode, read in OnCreateView. Spinner_ItemSelected
        /// compares the selected label with these to choose tipoCalificacion.
        /// </summary>
        private string textVisualizationOficial = string.Empty;
        private string textVisualizationNote = string.Empty;
        private string textVisualizationPercentage = string.Empty;
        private string textVisualizationSymbol = string.Empty;
        private string textVisualizationPoints = string.Empty;
        private RelativeLayout relativeLayoutMenu;
        /// <summary>
        /// Config for the selected student's level. It is refreshed by
        /// initSpinnerModoVisualizacion, updateData and its overload, and it drives the average
        /// box, spinner visibility and detail navigation.
        /// </summary>
        private ConfigVisualizacionCalificaciones configCalificaciones;
        private VariablesSesionController vs;
        /// <summary>
        /// Set just before the detail screen is started and cleared in OnResume.
        /// </summary>
        private Boolean fromDetail = false;
        private CustomSwipeRefresh refresher;
        private LoginController loginDataLayer;
        private Android.App.Activity _activity;
        private Android.Content.Context _thiscontext;
        private Color _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel;
        private Color _colorPrincipal, _colorSeleccionado, _colorFooter;
        private LinearLayout fondoSlectorModoVisualizacion;
        /// <summary>
        /// Guards updateData against overlapping runs. A call that arrives while it is true returns
        /// at once and is not queued.
        /// </summary>
        private Boolean isLoading;
        /// <summary>
        /// Raised in OnPause and lowered in OnResume. Loads check it between steps to stop before
        /// touching the UI.
        /// </summary>
        private bool haveToCancelTasks;
        /// <summary>
        /// Set when a load stops early because of OnPause, so OnResume starts it again.
        /// </summary>
        private bool pendingReload;
        /// <summary>
        /// Row background colour chosen in SetColores and handed to each new
        /// CalificacionesListAdapter.
        /// </summary>
        private Color _colorFondoItemCalificacion;
        private String screenName = "Modulo_Calificaciones";

        View _rootView;
        /// <summary>
        /// Builds the screen. The order of steps matters: SetColores must run before initCarousel,
        /// because the carousel adapter takes its colours as constructor values, and it must run
        /// after the views it paints have been found.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // The context comes from the container, so this assumes a non-null container is passed
            // in.
            _thiscontext = container.Context;
            _activity = Activity;
            _rootView = inflater.Inflate(Resource.Layout.calificaciones, container, false);

            linearLayoutCalificaciones = _rootView.FindViewById<LinearLayout>(Resource.Id.layoutCalificaciones);
            listView = _rootView.FindViewById<ListView>(Resource.Id.listCalificaciones);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombreHijo);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
            promedioLayout = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutPromedio);
            promedioLabel = _rootView.FindViewById<TextView>(Resource.Id.textPromedio);
            promedioText = _rootView.FindViewById<TextView>(Resource.Id.textPromedioValor);
            profesorText = _rootView.FindViewById<TextView>(Resource.Id.profesorte);
            profesorEtiqueta = _rootView.FindViewById<TextView>(Resource.Id.profesore);
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.refresher_calificaciones);
            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCarouselContainer);
            relativeLayoutMenu = _rootView.FindViewById<RelativeLayout>(Resource.Id.relativeProfTutores);
            _recyclerViewPeriodos = _rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recycler_view_periodos);
            _tabLayoutPeriodos = _rootView.FindViewById<Google.Android.Material.Tabs.TabLayout>(Resource.Id.tab_layout_periodos);

            textVisualizationOficial = GetString(Resource.String.calificaciones_oficial);
            textVisualizationNote = GetString(Resource.String.calificaciones_nota_numerica);
            textVisualizationPercentage = GetString(Resource.String.calificaciones_porcentajes);
            textVisualizationSymbol = GetString(Resource.String.calificaciones_simbolos);
            textVisualizationPoints = GetString(Resource.String.calificaciones_puntos);

            fondoSlectorModoVisualizacion = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSpinnerCalificaciones);

            textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.textViewEmptyState);
            imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.imageViewEmptyState);

            // Links the swipe-refresh layout to the list; the refresh handler itself is attached
            // in OnActivityCreated.
            refresher.SetListView(listView);
            SetColores();
            vs = new VariablesSesionController();
            profesoresDataLayer = new ProfesoresController();
            EstadisticasController estadisticasController = new EstadisticasController();
            estadisticasController.registrarEstadistica(SECCION, PANTALLA);

            // The offline banner is inserted as the first child of the root view and starts hidden
            // or shown by its layout. setUIElement switches it on each load from the HAS_INTERNET
            // flag.
            noInternetConnection = inflater.Inflate(Resource.Layout.widget_noInternetConnectionGrey, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            Button buttonReintentar = noInternetConnection.FindViewById<Button>(Resource.Id.buttonReintentarWidget);
            // The retry button only hides the banner; it does not start a load.
            buttonReintentar.Click += delegate
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            loginDataLayer = LoginController.Instance;
            menuDataLayer = new MenuController();

            calificacionesDataLayer = new CalificacionesController();
            // Reads the students and the selected student from the local data layer.
            // alumnoSeleccionado is dereferenced right away, so a selected student must already
            // exist here.
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = calificacionesDataLayer.getAlumnoSeleccionado();
            // This is a local variable, separate from the field of the same name. The field is set
            // a few steps later by initSpinnerModoVisualizacion.
            ConfigVisualizacionCalificaciones configCalificaciones = calificacionesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);

            // When the selected student's level does not publish grades, the host activity shows
            // its alert, and the screen is still built.
            if (configCalificaciones.Publicar == 0)
            {
                ((ContainerActivity)_activity).ShowAlert();
            }

            // Position of the selected student in alumnos, passed to the carousel as the first
            // highlighted item. It stays 0 if no id matches.
            int selectedIndex = 0;
            if (alumnos != null)
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // The photo URL is kept only when the photo config for that level has Publicar
                    // equal to 1; otherwise a null entry keeps the four lists aligned.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
                    if (alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        selectedIndex = i;
                    }
                    ConfigVisualizacionCalificaciones configVisualizacion = calificacionesDataLayer.GetConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configVisualizacion.Publicar);

                }
                initCarousel(selectedIndex);
            }
            // The carousel view is looked up here as well, because initCarousel does not run when
            // alumnos is null. The carousel stays invisible until a load finishes and sets the alpha
            // back to 1.
            carouselRecyclerView = _rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recycler_view_carousel);
            carouselRecyclerView.Alpha = 0;
            // Builds the period list and tabs before the spinner, because loads started by the
            // spinner read periodoSeleccionado.
            setPeriodosData();

            // The pelrefenfamilia packages skip the teacher prefetch. The same two packages also
            // never show the display-mode spinner, as seen in ShowLoading.
            if (("cl.fenbetor.pelrefenfamilia" != _thiscontext.PackageName) && ("com.fenbetor.pelrefenfamilia.huawei" != _thiscontext.PackageName))
            {
                // The teacher prefetch runs on a pool thread so the local lookup and any server
                // call in obtenerListaProfesores do not block view creation.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    obtenerListaProfesores();
                });
            }
            // Filling the spinner also sets configCalificaciones, which ShowLoading and reloadList
            // read later.
            initSpinnerModoVisualizacion();

            return _rootView;
        }

        /// <summary>
        /// Asks the host to call OnCreateOptionsMenu so this fragment can add its period menu.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Starts the list empty so that setUIElement and the adapter always receive a non-null
        /// list. Pull-to-refresh is wired here, after OnCreateView has found the refresher.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);
            asignaturasCalificacionesList = new List<CalificacionesRow>();

            refresher.SetColorSchemeResources(Resource.Color.schoolnet_color);
            refresher.Refresh += refreshHandle;
        }

        /// <summary>
        /// Rebuilds the spinner labels from the current student's config. The official label is
        /// always first, and each other mode is added only when its config flag is 1. Example:
        /// NotaNum = 1 and Puntos = 1 gives [oficial, nota numérica, puntos], so position 2 is
        /// points. It is called from OnCreateView and again when the carousel changes student.
        /// </summary>
        private void initSpinnerModoVisualizacion()
        {
            modosVisualizacion = new List<String>();
            modosVisualizacion.Add(textVisualizationOficial);

            // Re-reads the selected student and stores its config in the field, because the
            // carousel path calls this after changing ID_ALUMNO.
            alumnoSeleccionado = calificacionesDataLayer.getAlumnoSeleccionado();
            configCalificaciones = calificacionesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
            if (configCalificaciones.OpcionesVisualizacionCalifNotaNum == 1)
            {
                modosVisualizacion.Add(textVisualizationNote);
            }
            if (configCalificaciones.OpcionesVisualizacionCalifPorcentaje == 1)
            {
                modosVisualizacion.Add(textVisualizationPercentage);
            }
            if (configCalificaciones.OpcionesVisualizacionCalifSimbolos == 1)
            {
                modosVisualizacion.Add(textVisualizationSymbol);
            }
            if (configCalificaciones.OpcionesVisualizacionCalifPuntos == 1)
            {
                modosVisualizacion.Add(textVisualizationPoints);
            }
            Spinner optionsSpinner = _rootView.FindViewById<Spinner>(Resource.Id.spinner);
            // A new adapter replaces the old one, so positions always index the current
            // modosVisualizacion.
            optionsSpinner.Adapter = new CalificacionesSpinnerAdapter(_thiscontext, modosVisualizacion);
            optionsSpinner.ItemSelected += Spinner_ItemSelected;
        }

        /// <summary>
        /// Turns the chosen label back into a mode code and reloads with a forced sync. Each if is
        /// checked in turn, so if two labels had the same text, the last matching mode would win.
        /// </summary>
        void Spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            String selectedItem = modosVisualizacion[e.Position];

            if (selectedItem == textVisualizationOficial)
            {
                tipoCalificacion = "nota";
            }
            if (selectedItem == textVisualizationNote)
            {
                tipoCalificacion = "notanum";
            }
            if (selectedItem == textVisualizationPercentage)
            {
                tipoCalificacion = "porcentaje";
            }
            if (selectedItem == textVisualizationSymbol)
            {
                tipoCalificacion = "simbolo";
            }
            if (selectedItem == textVisualizationPoints)
            {
                tipoCalificacion = "puntos";
            }
            // The load runs on a pool thread; updateData posts its UI work back with
            // RunOnUiThread.
            ThreadPool.QueueUserWorkItem(o => updateData(true, "Spinner_ItemSelected"));
        }

        /// <summary>
        /// Pull-to-refresh always forces a server sync. The spinning indicator is cleared when a
        /// successful load finishes on the UI thread.
        /// </summary>
        private void refreshHandle(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(o => updateData(true, "refreshHandle"));
        }

        /// <summary>
        /// Logs the screen to Firebase Analytics, clears the cancel flag and, when a load was cut
        /// short by OnPause, starts it again with a forced sync.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Console.WriteLine("onResume");

            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            if (fromDetail)
            {
                fromDetail = false;
            }
            // The flag must be lowered before the pending reload is queued, or the new load would
            // stop at its first check.
            haveToCancelTasks = false;
            if (pendingReload)
            {
                pendingReload = false;
                ThreadPool.QueueUserWorkItem(o => updateData(true, "OnResume"));
            }
        }

        /// <summary>
        /// Raising the flag makes any running load stop at its next check and set pendingReload.
        /// ShowLoading also becomes a no-op.
        /// </summary>
        public override void OnPause()
        {
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// Full load path. It shows the loader, re-reads the students, decides whether to sync,
        /// syncs through updateData(), rebuilds the rows with reloadList and then, on the UI
        /// thread, installs a new adapter, switches between the empty state and the list, and hides
        /// the loader. isLoading stays true until that UI-thread block runs, so a second call made
        /// during that time is dropped. calledFrom is used only in the log line.
        /// </summary>
        void updateData(Boolean forceSync, String calledFrom)
        {
            if (isLoading)
            {
                return;
            }
            else
            {
                isLoading = true;
            }

            Console.WriteLine("updateData, called from: " + calledFrom);
            try
            {
                _activity.RunOnUiThread(() =>
                {
                    ShowLoading(true);
                });
                aliasCalificacionesController = new AliasCalificacionesController();
                menuDataLayer = new MenuController();
                alumnos = menuDataLayer.getAlumnos();
                alumnoSeleccionado = calificacionesDataLayer.getAlumnoSeleccionado();
                // With no selected student there is nothing to load, so the host activity rebuilds
                // its main menu instead.
                if (alumnoSeleccionado == null)
                {
                    isLoading = false;
                    ((ContainerActivity)_activity).ReloadMenuPrincipal();
                    return;
                }
                bool mustsync = false;
                    
                // Without forceSync, SeccionesController decides whether a sync is needed for the
                // current period. The summary period is replaced by 1 for this check. A forced
                // call always syncs.
                if(!forceSync)
                {
                  int param = (periodoSeleccionado.Numero != CalificacionesRow.PERIODO_RESUMEN) ? periodoSeleccionado.Numero : 1;
                    SeccionesController sc = new SeccionesController(); 
                    if(sc.mustSync(4, param))
                    {
                        mustsync = true;
                    }
                  
                }else 
                {
                    mustsync = true;
                }

                // When the sync reports failure, whether from a closed session or a cancel flag
                // raised during the request, no list is built. If the fragment was paused
                // meanwhile, the load is marked to run again in OnResume.
                if (mustsync && !updateData())
                {
                    isLoading = false;
                    if (haveToCancelTasks)
                    {
                        pendingReload = true;
                        return;
                    }
                    Console.WriteLine("hizo el updateData");
                    return;
                }
                // This second check catches a pause that happened after a successful sync or while
                // no sync was done, before any UI work is posted.
                if (haveToCancelTasks)
                {
                    pendingReload = true;
                    isLoading = false;
                    return;
                }

                // Config and session are re-read after the sync, since the sync may have changed
                // them.
                configCalificaciones = calificacionesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
                session = loginDataLayer.getSession();
                Console.WriteLine("Hará el reloadList");
                // reloadList runs on this worker thread; only the view updates below go to the UI
                // thread.
                reloadList();
                _activity.RunOnUiThread(() =>
                {
                    setUIElement();
                    listAdapter = new CalificacionesListAdapter(_activity, asignaturasCalificacionesList, configCalificaciones, _thiscontext.PackageName, _colorFondoItemCalificacion);
                    listView.Adapter = listAdapter;
                    listView.OnItemClickListener = this;

                    // An empty list shows the empty-state text and image in place of the list.
                    // This includes the case where grades are not published, because reloadList
                    // then leaves the list empty.
                    if (asignaturasCalificacionesList.Count == 0)
                    {
                        textViewEmptyState.Visibility = ViewStates.Visible;
                        imageViewEmptyState.Visibility = ViewStates.Visible;
                        listView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        textViewEmptyState.Visibility = ViewStates.Gone;
                        imageViewEmptyState.Visibility = ViewStates.Gone;
                        listView.Visibility = ViewStates.Visible;
                    }

                    ShowLoading(false);
                    refresher.Refreshing = false;
                    // The carousel was faded to alpha 0 by ShowLoading(true) and by OnCreateView,
                    // and it comes back here.
                    carouselRecyclerView.Alpha = 1;
                    isLoading = false;
                });
            }
            catch (Exception e)
            {
                isLoading = false;
                Console.WriteLine("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Shows grades from local data only, with no server sync and no isLoading guard. It is
        /// used after a carousel change, when setPeriodosData and the stored student id have
        /// already been updated. It reuses the current configCalificaciones and
        /// aliasCalificacionesController, and reloadList returns early while either is null.
        /// Exceptions are swallowed.
        /// </summary>
        void mostrarCalificaciones()
        {
            try
            {
                _activity.RunOnUiThread(() =>
                {
                    ShowLoading(true);
                });
                calificacionesDataLayer = new CalificacionesController();
                menuDataLayer = new MenuController();
                alumnos = menuDataLayer.getAlumnos();
                alumnoSeleccionado = calificacionesDataLayer.getAlumnoSeleccionado();
                // Rebuilds the rows for the newly selected student and the current period from the
                // local store.
                reloadList();
                // When cancelled, the loading indicator set above stays on screen until OnResume
                // loads again.
                if (haveToCancelTasks)
                {
                    pendingReload = true;
                    return;
                }
                _activity.RunOnUiThread(() =>
                {
                    setUIElement();
                    listAdapter = new CalificacionesListAdapter(_activity, asignaturasCalificacionesList, configCalificaciones, _thiscontext.PackageName, _colorFondoItemCalificacion);
                    listView.Adapter = listAdapter;
                    listView.OnItemClickListener = this;
                    if (asignaturasCalificacionesList.Count == 0)
                    {
                        textViewEmptyState.Visibility = ViewStates.Visible;
                        imageViewEmptyState.Visibility = ViewStates.Visible;
                        listView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        textViewEmptyState.Visibility = ViewStates.Gone;
                        imageViewEmptyState.Visibility = ViewStates.Gone;
                        listView.Visibility = ViewStates.Visible;
                    }
                    ShowLoading(false);
                    refresher.Refreshing = false;
                    carouselRecyclerView.Alpha = 1;
                });
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Builds periodoslist with a synthetic summary entry first, followed by the level's
        /// periods, and picks the selected one. The stored CALIFICACIONES_PERIODO is used first;
        /// when there is none (-1), the period whose dates contain today is used, and otherwise the
        /// summary. Example: with nothing stored and no period covering today, both checks give -1,
        /// so the summary is chosen and saved, at index 0. The choice is saved before the tabs are
        /// built, so the first tab selection matches the stored value and does not start a load.
        /// </summary>
        private void setPeriodosData()
        {
            Periodo resumenPeriodo = new Periodo();
            resumenPeriodo.Numero = CalificacionesRow.PERIODO_RESUMEN;
            // The summary entry carries CalificacionesRow.PERIODO_RESUMEN as its number and a
            // localised name; it is always element 0.
            resumenPeriodo.Nombre = Resources.GetString(Resource.String.todos_los_periodos);

            periodoslist = new List<Periodo>();
            periodoslist.Add(resumenPeriodo);

            int idPeriodoSeleccionado = vs.GetInt(vs.CALIFICACIONES_PERIODO, -1);

            if (idPeriodoSeleccionado == -1)
            {
                idPeriodoSeleccionado = getPeriodoActual(alumnoSeleccionado.NivelNumero);
            }
            if (idPeriodoSeleccionado == -1)
            {
                idPeriodoSeleccionado = CalificacionesRow.PERIODO_RESUMEN;
            }
            Console.WriteLine("setPeriodosData::idPeriodoSeleccionado: " + idPeriodoSeleccionado);
            vs.PutInt(vs.CALIFICACIONES_PERIODO, idPeriodoSeleccionado);

            // The level's periods are added after the summary, so tab position i equals index i
            // here.
            periodoslist.AddRange(menuDataLayer.getPeriodos(alumnoSeleccionado.NivelNumero));
            periodoSeleccionado = periodoslist.Find(x => x.Numero == idPeriodoSeleccionado);

            int periodoSelectedIndex = periodoslist.FindIndex(x => x.Numero == idPeriodoSeleccionado);
            Console.WriteLine("setPeriodosData::periodoSelectedIndex: " + periodoSelectedIndex);

            //En caso de que el vs.CALIFICACIONES_PERIODO tenga un valor erroneo.
            if (periodoSeleccionado == null)
            {
                periodoSeleccionado = periodoslist.Find(x => x.Numero == CalificacionesRow.PERIODO_RESUMEN);
                periodoSelectedIndex = periodoslist.FindIndex(x => x.Numero == CalificacionesRow.PERIODO_RESUMEN);
                vs.PutInt(vs.CALIFICACIONES_PERIODO, periodoSeleccionado.Numero);
            }
            Console.WriteLine("setPeriodosData::periodoSelectedIndex: " + periodoSelectedIndex);
            MostrarPeriodos(periodoSelectedIndex);
        }

        /// <summary>
        /// Syncs the alias and grade data for the selected student, mode and period, and returns
        /// whether the caller may go on to build the list. accion.Mensaje is the name of a field in
        /// Resource.String; it is looked up by reflection, and the toast is skipped when no field
        /// has that name. When IdAccion is 1, the method toasts, closes the session on the UI
        /// thread and returns false. When IdAccion is 2 and a message is present, it toasts and
        /// returns true, so the locally stored grades are still shown. Any other status returns
        /// true.
        /// </summary>
        Boolean updateData()
        {
            configCalificaciones = calificacionesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
            //Traemos los alias de las asignaturas
            Console.WriteLine("aliascalificacion accion 1");
            aliasCalificacionesController.getAliasCalificacionesController(alumnoSeleccionado.NivelNumero, alumnoSeleccionado.Id);
            
                //Traemos las calificaciones
                ManejadorDeErrores.Accion accion = calificacionesDataLayer.updateCalificaciones(tipoCalificacion, periodoSeleccionado.Numero);

                // A pause during the request stops here, before any toast or session change. The
                // caller then sets pendingReload.
                if(haveToCancelTasks)
                {
                    return false;
                } 
                //El accion.IdAccion es el status del webservice, si es 1 es porque no existe sesion.
                if (accion.IdAccion == 1)
                {
                    _activity.RunOnUiThread(() =>
                    {
                        if (!string.IsNullOrEmpty(accion.Mensaje))
                        {
                            // Reflection turns the message name into its resource id, which is an
                            // int field value of Resource.String.
                            var campo = typeof(Resource.String).GetField(accion.Mensaje);
                            if (campo != null)
                                Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                        }
                        ((ContainerActivity)_activity).closeSession();
                    });
                    return false;
                }
                else if (accion.IdAccion == 2 && !(string.IsNullOrEmpty(accion.Mensaje)))
                {
                    _activity.RunOnUiThread(() =>
                    {
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();

                    });
                }

            return true;
        }

        /// <summary>
        /// Rebuilds asignaturasCalificacionesList and calificacionesPromedios from the local data
        /// layer. It does nothing while any required input is still null, which leaves the previous
        /// list in place. When the level does not publish grades (Publicar other than 1), the list
        /// ends up empty and the averages null.
        /// </summary>
        void reloadList()
        {
            if (configCalificaciones == null || periodoSeleccionado == null || calificacionesDataLayer == null || aliasCalificacionesController == null)
            {
                return;
            }
            asignaturasCalificacionesList = new List<CalificacionesRow>();
            calificacionesPromedios = null;

            if (configCalificaciones.Publicar == 1)
            {
                int arg;
                // Period number 0 is sent as 1 to getCalificaciones, and every other number is
                // sent unchanged.
                if (periodoSeleccionado.Numero == 0)
                {
                    arg = 1;
                }
                else
                {
                    arg = periodoSeleccionado.Numero;
                }
                asignaturasCalificacionesList.AddRange(calificacionesDataLayer.getCalificaciones(alumnoSeleccionado.Id, arg));
                // Averages depend on the display mode but not on the period; setUIElement picks
                // the period's value out of them.
                calificacionesPromedios = calificacionesDataLayer.getPromedios(alumnoSeleccionado.Id, tipoCalificacion);
            }
        }

        /// <summary>
        /// Runs on the UI thread after each load. It shows or hides the offline banner, fills the
        /// head-teacher line, and fills the average box. The average box is hidden for an empty
        /// list, so calificacionesPromedios, which is null when nothing is published, is only read
        /// when rows exist. Errors are logged, which leaves the remaining fields unchanged.
        /// </summary>
        void setUIElement()
        {
            try
            {
                // The flag defaults to 1, so a missing value counts as online.
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else
                {
                    noInternetConnection.Visibility = ViewStates.Gone;
                }

                // The head teacher is looked up by the student's course. Without a name, the value
                // shows "-" and the label keeps its previous text.
                ProfJefe profJefe = menuDataLayer.getProfJefeByCurso(alumnoSeleccionado.Curso);
                if (profJefe != null && profJefe.NombreCompleto != null)
                {
                    profesorEtiqueta.Text = Resources.GetString(Resource.String.profesor_jefe_menu);
                    profesorText.Text = profJefe.NombreCompleto;
                }
                else
                {
                    profesorText.Text = "-";
                }

                if (asignaturasCalificacionesList.Count == 0)
                {
                    Console.WriteLine("asignaturasCalificacionesList.Count == 0: " + (asignaturasCalificacionesList.Count == 0));
                    promedioLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    Console.WriteLine("(asignaturasCalificacionesList.Count == 0): " + (asignaturasCalificacionesList.Count == 0));
                    //Requerimento promedios generales
                    promedioLayout.Visibility = ViewStates.Visible;
                    // The summary period gets the general-average label; any other period gets
                    // promedio_del formatted with the period's name.
                    if (periodoSeleccionado.Numero == CalificacionesRow.PERIODO_RESUMEN)
                    {
                        promedioLabel.Text = Resources.GetString(Resource.String.promedio_general);
                    }
                    else
                    {
                        promedioLabel.Text = string.Format(Resources.GetString(Resource.String.promedio_del), periodoSeleccionado.Nombre);
                    }

                    string promedioStr = calificacionesPromedios.getPromedioByPeriodo(periodoSeleccionado.Numero);

                    Console.WriteLine("CALIFICACIONES::promedioStr:: " + promedioStr);
                    Console.WriteLine("CALIFICACIONES::configCalificaciones.PromediosGenerales:: " + configCalificaciones.PromediosGenerales);
                    // The value is shown only when the config enables general averages and the
                    // string is not empty; otherwise "-" is shown.
                    if (configCalificaciones.PromediosGenerales == 1 && string.Compare(promedioStr, "", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        promedioText.Text = promedioStr;
                    }
                    else
                    {
                        promedioText.Text = "-";
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error setUIElement: " + e.Message);
            }
        }

        /// <summary>
        /// Fills both the period RecyclerView and the TabLayout from periodoslist, so tab position
        /// i matches periodoslist[i]. The old tabs are cleared before the new ones are added.
        /// </summary>
        void MostrarPeriodos(int selectedIndex)
        {
            // The period RecyclerView gets a new horizontal layout manager and adapter on each
            // call; its clicks go to OnPeriodosItemClick.
            AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(_thiscontext, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);
            _recyclerViewPeriodos.SetLayoutManager(layoutManager);

            PeriodosAdapter periodosAdapter = new PeriodosAdapter(periodoslist, Resource.Layout.table_periodos_item, _thiscontext);
            periodosAdapter.PeriodoItemClick += OnPeriodosItemClick;

            _recyclerViewPeriodos.SetAdapter(periodosAdapter);

            int position = 0;
            // The handler is detached while tabs are removed and added, so the tabs that change
            // selection during the rebuild do not start loads.
            _tabLayoutPeriodos.TabSelected -= _tabLayoutPeriodo_TabSelected;
            _tabLayoutPeriodos.RemoveAllTabs();
            foreach (var periodo in periodoslist)
            {
                Google.Android.Material.Tabs.TabLayout.Tab t = _tabLayoutPeriodos.NewTab().SetText(periodo.Nombre);
                Console.WriteLine("MostrarPeriodos::tab: " + periodo.Nombre + " isSelected: " + t.IsSelected);
                _tabLayoutPeriodos.AddTab(t);
                position++;
            }
            _tabLayoutPeriodos.TabMode = Google.Android.Material.Tabs.TabLayout.ModeScrollable;
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times this method runs.
            _tabLayoutPeriodos.TabSelected -= _tabLayoutPeriodo_TabSelected;
            _tabLayoutPeriodos.TabSelected += _tabLayoutPeriodo_TabSelected;
            // selectedIndex is never -1 here, since setPeriodosData falls back to the summary at
            // index 0. If this tab is already selected, the library reports a reselection and this
            // handler does not run.
            _tabLayoutPeriodos.GetTabAt(selectedIndex).Select();
        }

        /// <summary>
        /// Maps the tab position to its period. A load is started only when that period differs
        /// from the stored one, so the initial programmatic selection, which setPeriodosData has
        /// already stored, does not reload.
        /// </summary>
        void _tabLayoutPeriodo_TabSelected(object sender, Google.Android.Material.Tabs.TabLayout.TabSelectedEventArgs e)
        {
            int numeroPeriodo = periodoslist[e.Tab.Position].Numero;

            Console.WriteLine("_tabLayoutPeriodo_TabSelected::numeroPeriodo: " + numeroPeriodo);
            if (numeroPeriodo != vs.GetInt(vs.CALIFICACIONES_PERIODO, -1))
            {
                vs.PutInt(vs.CALIFICACIONES_PERIODO, numeroPeriodo);
                Console.WriteLine("_tabLayoutPeriodo_TabSelected 2");
                periodoSeleccionado = periodoslist[e.Tab.Position];
                ThreadPool.QueueUserWorkItem(o =>
                {
                    updateData(true, "_tabLayoutPeriodo_TabSelected");
                });
            }
        }

        /// <summary>
        /// Same rule as the tab handler, for clicks in the period RecyclerView: e is an index into
        /// periodoslist, and only a change of period saves it and starts a forced load.
        /// </summary>
        void OnPeriodosItemClick(object sender, int e)
        {
            int numeroPeriodo = periodoslist[e].Numero;

            Console.WriteLine("OnPeriodosItemClick 1 " + numeroPeriodo);
            if (numeroPeriodo != vs.GetInt(vs.CALIFICACIONES_PERIODO, -1))
            {
                vs.PutInt(vs.CALIFICACIONES_PERIODO, numeroPeriodo);
                Console.WriteLine("OnPeriodosItemClick 2");
                periodoSeleccionado = periodoslist[e];
                ThreadPool.QueueUserWorkItem(o =>
                {
                    updateData(true, "OnPeriodosItemClick");
                });
            }
        }

        /// <summary>
        /// Prefetches teachers. When no teacher is stored locally for the current ID_ALUMNO (-1
        /// when unset), it asks the server for the list. It runs on a pool thread from
        /// OnCreateView.
        /// </summary>
        private void obtenerListaProfesores()
        {
            List<Profesor> profesoresList = profesoresDataLayer.getProfesoresByAlumno(vs.GetInt(vs.ID_ALUMNO, -1));
            if (profesoresList.Count == 0)
            {
                profesoresDataLayer.updateProfesores(true);
            }
        }

        /// <summary>
        /// Opens the subject detail for a tapped row. Nothing happens while the summary period is
        /// selected. Otherwise the detail opens when any of the six config flags in the first test
        /// is non-zero, or, failing that, when OpcionesHijasDetalle is 0 and ColumnasParciales is
        /// 1. The tests read the configCalificaciones field, while the extras come from a fresh
        /// GetConfig for the same level.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            // position indexes the list the current adapter was built from, which is why the list
            // and the adapter are always replaced together.
            CalificacionesRow calificaciones = asignaturasCalificacionesList[position];
            if (periodoSeleccionado.Numero != CalificacionesRow.PERIODO_RESUMEN)
            {
                ConfigVisualizacionCalificaciones configVisualizacion = calificacionesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
                if (configCalificaciones.OpcionesHijasDetalle != 0 || configCalificaciones.ColumnasEx != 0 || configCalificaciones.ColumnasExx != 0 || configCalificaciones.ColumnasPa != 0 || configCalificaciones.ColumnasCp != 0 || configCalificaciones.ResgeneralesAsigPublicar != 0)
                {
                    Intent activity = new Intent(this.View.Context, typeof(CalificacionesDetalle));
                    activity.PutExtra("idAsignaturaSeleccionada", calificaciones.IdAsignatura);
                    activity.PutExtra("opcioneshijas_detalle", configVisualizacion.OpcionesHijasDetalle);
                    activity.PutExtra("opcioneshijas_ponderacion", configVisualizacion.OpcionesHijasPonderacion);
                    activity.PutExtra("tipoCalificacion", tipoCalificacion);
                    Console.WriteLine("OnItemClick:: idAsignaturaSeleccionada: " + calificaciones.IdAsignatura);
                    Console.WriteLine("OnItemClick:: opcioneshijas_detalle: " + configVisualizacion.OpcionesHijasDetalle);
                    Console.WriteLine("OnItemClick:: opcioneshijas_ponderacion: " + configVisualizacion.OpcionesHijasPonderacion);
                    Console.WriteLine("OnItemClick:: if: ");
                    // The flag is set before StartActivity and is cleared again in OnResume when
                    // the user returns.
                    fromDetail = true;
                    StartActivity(activity);
                }
                else
                {
                    if (configCalificaciones.OpcionesHijasDetalle == 0 && configCalificaciones.ColumnasParciales == 1)
                    {
                        Intent activity = new Intent(this.View.Context, typeof(CalificacionesDetalle));
                        activity.PutExtra("idAsignaturaSeleccionada", calificaciones.IdAsignatura);
                        activity.PutExtra("opcioneshijas_detalle", configVisualizacion.OpcionesHijasDetalle);
                        activity.PutExtra("opcioneshijas_ponderacion", configVisualizacion.OpcionesHijasPonderacion);
                        activity.PutExtra("tipoCalificacion", tipoCalificacion);
                        Console.WriteLine("OnItemClick:: idAsignaturaSeleccionada: " + calificaciones.IdAsignatura);
                        Console.WriteLine("OnItemClick:: opcioneshijas_detalle: " + configVisualizacion.OpcionesHijasDetalle);
                        Console.WriteLine("OnItemClick:: opcioneshijas_ponderacion: " + configVisualizacion.OpcionesHijasPonderacion);
                        Console.WriteLine("OnItemClick:: else-if: ");
                        fromDetail = true;
                        StartActivity(activity);
                    }
                }
            }


        }

        /// <summary>
        /// Dialog for picking a student by name. Choosing the student already stored in ID_ALUMNO
        /// does nothing. A student whose level does not publish grades gets a toast and is not
        /// stored. Otherwise the id is stored and a forced load runs; this path does not rebuild
        /// the periods or the spinner.
        /// </summary>
        private void muestraSeleccionarHijo()
        {
            if (alumnos != null)
            {
                Console.WriteLine("se lanza selector de hijo");
                Android.App.AlertDialog.Builder select_hijo_dialog = new Android.App.AlertDialog.Builder(_activity);
                select_hijo_dialog.SetTitle(Resource.String.elige_hijo);
                var names = new string[alumnos.Count];
                for (int i = 0; i < alumnos.Count; i++)
                {
                    names[i] = alumnos[i].Nombres;
                }

                var adapter = new ArrayAdapter(_activity, Android.Resource.Layout.SelectDialogSingleChoice, names);

                select_hijo_dialog.SetAdapter(adapter, (s, args) => {
                    var dialog = (Android.App.AlertDialog)s;
                    var lv = dialog.ListView;
                    // Which is bounds-checked against alumnos before it is used.
                    if (args.Which >= 0 && args.Which < alumnos.Count)
                    {
                        Alumno hijo = alumnos[args.Which];
                        if (hijo.Id != vs.GetInt(vs.ID_ALUMNO, -1))
                        {
                            ConfigVisualizacionCalificaciones configVisualizacion = calificacionesDataLayer.GetConfig(hijo.NivelNumero);
                            if (configVisualizacion.Publicar == 1)
                            {
                                vs.PutInt(vs.ID_ALUMNO, hijo.Id);
                                ThreadPool.QueueUserWorkItem(o =>
                                {
                                    updateData(true, "muestraSeleccionarHijo");
                                });

                            }
                            else
                            {
                                Toast.MakeText(_activity, Resource.String.no_tiene_calificaciones, ToastLength.Long).Show();
                            }
                        }
                    }

                });

                select_hijo_dialog.Show();
            }
        }

        /// <summary>
        /// Dialog for picking a period by name, reached from the options menu. It compares with
        /// periodoSeleccionado rather than the stored value, then saves the new period and starts a
        /// forced load. The period tabs are not rebuilt here.
        /// </summary>
        private void muestraSeleccionarPeriodo()
        {
            if (periodoslist != null)
            {
                Console.WriteLine("se lanza selector de periodos");
                Android.App.AlertDialog.Builder select_periodo_dialog = new Android.App.AlertDialog.Builder(_activity);
                select_periodo_dialog.SetTitle(Resource.String.elige_periodo);
                var names = new string[periodoslist.Count];
                for (int i = 0; i < periodoslist.Count; i++)
                {
                    names[i] = periodoslist[i].Nombre;

                }

                var adapter = new ArrayAdapter(_activity, Android.Resource.Layout.SelectDialogSingleChoice, names);

                select_periodo_dialog.SetAdapter(adapter, (s, args) => {
                    var dialog = (Android.App.AlertDialog)s;
                    var lv = dialog.ListView;
                    if (args.Which >= 0 && args.Which < periodoslist.Count)
                    {
                        if (periodoslist[args.Which].Numero != periodoSeleccionado.Numero)
                        {
                            vs.PutInt(vs.CALIFICACIONES_PERIODO, periodoslist[args.Which].Numero);
                            periodoSeleccionado = periodoslist[args.Which];
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                updateData(true, "muestraSeleccionarHijo");
                            });

                        }
                    }

                });

                select_periodo_dialog.Show();
            }
        }

        /// <summary>
        /// The period menu is added only when a session exists with Tipo equal to 1. The login
        /// controller is fetched here if the view has not created it yet.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            if (loginDataLayer == null)
                loginDataLayer = LoginController.Instance;

            session = loginDataLayer.getSession();
            if (session != null && session.Tipo == 1)
            {
                inflater.Inflate(Resource.Menu.card_calificaciones, menu);
            }
        }

        /// <summary>
        /// Only the period item is handled here; every other item goes to the base fragment.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_select_periodo:
                    this.muestraSeleccionarPeriodo();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        /// <summary>
        /// Sets up the horizontal student carousel from the parallel lists, with initialSelect
        /// highlighted. The colours must already be set, since the adapter takes them at
        /// construction.
        /// </summary>
        private void initCarousel(int initialSelect)
        {
            AndroidX.RecyclerView.Widget.LinearLayoutManager layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(_thiscontext, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);

            carouselRecyclerView = _rootView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recycler_view_carousel);
            carouselRecyclerView.SetLayoutManager(layoutManager);

            lib_carousel_android.CarouselViewAdapter carouselViewAdapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);

            carouselRecyclerView.SetAdapter(carouselViewAdapter);
            carouselViewAdapter.CarouselItemClick += OnCarouselItemClick;
        }

        /// <summary>
        /// Switches the shown student. The position maps to alumnos through the parallel lists
        /// built in OnCreateView. When the new student's level publishes grades, the id is stored
        /// and the mode is reset to official. Then, on the UI thread, the selected student is
        /// re-read, the periods are rebuilt (keeping the stored period if this level has it, else
        /// using the summary), a local-only load is queued and the mode spinner is rebuilt.
        /// Otherwise the host activity's alert is shown and nothing changes.
        /// </summary>
        void OnCarouselItemClick(object sender, int position)
        {
            Alumno hijo = alumnos[position];
            if (calificacionesDataLayer.GetConfig(hijo.NivelNumero).Publicar == 1)
            {
                vs.PutInt(vs.ID_ALUMNO, hijo.Id);
                tipoCalificacion = "nota"; //por defecto nota oficial
                Activity.RunOnUiThread(() =>
                {
                    alumnoSeleccionado = calificacionesDataLayer.getAlumnoSeleccionado();
                    // setPeriodosData must run before mostrarCalificaciones is queued, because the
                    // load reads periodoSeleccionado.
                    setPeriodosData();
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        mostrarCalificaciones();
                    });
                    initSpinnerModoVisualizacion();
                });
            }
            else
            {
                ((ContainerActivity)_activity).ShowAlert();
            }
        }

        /// <summary>
        /// Returns the number of the first period of the level whose start and end dates, parsed
        /// with en-US culture, strictly surround the current time. Periods whose dates fail to
        /// parse are skipped. It returns -1 when no period matches, including when the list is
        /// empty. Example: a period from 1 March to 30 June matches on 15 April but not at the
        /// exact start instant, because both comparisons are strict.
        /// </summary>
        int getPeriodoActual(int nivel)
        {
            List<Periodo> periodos = new MenuController().getPeriodos(nivel);
            DateTime fecha_actual = DateTime.Now;
            foreach (Periodo p in periodos)
            {
                try
                {
                    DateTime fecha_inicio = DateTime.Parse(p.FechaInicio, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    DateTime fecha_termino = DateTime.Parse(p.FechaTermino, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    if (DateTime.Now.CompareTo(fecha_inicio) > 0 && fecha_termino.CompareTo(DateTime.Now) > 0)
                    {
                        return p.Numero;
                    }
                }
                catch (FormatException e)
                {
                    Console.WriteLine("Formato de la fecha no valido:" + e);
                }
            }
            return -1;

        }

        /// <summary>
        /// Swaps between the content and the loading animation. It does nothing while the fragment
        /// is paused, so a load that stopped early leaves the loader visible until OnResume loads
        /// again. Showing hides the content and the mode spinner's background and fades the
        /// carousel to alpha 0. Hiding restores the content and carousel and sets the spinner's
        /// visibility.
        /// </summary>
        void ShowLoading(Boolean show)
        {
            if (haveToCancelTasks)
            {
                return;
            }
            Android.Views.Animations.Animation fadeInAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);
            Android.Views.Animations.Animation fadeOutAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out);
            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(fadeOutAnimation);
                contenedor.Visibility = ViewStates.Gone;

                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                // The carousel is hidden with alpha instead of visibility, so its layout space is
                // kept while it loads.
                carouselRecyclerView.Alpha = 0;

                loadingIndicator.StartAnimation(fadeInAnimation);
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;

                fondoSlectorModoVisualizacion.Visibility = ViewStates.Gone;
            }
            else
            {

                contenedor.Visibility = ViewStates.Gone;
                contenedor.StartAnimation(fadeInAnimation);
                contenedor.Visibility = ViewStates.Visible;

                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                carouselRecyclerView.Alpha = 1;

                loadingIndicator.StartAnimation(fadeOutAnimation);
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;

                // The mode spinner is always hidden for the pelrefenfamilia packages. For other
                // packages it is shown only when there is more than one mode to pick from.
                fondoSlectorModoVisualizacion.Visibility = _thiscontext.PackageName.Equals("cl.fenbetor.pelrefenfamilia") || _thiscontext.PackageName.Equals("com.fenbetor.pelrefenfamilia.huawei") ? ViewStates.Gone : validShowSpinnerFilterVisualization() ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// Returns true when the config offers more than one way to view grades. The internal and
        /// official designation flags together count as one option, and each of the four mode flags
        /// adds one. Example: DesignacionPromedioOficial = 1 and Porcentaje = 1 gives 2, so the
        /// spinner is shown; NotaNum = 1 alone gives 1, so it is hidden. It reads
        /// configCalificaciones, so that field must be set first.
        /// </summary>
        private Boolean validShowSpinnerFilterVisualization()
        {
            int count = 0;
            if (configCalificaciones.DesignacionPromedioInterno == 1 || configCalificaciones.DesignacionPromedioOficial == 1)
            {
                count += 1;
            }
            if (configCalificaciones.OpcionesVisualizacionCalifNotaNum == 1)
            {
                count += 1;
            }
            if (configCalificaciones.OpcionesVisualizacionCalifPuntos == 1)
            {
                count += 1;
            }
            if (configCalificaciones.OpcionesVisualizacionCalifPorcentaje == 1)
            {
                count += 1;
            }
            if (configCalificaciones.OpcionesVisualizacionCalifSimbolos == 1)
            {
                count += 1;
            }

            return count > 1;
        }

        /// <summary>
        /// Picks the carousel, list-row, tab and loader colours, and the loading animation, from
        /// the app package name. The first and default cases use the same resources. Those two also
        /// switch to the colours from SetCustomColors when LookAndFeelController.showCustoColors is
        /// true; the two package names in the second case never do. It paints views, so it must run
        /// after they are found in OnCreateView.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principal));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.blanco_puro));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.blanco));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFondo));
                    _colorFondoItemCalificacion = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.fondoelementos));
                    fondoSlectorModoVisualizacion.SetBackgroundColor(_colorFondoItemCalificacion);
                    profesorEtiqueta.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.texto)));
                    promedioLayout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.celeste_bordes_redondos));
                    profesorText.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.texto)));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorAccent)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.RepeatCount = LottieDrawable.Infinite;

                    _colorPrincipal = Resources.GetColor(Resource.Color.colorAccent);
                    _colorFooter = Resources.GetColor(Resource.Color.footer);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.colorPrimary);
                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor(Resources.GetColor(Resource.Color.texto));
                    _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors(Resources.GetColor(Resource.Color.gris), Resources.GetColor(Resource.Color.texto));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutCalificaciones.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.fondo)));
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principal_text));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principal_content));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.blanco_carrusel));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.fondo));

                    _colorFondoItemCalificacion = Resources.GetColor(Resource.Color.superficie);
                    fondoSlectorModoVisualizacion.SetBackgroundColor(_colorFondoItemCalificacion);
                    profesorEtiqueta.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.texto_superficie)));
                    promedioLayout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.amarillo_bordes_redondos));
                    profesorText.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.texto_superficie)));
                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor(Resources.GetColor(Resource.Color.principal_outline));
                    _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors(Resources.GetColor(Resource.Color.gris), Resources.GetColor(Resource.Color.principal_outline));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.white)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.RepeatCount = LottieDrawable.Infinite;
                    break;
                default:
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.principal));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.blanco_puro));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.blanco));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFondo));

                    _colorFondoItemCalificacion = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.fondoelementos));
                    fondoSlectorModoVisualizacion.SetBackgroundColor(_colorFondoItemCalificacion);
                    profesorEtiqueta.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.texto)));
                    promedioLayout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.celeste_bordes_redondos));
                    profesorText.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.texto)));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorAccent)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.RepeatCount = LottieDrawable.Infinite;

                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor(Resources.GetColor(Resource.Color.texto));
                    _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors(Resources.GetColor(Resource.Color.gris), Resources.GetColor(Resource.Color.texto));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Overrides the colours with the generated look-and-feel. Its hex strings are parsed with
        /// Color.ParseColor, which throws on a malformed value. In night mode, the selected
        /// carousel text uses the blanco_puro resource instead of the selected colour. The row
        /// colour _colorFondoItemCalificacion is left as set by SetColores, and the loader switches
        /// to the custom animation.
        /// </summary>
        private void SetCustomColors()
        {
            var lookAndFell = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            var principal = Android.Graphics.Color.ParseColor(lookAndFell.PrincipalHexColor);
            var selected = Android.Graphics.Color.ParseColor(lookAndFell.SelectedHexColor);
            var dark = Android.Graphics.Color.ParseColor(lookAndFell.DarkHexColor);
            var principalContent = Android.Graphics.Color.ParseColor(lookAndFell.PrincipalHexColorContent);
            var darkContent = Android.Graphics.Color.ParseColor(lookAndFell.DarkHexColorContent);

            _colorSeleccionadoCarrusel = principalContent;
            _colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ? selected : new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.blanco_puro));
            _colorNoSeleccionadoCarrusel = darkContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFondo));

            _colorPrincipal = principal;
            _colorFooter = dark;
            _colorSeleccionado = selected;

            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            linearLayoutCalificaciones.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.fondo)));
            _tabLayoutPeriodos.SetSelectedTabIndicatorColor(principalContent);
            _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
            _tabLayoutPeriodos.SetTabTextColors(Resources.GetColor(Resource.Color.gris), principalContent);
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            loadingIndicator.RepeatCount = LottieDrawable.Infinite;
        }
    }
}
