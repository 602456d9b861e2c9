/*
 * Shows a student's health records as one list: a header, the nursing visits, a second header,
 * then the medical checkups. A carousel of students, two tabs and a two-button selector decide
 * which student and view are loaded. OnCreateView finds and colours the views and builds the
 * carousel. OnActivityCreated then queues cargaDatos on the thread pool. cargaDatos can first pull
 * fresh data, then rebuilds both lists for the selected student and rebinds a new SaludListAdapter
 * on the UI thread; that adapter reads the fragment's lists directly. OnPause sets
 * haveToCancelTasks so a running load stops early and sets reloadOnResume, and OnResume queues the
 * reload.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ZalvoTra.AL;
using System.Globalization;
using Android.Icu.Util;
using static Java.Util.Calendar;
using Newtonsoft.Json;
using Android.Views.Animations;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Google.Android.Material.TextField;
using Google.Android.Material.AppBar;
using AndroidX.RecyclerView.Widget;
using System.Linq;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.Tabs;
using Com.Airbnb.Lottie;
using static ZalvoTra.ManejadorDeErrores;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Acts as the click listener for the list rows and as the check listener for the two-button
    /// selector, so both events are handled by methods of this fragment.
    /// </summary>
    public class Salud : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener, RadioGroup.IOnCheckedChangeListener
    {
        /// <summary>
        /// SECCION and PANTALLA are passed to registrarEstadistica once each time the view is
        /// created.
        /// </summary>
        private const string SECCION = "salud";
        private const string PANTALLA = "principal";


        /// <summary>
        /// Sent to the analytics helper on every OnResume, not only on the first display.
        /// </summary>
        private const string screenName = "Modulo_Salud";
        /// <summary>
        /// Created in OnCreateView, which runs before OnActivityCreated queues the first load, so
        /// cargaDatos can use it.
        /// </summary>
        private SaludController saludDataLayer;
        /// <summary>
        /// Replaced with a new instance at the start of each load's student lookup.
        /// </summary>
        private MenuController menuDataLayer;

        /// <summary>
        /// Replaced as a whole on the UI thread by cargaDatos; SaludListAdapter reads this field
        /// and controlesList whenever the list asks for rows.
        /// </summary>
        private List<VisitaEnfermeria> visitasList;
        private List<ControlMedico> controlesList;
        /// <summary>
        /// Built in the same order as the carousel lists, so a carousel position is also an index
        /// into this list.
        /// </summary>
        private List<Alumno> alumnos;
        /// <summary>
        /// Overwritten by every GetConfig call, so it holds whichever config was read last.
        /// </summary>
        private ConfigVisualizacionSalud configSalud;
        private Alumno alumnoSeleccionado;
        /// <summary>
        /// Session-variable store used for the selected student id, the connectivity flag and the
        /// ids handed to the detail screens.
        /// </summary>
        private VariablesSesionController vs;
        private SaludListAdapter adapter;
        //TAB 0 VISITAS -  1 CONTROLES
        private int menuSelected;
        /// <summary>
        /// Assigned in OnActivityCreated. Every RunOnUiThread call goes through it, so no load may
        /// start before that method runs.
        /// </summary>
        private Activity _activity;
        /// <summary>
        /// Taken from the container in OnCreateView and used for inflating, colours and layout
        /// managers.
        /// </summary>
        private Context _thiscontext;
        private LinearLayout linearLayoutSalud;
        private ListView listView;
        private LinearLayout contenedor;
        private TextView nombreHijo;
        private CustomSwipeRefresh refresher;
        private RecyclerView _recyclerViewSalud;
        private TabLayout _tabLayoutSalud;

        //NUEVO SELECTOR
        private SegmentedGroup selector;
        private RadioButton btnActuales;
        private RadioButton btnPasadas;
        private LinearLayout selectorContainer;

        /// <summary>
        /// Four parallel lists with one entry per student, in alumnos order. They are handed to the
        /// carousel adapter as its data.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        /// <summary>
        /// Holds null for a student whose level does not publish photos.
        /// </summary>
        private List<string> mImageUrls = new List<string>();
        /// <summary>
        /// Holds the health config's Publicar flag for each student's level.
        /// </summary>
        private List<int> mPublic = new List<int>();

        //CAROUSEL
        private Color _colorSeleccionadoCarrusel;
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;
        /// <summary>
        /// Used as the text colour of both section headers in SaludListAdapter.
        /// </summary>
        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;

        private View _rootView;
        private RecyclerView carouselRecyclerView;

        //Loading
        private View noInternetConnection;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;
        private LinearLayout linearLayoutCarouselContainer;

        /// <summary>
        /// Tab labels; a label's index is the value that menuSelected takes when it is chosen.
        /// </summary>
        private List<string> listaSalud;

        /// <summary>
        /// True from OnPause until the next OnResume. cargaDatos checks it after each slow step,
        /// and ShowLoading checks it before touching views.
        /// </summary>
        private bool haveToCancelTasks = false;

        /// <summary>
        /// Set when a load is abandoned because of a pause, so OnResume knows to queue a fresh one.
        /// </summary>
        private bool reloadOnResume = false;

        
        /// <summary>
        /// Order matters here. The views are looked up first, because SetColores colours them.
        /// SetColores runs before the carousel is built, because the carousel adapter copies the
        /// colour fields. ListaSalud runs before MostrarSalud, because the tabs are built from its
        /// labels.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _thiscontext = container.Context;

            _rootView = inflater.Inflate(Resource.Layout.viewpager_salud, container, false);
            linearLayoutSalud = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayoutsalud);
            listView = _rootView.FindViewById<ListView>(Resource.Id.lvSalud);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombre_hijo_visita_salud);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedorSalud);
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.registros_salud_refresher);

            //SELECTOR
            selector = _rootView.FindViewById<SegmentedGroup>(Resource.Id.segmented_group);
            btnActuales = _rootView.FindViewById<RadioButton>(Resource.Id.vigente);
            btnPasadas = _rootView.FindViewById<RadioButton>(Resource.Id.historial);
            selectorContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.selectorContainerSalud);

            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_loading_indicator_salud);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_carousel);

            _recyclerViewSalud = _rootView.FindViewById<RecyclerView>(Resource.Id.recyclerViewSalud);
            _tabLayoutSalud = _rootView.FindViewById<TabLayout>(Resource.Id.tabLayoutSalud);

            
            // Needs nombreHijo, selectorContainer, the tab layout and the loading views already
            // found above.
            SetColores();

            selector.setTintColor((int)Color.White, (int)Color.Blue);
            btnActuales.SetTextColor(Resources.GetColor(Resource.Color.textFullApp));
            // The first button starts checked and menuSelected starts at 0, so the selector and
            // the load agree. No check listener is attached yet, so this does not queue a load.
            btnActuales.Checked = true;

            menuSelected = 0;


            refresher.SetListView(listView);
            // Count in SaludListAdapter is never below 2, so this empty view can only show before
            // the first adapter is bound.
            listView.EmptyView = _rootView.FindViewById<TextView>(Resource.Id.empty_salud);
            vs = new VariablesSesionController();
            saludDataLayer = new SaludController();

            EstadisticasController estadisticasController = new EstadisticasController();
            estadisticasController.registrarEstadistica(SECCION, PANTALLA);

            // The no-internet banner is inserted as the root's first child. setUIElement toggles
            // it from the HAS_INTERNET flag, and the button below only hides it.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection_module, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            var btnNoInternet = noInternetConnection.FindViewById<Button>(Resource.Id.btn_no_internet);
            btnNoInternet.Click += (sender, e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            menuDataLayer = new MenuController();
            // The student list and the selected student are read here so the carousel can be built
            // before any background load runs.
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = saludDataLayer.GetAlumnoSeleccionado(alumnos);


            // Stays 0 when no selected student matches, so the carousel then highlights the first
            // student.
            var initialSelect = 0;

            if(alumnos != null)
            {


                
                // Adds one entry to each of the four carousel lists per student, which keeps them
                // aligned. Example: with three students and the selected one's Id matching at i =
                // 1, initialSelect becomes 1.
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // The photo URL is kept only when the photo config for that student's level
                    // has Publicar equal to 1.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);

                    //alumno seleccionado
                    if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        initialSelect = i;
                    }

                    //control publicacion
                    configSalud = saludDataLayer.GetConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configSalud.Publicar);
                }

                // Runs only when alumnos is not null; otherwise the fallback lookup below still
                // finds the carousel view.
                initCarousel(initialSelect);

            }

            // The carousel stays invisible until the first load finishes. carouselRecyclerView is
            // looked up here when initCarousel did not run because alumnos is null.
            carouselRecyclerView = carouselRecyclerView ?? (RecyclerView)_rootView.FindViewById(Resource.Id.recyclerView);
            carouselRecyclerView.Alpha = 0;
            // MostrarSalud iterates listaSalud, so ListaSalud has to fill it first.
            ListaSalud();
            MostrarSalud();

            return _rootView;
        }

        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);

            // Without this flag OnCreateOptionsMenu would not be called for this fragment.
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Clears the cancel flag before queuing any reload, so that reload is not stopped by the
        /// flag at once. The reload does not repeat the server update but does show the loading
        /// overlay again.
        /// </summary>
        public override void OnResume()
        {

            base.OnResume();

            var utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(_thiscontext, Activity, screenName);

            haveToCancelTasks = false;

            if (reloadOnResume)
            {
                reloadOnResume = false;
                ThreadPool.QueueUserWorkItem((o) => cargaDatos(false, true));
            }
        }


        public override void OnPause()
        {
            // Set before the base call so a background load checking it stops as early as
            // possible.
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// _activity is assigned before the first load is queued, since cargaDatos and ShowLoading
        /// need it. The lists start empty so cargaDatos can copy them. The first load pulls from
        /// the server only when mustSync says this section needs it.
        /// </summary>
        public override void
            OnActivityCreated(Bundle savedInstanceState)
        {
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);

            visitasList = new List<VisitaEnfermeria>();
            controlesList = new List<ControlMedico>();

            ThreadPool.QueueUserWorkItem((o) => cargaDatos(new SeccionesController().mustSync(SaludController.ID_SECCION), true));

            refresher.SetColorScheme(Resource.Color.textFullApp);
            refresher.Refresh += refreshHandle;

            // Registered only here, after OnCreateView has checked the first button, so that
            // initial check does not queue an extra load.
            selector.SetOnCheckedChangeListener(this);

        }

        /// <summary>
        /// A pull-to-refresh always forces a server update and shows the loading overlay.
        /// </summary>
        private void refreshHandle(object sender, EventArgs e)
        {

            ThreadPool.QueueUserWorkItem(o => cargaDatos(true, true));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It optionally shows the overlay and updates from the
        /// server. It then re-reads the students and rebuilds both lists off the UI thread, and
        /// finally swaps the lists, refreshes the header and binds a new adapter on the UI thread.
        /// When no student is selected it asks the container to reload its main menu instead.
        /// </summary>
        private void cargaDatos(bool actualiza, bool mustShowLoading = true)
        {

            if (mustShowLoading)
            {
                ShowLoading(true);
            }


            if (actualiza)
            {
                var result = saludDataLayer.updateData();

                // If the fragment was paused during the update, the rest is dropped and redone
                // from OnResume. The overlay shown above stays up until that reload hides it.
                if(haveToCancelTasks) {
                    reloadOnResume = true;
                    return;
                }

                // Only two actions are handled: closing the session and showing a message. Any
                // other IdAccion value lets the load continue silently.
                switch ((int)result.IdAccion)
                {
                    case ManejadorDeErrores.accion_cerrar_sesion:
                        ((ContainerActivity)_activity).closeSession();
                        break;
                    case ManejadorDeErrores.accion_mostrar_mensaje:
                        DisplayMessage(result.Mensaje);
                        break;
                }
            }

            // The students are read again so that a selection stored by the carousel or the dialog
            // takes effect.
            menuDataLayer = new MenuController();
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = saludDataLayer.GetAlumnoSeleccionado(alumnos);

            if (alumnoSeleccionado != null)
            {


                // Copies are passed in, so nothing the reload methods do to their argument touches
                // the lists the bound adapter is reading on the UI thread.
                var nuevasVisitas = saludDataLayer.reloadVisitasList(new List<VisitaEnfermeria>(visitasList), alumnoSeleccionado, menuSelected == 0);
                var nuevosControles = saludDataLayer.reloadControlesList(new List<ControlMedico>(controlesList), alumnoSeleccionado);
                configSalud = saludDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);

                // Checked again after the reloads. A pause here discards the new lists and leaves
                // the reload to OnResume.
                if(haveToCancelTasks) {
                    reloadOnResume = true;
                    return;    
                }

                // The lists are replaced on the UI thread, together with the adapter, so Count and
                // GetView read the new lists together.
                _activity.RunOnUiThread(() =>
                {
                    visitasList = nuevasVisitas;
                    controlesList = nuevosControles;
                    setUIElement();

                    // A fresh adapter is made on every load instead of notifying the old one, so
                    // the list is rebuilt from the newly swapped lists.
                    adapter = new SaludListAdapter(this);
                    listView.Adapter = adapter;
                    listView.OnItemClickListener = this;

                    if (mustShowLoading)
                    {
                        ShowLoading(false);
                    }

                    // Cleared even when no overlay was shown, which ends a pull-to-refresh
                    // spinner.
                    refresher.Refreshing = false;

                    // Reveals the carousel that OnCreateView and ShowLoading hide.
                    carouselRecyclerView.Alpha = 1;
                });
            }
            else
            {
               ((ContainerActivity)_activity).ReloadMenuPrincipal();
            }
        }

        /// <summary>
        /// The message is treated as the name of a string resource field, looked up by reflection
        /// on Resource.String. For example, "salud" would show the text of Resource.String.salud.
        /// An empty message, or a name with no matching field, shows nothing.
        /// </summary>
        private void DisplayMessage(string message)
        {
            _activity.RunOnUiThread(() =>
            {
                if (!string.IsNullOrEmpty(message))
                {
                    
                    var field = typeof(Resource.String).GetField(message);
                    if (field != null)
                        Toast.MakeText(_activity, (int)field.GetValue(null), ToastLength.Long).Show();
                }
            });
        }

        /// <summary>
        /// A missing HAS_INTERNET value defaults to 1, so it counts as online. Any exception here
        /// is written to the console and swallowed, so the rest of the UI update still runs.
        /// </summary>
        private void setUIElement()
        {
            try
            {
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else
                {
                    noInternetConnection.Visibility = ViewStates.Gone;
                }

                nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;

            }
            catch (Exception e)
            {
                Console.WriteLine("Error setUIElement: " + e.Message);
            }
        }
        
        /// <summary>
        /// Index 0 is the health label and index 1 the upcoming-checkups label, matching the two
        /// menuSelected values.
        /// </summary>
        private void ListaSalud()
        {
            listaSalud = new List<string>();
            listaSalud.Add(Resources.GetString(Resource.String.salud));
            listaSalud.Add(Resources.GetString(Resource.String.proximos_controles));

        }

        /// <summary>
        /// Shows the same two labels both as a horizontal list and as tabs. Choosing either one
        /// sets menuSelected and reloads without the overlay.
        /// </summary>
        private void MostrarSalud()
        {

            var layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            _recyclerViewSalud.SetLayoutManager(layoutManager);

            var adapter = new PeriodosAdapter(listaSalud, Resource.Layout.item_periodo, _thiscontext, 0);
            adapter.PeriodoItemClick += OnPeriodosItemClick;

            _recyclerViewSalud.SetAdapter(adapter);

            foreach (var tabName in listaSalud)
            {
                _tabLayoutSalud.AddTab(_tabLayoutSalud.NewTab().SetText(tabName));
            }
    
            _tabLayoutSalud.TabMode = TabLayout.ModeScrollable;
            // Removing the handler before adding it keeps a single subscription if this method
            // runs again.
            _tabLayoutSalud.TabSelected -= _tabLayoutPeriodo_TabSelected;
            _tabLayoutSalud.TabSelected += _tabLayoutPeriodo_TabSelected;

        }

        /// <summary>
        /// The tab position is used both as the index into listaSalud and as the new menuSelected.
        /// The reload skips the server update and the overlay.
        /// </summary>
        private void _tabLayoutPeriodo_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            var something = listaSalud[e.Tab.Position];
            Console.WriteLine($"OnSaludItemClick 1 {something} {e.Tab.Position.ToString()}");  
            menuSelected = e.Tab.Position;
            ThreadPool.QueueUserWorkItem((o) => cargaDatos(false,false));
        }

        /// <summary>
        /// The clicked index comes from PeriodosAdapter and is treated like a tab position.
        /// </summary>
        private void OnPeriodosItemClick(object sender, int e)
        {
            var something = listaSalud[e];
            Console.WriteLine($"OnDiasItemClick 1 {something} {e.ToString()}");
            menuSelected = e;
            ThreadPool.QueueUserWorkItem((o) => cargaDatos(false,false));

        }

    
        /// <summary>
        /// Maps a list position onto the flattened layout used by SaludListAdapter. Example: with 2
        /// visits and 3 checkups, 0 is a header, 1–2 are visits, 3 is a header and 4–6 are
        /// checkups; position 5 gives 5 − (1 + 2) − 1 = 1, the second checkup. Header clicks are
        /// ignored. Otherwise the record's id is stored in session variables before the detail
        /// activity starts.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            if (position == 0)
            {
                return;
            }

            if (position > 0 && position < visitasList.Count + 1)
            {
                var visita = visitasList[position - 1];
                if (visita != null)
                {
                    vs.PutInt(vs.SALUD_ID_VISITA, visita.Id);
                    Intent intent = new Intent(View.Context, typeof(SaludVisitaDetalle));
                    StartActivity(intent);
                }
            }
            else if (position == visitasList.Count + 1)
            {
                return;
            }
            else
            {
                var control = controlesList[position - (1 + visitasList.Count) - 1];
                if (control != null)
                {
                    vs.PutInt(vs.SALUD_ID_CONTROL, control.Id);
                    Intent intent = new Intent(View.Context, typeof(SaludControlDetalle));
                    StartActivity(intent);
                }
            }
        }

        /// <summary>
        /// Lists student names in a dialog. Picking a different student whose level publishes
        /// health data stores their id and reloads without the overlay; otherwise a toast is shown.
        /// Picking the student who is already selected does nothing.
        /// </summary>
        private void muestraSeleccionarHijo()
        {

            if (alumnos != null)
            {
                Console.WriteLine("se lanza selector de hijo");
                Android.App.AlertDialog.Builder seleccionarHijo = new Android.App.AlertDialog.Builder(_activity);
                seleccionarHijo.SetTitle(Resource.String.seleccionar_hijo);

                string[] nombresAlumnos = new string[alumnos.Count];

                for (int i = 0; i < alumnos.Count; i++)
                    nombresAlumnos[i] = alumnos[i].Nombres;

                var spinnerHijos = new ArrayAdapter(_activity, Android.Resource.Layout.SimpleListItem1, nombresAlumnos);

                seleccionarHijo.SetAdapter(spinnerHijos, (s, args) =>
                {
                    var lw = ((AlertDialog)s).ListView;
                    // Guards against indices outside the student list.
                    if (args.Which >= 0 && args.Which < alumnos.Count)
                    {


                        var data = alumnos[args.Which];
                        // -1 is the fallback when no student id is stored, so any real id counts
                        // as a change.
                        if (data.Id != vs.GetInt(vs.ID_ALUMNO, -1))
                        {
                            configSalud = saludDataLayer.GetConfig(data.NivelNumero);

                            if (configSalud.Publicar == 1)
                            {
                                vs.PutInt(vs.ID_ALUMNO, data.Id);
                                ThreadPool.QueueUserWorkItem((o) => cargaDatos(false, false));
                            }
                            else
                            {
                                Toast.MakeText(_activity, Resource.String.salud_no_publicado, ToastLength.Long).Show();
                            }

                        }
                    }
                });
                seleccionarHijo.Show();

            }

        }

        /// <summary>
        /// Highlights the checked button's text and whitens the other. An unknown id leaves
        /// menuSelected unchanged, but a reload is still queued.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            switch (checkedId)
            {
                case Resource.Id.vigente:
                    menuSelected = 0;
                    btnActuales.SetTextColor(Resources.GetColor(Resource.Color.textFullApp));
                    btnPasadas.SetTextColor(Color.White);
                    break;
                case Resource.Id.historial:
                    menuSelected = 1;
                    btnPasadas.SetTextColor(Resources.GetColor(Resource.Color.textFullApp));
                    btnActuales.SetTextColor(Color.White);
                    break;
            }

            ThreadPool.QueueUserWorkItem((o) => cargaDatos(false, false));
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            Usuario usuario = LoginController.Instance.getSession();

            // The health menu is inflated only for a signed-in user of the apoderado type; with no
            // session, no menu is added.
            if (usuario!=null && usuario.Tipo == LoginController.TIPO_APODERADO)
            {
                menuInflater.Inflate(Resource.Menu.menu_salud, menu);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        { 

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Presents a flattened list of header, visits, header and checkups. The visits header sits
        /// at 0 and the checkups header at visitasList.Count + 1. It keeps no copy of the data and
        /// reads the fragment's current lists on every call.
        /// </summary>
        public class SaludListAdapter : BaseAdapter<VisitaEnfermeria>
        {
            private const int TIPO_HEADER = 0;
            private const int TIPO_ROW = 1;
            Salud ct;

            public SaludListAdapter(Salud ct)
            {
                this.ct = ct;
            }

            /// <summary>
            /// Headers report -1; visit and checkup rows report their record's Id, using the same
            /// position mapping as OnItemClick.
            /// </summary>
            public override long GetItemId(int position)
            {
                if (position == 0)
                {
                    return -1;
                }
                else if (position > 0 && position < ct.visitasList.Count + 1)
                {
                    return ct.visitasList[position - 1].Id;
                }
                else if (position == ct.visitasList.Count + 1)
                {
                    return -1;
                }
                else
                {
                    return ct.controlesList[position - (1 + ct.visitasList.Count) - 1].Id;
                }

            }

            public override VisitaEnfermeria this[int position]
            {
                get { return ct.visitasList[position]; }
            }

            public override int Count
            {
                // The 2 accounts for the two headers. With no visits and no checkups the list
                // still has 2 rows, both headers.
                get { return ct.visitasList.Count + ct.controlesList.Count + 2; }
            }

            /// <summary>
            /// Two view types let the list recycle header and record rows separately.
            /// </summary>
            public override int ViewTypeCount { get { return 2; } }

            public override int GetItemViewType(int position)
            {
                if (position == 0 || position == ct.visitasList.Count + 1)
                {
                    return TIPO_HEADER;
                }
                else
                {
                    return TIPO_ROW;
                }
            }

            /// <summary>
            /// Each branch reuses convertView only when the row type matches what that branch
            /// draws; otherwise it inflates salud_item for headers or salud_item_row for records.
            /// Header titles switch to a "none registered" text when their section is empty.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {

                int rowType = GetItemViewType(position);

                View view = null;
                if (position == 0)
                {
                    if (rowType == TIPO_HEADER)
                    {
                        view = convertView;
                    }

                    if (view == null)
                    {
                        view = ct._activity.LayoutInflater.Inflate(Resource.Layout.salud_item, null);
                    }

                    var tvtitulo = view.FindViewById<TextView>(Resource.Id.tvTitulo);
                    tvtitulo.SetTextColor(ct._colorPrincipal);

                    // The header wording depends on whether the visit list is empty.
                    if (ct.visitasList.Count == 0)
                        tvtitulo.Text = ct.Resources.GetString(Resource.String.no_registra_visitas);
                    else
                        tvtitulo.Text = ct.Resources.GetString(Resource.String.detalle_visitas);
                }
                else if (position > 0 && position < ct.visitasList.Count + 1)
                {
                    if (rowType == TIPO_ROW)
                    {
                        view = convertView;
                    }

                    if (view == null)
                    {
                        view = ct._activity.LayoutInflater.Inflate(Resource.Layout.salud_item_row, null);
                    }

                    // Subtracts the leading header: position 1 is visit 0.
                    var currentPosition = position - 1;

                    var tvfecha = view.FindViewById<TextView>(Resource.Id.tvFecha);
                    var tvdatos = view.FindViewById<TextView>(Resource.Id.tvDatos);

                    if (ct.visitasList != null && ct.visitasList.Count > 0)
                    {

                        VisitaEnfermeria visitasMedicas = ct.visitasList[currentPosition];
                        if (!string.IsNullOrEmpty(visitasMedicas.Afeccion))
                        {
                            tvfecha.Text = visitasMedicas.Afeccion;
                        }
                        else
                        {
                            tvfecha.Text = "";
                        }

                        // Builds the detail line. A formatted date D and treatment T give "D -
                        // <tratamiento label>: T". With no date, the text starts with the " - "
                        // separator; with no treatment, it is just the date.
                        string datos = "";
                        string fecha = Utils.obtenerFechaCompletaPorCultura2Digitos(ct.Context, visitasMedicas.Fecha);

                        if (!string.IsNullOrEmpty(fecha))
                        {
                            datos = fecha;
                        }
                        if (!string.IsNullOrEmpty(visitasMedicas.Tratamiento))
                        {
                            datos = datos + " - " + ct.Resources.GetString(Resource.String.tratamiento) + ": " + visitasMedicas.Tratamiento;
                        }

                        tvdatos.Text = datos;
                    }

                }
                else if (position == ct.visitasList.Count + 1)
                {
                    if (rowType == TIPO_HEADER)
                    {
                        view = convertView;
                    }

                    if (view == null)
                    {
                        view = ct._activity.LayoutInflater.Inflate(Resource.Layout.salud_item, null);
                    }

                    var tvtitulo = view.FindViewById<TextView>(Resource.Id.tvTitulo);
                    tvtitulo.SetTextColor(ct._colorPrincipal);

                    if (ct.controlesList.Count == 0)
                        tvtitulo.Text = ct.Resources.GetString(Resource.String.no_registra_controles);
                    else
                        tvtitulo.Text = ct.Resources.GetString(Resource.String.control_medico);
                }
                else
                {
                    if (rowType == TIPO_ROW)
                    {
                        view = convertView;
                    }

                    if (view == null)
                    {
                        view = ct._activity.LayoutInflater.Inflate(Resource.Layout.salud_item_row, null);
                    }

                    // Skips both headers and the visits. Example: with 2 visits, position 4 gives
                    // 4 − 3 − 1 = 0, the first checkup.
                    var currentPosition = position - (1 + ct.visitasList.Count) - 1;

                    var tvfecha = view.FindViewById<TextView>(Resource.Id.tvFecha);
                    var tvdatos = view.FindViewById<TextView>(Resource.Id.tvDatos);

                    if (ct.controlesList != null && ct.controlesList.Count > 0)
                    {

                        ControlMedico controlMedico = ct.controlesList[currentPosition];

                        string fecha = Utils.obtenerFechaCompletaPorCultura2Digitos(ct.Context, controlMedico.Fecha);

                        if (!string.IsNullOrEmpty(fecha))
                        {
                            tvfecha.Text = fecha;
                        }
                        else
                        {
                            tvfecha.Text = "";
                        }

                        // The age line is shown only when Edad has text; otherwise the row is
                        // cleared so a recycled view shows no stale age.
                        if (!string.IsNullOrEmpty(controlMedico.Edad))
                        {
                            tvdatos.Text = ct.Resources.GetString(Resource.String.edad) + ": " + controlMedico.Edad;
                        }
                        else
                        {
                            tvdatos.Text = "";
                        }

                    }
                }

                return view;
            }

        }


        #region initCarousel

        /// <summary>
        /// Builds the horizontal student carousel from the four parallel lists and the colours
        /// chosen by SetColores. initialSelect marks the highlighted student, and clicks go to
        /// OnCarouselItemClick.
        /// </summary>
        private void initCarousel(int initialSelect)
        {

            LinearLayoutManager layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = (RecyclerView)_rootView.FindViewById(Resource.Id.recyclerView);
            carouselRecyclerView.SetLayoutManager(layoutManager);


            var adapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            adapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(adapter);

        }

        /// <summary>
        /// The carousel position indexes alumnos directly, which relies on the carousel lists being
        /// built in alumnos order. Tapping the current student does nothing. For another student,
        /// the id is stored under both session keys and the data is reloaded with the overlay, but
        /// only if their level publishes health data; otherwise the container shows an alert.
        /// </summary>
        void OnCarouselItemClick(object sender, int position)
        {
            Alumno data = alumnos[position];
            if (data.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                configSalud = saludDataLayer.GetConfig(data.NivelNumero);

                if (configSalud.Publicar == 1)
                {
                    vs.PutInt(vs.ID_ALUMNO, data.Id);
                    vs.PutInt(vs.AGENDA_ID_ALUMNO, data.Id);
                    ThreadPool.QueueUserWorkItem((o) => cargaDatos(false, true));
                }
                else
                {
                    ((ContainerActivity)_activity).ShowAlert();

                }
            }
        }

        #endregion


        #region loading


        /// <summary>
        /// Does nothing while paused. Showing fades out and hides the content, hides the carousel
        /// and shows the animated indicator; hiding does the reverse. Each view is given one state,
        /// animated, and then given its final state, so the fade plays while the view changes.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if(haveToCancelTasks){
                return;
            }

            _activity.RunOnUiThread(() =>
            {
                Animation inAnim = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in_medium);
                Animation outAnim = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out_medium);

                if (show)
                {
                    contenedor.Visibility = ViewStates.Visible;
                    contenedor.StartAnimation(outAnim);
                    contenedor.Visibility = ViewStates.Gone;
                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    carouselRecyclerView.Alpha = 0;
                    loadingIndicator.StartAnimation(inAnim);
                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutCarouselContainer.Visibility = ViewStates.Gone;
                }
                else
                {
                    contenedor.Visibility = ViewStates.Gone;
                    contenedor.StartAnimation(inAnim);
                    contenedor.Visibility = ViewStates.Visible;
                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    carouselRecyclerView.Alpha = 1;
                    loadingIndicator.StartAnimation(outAnim);
                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutCarouselContainer.Visibility = ViewStates.Visible;

                }
            });
        }

        #endregion

        #region themeColor

        /// <summary>
        /// Picks a colour palette from the app's package name and applies it to the carousel
        /// fields, the header views, the tabs and the loading indicator. The first and default
        /// branches set the same resource colours, but only the first sets _colorFooter and
        /// _colorSeleccionado. Both of them then let SetCustomColors overwrite the palette when
        /// custom colours are enabled.
        /// </summary>
        private void SetColores()
        {

            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.white);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackground);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
                    selectorContainer.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.picker_colorPrimary)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    _colorPrincipal = Resources.GetColor(Resource.Color.picker_colorPrimary);
                    _colorFooter = Resources.GetColor(Resource.Color.pickerFooter);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.pickerSelected);

                    _tabLayoutSalud.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tab_indicator_claro));
                    _tabLayoutSalud.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutSalud.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)Resources.GetColor(Resource.Color.tab_indicator_claro));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
                // Both of these package names share one palette, and this branch never applies
                // custom colours. It sets _colorPrincipal from its own primary colour.
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":

                    linearLayoutSalud.SetBackgroundColor(Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm));
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary_effm);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.md_white_1000);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter_effm);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryEffm));
                    selectorContainer.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryEffm));

                    _tabLayoutSalud.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tab_indicator_claro_effm));
                    _tabLayoutSalud.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutSalud.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)Resources.GetColor(Resource.Color.tab_indicator_claro_effm));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryEffm)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);

                    _colorPrincipal = Resources.GetColor(Resource.Color.colorPrimaryEffm);

                    break;
                default:

                    _colorPrincipal = Resources.GetColor(Resource.Color.picker_colorPrimary);
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.white);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackground);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));
                    selectorContainer.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.picker_colorPrimary)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    _tabLayoutSalud.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tab_indicator_claro));
                    _tabLayoutSalud.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutSalud.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)Resources.GetColor(Resource.Color.tab_indicator_claro));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }


                    break;
            }
        }

        /// <summary>
        /// Parses five hex colours from the generated look-and-feel; Color.ParseColor throws on a
        /// malformed string. It overwrites every field the calling branch set, so it must run after
        /// that branch's assignments.
        /// </summary>
        private void SetCustomColors()
        {
            var laf = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            var colorPrincipal = Color.ParseColor(laf.PrincipalHexColor);
            var colorSelected = Color.ParseColor(laf.SelectedHexColor);
            var colorDark = Color.ParseColor(laf.DarkHexColor);
            var colorPrincipalContent = Color.ParseColor(laf.PrincipalHexColorContent);
            var colorDarkContent = Color.ParseColor(laf.DarkHexColorContent);

            _colorSeleccionadoCarrusel = colorPrincipalContent;
            // In light mode the selected carousel text uses the look-and-feel's selected colour;
            // in night mode, or when the mode is undefined, it uses white.
            _colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ? colorSelected : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.white));
            _colorNoSeleccionadoCarrusel = colorDarkContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.mainLayoutBackground));
            _colorPrincipal = colorPrincipal;
            _colorFooter = colorDark;
            _colorSeleccionado = colorSelected;

            nombreHijo.SetBackgroundColor(colorSelected);
            selectorContainer.SetBackgroundColor(colorSelected);

            linearLayoutSalud.SetBackgroundColor(Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm));
            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);

            _tabLayoutSalud.SetSelectedTabIndicatorColor((int)colorPrincipalContent);
            _tabLayoutSalud.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
            _tabLayoutSalud.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)colorPrincipalContent);

            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // A repeat count of -1 makes the Lottie animation repeat indefinitely, like Loop(true)
            // in the other branches.
            loadingIndicator.RepeatCount = -1;
        }

        #endregion
    }
}
