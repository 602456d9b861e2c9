/*
 * Shows a student's school activities as an expandable list of tasks and their deliverables. A
 * carousel switches between the guardian's students, and a horizontal state selector, a text
 * search and a filter dialog for year, state and subjects narrow the list. On resume,
 * pull-to-refresh or a carousel tap, recargaDatos loads base data off the UI thread through
 * ActividadesEscolaresController, then calls getKidActivitiesDataAndRefreshUI, which queries one
 * page of activities with the current filters and redraws the selector, list and head-teacher
 * line. Filter dialogs edit the fields ending in TempDialog, which only the accept button commits,
 * and scrolling to the end requests the next page by advancing the offset.
 */
#nullable disable

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.CardView.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Com.Airbnb.Lottie;
using lib_carousel_android;
using Newtonsoft.Json;
using ZalvoTra.AL;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using AndroidX.AppCompat.App;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using Android.Graphics;
using Android.Graphics.Drawables;

using Console = System.Console;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.App;
using Android.Widget;
using Android.Text;
using static AndroidX.AppCompat.App.AlertDialog;
using Java.Lang;
using Android.Views.InputMethods;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Acts as its own listener for the filter icon, the search box, the filter spinners, the
    /// subject multi-choice list, the expandable list's scrolling and the dialog buttons. Each
    /// callback below dispatches on the view or dialog it receives, so one instance serves both
    /// filter dialogs at the same time.
    /// </summary>
    public class ActividadesEscolaresFragment : AndroidX.Fragment.App.Fragment, View.IOnClickListener, IDialogInterfaceOnMultiChoiceClickListener, IDialogInterfaceOnClickListener, AdapterView.IOnItemClickListener, AdapterView.IOnItemSelectedListener, AbsListView.IOnScrollListener, ExpandableListView.IOnChildClickListener, ITextWatcher, TextView.IOnEditorActionListener
    {

        private const string SECCION = "actividad_escolar";

        /// <summary>
        /// Content area that ShowLoading fades out while loading and fades back in afterwards.
        /// </summary>
        private LinearLayout _contenedor;
        /// <summary>
        /// Gate for OnScroll pagination. It is set true after each successful fetch and false once
        /// the end of the list is reached, so one scroll to the end triggers at most one page
        /// request.
        /// </summary>
        private bool _isBottom = true;
        /// <summary>
        /// Page size sent to the controller; OnScroll advances _offset by this amount, giving
        /// offsets 0, 30, 60 and so on.
        /// </summary>
        private int _limit = 30;

        private AppCompatActivity _activity;
        private Context _thiscontext;

        private RecyclerView _recyclerViewActividades;
        private ExpandableListView _expandableListView;

        private ImageView _abrirFiltros_Actividades;
        private TextView _textView_profesorJefe;

        /// <summary>
        /// Parallel lists fed to the carousel adapter: index i in each one describes _alumnos[i],
        /// so they are filled together and in the same order.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        /// <summary>
        /// One entry per student, set to 1 for every student in OnCreateView.
        /// </summary>
        private List<int> mPublic = new List<int>();

        private LinearLayout _linearLayoutLoadingIndicator;
        private LinearLayout _linearLayoutCarouselContainer;
        private LottieAnimationView _loadingIndicator;
        private LinearLayout _linearLayout_emptyState;

        /// <summary>
        /// Student whose activities are shown. Its cloud UUID is the key for every controller
        /// request and is written to the session variables whenever it changes.
        /// </summary>
        private Alumno _alumnoSeleccionado;
        private List<Alumno> _alumnos;

        /// <summary>
        /// Group rows of the list. Each group's UuidTarea is the key into
        /// _actividadesEscolaresChild, whose value holds that group's rows in child order; this is
        /// how a child click is resolved to an item.
        /// </summary>
        private List<ZalvoTra.ActividadesEscolares> _actividadesEscolaresHeader;
        private Dictionary<string, List<ZalvoTra.ActividadesEscolares>> _actividadesEscolaresChild;

        private Color _colorSeleccionadoCarrusel;
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;
        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;

        private EditText _editText_buscar;
        private ActividadesEscolaresAdapter _adapter;
        private TextView textView_asignatura;
        private Button button_ae_cancelar;
        private Button button_ae_aceptar;
        private ConstraintLayout _linearLayout_actividadesEscolares;
        /// <summary>
        /// Year used in requests. It is set from the current year in recargaDatos and replaced by
        /// _fechaTempDialog when the filters are accepted.
        /// </summary>
        private string _fecha = string.Empty;
        private string _fechaTempDialog = string.Empty;
        /// <summary>
        /// selectAll is cleared briefly while OnItemClick unchecks the select-all row itself, so
        /// that click does not cascade to the other rows; selectAllAux records whether every
        /// subject row is checked.
        /// </summary>
        private bool selectAll = true;
        private bool selectAllAux = true;
        /// <summary>
        /// Name of the first checked subject, used for the summary label, for example "Name (+2)".
        /// </summary>
        private string nombreAsignatura = string.Empty;
        private string nombreAsignaturaTempDialog = string.Empty;


        private ActividadesEscolaresController _actividadesEscolaresController;

        private MenuController _menuDataLayer;
        private VariablesSesionController _vs;
        private ActEscolarController _actEscolarController;
        /// <summary>
        /// Reset to 0 when the filter dialog opens; OnItemSelected ignores callbacks while it is 0
        /// or 1.
        /// </summary>
        private int _spinnerSelectionCount;
        /// <summary>
        /// Keeps recargaDatos from running twice at once. It is set at the start and cleared when a
        /// step fails or after the UI update.
        /// </summary>
        private bool _cargandoDatos;

        /// <summary>
        /// Index chosen in the horizontal selector. A value of 0 makes OnScroll compare against the
        /// in-course total; any other value compares against the finished total.
        /// </summary>
        private int _estadoActividad = 0;
        private int _offset = 0;

        /// <summary>
        /// Committed subject filter: the UUIDs of the checked rows, plus the checked state of each
        /// row in the order of the controller's subject list.
        /// </summary>
        private List<string> _listFiltroAsignatura;
        private List<bool> _listFiltroAsignaturaBool;

        /// <summary>
        /// Committed state filter id, or null for no state filter; recargaDatos resets it to null.
        /// </summary>
        private string _filtroEstado;

        /// <summary>
        /// Working copies edited while the filter dialogs are open. Only the accept button in
        /// OnClick copies them into the committed fields, so cancelling leaves the active filters
        /// as they were.
        /// </summary>
        private string _filtroEstadoTempDialog;
        private List<string> _listFiltroAsignaturaTempDialog;
        private List<bool> _listFiltroAsignaturaBoolTempDialog;
        /// <summary>
        /// Subject dialog last applied with its positive button. MostrarFiltros sets it to null, so
        /// the accept button re-reads subject checks only if the subject dialog was applied after
        /// the filter dialog opened.
        /// </summary>
        private IDialogInterface dialogChecksAsignaturasReferenceTemp;

        private AndroidX.AppCompat.App.AlertDialog dialogAsignaturas;
        private AndroidX.AppCompat.App.AlertDialog dialogFiltros;

        private string screenName = "Modulo_Actividades_Escolares";

        /// <summary>
        /// ListView of the subject multi-choice dialog, kept so OnItemClick can read and toggle its
        /// check states.
        /// </summary>
        ListView listView;

        private View _rootView;

        //Custom carousel
        private RecyclerView _carouselRecyclerView;

        /// <summary>
        /// Pull-to-refresh wrapper whose Refresh event goes to refreshHandle.
        /// </summary>
        private SwipeRefreshLayout sr_ae;

        public override void OnResume()
        {
            base.OnResume();
            // Reports this screen under screenName each time the fragment resumes.
            UtilesFirebase analytics = new UtilesFirebase();
            analytics.trackFirebaseAnalytics(_thiscontext, this.Activity, screenName);
            // Runs the full reload on a pool thread. recargaDatos posts its UI work back with
            // RunOnUiThread and drops the call if a reload is already running.
            ThreadPool.QueueUserWorkItem(o => this.recargaDatos(true));
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Creates the controllers before OnCreateView, which uses _vs and _actEscolarController;
        /// the activities controller receives the package name.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _actEscolarController = new ActEscolarController();
            _actividadesEscolaresController = new ActividadesEscolaresController(this.Context.PackageName);

            _activity = (AppCompatActivity)this.Activity;

            _listFiltroAsignatura = new List<string>();

            _vs = new VariablesSesionController();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Context that every adapter, intent and color lookup in this class uses.
            _thiscontext = container.Context;
            _rootView = inflater.Inflate(Resource.Layout.fragment_actividades_escolares, container, false);

            _linearLayout_actividadesEscolares = (ConstraintLayout)_rootView.FindViewById<ConstraintLayout>(Resource.Id.linearLayout_actividadesEscolares);
            _recyclerViewActividades = (RecyclerView)_rootView.FindViewById<RecyclerView>(Resource.Id.recyclerViewActividades);
            _expandableListView = (ExpandableListView)_rootView.FindViewById<ExpandableListView>(Resource.Id.expandableListView);

            _abrirFiltros_Actividades = (ImageView)_rootView.FindViewById<ImageView>(Resource.Id.abrirFiltros_Actividades);

            _textView_profesorJefe = (TextView)_rootView.FindViewById<TextView>(Resource.Id.textView_profesorJefe);
            _editText_buscar = (EditText)_rootView.FindViewById<EditText>(Resource.Id.editText_buscar);

            _contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);

            //Loading indicator
            _loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            _linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            _linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCarouselContainer);

            _linearLayout_emptyState = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout_emptyState);

            sr_ae = _rootView.FindViewById<SwipeRefreshLayout>(Resource.Id.sr_ae);
            // Pull-to-refresh only stops its own spinner and queues a reload; the Lottie loader
            // shows the progress instead.
            sr_ae.Refresh += refreshHandle;

            //funciones
            _menuDataLayer = new MenuController();

            // Obtenemos lods alumnos asociados al apoderado actual.
            _alumnos = _menuDataLayer.getAlumnos();

            // Obtenemos el alumno seleccionado.
            _alumnoSeleccionado = _actEscolarController.GetAlumnoSeleccionado(_alumnos);
            // Stores the selected student's UUID in the session variables under the activities
            // key; OnCarouselItemClick keeps this value in step.
            _vs.PutString(_vs.AE_UUID_ALUMNO, _alumnoSeleccionado.IDCloudUUIDAlumno);


            // Carousel position of _alumnoSeleccionado, found by Id in the loop below; it stays 0
            // if no Id matches. SetColores runs next: it must come after the views are found
            // because it colors the loading layout, and before initCarousel because the carousel
            // adapter takes its colors.
            int indiceSeleccionado = 0;
            // Seteamos las variables de colores.
            SetColores();

            // Incializamos los datos del carrusel.
            if (_alumnos != null)
            {
                Console.WriteLine("ActividadesEscolaresFragment::: " + JsonConvert.SerializeObject(_alumnos));

                // Builds the parallel carousel lists in the same order as _alumnos.
                for (int i = 0; i < _alumnos.Count; i++)
                {
                    mNames.Add(_alumnos[i].Nombres);
                    mCourses.Add(_alumnos[i].Curso);
                    mImageUrls.Add(_alumnos[i].Foto);

                    // Guardamos el index del alumno selecionado.
                    if (_alumnoSeleccionado.Id == _alumnos[i].Id)
                    {
                        indiceSeleccionado = i;
                    }

                    mPublic.Add(1);
                }

                // Inicializamos el carrousel.
                initCarousel(indiceSeleccionado);
            }

            // Keeps the carousel transparent until recargaDatos finishes and sets it back to 1;
            // ShowLoading also toggles it.
            _carouselRecyclerView.Alpha = 0;

            // Botón de filtros.
            _abrirFiltros_Actividades.SetOnClickListener(this);
            // Search runs from the keyboard action, which OnEditorAction handles.
            _editText_buscar.SetOnEditorActionListener(this);
            return _rootView;
        }

        private void refreshHandle(object sender, EventArgs e)
        {
            // Stops the pull-to-refresh spinner at once and queues the same reload that OnResume
            // starts.
            sr_ae.Refreshing = false;
            ThreadPool.QueueUserWorkItem(o => this.recargaDatos(true));
        }

        /** Incializamos y llamamos a los métodos para mostrar las actividades. **/
        private void MostrarActividades()
        {
            // Obtenemos la lista de actividades escolares.
            _actividadesEscolaresHeader = _actividadesEscolaresController.obtenerActividadesTuple().Item1;
            // The header list and child dictionary are taken from the controller's tuple and kept,
            // so _expandableListView_ChildClick can map positions back to items.
            _actividadesEscolaresChild = _actividadesEscolaresController.obtenerActividadesTuple().Item2;

            // The adapter is created once and afterwards only refreshed through UpdateData; it is
            // rebuilt if the list has no adapter.
            if (_adapter == null || _expandableListView.ExpandableListAdapter == null)
            {
                _adapter = new ActividadesEscolaresAdapter(_actividadesEscolaresController.obtenerActividadesTuple(), this.Activity);

                _expandableListView.SetAdapter(_adapter);
            }
            _expandableListView.SetOnScrollListener(this);
            // Removing the handler before adding it keeps a single ChildClick subscription however
            // often this method runs, so one tap opens one detail screen.
            _expandableListView.ChildClick -= _expandableListView_ChildClick;
            _expandableListView.ChildClick += _expandableListView_ChildClick;
            _adapter.UpdateData(_actividadesEscolaresController.obtenerActividadesTuple());
            // Expands every group, so all deliverables show without tapping the headers.
            for (int i = 0; i < _adapter.GroupCount; i++)
                _expandableListView.ExpandGroup(i);

            // The empty state depends only on the number of groups.
            if (_actividadesEscolaresController.obtenerActividadesTuple().Item1.Count == 0)
            {
                _linearLayout_emptyState.Visibility = ViewStates.Visible;
            }
            else
            {
                _linearLayout_emptyState.Visibility = ViewStates.Gone;
            }
        }

        private void _expandableListView_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Resolves the tapped child: the group position picks the header, its UuidTarea picks
            // the child list, and the child position picks the item. For example, group 1, child 0
            // reads the first deliverable of the second task. Opens the detail screen with that
            // deliverable's UUID as the UUID_ENTREGABLE extra.
            Console.WriteLine("_expandableListView_ChildClick:1: " + e.GroupPosition.ToString());
            Console.WriteLine("_expandableListView_ChildClick:2: " + e.ChildPosition.ToString());
            ZalvoTra.ActividadesEscolares childItem = _actividadesEscolaresChild[_actividadesEscolaresHeader[e.GroupPosition].UuidTarea][e.ChildPosition];
            Console.WriteLine("_expandableListView_ChildClick:4: " + childItem.UuidEntregable);
            Intent intent = new Intent(this._thiscontext, typeof(ActividadesEscolaresDetalleActivity));
            intent.PutExtra("UUID_ENTREGABLE", childItem.UuidEntregable);
            this.StartActivity(intent);
        }

        private void ChildItemClick(object sender, ZalvoTra.ActividadesEscolares e)
        {
            // Opens the detail screen for the given activity, passing its deliverable UUID under
            // the same extra key.
            Console.WriteLine("ChildItemClick:2 : " + JsonConvert.SerializeObject(e));
            Intent intent = new Intent(this._thiscontext, typeof(ActividadesEscolaresDetalleActivity));
            intent.PutExtra("UUID_ENTREGABLE", e.UuidEntregable);
            this.StartActivity(intent);
        }


        public bool OnChildClick(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
        {
            // Only logs the positions and returns false, so the click is not reported as handled.
            System.Console.WriteLine("OnChildClick:1: " + groupPosition.ToString());
            System.Console.WriteLine("OnChildClick:2: " + childPosition.ToString());
            return false;
        }

        private void MostrarProfesorJefe()
        {
            // Shows the localized head-teacher label followed by the name the controller loaded
            // during recargaDatos.
            _textView_profesorJefe.Text = GetString(Resource.String.ae_profesor_jefe) + " " + _actividadesEscolaresController.obtenerProfesor().NombreProfesor;
        }


        private void OnClickListener(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            // Opens the detail screen without any extra.
            System.Console.WriteLine("OnClickListener");
            Intent intent = new Intent(_thiscontext, typeof(ActividadesEscolaresDetalleActivity));
            this.StartActivity(intent);
        }


        /**
       ******************************************************
       *  Métodos para inicializar el selector de actividades
       * ****************************************************
       **/

        /** Inicializamos e mostramos las opciones en el selector de periodos. **/
        private void MostrarSelectorActividades(List<string> selector)
        {
            System.Console.WriteLine("MostrarSelectorActividades: " + JsonConvert.SerializeObject(_alumnoSeleccionado.Id));
            System.Console.WriteLine("MostrarPeriodos: " + JsonConvert.SerializeObject(selector));
            // Rebuilds the horizontal selector with a new adapter on each call. _estadoActividad
            // is passed so the current choice is marked, and taps go to OnPeriodosItemClick.
            LinearLayoutManager layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            _recyclerViewActividades.SetLayoutManager(layoutManager);
            PeriodosAdapter adapter = new PeriodosAdapter(selector, Resource.Layout.selector_periodos_fragment_periodo, _thiscontext, _estadoActividad);
            adapter.PeriodoItemClick += OnPeriodosItemClick;
            _recyclerViewActividades.SetAdapter(adapter);
        }


        /** Método que inicializa el estado de carga y actualiza las actividades. **/
        public async void recargaDatos(bool forceSync)
        {
            string functionName = "ActividadesEscolaresFragment.recargaDatos::";
            // Guards against overlapping reloads from OnResume, pull-to-refresh and carousel taps;
            // a call made while one is running is dropped, not queued.
            if (_cargandoDatos)
            {
                return;
            }
            _cargandoDatos = true;
            // A reload always restarts paging from the first page, before any step can fail.
            _offset = 0;
            ShowLoading(true);
            Console.WriteLine(functionName + "inicia...");
            Console.WriteLine("GetAlumnoSeleccionado: " + _alumnoSeleccionado.Id.ToString());

            _actividadesEscolaresController.EliminarTodo();

            // The steps run in order and each one feeds the next: the initial load gives the year
            // list, the year feeds the subject filters, and then the head teacher is loaded. The
            // first failure hides the loader, clears _cargandoDatos and stops.
            if (!await _actividadesEscolaresController.ObtenerCargaInicial())
            {
                Console.WriteLine(functionName + "error ObtenerCargaInicial");
                ShowLoading(false);
                _cargandoDatos = false;
                return;
            }

            // The year is read from the year list at the index the controller reports as current,
            // and its Anio value is converted to text.
            _fecha = _actividadesEscolaresController.ObtenerListaAnios()[_actividadesEscolaresController.ObtenerAnioVigente()].Anio.ToString();

            if (!await _actividadesEscolaresController.ObtenerFiltrosAsignatura(_alumnoSeleccionado.IDCloudUUIDAlumno, _fecha))
            {
                Console.WriteLine(functionName + "error ObtenerFiltrosAsignatura");
                ShowLoading(false);
                _cargandoDatos = false;
                return;
            }

            if (!await _actividadesEscolaresController.ObtenerProfesorJefe(_alumnoSeleccionado.IDCloudUUIDAlumno))
            {
                Console.WriteLine(functionName + "error ObtenerProfesorJefe");
                ShowLoading(false);
                _cargandoDatos = false;
                return;
            }

            // Each reload drops the state filter, so the first query after a reload has no state
            // filter.
            _filtroEstado = null;

            // UI work is posted to the main thread because this method runs from the thread pool.
            // Activities are queried only when reloadAlumnos returns true, and the carousel
            // becomes visible again either way.
            try
            {
                ((Activity)_activity).RunOnUiThread(() =>
                {
                    if (_actividadesEscolaresController.reloadAlumnos(_alumnos))
                    {
                        getKidActivitiesDataAndRefreshUI(false, false);
                    }
                    _cargandoDatos = false;
                    _carouselRecyclerView.Alpha = 1;
                    Console.WriteLine(functionName + "finaliza ok");
                });
            }
            catch (System.Exception e)
            {
                // Only errors raised while posting the work land here; an exception inside the
                // posted lambda happens later on the UI thread.
                Console.WriteLine(functionName + "exception: " + e.Message);
            }
        }

        /** Método que se llama al hacer click en uno de los periodos, se actualiza el estado de las actividades mostradas (finalizadas o en curso). **/
        private void OnPeriodosItemClick(object sender, int e)
        {
            // Switching selector entries restarts paging at offset 0 and queries again. cambio is
            // false, so the selector is rebuilt with the new choice marked.
            _estadoActividad = e;
            _offset = 0;
            ShowLoading(true);
            getKidActivitiesDataAndRefreshUI(false, false);
        }

        /** Incializamos el carrusel de alumnos y dejamos seleccionada la posición indicada. **/
        private void initCarousel(int initialSelect)
        {
            Console.WriteLine("initCarousel: init carousel");
            // Horizontal carousel over the parallel name, photo, course and flag lists.
            // initialSelect marks the current student, and the colors come from SetColores, which
            // has to run first.
            LinearLayoutManager layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            _carouselRecyclerView = (RecyclerView)_rootView.FindViewById(Resource.Id.carroucel);
            _carouselRecyclerView.SetLayoutManager(layoutManager);
            CarouselViewAdapter adapter = new CarouselViewAdapter(_thiscontext, this.mNames, this.mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            adapter.CarouselItemClick += OnCarouselItemClick;
            _carouselRecyclerView.SetAdapter(adapter);
        }

        /** Metódo que se llama al seleccionar un perfil o nombre del carrusel. **/
        private void OnCarouselItemClick(object sender, int position)
        {
            // position indexes _alumnos directly; this holds because the carousel lists were built
            // from _alumnos in the same order.
            Alumno alumnoSel = _alumnos[position];
            Console.WriteLine("OnCarouselItemClick: " + position.ToString());
            Console.WriteLine("OnCarouselItemClick: " + alumnoSel.Nombres);
            Console.WriteLine("OnCarouselItemClick: " + alumnoSel.Id.ToString());

            _alumnoSeleccionado = alumnoSel;
            _vs.PutString(_vs.AE_UUID_ALUMNO, alumnoSel.IDCloudUUIDAlumno);

            // Reloads with the new student off the UI thread.
            ThreadPool.QueueUserWorkItem(o => this.recargaDatos(false));
        }

        // Loaders.

        /** Muestra el estado de carga de las actividades con el spinner de Lottie. **/
        private void ShowLoading(bool show)
        {
            try
            {
                ((Activity)this.Activity).RunOnUiThread(() =>
                {
                    Animation fadeIn = AnimationUtils.LoadAnimation(_activity, Resource.Animation.pelrefen_fade_in);
                    Animation fadeOut = AnimationUtils.LoadAnimation(_activity, Resource.Animation.pelrefen_fade_out);

                    if (show)
                    {
                        _contenedor.Visibility = ViewStates.Visible;
                        _contenedor.StartAnimation(fadeOut);
                        _contenedor.Visibility = ViewStates.Gone;


                        _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                        _carouselRecyclerView.Alpha = 0;

                        _loadingIndicator.Visibility = ViewStates.Gone;
                        _loadingIndicator.StartAnimation(fadeIn);
                        _loadingIndicator.Visibility = ViewStates.Visible;

                        _linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                        _contenedor.Visibility = ViewStates.Visible;
                        // Invisible, unlike Gone, keeps the selector's space in the layout while
                        // it is hidden.
                        _recyclerViewActividades.Visibility = ViewStates.Invisible;

                    }
                    else
                    {

                        _contenedor.Visibility = ViewStates.Gone;
                        _contenedor.StartAnimation(fadeIn);
                        _contenedor.Visibility = ViewStates.Visible;

                        _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                        _carouselRecyclerView.Alpha = 1;

                        _loadingIndicator.Visibility = ViewStates.Visible;
                        _loadingIndicator.StartAnimation(fadeOut);
                        _loadingIndicator.Visibility = ViewStates.Gone;

                        _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                        _recyclerViewActividades.Visibility = ViewStates.Visible;

                    }
                });
            }
            catch (System.Exception e)
            {
                Console.WriteLine("ShowLoading exception: " + e.Message);
            }
        }

        /** Mètodo que setea los colores en el carrusel, en el área con gradiente y en el área del spinner. **/
        private void SetColores()
        {
            string packageName = _thiscontext.PackageName;
            // Chooses colors and the loader animation by application package. The first case and
            // the default set the same values, and both may then be overridden by SetCustomColors
            // when LookAndFeelController.showCustoColors returns true; the middle case uses its
            // own resource colors and asset.
            switch (packageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.lf_principal_carrusel);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.lf_principal_texto);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.lf_neutro_texto);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.lf_neutro);

                    // Sets the loader's background color and its Lottie asset, which loops.
                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.lf_principal)));
                    _loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    _loadingIndicator.Loop(true);

                    _colorPrincipal = Resources.GetColor(Resource.Color.lf_principal);
                    _colorFooter = Resources.GetColor(Resource.Color.lf_oscuro);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.lf_seleccionado_texto);

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.effm_principal);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.effm_principal_texto);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.effm_neutro_texto);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.effm_neutro);

                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.effm_fondo_carga)));
                    _loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    _loadingIndicator.Loop(true);
                    break;

                default:
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.lf_principal_carrusel);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.lf_principal_texto);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.lf_neutro_texto);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.lf_neutro);

                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.lf_principal)));
                    _loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    _loadingIndicator.Loop(true);
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /** Método auxiliar para cargar los colores personalizados (cargados durante el proceso de login), se carga en el carrusel y el fondo de carga. **/
        private void SetCustomColors()
        {
            // Parses hex colors from the look-and-feel data and overrides the carousel, principal,
            // footer and selected colors that SetColores set. Color.ParseColor throws on a string
            // it cannot parse.
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(this._thiscontext);

            Color primaryColor = Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            Color darkColor = Color.ParseColor(lookAndFeelColors.DarkHexColor);
            Color selectedColor = Color.ParseColor(lookAndFeelColors.SelectedHexColor);

            Color primaryColorContent = Color.ParseColor(lookAndFeelColors.PrincipalHexColorContent);
            // The content variants of principal and dark feed the carousel. The selected text
            // color uses selectedColor only when the UI mode's night bits equal NightNo; otherwise
            // it uses a fixed resource color.
            Color darkColorContent = Color.ParseColor(lookAndFeelColors.DarkHexColorContent);

            // Principal color (background) = Principal color (color text content).
            _colorSeleccionadoCarrusel = primaryColorContent;

            // Selected color (color text content) = Selected color (color text content).
            _colorSeleccionadoTextoCarrusel = ((int)Resources.Configuration.UiMode & (int)Android.Content.Res.UiMode.NightMask) == (int)Android.Content.Res.UiMode.NightNo ? selectedColor : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.lf_principal_texto));

            // Dark color (background) = Dark color (color text content).
            _colorNoSeleccionadoCarrusel = darkColorContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.lf_neutro));

            _colorPrincipal = primaryColor;
            _colorFooter = darkColor;
            _colorSeleccionado = selectedColor;

            // The loader gets the custom principal color and a custom Lottie asset that repeats
            // indefinitely; the fragment background is set from a resource color.
            _linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            _linearLayout_actividadesEscolares.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.effm_neutro)));
            _loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            _loadingIndicator.RepeatCount = LottieDrawable.Infinite;
        }

        #region Filtros


        private void MostrarFiltros()
        {
            // Builds the dialog for the year, subject and state filters. The committed values are
            // copied into the TempDialog fields and shown as the initial selections. The subject
            // card and both buttons route to OnClick(View). Clearing this reference makes the
            // accept button keep the committed subject filter unless the subject dialog is applied
            // again.
            dialogChecksAsignaturasReferenceTemp = null;
            AndroidX.AppCompat.App.AlertDialog.Builder _builder;
            // The dialog theme depends on the package name.
            if (this.Context.PackageName == "cl.fenbetor.pelrefenfamilia" || this.Context.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
                _builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this.View.Context, Resource.Style.PelrefenDialogTheme);
            else
                _builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this.View.Context, Resource.Style.SN2DialogTheme);
            View dialogLayout = this.LayoutInflater.Inflate(Resource.Layout.dialog_calendario_filtros, null);

            //Fecha
            Spinner spinner_fecha = (Spinner)dialogLayout.FindViewById(Resource.Id.spinner_fecha);
            _fechaTempDialog = _fecha;
            var hintAdapter = new HintAdapter(_thiscontext, Resource.Layout.spinner_hint_item, _actividadesEscolaresController.ObtenerListaAnios().ToArray());

            hintAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner_fecha.Adapter = hintAdapter;
            // With no year set, the current year's index is preselected; otherwise the entry whose
            // Nombre equals _fecha is chosen. FindIndex returns -1 when nothing matches.
            if (string.IsNullOrEmpty(_fecha))
                spinner_fecha.SetSelection(_actividadesEscolaresController.ObtenerAnioVigente());
            else
                spinner_fecha.SetSelection(_actividadesEscolaresController.ObtenerListaAnios().FindIndex(x => x.Nombre == _fecha));
            spinner_fecha.OnItemSelectedListener = this;

            CardView cardView_asignaturas = (CardView)dialogLayout.FindViewById(Resource.Id.cardView_filtros);
            textView_asignatura = (TextView)dialogLayout.FindViewById(Resource.Id.textView_asignatura);

            var filtro_asignaturas = _actividadesEscolaresController.ObtenerFiltroAsignaturas();
            // Summary label rules: one subject shows its name; none, or as many as the
            // controller's filter list, show the "all" text. Otherwise the label shows the first
            // name cut to 20 characters plus the count of the others, so three checked with
            // "Lenguaje" first gives "Lenguaje (+2)".
            if (_listFiltroAsignatura.Count == 1)
                textView_asignatura.Text = nombreAsignatura ?? "";
            else if (_listFiltroAsignatura.Count == 0)
                textView_asignatura.Text = GetString(Resource.String.filtro_todas);
            else if (filtro_asignaturas.Count() == _listFiltroAsignatura.Count())
                textView_asignatura.Text = GetString(Resource.String.filtro_todas);
            else
            {
                textView_asignatura.Text = string.Format("{0} (+{1})", nombreAsignatura.Length >= 20 ? nombreAsignatura.Substring(0, 20) : nombreAsignatura, _listFiltroAsignatura.Count - 1);
            }
            // The temp fields start as the same list objects as the committed ones, since these
            // are reference assignments; applying the subject dialog replaces them with new lists.
            _listFiltroAsignaturaBoolTempDialog = _listFiltroAsignaturaBool;
            _listFiltroAsignaturaTempDialog = _listFiltroAsignatura;
            nombreAsignaturaTempDialog = nombreAsignatura;
            textView_asignatura.SetLines(1);
            cardView_asignaturas.SetOnClickListener(this);


            //Estado
            Spinner spinnerEstado = (Spinner)dialogLayout.FindViewById(Resource.Id.spinner_estado);

            // State options are relabeled with localized text from Utils, looked up by their Id,
            // before they are shown.
            List<OpcionesFiltro> lisitOpFiltro = new List<OpcionesFiltro>();
            foreach (OpcionesFiltro op in _actividadesEscolaresController.ObtenerListaOpcionesFiltro("Todos"))
            {
                var item = Utils.getActividadesEscolaresItemResources(this.Context, op.Id);
                string text = item.Item1;
                op.Nombre = text;
                lisitOpFiltro.Add(op);
            }
            hintAdapter = new HintAdapter(_thiscontext, Resource.Layout.spinner_hint_item, lisitOpFiltro.ToArray());

            hintAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinnerEstado.Adapter = hintAdapter;
            _filtroEstadoTempDialog = _filtroEstado;
            // With no state filter, the controller's "all" state index is preselected; otherwise
            // the option with the matching Id is chosen.
            if (string.IsNullOrEmpty(_filtroEstado))
                spinnerEstado.SetSelection(_actividadesEscolaresController.ObtenerEstadoTodo());
            else
                spinnerEstado.SetSelection(lisitOpFiltro.FindIndex(x => x.Id == _filtroEstado));
            spinnerEstado.OnItemSelectedListener = this;

            this.button_ae_cancelar = (Button)dialogLayout.FindViewById(Resource.Id.button_notas_cancelar);
            this.button_ae_aceptar = (Button)dialogLayout.FindViewById(Resource.Id.button_notas_aceptar);
            button_ae_cancelar.SetOnClickListener(this);
            button_ae_aceptar.SetOnClickListener(this);
            // The dialog instance is kept so the cancel and accept buttons can dismiss it.
            dialogFiltros = _builder.Create();
            dialogFiltros.SetView(dialogLayout);
            dialogFiltros.Show();
        }

        public void MostrarFiltroAsignatura()
        {
            // Opens the multi-choice subject dialog over the controller's subject list with the
            // "all" label. Check states come from _listFiltroAsignaturaBoolTempDialog, which is
            // filled with all true when it is absent. The buttons go to OnClick(IDialogInterface,
            // int), and row taps go to OnItemClick.
            if (_listFiltroAsignaturaBoolTempDialog == null)
            {
                _listFiltroAsignaturaBoolTempDialog = new List<bool>();
                for (int i = 0; i < _actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).Count; i++)
                {
                    _listFiltroAsignaturaBoolTempDialog.Add(true);
                }
            }

            AndroidX.AppCompat.App.AlertDialog.Builder _builder;
            if (this.Context.PackageName == "cl.fenbetor.pelrefenfamilia")
                _builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this.View.Context, Resource.Style.PelrefenMultiChoiceDialogTheme);
            else
                _builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this.View.Context, Resource.Style.SN2MultiChoiceDialogTheme);
            // Each item's text is the ToString of its subject filter.
            _builder.SetMultiChoiceItems(Array.ConvertAll(_actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).ToArray(), x => x.ToString()), _listFiltroAsignaturaBoolTempDialog.ToArray(), this);
            // The dialog cannot be cancelled, so it closes only through its two buttons.
            _builder.SetCancelable(false);
            _builder.SetTitle(GetString(Resource.String.activity_actividades_escolares_title_filtro_asignatura));
            _builder.SetPositiveButton(GetString(Resource.String.aplicar_filtro), this);
            _builder.SetNegativeButton(GetString(Resource.String.cancelar_filtro), this);

            dialogAsignaturas = _builder.Create();
            dialogAsignaturas.Show();
            // The ListView is read after Show, and its item click listener is replaced with
            // OnItemClick, which keeps the select-all row in step with the others.
            listView = dialogAsignaturas.ListView;
            listView.OnItemClickListener = this;

        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Row 0 acts as select-all. Tapping it copies its new state to every other row through
            // PerformItemClick, which toggles a row and calls back here; those nested calls fall
            // through because row 0 already agrees. Unchecking another row while row 0 is checked
            // also unchecks row 0. Checking the row that completes the set also checks row 0.
            bool isSelectedItem = listView.IsItemChecked(position);
            if (position == 0)
            {
                if (selectAll)
                {
                    for (int i = 1; i < _actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).Count; i++)
                    {
                        if ((isSelectedItem && !listView.IsItemChecked(i)) || (!isSelectedItem && listView.IsItemChecked(i)))
                            listView.PerformItemClick(listView, i, 0);
                    }
                }
            }
            else
            {
                if (!isSelectedItem && listView.IsItemChecked(0))
                {
                    // Turning selectAll off makes the nested call for row 0 skip its cascade, so
                    // the other rows stay checked; it is restored right after.
                    selectAll = false;
                    listView.PerformItemClick(listView, 0, 0);
                    selectAll = true;
                }
                else if (isSelectedItem && !listView.IsItemChecked(0))
                {

                    // Sets selectAllAux to true only if rows 1 to the end are all checked; the
                    // first unchecked row stops the scan with false.
                    for (int i = 1; i < _actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).Count; i++)
                    {
                        if (!listView.IsItemChecked(i))
                        {
                            selectAllAux = false;
                            break;
                        }
                        else
                        {
                            selectAllAux = true;
                        }
                    }

                    // With every subject checked, the only unchecked row left is row 0, so this
                    // clicks row 0. For example, rows 1 to 3 all checked after a tap also checks
                    // row 0.
                    for (int i = 0; i < _actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).Count; i++)
                    {
                        if ((isSelectedItem && !listView.IsItemChecked(i)) || (!isSelectedItem && listView.IsItemChecked(i)))
                            if (selectAllAux)
                                listView.PerformItemClick(listView, i, 0);
                    }
                }
            }
        }

        private void updateUI()
        {
        }

        #endregion

        #region Methods Wrappers Actualización de Datos desde la BD

        /** Refresca los arrays con los valroes desde la base de datos para el fecha seleccionado. */
        private async void getKidActivitiesDataAndRefreshUI(bool cambio = true, bool paginacion = false)
        {
            // Drops null or empty subject ids before the query. The query sends the student, year,
            // page size, offset, selector state, search text, state filter and subjects, and
            // paginacion is passed through to the controller.
            _listFiltroAsignatura.RemoveAll(x => string.IsNullOrEmpty(x));
            if (!await _actividadesEscolaresController.ObtenerDatosActividades(_alumnoSeleccionado.IDCloudUUIDAlumno, _fecha, _limit, _offset, _estadoActividad, _editText_buscar.Text, _filtroEstado, _listFiltroAsignatura.ToArray(), paginacion))
            {
                // A failed query hides the loader and leaves the list and _isBottom as they were.
                Console.WriteLine("getKidActivitiesDataAndRefreshUI::error");
                ShowLoading(false);
                return;
            }

            try
            {
                List<string> selector = _actividadesEscolaresController.MostrarSelectorActividades(GetString(Resource.String.actividades_escolares_activas), GetString(Resource.String.actividades_escolares_finalizadas), GetString(Resource.String.actividades_escolares_todas));
                // Paging calls pass cambio as true, so the selector is not rebuilt.
                if (!cambio)
                {
                    MostrarSelectorActividades(selector);
                }
                MostrarActividades();
                MostrarProfesorJefe();

                _adapter.NotifyDataSetChanged();
                // Re-arms OnScroll so the next end of the list can request another page.
                _isBottom = true;
                ShowLoading(false);

            }
            catch (System.Exception e)
            {
                Console.WriteLine("getKidActivitiesDataAndRefreshUI::exception: " + e.Message);
            }
        }

        #endregion

        #region Interfaces para los clicks y events de UI

        public void OnClick(View v)
        {
            string msg = "Hace algo::";
            int r1 = v.Id;
            Console.WriteLine(msg + r1.ToString());
            // Dispatches by view id: the filter icon, the subject card inside the filter dialog,
            // and the dialog's cancel and accept buttons.
            switch (v.Id)
            {
                case Resource.Id.abrirFiltros_Actividades:
                    {
                        // Resets the counter so OnItemSelected skips the first callbacks of the
                        // new dialog's spinners.
                        _spinnerSelectionCount = 0;
                        Console.WriteLine("Hace algo");
                        MostrarFiltros();

                        break;
                    }
                case Resource.Id.cardView_filtros:
                    {
                        Console.WriteLine("textView_fecha");
                        MostrarFiltroAsignatura();
                        break;
                    }
                case Resource.Id.button_notas_cancelar:
                    {
                        // Cancel discards the TempDialog values; MostrarFiltros overwrites them
                        // the next time it opens.
                        dialogFiltros.Dismiss();
                        break;
                    }
                case Resource.Id.button_notas_aceptar:
                    {
                        // Accept commits the year and state, plus the subject choice if the
                        // subject dialog was applied since the filter dialog opened, re-read from
                        // that dialog's check states. It then queries again from offset 0 with the
                        // selector rebuilt.
                        _fecha = _fechaTempDialog;
                        _filtroEstado = _filtroEstadoTempDialog;
                        if (dialogChecksAsignaturasReferenceTemp != null)
                        {
                            var filtrosAsignatura = _actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).ToArray();
                            var procesamientoAsignaturas = procesarAsignaturasSeleccionadas(filtrosAsignatura, dialogChecksAsignaturasReferenceTemp);
                            nombreAsignatura = procesamientoAsignaturas.nombreAsignaturaSeleccionada;
                            _listFiltroAsignatura = procesamientoAsignaturas.asignaturasSeleccionadas;
                            _listFiltroAsignaturaBool = procesamientoAsignaturas.asignaturasSeleccionadasBool;
                        }
                        ShowLoading(true);
                        dialogFiltros.Dismiss();
                        _offset = 0;
                        getKidActivitiesDataAndRefreshUI(false, false);
                        break;
                    }
            }
        }

        public void OnClick(IDialogInterface dialog, int which, bool isChecked)
        {
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // Negative only logs, so the temp subject values stay as they were. Positive keeps the
            // dialog reference for the accept button and refreshes the temp values and the summary
            // label from the checks.
            if (which == (int)DialogButtonType.Negative)
            {
                Console.WriteLine("negativo");
            }
            else if (which == (int)DialogButtonType.Positive)
            {
                dialogChecksAsignaturasReferenceTemp = (dialog as IDialogInterface);
                var filtrosAsignatura = _actividadesEscolaresController.ObtenerFiltroAsignaturas(GetString(Resource.String.filtro_asignatura_todas)).ToArray();
                textView_asignatura.Text = string.Empty;
                var procesamientoAsignaturas = procesarAsignaturasSeleccionadas(filtrosAsignatura, dialog);
                _listFiltroAsignaturaBoolTempDialog = procesamientoAsignaturas.asignaturasSeleccionadasBool;
                _listFiltroAsignaturaTempDialog = procesamientoAsignaturas.asignaturasSeleccionadas;
                nombreAsignaturaTempDialog = procesamientoAsignaturas.nombreAsignaturaSeleccionada;

                // Formateamos el nombre de la asignatura para mostrarlo en el texto del dialogo.
                if (_listFiltroAsignaturaTempDialog.Count() == 1)
                    textView_asignatura.Text = nombreAsignaturaTempDialog ?? "";
                else if (_listFiltroAsignaturaTempDialog.Count() == 0)
                    textView_asignatura.Text = GetString(Resource.String.filtro_todas);
                else if (filtrosAsignatura.Count() == _listFiltroAsignaturaTempDialog.Count())
                    textView_asignatura.Text = GetString(Resource.String.filtro_todas);
                else
                {
                    // Names of 20 characters or more are cut to their first 20.
                    textView_asignatura.Text = string.Format("{0} (+{1})", nombreAsignaturaTempDialog.Length >= 20 ? nombreAsignaturaTempDialog.Substring(0, 20) : nombreAsignaturaTempDialog, _listFiltroAsignaturaTempDialog.Count - 1);
                }
            }
        }

        private (List<bool> asignaturasSeleccionadasBool, List<string> asignaturasSeleccionadas, string nombreAsignaturaSeleccionada) procesarAsignaturasSeleccionadas(FiltroAsignatura[] filtrosAsignatura, IDialogInterface dialog)
        {
            // Walks the dialog's ListView rows in step with filtrosAsignatura, so row i has to be
            // filter i. Returns a bool for each row, the UUIDs of the checked rows in order, and
            // the name of the first checked row, which is empty when none is checked. For example,
            // checks false, true, false, true give two UUIDs and the name at index 1.
            var asignaturasSeleccionadasBool = new List<bool>();
            var asignaturasSeleccionadas = new List<string>();
            var nombreAsignaturaSeleccionada = string.Empty;
            ListView listViewSelect = ((AndroidX.AppCompat.App.AlertDialog)dialog).ListView;
            for (int i = 0; i < filtrosAsignatura.Count(); i++)
            {
                if (listViewSelect.IsItemChecked(i))
                {
                    asignaturasSeleccionadas.Add(filtrosAsignatura[i].UuidAsignatura);
                    if (nombreAsignaturaSeleccionada == string.Empty)
                    {
                        nombreAsignaturaSeleccionada = filtrosAsignatura[i].NombreAsignatura;
                    }
                }

                asignaturasSeleccionadasBool.Add(listViewSelect.IsItemChecked(i));
            }

            return (asignaturasSeleccionadasBool, asignaturasSeleccionadas, nombreAsignaturaSeleccionada);
        }


        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            Console.WriteLine("OnItemSelected 1");
            // Callbacks that arrive while the counter is 0 or 1 only increment it, so the first
            // two after MostrarFiltros change nothing; later selections update the temp values. A
            // state position indexes the controller's option list, and position 4 clears the temp
            // state filter to null. A year position stores that year's Nombre.
            if (_spinnerSelectionCount <= 1)
            {
                _spinnerSelectionCount++;
            }
            else
            {
                switch (parent.Id)
                {
                    case Resource.Id.spinner_estado:
                        {
                            OpcionesFiltro estado = _actividadesEscolaresController.ObtenerListaOpcionesFiltro()[position];
                            _filtroEstadoTempDialog = estado.Id;
                            if (position == 4)
                                _filtroEstadoTempDialog = null;
                            break;
                        }
                    case Resource.Id.spinner_fecha:
                        {
                            _fechaTempDialog = _actividadesEscolaresController.ObtenerListaAnios()[position].Nombre;
                            break;
                        }
                }
            }
            Console.WriteLine("OnItemSelected 8");
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            Console.WriteLine("OnScroll1: " + totalItemCount.ToString());
            Console.WriteLine("OnScroll2: " + visibleItemCount.ToString());
            Console.WriteLine("OnScroll3: " + firstVisibleItem.ToString());
            Console.WriteLine("OnScroll4: " + _isBottom.ToString());
            // Pagination trigger. When armed and the last visible row is the last flattened row,
            // it compares the controller's total for the current selector state (in course for 0,
            // finished otherwise) with the number of activities loaded. If more remain, it fetches
            // the next page; otherwise it shows a toast. Either way it disarms until a fetch
            // succeeds.
            if (this._isBottom && totalItemCount > 0)
            {
                int last = firstVisibleItem + visibleItemCount;
                if (last == totalItemCount)
                {
                    int totalItems = 0;
                    Console.WriteLine("OnScroll5: " + _actividadesEscolaresController.ObtenerDatoDeActividades().CantidadActividades);
                    Console.WriteLine("OnScroll6: " + _actividadesEscolaresController.obtenerActividades().Count.ToString());

                    if (_estadoActividad == 0)
                        totalItems = Convert.ToInt32(_actividadesEscolaresController.ObtenerDatoDeActividades().CantidadActividadesEnCurso);
                    else
                        totalItems = Convert.ToInt32(_actividadesEscolaresController.ObtenerDatoDeActividades().CantidadActividadesTerminadas);
                    Console.WriteLine("OnScroll7: " + totalItems.ToString());

                    if (totalItems > _actividadesEscolaresController.obtenerActividades().Count)
                    {
                        Console.WriteLine("OnScroll8: " + _isBottom.ToString());
                        // For example, with 45 in course and 30 loaded, offset 0 becomes 30 and
                        // the next 30 are requested from there.
                        _offset = _offset + _limit;
                        getKidActivitiesDataAndRefreshUI(true, true);
                        Console.WriteLine("OnScroll9: " + last.ToString());
                    }
                    else
                    {
                        Toast.MakeText(this._thiscontext, Resource.String.msg_no_actividades, ToastLength.Long).Show();
                        this._isBottom = false;
                    }
                    this._isBottom = false;
                }
            }
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }

        public void AfterTextChanged(IEditable s)
        {
        }

        public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
        {
        }

        public void OnTextChanged(ICharSequence s, int start, int before, int count)
        {
            Console.WriteLine("OnTextChanged::start: " + start.ToString());
            Console.WriteLine("OnTextChanged::before: " + before.ToString());
            Console.WriteLine("OnTextChanged::count: " + count.ToString());
            Console.WriteLine("------------------------------");
            // start is where the edit begins, so this fires from the fourth character on: typing
            // "abcd" triggers on "d", with start 3. Each such change restarts at offset 0 and
            // queries again with the current text.
            if (start >= 3)
            {
                ((Activity)this.Activity).RunOnUiThread(() =>
                {
                    ShowLoading(true);
                    _offset = 0;
                    getKidActivitiesDataAndRefreshUI(false, false);
                });
            }
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
        {
            // Text of 1 to 3 characters is ignored, but the action is still consumed by returning
            // true. Empty text queries without a search term, and 4 or more characters search. The
            // keyboard is hidden before the query.
            if (v.Text.Length <= 0 || v.Text.Length >= 4)
            {
                ((Activity)this._activity).RunOnUiThread(() =>
                {
                    ShowLoading(true);
                    InputMethodManager inm = (InputMethodManager)((Context)this._activity).GetSystemService(Context.InputMethodService);
                    inm.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);
                    _offset = 0;
                    getKidActivitiesDataAndRefreshUI(false, false);
                });
            }

            return true;
        }

        #endregion
    }
}
