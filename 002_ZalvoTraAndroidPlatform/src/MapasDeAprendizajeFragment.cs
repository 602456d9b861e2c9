/*
 * Shows learning maps for one student at a time, with a carousel to switch students, a dialog to
 * pick a subject and tabs or a horizontal list to pick a period. OnCreateView finds the views,
 * applies colors and builds the carousel. OnActivityCreated stores the host activity. OnResume
 * then queues recargaDatos, which fills the subject and period lists. Slow controller calls run on
 * the thread pool and post their view changes back with RunOnUiThread. Maps are loaded by
 * CargarMapas only once a subject is chosen, and shown as top-level groups with their children;
 * tapping a group opens a detail activity. The haveToCancelTasks flag, set on pause, stops work
 * that ends after the fragment leaves the screen from touching the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using lib_carousel_android;
using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Firebase.Analytics;
using Newtonsoft.Json;
using Orientation = AndroidX.RecyclerView.Widget.LinearLayoutManager;
using Color = Android.Graphics.Color;
using Activity = Android.App.Activity;
using Com.Airbnb.Lottie;
using Button = Android.Widget.Button;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    public class MapasDeAprendizajeFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Chosen subject id as text. It is empty until the dialog sets it and is reset to empty by
        /// every reload. The detail screen gets it through Convert.ToInt32.
        /// </summary>
        string _idAsignatura = string.Empty;
        /// <summary>
        /// Subjects for the current student, filled by recargaDatos; the dialog's clicked position
        /// indexes this list.
        /// </summary>
        List<AsignaturaMPA> asignaturas = new List<AsignaturaMPA>();
        /// <summary>
        /// Periods for the current student; tab positions and period list positions are both
        /// indexes into this list.
        /// </summary>
        List<PeriodoMPA> periodos = new List<PeriodoMPA>();
        /// <summary>
        /// Current period number as text. A reload sets it to the first period and tab or list taps
        /// replace it.
        /// </summary>
        string _idPeriodo = string.Empty;
        /// <summary>
        /// Index of the chosen subject in asignaturas, or -1 when none is chosen. A period change
        /// loads maps only when this is not -1, and every reload sets it back to -1.
        /// </summary>
        int matterSelected = -1;
        /// <summary>
        /// Parallel per-student lists in _alumnos order, handed to the carousel adapter: names
        /// here, then courses, photo URLs and a flag.
        /// </summary>
        List<string> mNames = new List<string>();
        List<string> mCourses = new List<string>();
        /// <summary>
        /// Photo URL for each student, or null when photos are not published for that student's
        /// level.
        /// </summary>
        List<string> mImageUrls = new List<string>();
        /// <summary>
        /// As filled in OnCreateView, every entry is 1.
        /// </summary>
        List<int> mPublic = new List<int>();
        /// <summary>
        /// Section key sent with the statistics record.
        /// </summary>
        const string SECCION = "mapas";

        private Activity _activity;
        private Context _thiscontext;
        private ConstraintLayout constraintLayoutMapasAprendizaje;
        private Button _buttonAsignaturas;
        private LottieAnimationView _loadingIndicator;
        private CustomSwipeRefresh _refresher;
        private LinearLayout _contenedor;
        private LinearLayout _linearLayoutLoadingIndicator;
        private RecyclerView _recyclerViewPeriodos;
        private TabLayout _tabLayoutPeriodos;
        private ExpandableListView _expandableListViewMapas;
        private TextView _textViewEmptyState;
        private ImageView _imageViewEmptyState;
        /// <summary>
        /// No-connection layout inserted as the first child of the root view; its Retry button only
        /// hides it again.
        /// </summary>
        private View _noInternetConnection;

        private MapasAprendizajeController _mapasAprendizajeController;
        private MenuController _menuDataLayer;
        private VariablesSesionController _vs;

        /// <summary>
        /// Keeps recargaDatos from running twice at once. It is set when a reload starts and
        /// cleared when the reload's UI update finishes or the reload is cancelled.
        /// </summary>
        private bool _cargandoDatos;
        private Alumno _alumnoSeleccionado;
        private List<Alumno> _alumnos;

        /// <summary>
        /// Carousel and theme colors, set by SetColores and possibly replaced by SetCustomColors;
        /// initCarousel reads them, so they must be set before it runs.
        /// </summary>
        private Color _colorSeleccionadoCarrusel;
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;
        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;

        private View _rootView;
        private RecyclerView _carouselRecyclerView;
        private FirebaseAnalytics _firebaseAnalytics;
        /// <summary>
        /// True between OnPause and the next OnResume. Background work checks it after its
        /// controller call and skips the UI update when it is set, and ShowLoading does nothing
        /// while it is set.
        /// </summary>
        bool haveToCancelTasks = false;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The context comes from the container, so this method expects a non-null container.
            _thiscontext = container.Context;
            Console.WriteLine("MapasDeAprendizajeFragment:::0");
            // attachToRoot is false because the fragment returns the view and the framework
            // attaches it.
            _rootView = inflater.Inflate(Resource.Layout.mapa_aprendizaje, container, false);
            Console.WriteLine("MapasDeAprendizajeFragment:::1");
            constraintLayoutMapasAprendizaje = _rootView.FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutMapasAprendizaje);
            _buttonAsignaturas = _rootView.FindViewById<Button>(Resource.Id.buttonAsignaturas);
            _recyclerViewPeriodos = _rootView.FindViewById<RecyclerView>(Resource.Id.recyclerViewPeriodos);
            _tabLayoutPeriodos = _rootView.FindViewById<TabLayout>(Resource.Id.tabLayoutPeriodos);
            _expandableListViewMapas = _rootView.FindViewById<ExpandableListView>(Resource.Id.expandableListViewMapas);
            _carouselRecyclerView = _rootView.FindViewById<RecyclerView>(Resource.Id.carouselRecyclerView);
            _loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
            _contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
            _linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            _textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.textViewEmptyState);
            _imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.imageViewEmptyState);
            Console.WriteLine("MapasDeAprendizajeFragment:::2");
            // SetColores touches the tab layout, loading views, button and root layout, so it must
            // run after all the lookups above.
            SetColores();
            Console.WriteLine("MapasDeAprendizajeFragment:::3");
            _mapasAprendizajeController = new MapasAprendizajeController();
            _vs = new VariablesSesionController();
            Console.WriteLine("MapasDeAprendizajeFragment:::4");
            // Adds a statistics entry for this section every time the view is created.
            new EstadisticasController().registrarEstadistica("sesiones_de_clase", SECCION);
            Console.WriteLine("MapasDeAprendizajeFragment:::5");

            // Inflated without a parent and added at index 0, so it comes before the layout's
            // other children.
            _noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection, null, false);
            ((ViewGroup)_rootView).AddView(_noInternetConnection, 0);
            Console.WriteLine("MapasDeAprendizajeFragment:::6");
            _noInternetConnection.FindViewById<Button>(Resource.Id.btnRetry).Click += delegate {
                _noInternetConnection.Visibility = ViewStates.Gone;
            };
            Console.WriteLine("MapasDeAprendizajeFragment:::7");
            _menuDataLayer = new MenuController();
            Console.WriteLine("MapasDeAprendizajeFragment:::8");
            _alumnos = _menuDataLayer.getAlumnos();
            Console.WriteLine("MapasDeAprendizajeFragment:::9");
            // The controller picks the selected student from the list; its Id decides which
            // carousel item starts highlighted.
            _alumnoSeleccionado = _mapasAprendizajeController.GetAlumnoSeleccionado(_alumnos);
            Console.WriteLine("MapasDeAprendizajeFragment:::10");
            int index = 0;
            Console.WriteLine("MapasDeAprendizajeFragment:::11");
            if (_alumnos != null)
            {
                Console.WriteLine("MapasDeAprendizajeFragment::: " + JsonConvert.SerializeObject(_alumnos));
                for (var i = 0; i < _alumnos.Count; i++)
                {
                    mNames.Add(_alumnos[i].Nombres);
                    mCourses.Add(_alumnos[i].Curso);
                    // The photo URL is kept only when the photo configuration for the student's
                    // level has Publicar equal to 1; otherwise null goes in.
                    mImageUrls.Add(_menuDataLayer.getConfigFotos(_alumnos[i].NivelNumero).Publicar == 1 ? _alumnos[i].Foto : null);
                    // With three students where the selected one is second, index ends as 1 and
                    // the carousel starts on item 1.
                    if (_alumnoSeleccionado.Id == _alumnos[i].Id)
                    {
                        index = i;
                    }
                    Console.WriteLine("MapasDeAprendizajeFragment:::11." + i.ToString());
                    mPublic.Add(1);
                }
                // The carousel is built only when a student list exists.
                initCarousel(index);
            }

            // The carousel stays transparent until a reload finishes and sets Alpha back to 1.
            _carouselRecyclerView.Alpha = 0;

            return _rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Clears the cancel flag so the work queued below may update the views.
            haveToCancelTasks = false;

            // The reload runs on a thread-pool thread because its controller calls can block.
            // forceSync is true on every resume.
            ThreadPool.QueueUserWorkItem(o =>
            {
                recargaDatos(forceSync: true, calledFrom: "OnResume");
            });

            // On each resume, enables analytics collection and logs a screen event plus the
            // current screen name.
            _firebaseAnalytics = FirebaseAnalytics.GetInstance(_thiscontext);
            _firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
            Bundle bundle = new Bundle();
            bundle.PutString("Imagen", "Modulo_Aprendizaje_Esperado");
            _firebaseAnalytics.LogEvent("Modulo_Aprendizaje_Esperado", bundle);
            _firebaseAnalytics.SetCurrentScreen(Activity, "Modulo_Aprendizaje_Esperado", null);
        }

        public override void OnPause()
        {
            // Set before base.OnPause so background work that finishes during or after the pause
            // sees it.
            haveToCancelTasks = true;
            base.OnPause();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Keeps the host activity. recargaDatos, CargarMapas and ShowLoading use it to post to
            // the UI thread and load animations, so it must be set before the first reload runs.
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);
        }

        /// <summary>
        /// Opens a dialog whose rows come from asignaturas. A tap stores the index, shows the
        /// subject's name on the button, records its id and then loads maps on the thread pool.
        /// </summary>
        private void OnMatterSelected(object sender, EventArgs e)
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(View.Context, Resource.Style.MyAlertDialogTheme);

            alert.SetTitle(Resources.GetString(Resource.String.selecciona_asignatura));

            AsignaturaMapasAdapter asignaturaSpinnerAdapter = new AsignaturaMapasAdapter(_thiscontext, asignaturas);

            EventHandler<DialogClickEventArgs> clickHandler = (s, o) =>
            {
                // Which is the tapped row, and it matches the asignaturas index because the
                // adapter is built from that same list.
                matterSelected = o.Which;
                _buttonAsignaturas.Text = asignaturas[matterSelected].NombreInterno;
                _idAsignatura = asignaturas[matterSelected].Id.ToString();
                ThreadPool.QueueUserWorkItem(c =>
                {
                    CargarMapas();
                });
            };
            alert.SetAdapter(asignaturaSpinnerAdapter, clickHandler);
            alert.Show();
        }

        /// <summary>
        /// Period list handler, where e is a position in periodos. The period is always recorded,
        /// but maps load only after a subject has been chosen.
        /// </summary>
        private void OnPeriodSelected(object sender, int e)
        {
            _idPeriodo = periodos[e].Numero.ToString();
            if (matterSelected == -1)
            {
                return;
            }

            ThreadPool.QueueUserWorkItem(o => CargarMapas());
        }

        /// <summary>
        /// Runs on a background thread. It shows the loading state, then asks the controller to
        /// fetch maps for the student, subject and period; the returned bool says whether any
        /// exist. The list is then built on the UI thread.
        /// </summary>
        private void CargarMapas()
        {
            System.Console.WriteLine("CargarMapas::_idAsignatura: " + _idAsignatura);
            System.Console.WriteLine("CargarMapas::_idPeriodo: " + _idPeriodo);
            _activity.RunOnUiThread(() => ShowLoading(true));

            bool hayMapas = _mapasAprendizajeController.GetMapasAprendizaje(_alumnoSeleccionado.Id.ToString(), _idAsignatura, _idPeriodo);

            // When paused during the fetch, it returns without updating the views, so the loading
            // state is left as it was.
            if(haveToCancelTasks)
            {
                return;
            }
            _activity.RunOnUiThread(() =>
            {
                if (hayMapas)
                {
                    System.Console.WriteLine("MostrarMapas");
                    Dictionary<string, List<MapaMPA>> lstDataChildren = new Dictionary<string, List<MapaMPA>>();
                    // Parent id 0 gives the top-level maps. Each map's own Id, passed as the
                    // parent, gives its children, stored under that Id as text; for example, map
                    // 12 gives key "12". Dictionary.Add throws if two top-level maps share an Id.
                    var l = _mapasAprendizajeController.GetMapas(_alumnoSeleccionado.Id.ToString(), 0);
                    System.Console.WriteLine("MostrarMapas: " + l.Count.ToString());
                    foreach (var mpa in l)
                    {
                        var lhijos = _mapasAprendizajeController.GetMapas(_alumnoSeleccionado.Id.ToString(), mpa.Id);
                        System.Console.WriteLine("MostrarMapasHijos: " + lhijos.Count.ToString());
                        lstDataChildren.Add(mpa.Id.ToString(), lhijos);
                    }
                    var adapter = new MapasAdapter(l, lstDataChildren, Resource.Layout.prima_mapas_aprendizaje_group, _activity);
                    _expandableListViewMapas.SetAdapter(adapter);
                    // Removing the handler before adding it keeps exactly one subscription however
                    // often maps reload.
                    _expandableListViewMapas.GroupClick -= OnMapasItemClick;
                    _expandableListViewMapas.GroupClick += OnMapasItemClick;
                    _expandableListViewMapas.Visibility = ViewStates.Visible;
                }
                else
                {
                    // With no maps, the list is hidden and the empty-state text and image are
                    // shown. ShowLoading(false) below leaves them visible.
                    _expandableListViewMapas.Visibility = ViewStates.Gone;
                    _textViewEmptyState.Visibility = ViewStates.Visible;
                    _imageViewEmptyState.Visibility = ViewStates.Visible;
                }
                ShowLoading(false);
            });
        }

        /// <summary>
        /// Re-reads the top-level maps with parent 0, in the same order the adapter shows, so
        /// GroupPosition picks the tapped map. It then opens the detail activity with the subject,
        /// period, map and student ids. Convert.ToInt32 needs numeric ids, which exist only after a
        /// subject and a period are set.
        /// </summary>
        private void OnMapasItemClick(object sender, ExpandableListView.GroupClickEventArgs e)
        {
            var datos = _mapasAprendizajeController.GetMapas(_alumnoSeleccionado.Id.ToString(), 0);
            var map = datos[e.GroupPosition];

            var intent = new Intent(_thiscontext, typeof(MapasDeAprendizajeDetalle));
            intent.PutExtra("ID_ASIGNATURA", Convert.ToInt32(_idAsignatura));
            intent.PutExtra("ID_PERIODO", Convert.ToInt32(_idPeriodo));
            intent.PutExtra("ID_MAPA", map.Id);
            intent.PutExtra("ID_ALUMNO", _alumnoSeleccionado.Id.ToString());
            StartActivity(intent);
        }

        //Metodo que se llama cada vez que el fragmento es llamado
        public void recargaDatos(bool forceSync, string calledFrom)
        {
            // A second call while a reload is running returns at once.
            if (_cargandoDatos)
            {
                return;
            }
            _cargandoDatos = true;
            _activity.RunOnUiThread(() => ShowLoading(true));
            // If the controller cannot reload the students, it asks the host to reload its main
            // menu and stops here. The cast requires the host to be a ContainerActivity.
            if (!_mapasAprendizajeController.reloadAlumnos(_alumnos))
            {
                System.Console.WriteLine("reloadAlumnos: false");
                ((ContainerActivity)_activity).ReloadMenuPrincipal();
                return;
            }
            _alumnoSeleccionado = _mapasAprendizajeController.GetAlumnoSeleccionado(_alumnos);
            // The subject choice is cleared because the subjects are reloaded for the selected
            // student.
            matterSelected = -1;
            // A true result is treated as an error and triggers the dialog below; forceSync is
            // passed through to the controller.
            bool error = _mapasAprendizajeController.UpdateMapsFilter(_alumnoSeleccionado.Id.ToString(), forceSync);

            // When paused, it clears the guard so the next resume can reload, then skips the UI
            // work.
            if (haveToCancelTasks)
            {
                _cargandoDatos = false;
                return;
            }

            _activity.RunOnUiThread(() =>
            {
                if (error)
                {
                    // The dialog cannot be cancelled by touching outside it, so only OK dismisses
                    // it.
                    var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
                    alert.SetCancelable(false);
                    alert.SetMessage(Resources.GetString(Resource.String.no_se_actualizaron_datos));
                    alert.SetPositiveButton(Resource.String.ok, (senderAlert, args) => { alert.Dispose(); });
                    alert.Show();
                }

                // Resets the button text and subject id and hides the map list until a new subject
                // is picked.
                _buttonAsignaturas.Text = _activity.Resources.GetString(Resource.String.selecciona_asignatura);
                _idAsignatura = string.Empty;
                _expandableListViewMapas.Visibility = ViewStates.Gone;
                // When the section is not published for this student, it hides the controls, shows
                // the empty state and asks the host to show its alert.
                if (!_mapasAprendizajeController.getpublicarSeccionAlumno())
                {
                    _buttonAsignaturas.Visibility = ViewStates.Gone;
                    _tabLayoutPeriodos.Visibility = ViewStates.Gone;
                    _expandableListViewMapas.Visibility = ViewStates.Gone;
                    _textViewEmptyState.Visibility = ViewStates.Visible;
                    _imageViewEmptyState.Visibility = ViewStates.Visible;
                    ((ContainerActivity)_activity).ShowAlert();
                }
                else
                {
                    asignaturas = _mapasAprendizajeController.GetAsignaturas(_alumnoSeleccionado.Id.ToString());
                    System.Console.WriteLine("asignaturas.Count: " + asignaturas.Count.ToString());
                    periodos = _mapasAprendizajeController.GetPeriodos(_alumnoSeleccionado.Id.ToString());

                    // The subject button and tabs appear only when both subjects and periods
                    // exist; otherwise they are hidden and the period views are cleared.
                    if (asignaturas.Count > 0 && periodos.Count > 0)
                    {
                        _buttonAsignaturas.Visibility = ViewStates.Visible;
                        _tabLayoutPeriodos.Visibility = ViewStates.Visible;
                        // Removing before adding keeps one click handler across repeated reloads.
                        _buttonAsignaturas.Click -= OnMatterSelected;
                        _buttonAsignaturas.Click += OnMatterSelected;
                        // Defaults to the first period; with periods numbered 3, 4 and 5 this
                        // gives "3". Count > 0 guarantees FirstOrDefault returns an item.
                        _idPeriodo = periodos.FirstOrDefault().Numero.ToString();
                        System.Console.WriteLine("periodos: " + JsonConvert.SerializeObject(periodos));

                        // Orientation is an alias for LinearLayoutManager, so this builds a
                        // horizontal, non-reversed linear layout manager.
                        var layoutManagerPeriodos = new Orientation(_thiscontext, Orientation.Horizontal, false);
                        _recyclerViewPeriodos.SetLayoutManager(layoutManagerPeriodos);
                        var adapterPeriodos = new PeriodosAdapter(periodos, Resource.Layout.periodos_list_item, _activity);
                        // Each reload builds a new adapter and attaches the handler to it.
                        adapterPeriodos.PeriodoItemClick += OnPeriodSelected;
                        _recyclerViewPeriodos.SetAdapter(adapterPeriodos);

                        // Tabs are rebuilt in periodos order, so a tab's Position is its index in
                        // periodos.
                        _tabLayoutPeriodos.RemoveAllTabs();
                        foreach (var periodo in periodos)
                        {
                            _tabLayoutPeriodos.AddTab(_tabLayoutPeriodos.NewTab().SetText(periodo.Nombre));
                        }
                        _tabLayoutPeriodos.TabMode = TabLayout.ModeScrollable;
                        _tabLayoutPeriodos.TabSelected -= _tabLayoutPeriodo_TabSelected;
                        _tabLayoutPeriodos.TabSelected += _tabLayoutPeriodo_TabSelected;
                    }
                    else
                    {
                        _buttonAsignaturas.Visibility = ViewStates.Gone;
                        _tabLayoutPeriodos.Visibility = ViewStates.Gone;
                        _tabLayoutPeriodos.RemoveAllTabs();
                        _recyclerViewPeriodos.SetAdapter(null);
                    }
                }
                // Runs on the UI thread after the views are updated. It frees the guard for the
                // next reload and makes the carousel visible again.
                _cargandoDatos = false;
                _carouselRecyclerView.Alpha = 1;
                ShowLoading(false);
            });
        }

        /// <summary>
        /// Same rule as OnPeriodSelected: the tab position sets the period, and maps load only if a
        /// subject is chosen.
        /// </summary>
        private void _tabLayoutPeriodo_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            _idPeriodo = periodos[e.Tab.Position].Numero.ToString();
            if (matterSelected == -1)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(o => CargarMapas());
        }

        /// <summary>
        /// Builds the student carousel from the parallel lists. initialSelect is the index
        /// highlighted first, and the colors come from the fields set by SetColores.
        /// </summary>
        private void initCarousel(int initialSelect)
        {
            var layoutManager = new LinearLayoutManager(_thiscontext, Orientation.Horizontal, false);
            _carouselRecyclerView = _rootView.FindViewById<RecyclerView>(Resource.Id.carouselRecyclerView);
            _carouselRecyclerView.SetLayoutManager(layoutManager);
            var thisCarouselViewAdapter = new CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            // A carousel tap reports the item position, which is the index in _alumnos.
            thisCarouselViewAdapter.CarouselItemClick += OnCarouselItemClick;
            _carouselRecyclerView.SetAdapter(thisCarouselViewAdapter);
        }

        /// <summary>
        /// position indexes _alumnos because the carousel lists were built in that order. It stores
        /// the student id under two session keys and queues a forced reload, which resolves the
        /// selected student again through the controller.
        /// </summary>
        private void OnCarouselItemClick(object sender, int position)
        {

            var selectedAlumno = _alumnos[position];
            System.Console.WriteLine("OnCarouselItemClick: " + position.ToString());
            System.Console.WriteLine("OnCarouselItemClick: " + selectedAlumno.Nombres);
            System.Console.WriteLine("OnCarouselItemClick: " + selectedAlumno.Id.ToString());
            System.Console.WriteLine("OnCarouselItemClick: " + _vs.GetInt(_vs.ID_ALUMNO, -1).ToString());
            _vs.PutInt(_vs.ID_ALUMNO, selectedAlumno.Id);
            _vs.PutInt(_vs.AGENDA_ID_ALUMNO, selectedAlumno.Id);
            ThreadPool.QueueUserWorkItem(o =>
            {
                recargaDatos(forceSync: true, calledFrom: "OnCarouselItemClick");
            });
        }

        /// <summary>
        /// Swaps the content and the loading indicator with fade animations. Each view is given its
        /// starting visibility, its animation is started and then its final visibility is set.
        /// Showing fades the content out to Gone, fades the indicator in, makes the carousel
        /// transparent and hides the empty state. Hiding does the reverse but leaves the empty
        /// state as the caller set it.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (haveToCancelTasks)
            {
                return;
            }
            Android.Views.Animations.Animation animationFadeIn = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fadeIn);
            Android.Views.Animations.Animation animationFadeOut = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fadeOut);
            if (show)
            {
                _contenedor.Visibility = ViewStates.Visible;
                _contenedor.StartAnimation(animationFadeOut);
                _contenedor.Visibility = ViewStates.Gone;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                _linearLayoutLoadingIndicator.StartAnimation(animationFadeIn);
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                _carouselRecyclerView.Alpha = 0;
                _textViewEmptyState.Visibility = ViewStates.Gone;
                _imageViewEmptyState.Visibility = ViewStates.Gone;
            }
            else
            {
                _contenedor.Visibility = ViewStates.Gone;
                _contenedor.StartAnimation(animationFadeIn);
                _contenedor.Visibility = ViewStates.Visible;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                _linearLayoutLoadingIndicator.StartAnimation(animationFadeOut);
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                _carouselRecyclerView.Alpha = 1;
            }
        } // ShowLoading()
        /// <summary>
        /// Chooses colors, tab styling and the loading animation by the app's package name. Two
        /// package names share the second branch. The first branch and the default set the same
        /// base values, and only those two call SetCustomColors, when
        /// LookAndFeelController.showCustoColors() returns true.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.schoolnet_border);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.schoolnet_on_light);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.schoolnet_light_border);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.schoolnet_surface_container_lowest);
                    _colorPrincipal = Resources.GetColor(Resource.Color.schoolnet_primary);
                    _colorFooter = Resources.GetColor(Resource.Color.schoolnet_primary_dark);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.schoolnet_on_surface);
                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.schoolnet_tab_selected));
                    _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.schoolnet_on_surface_variant), (int)Resources.GetColor(Resource.Color.schoolnet_tab_selected));
                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.schoolnet_primary)));
                    _loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    // In Lottie, a repeat count of -1 makes the loading animation loop without
                    // end.
                    _loadingIndicator.RepeatCount = -1;
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    // Only this branch replaces the subject button's background drawable. It also
                    // sets the root background, which the other branches change only through
                    // SetCustomColors.
                    constraintLayoutMapasAprendizaje.SetBackgroundColor(Resources.GetColor(Resource.Color.prima_surface_background_screen));
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.effm_border);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.effm_on_light);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.prima_light_tertiary_container);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.prima_surface_background_screen);
                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.effm_tab_selected));
                    _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.schoolnet_on_surface_variant), (int)Resources.GetColor(Resource.Color.effm_tab_selected));
                    _buttonAsignaturas.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.prima_boton_asignaturas_mapa_aprendizaje));
                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.effm_tertiary_container)));
                    _loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    _loadingIndicator.RepeatCount = -1;
                    break;
                default:
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.schoolnet_border);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.schoolnet_on_light);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.schoolnet_light_border);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.schoolnet_surface_container_lowest);
                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.schoolnet_tab_selected));
                    _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.schoolnet_on_surface_variant), (int)Resources.GetColor(Resource.Color.schoolnet_tab_selected));
                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.schoolnet_primary)));
                    _loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    _loadingIndicator.RepeatCount = -1;
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds colors from the generated look-and-feel hex strings. Color.ParseColor throws on a
        /// string it cannot parse. These colors replace the carousel, principal, footer and
        /// selected colors already set, and restyle the loading background, root, tabs and
        /// animation.
        /// </summary>
        private void SetCustomColors()
        {
            var lAndFColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            var cPrincipal = Color.ParseColor(lAndFColors.PrincipalHexColor);
            var cSelected = Color.ParseColor(lAndFColors.SelectedHexColor);
            var cFooter = Color.ParseColor(lAndFColors.DarkHexColor);
            var cColorContentLight = Color.ParseColor(lAndFColors.PrincipalHexColorContent);
            var cColorContentDark = Color.ParseColor(lAndFColors.DarkHexColorContent);

            _colorSeleccionadoCarrusel = cColorContentLight;
            // In light mode the selected carousel text uses the selected color; in night or
            // undefined mode it falls back to a fixed resource color, so the text stays readable
            // on the dark background.
            _colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ? cSelected : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.schoolnet_on_light));
            _colorNoSeleccionadoCarrusel = cColorContentDark;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.schoolnet_surface_container_lowest));
            _colorPrincipal = cPrincipal;
            _colorFooter = cFooter;
            _colorSeleccionado = cSelected;

            _linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            constraintLayoutMapasAprendizaje.SetBackgroundColor(Resources.GetColor(Resource.Color.prima_surface_background_screen));
            // The tab indicator and the selected tab text both use the light content color, and
            // unselected tab text keeps a fixed resource color.
            _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)cColorContentLight);
            _tabLayoutPeriodos.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
            _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.schoolnet_on_surface_variant), (int)cColorContentLight);
            _loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            _loadingIndicator.RepeatCount = -1;
        }

    }
}
