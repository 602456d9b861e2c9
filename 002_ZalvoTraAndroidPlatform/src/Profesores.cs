/*
 * Shows the teachers of the currently selected student, with a horizontal carousel of the family's
 * students above the list. OnCreateView finds the views and applies colors for the app package. It
 * then builds the carousel from the student list and each student's level settings, and queues
 * updateData on the thread pool. updateData runs on a worker thread: it syncs teachers and then
 * the schedule, acts on each returned action, and posts to the UI thread to refill the shared
 * teacher list and switch the empty state. The haveToCancelTasks flag links the lifecycle to the
 * worker: OnPause sets it, the worker checks it after each sync, and OnResume clears it and reruns
 * a refresh left pending.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using AndroidX.Fragment.App;
using Android.Views;
using System.Threading;
using static Android.Views.View;
using AndroidX.Core.Content;
using Com.Airbnb.Lottie;

namespace ZalvoTra.AndroidPlatform
{
    public class Profesores : AndroidX.Fragment.App.Fragment, Android.Widget.AdapterView.IOnItemClickListener
    {
        private ProfesoresController profesoresDataLayer;
        private HorarioController horarioDataLayer;
        private ZalvoTra.AL.MenuController menuDataLayer;
        /// <summary>
        /// The adapter holds this very instance, so reloadList clears and refills it in place
        /// instead of replacing it.
        /// </summary>
        private List<Profesor> profesoresList;
        private LinearLayout linearLayoutProfesores;
        private ListView listView;
        private ProfesoresListAdapter listAdapter;
        private TextView nombreHijo;
        private LinearLayout contenedor;
        private Alumno alumnoSeleccionado;
        private List<Alumno> alumnos;
        /// <summary>
        /// Written by the carousel loop, updateData and OnCarouselItemClick; reloadList reads its
        /// Publicar value to decide whether any teachers are shown.
        /// </summary>
        private ConfigVisualizacionProfesores configProfesores;
        private ConfigVisualizacionFotografias configFotos;
        /// <summary>
        /// Created in OnActivityCreated; holds session integers such as the selected student id,
        /// which reloadList and the click handlers read.
        /// </summary>
        private ZalvoTra.AL.VariablesSesionController vs;
        /// <summary>
        /// Section and screen names sent to the statistics controller each time the view is
        /// created.
        /// </summary>
        private const string SECCION = "profesores";
        private const string PANTALLA = "principal";

        private CustomSwipeRefresh refresher;

        /// <summary>
        /// These four lists run in parallel, one entry per student at the same index as in alumnos,
        /// and are passed to the carousel adapter.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        private List<int> mPublic = new List<int>();
        private Context _thiscontext;
        private Color _colorSeleccionadoCarrusel;
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;

        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;
        private TextView textViewEmptyState;
        private ImageView imageViewEmptyState;

        private View _rootView;

        /// <summary>
        /// Screen name sent to analytics on every OnResume.
        /// </summary>
        private string screenName = "Modulo_Profesor";

        private AndroidX.RecyclerView.Widget.RecyclerView carouselRecyclerView;
        private View noInternetConnection;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;
        private LinearLayout linearLayoutCarouselContainer;

        /// <summary>
        /// Set by OnPause and cleared by OnResume on the UI thread; read by worker threads in
        /// updateData, updateTeachers, updateHorario and by ShowLoading.
        /// </summary>
        private bool haveToCancelTasks;

        /// <summary>
        /// Set when a refresh stops because the fragment was paused, so OnResume can run it again.
        /// </summary>
        private bool refreshPendiente;

        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            HasOptionsMenu = true;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Tracking de firebase
            UtilesFirebase u = new UtilesFirebase();
            // _thiscontext is assigned in OnCreateView, which the fragment lifecycle runs before
            // OnResume.
            u.trackFirebaseAnalytics(_thiscontext, Activity, screenName);

            // Cleared before any rerun is queued, so the new updateData is not cancelled by the
            // flag left from the last pause.
            haveToCancelTasks = false;

            if (refreshPendiente)
            {
                refreshPendiente = false;
                // The pending refresh reruns with forceSync true, like the first load.
                ThreadPool.QueueUserWorkItem(o => updateData(true, "OnResume"));
            }
        }

        public override void OnPause()
        {
            // cancelar hilos
            haveToCancelTasks = true;
            // Workers poll this flag after each blocking sync, so work already in progress
            // finishes its current call and only then stops.
            base.OnPause();
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Kept for SetColores, initCarousel, SetCustomColors and analytics, which all need a
            // context.
            _thiscontext = container.Context;

            _rootView = inflater.Inflate(Resource.Layout.profesores, container, false);

            // Referencia a elementos visuales
            linearLayoutProfesores = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutProfesores);
            listView = _rootView.FindViewById<ListView>(Resource.Id.listView);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombreHijo);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);

            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.carouselContainer);

            textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.textViewEmptyState);
            imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.imageViewEmptyState);

            // Must run after the views are found, because it sets backgrounds and animations on
            // them. It must also run before initCarousel, which reads the carousel color fields
            // when it builds its adapter.
            SetColores();

            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.refresher);
            refresher.SetListView(listView);

            EstadisticasController est = new EstadisticasController();
            // Records one statistics entry each time the view is created.
            est.registrarEstadistica(SECCION, PANTALLA);

            // Sin conexion a internet
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection, null);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);

            Button btnNoInternetConnection = noInternetConnection.FindViewById<Button>(Resource.Id.btnNoInternetConnection);
            btnNoInternetConnection.Click += (object sender, EventArgs e) =>
            {
                // The button only hides the banner; setUIElement shows it again on the next
                // refresh if the session still reports no internet.
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            // Datalayers
            profesoresDataLayer = new ProfesoresController();
            menuDataLayer = new ZalvoTra.AL.MenuController();
            horarioDataLayer = new HorarioController();

            // Carrusel
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = profesoresDataLayer.getAlumnoSeleccionado();
            // Stays 0 when no student matches the selected one, so the first carousel item is
            // highlighted by default.
            int iSelected = 0;
            carouselRecyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)_rootView.FindViewById(Resource.Id.geeksTopicList);
            if (alumnos != null)
            {
                // The lists are fields that outlive the view, so they are cleared to avoid
                // duplicate entries when the view is created again.
                mNames.Clear();
                mCourses.Clear();
                mImageUrls.Clear();
                mPublic.Clear();
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);

                    ConfigVisualizacionFotografias configFotos = menuDataLayer.getConfigFotos(alumnos[i].NivelNumero);
                    // The photo URL is passed only when photo publishing is 1 for the student's
                    // level; any other value puts null at that index.
                    mImageUrls.Add((configFotos.Publicar == 1 ? alumnos[i].Foto : null));

                    if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id) iSelected = i;

                    // Overwritten on each pass, so after the loop it holds the last student's
                    // config until updateData replaces it with the selected student's config.
                    configProfesores = profesoresDataLayer.GetConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configProfesores.Publicar);
                }

                initCarousel(iSelected);
            }
            // The carousel stays invisible until updateData finishes and sets alpha back to 1.
            carouselRecyclerView.Alpha = 0.0f;


            // Obtener profesores y horario alumnos
            ThreadPool.QueueUserWorkItem(o => updateData(true, "OnCreateView"));

            return _rootView;
        }


        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // A null adapter makes the first finished updateData create it and attach the click
            // listener.
            profesoresList = new List<Profesor>();
            listAdapter = null;

            vs = new ZalvoTra.AL.VariablesSesionController();

            refresher.SetColorScheme(Resource.Color.primary);
            // Pull-to-refresh always forces a sync.
            refresher.Refresh += this.refreshHandle;
        }

        void refreshHandle(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(o => updateData(true, "refreshHandle"));
        }

        /// <summary>
        /// Worker-thread flow: show loading, resolve the selected student and its level configs,
        /// sync teachers and then the schedule, and finally update the UI on the UI thread. Any
        /// step that returns false ends the run.
        /// </summary>
        private void updateData(bool forceSync, string calledFrom)
        {
            System.Console.WriteLine("updateData, called from: " +calledFrom);

            Activity.RunOnUiThread(() =>
            {
                ShowLoading(true);
            });

            alumnos = menuDataLayer.getAlumnos();

            alumnoSeleccionado = profesoresDataLayer.getAlumnoSeleccionado();

            // no hay alumnos cargados...
            if (alumnoSeleccionado == null)
            {
                ((ContainerActivity)Activity).ReloadMenuPrincipal();
                return;
            }

            // Both configs follow the selected student's level; reloadList uses the teacher config
            // and the list adapter gets the photo config.
            configProfesores = profesoresDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);

            configFotos = menuDataLayer.getConfigFotos(alumnoSeleccionado.NivelNumero);

            // Actualizar profesores
            if (!updateTeachers(forceSync))
                return;

            // Actualizar horario
            if (!updateHorario(false))
                return;

            // When the fragment was paused during the syncs, the UI is left untouched and
            // refreshPendiente makes OnResume queue a fresh run.
            if (haveToCancelTasks)
            {
                refreshPendiente = true;
                return;
            }

            Activity.RunOnUiThread(() =>
            {
                reloadList();
                setUIElement();

                // The adapter is created once and keeps a reference to profesoresList. reloadList
                // refills that same list, so later refreshes only need NotifyDataSetChanged. The
                // empty-state views are chosen after every reload.
                if (listAdapter == null)
                {
                    listAdapter = new ProfesoresListAdapter(Activity, profesoresList, configFotos, alumnoSeleccionado);
                    listView.Adapter = listAdapter;

                    listView.OnItemClickListener = this;
                }
                else
                {
                    listAdapter.NotifyDataSetChanged();
                }

                // An empty list, including one left empty because the level does not publish
                // teachers, hides the list and shows the empty-state text and image.
                if (profesoresList.Count == 0)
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
                // Also stops the pull-to-refresh spinner when the run began from a swipe.
                refresher.Refreshing = false;
                carouselRecyclerView.Alpha = 1.0f;
            });
        }

        private void setUIElement()
        {
            try
            {
                // A missing HAS_INTERNET value defaults to 1 and counts as connected; any other
                // value shows the banner.
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else
                {
                    noInternetConnection.Visibility = ViewStates.Gone;
                }

                if (alumnoSeleccionado != null)
                {
                    nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
                }
            }
            catch (Exception e)
            {
                // Failures here are only logged, so the rest of the UI update in updateData still
                // runs.
                Console.WriteLine("Error setUIElement: " + e.Message);
            }
        }

        /// <summary>
        /// Runs on the worker thread and returns true when updateData may go on. It returns false
        /// when the fragment was paused during the sync or the action asks to close the session.
        /// </summary>
        private bool updateHorario(bool forceSync)
        {
            Console.WriteLine("updateHorario begin...");

            // Blocking call; the returned action decides what happens next.
            ManejadorDeErrores.Accion accion = horarioDataLayer.updateData(forceSync);

            // A result that arrives after OnPause is dropped.
            if (haveToCancelTasks)
                return false;

            // idAccion = 1 significa que se debe cerrar la sesion
            if (accion.IdAccion == 1)
            {
                Activity.RunOnUiThread(() =>
                {
                    if (!String.IsNullOrEmpty(accion.Mensaje))
                    {
                        // Mensaje is used as the name of a string resource field and looked up by
                        // reflection; if no field has that name, no toast is shown.
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(Activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    }
                    ((ContainerActivity)Activity).closeSession();
                });
                // The session is closed whether or not a message was found.
                return false;
            }
            else if (accion.IdAccion == 2)
            {
                // Action 2 only shows a toast and lets the flow go on; any other id goes on
                // silently.
                if (!String.IsNullOrEmpty(accion.Mensaje))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(Activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Same action handling as updateHorario, applied to the result of the teacher sync, and
        /// run before it in updateData.
        /// </summary>
        private bool updateTeachers(bool forceSync)
        {
            Console.WriteLine("updateTeachers begin...");
            // Actualizar profesores
            ManejadorDeErrores.Accion accion = profesoresDataLayer.updateProfesores(forceSync);

            if (haveToCancelTasks)
                return false;

            // idAccion = 1 significa que se debe cerrar la sesion
            if (accion.IdAccion == 1)
            {
                Activity.RunOnUiThread(() =>
                {
                    if (!String.IsNullOrEmpty(accion.Mensaje))
                    {
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(Activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    }
                    ((ContainerActivity)Activity).closeSession();
                });
                return false;
            }
            else if (accion.IdAccion == 2)
            {
                if (!String.IsNullOrEmpty(accion.Mensaje))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(Activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on the UI thread from updateData and refills profesoresList in place, so the
        /// adapter created on the first run sees the new data.
        /// </summary>
        private void reloadList()
        {
            if (profesoresDataLayer == null || alumnoSeleccionado == null)
            {
                Console.WriteLine("ProfesoresViewController::reloadList::alumnoSeleccionado o profesoresDataLayer nulo.");
                return;
            }

            if (profesoresList == null)
            {
                profesoresList = new List<Profesor>();
            }
            else
            {
                profesoresList.Clear();
            }

            // Teachers are loaded only when the config allows publishing, for the student id in
            // the session, with -1 when none is stored.
            if (configProfesores.Publicar == 1)
                profesoresList.AddRange(profesoresDataLayer.getProfesoresByAlumno(vs.GetInt(vs.ID_ALUMNO, -1)));
        }

        public void OnItemClick(Android.Widget.AdapterView parent, Android.Views.View v, int position, long id)
        {
            // The position indexes profesoresList directly, because that list is the one the
            // adapter displays.
            Profesor prfesor = profesoresList[position];

            // Enviamos el id del profesor en vez de pasarlo otra vez al profesor Detalle
            Intent intent = new Intent(View.Context, typeof(ProfesorDetalle));
            vs.PutInt(vs.INFORMES_ID_PROFESOR, prfesor.Id);
            StartActivity(intent);
        }


        /// <summary>
        /// Shows a dialog of student names, where each row index maps to the same index in alumnos.
        /// Picking a student other than the current one whose level publishes teachers stores its
        /// id and queues updateData without forcing a sync.
        /// </summary>
        private void muestraSeleccionarHijo()
        {
            if (alumnos != null)
            {
                {
                    System.Console.WriteLine("se lanza selector de hijo");
                    Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
                    builder.SetTitle(Resource.String.seleccionarHijo);

                    string[] alumnosString = new string[alumnos.Count];
                    for (int i = 0; i < alumnos.Count; i++)
                    {
                        alumnosString[i] = alumnos[i].Nombres;
                    }

                    ArrayAdapter adapter = new ArrayAdapter(Activity, Android.Resource.Layout.SimpleListItem1, alumnosString);

                    builder.SetAdapter(adapter, (s, args) =>
                    {
                        Android.App.AlertDialog myDialog = (Android.App.AlertDialog)s;
                        ListView listView = myDialog.ListView;

                        // Guards the tapped index against the bounds of alumnos before it is used.
                        if (args.Which >= 0 && args.Which < alumnos.Count)
                        {
                            Alumno a = alumnos[args.Which];
                            // Choosing the student already selected does nothing.
                            if (a.Id != vs.GetInt(vs.ID_ALUMNO, -1))
                            {
                                if (profesoresDataLayer.GetConfig(a.NivelNumero).Publicar == 1)
                                {
                                    // Unlike the carousel handler, this path writes only
                                    // ID_ALUMNO.
                                    vs.PutInt(vs.ID_ALUMNO, a.Id);
                                    ThreadPool.QueueUserWorkItem(o => updateData(false, "muestraSeleccionarHijo"));
                                }
                                else
                                {
                                    // Students whose level does not publish teachers are refused
                                    // with a toast, and the selection is left unchanged.
                                    Toast.MakeText(Activity, Resource.String.alumnoConConfigNoMostrar, ToastLength.Long).Show();
                                }
                            }
                        }
                    });

                    builder.Show();
                }
            }
        }

        /// <summary>
        /// Attaches a horizontal, non-reversed layout and an adapter built from the four parallel
        /// lists and the carousel colors; initialSelect is the index highlighted at start.
        /// </summary>
        private void initCarousel(int initialSelect)
        {
            var layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(_thiscontext,
                AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);

            carouselRecyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)_rootView.FindViewById(Resource.Id.geeksTopicList);
            carouselRecyclerView.SetLayoutManager(layoutManager);
            var recyclerViewAdapter =
               new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic,
                   initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);

            // Item clicks arrive with the tapped position, which OnCarouselItemClick maps back to
            // alumnos.
            recyclerViewAdapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(recyclerViewAdapter);
        }

        /// <summary>
        /// Works because alumnos and the carousel lists were filled in the same order. A tap on a
        /// different student whose level publishes teachers stores its id for both the teacher and
        /// agenda screens and queues updateData without forcing a sync.
        /// </summary>
        private void OnCarouselItemClick(object sender, int position)
        {
            Alumno a = alumnos[position];
            if (a.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                // The new student's config is read first to decide whether the switch is allowed.
                configProfesores = profesoresDataLayer.GetConfig(a.NivelNumero);

                if (configProfesores.Publicar == 1)
                {
                    vs.PutInt(vs.ID_ALUMNO, a.Id);
                    vs.PutInt(vs.AGENDA_ID_ALUMNO, a.Id);
                    ThreadPool.QueueUserWorkItem(o => updateData(false, "OnCarouselItemClick"));
                }
                else
                {
                    ((ContainerActivity)Activity).ShowAlert();

                }
            }
        }

        /// <summary>
        /// Called only through RunOnUiThread in updateData; it swaps the content container with the
        /// loading animation.
        /// </summary>
        private void ShowLoading(bool show)
        {
            // Skipped after OnPause, so the animations are not started while the fragment is
            // paused.
            if (haveToCancelTasks)
            {
                return;
            }

            Console.WriteLine("ShowLoading, show: " +show.ToString());

            Android.Views.Animations.Animation animationFadeIn = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_in);
            Android.Views.Animations.Animation animationFadeOut = Android.Views.Animations.AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_out_fast);

            // When true, the content fades out and is hidden, the carousel goes transparent and
            // the loading view fades in. When false, the steps are reversed and the carousel
            // becomes opaque again.
            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(animationFadeOut);
                contenedor.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                carouselRecyclerView.Alpha = 0.0f;
                loadingIndicator.StartAnimation(animationFadeIn);
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                contenedor.Visibility = ViewStates.Gone;
                contenedor.StartAnimation(animationFadeIn);
                contenedor.Visibility = ViewStates.Visible;
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                carouselRecyclerView.Alpha = 1.0f;
                loadingIndicator.StartAnimation(animationFadeOut);
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        private void SetColores()
        {
            // Colors and the loading animation are chosen by the app's package name. The first
            // package and the default share the same carousel colors, and only those two can
            // switch to the custom colors. The two names in the second branch share one palette.
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorpriSchnet);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.colorpriTextoSchnet);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorsecogrissch);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.fondoCarruselSchNet);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorNuevoSch));

                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    _colorPrincipal = Resources.GetColor(Resource.Color.primary_schoolnet);
                    _colorFooter = Resources.GetColor(Resource.Color.primary_dark_schoolnet);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.warna_schoolnet);

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primary_schoolnet)));

                    // When LookAndFeelController.showCustoColors() is true, SetCustomColors
                    // overwrites the colors and animation just set.
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    // Only this branch sets the teacher layout background, and it leaves
                    // _colorPrincipal, _colorFooter and _colorSeleccionado unset.
                    linearLayoutProfesores.SetBackgroundColor(Resources.GetColor(Resource.Color.colorFicticioEffm));

                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorpriseleceffm);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.colorpristartdefaulteffm);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorsecogriseffm);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.colorFicticioEffm);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorNuevoEffm));

                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primary_pelrefen)));

                    break;
                default:
                    // Matches the first package's carousel colors, but it does not set
                    // _colorPrincipal, _colorFooter or _colorSeleccionado unless custom colors are
                    // enabled.
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorpriSchnet);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.colorpriTextoSchnet);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorsecogrissch);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.fondoCarruselSchNet);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorNuevoSch));

                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primary_schoolnet)));

                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();

                    break;
            }
        }

        /* Uso de colores determinados por el colegio */
        private void SetCustomColors()
        {
            // Builds colors from the hex strings returned by LookAndFeelUtils; Color.ParseColor
            // throws if a string is not a valid color.
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            Color primarycolor = Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            Color selectedcolor = Color.ParseColor(lookAndFeelColors.SelectedHexColor);
            Color darkcolor = Color.ParseColor(lookAndFeelColors.DarkHexColor);

            Color primarecolorcontent = Color.ParseColor(lookAndFeelColors.PrincipalHexColorContent);
            Color darkcolorcontent = Color.ParseColor(lookAndFeelColors.DarkHexColorContent);

            _colorSeleccionadoCarrusel = primarecolorcontent;

            // The night-mode bits of the UI mode decide the selected text color. Light mode
            // (NightNo) uses the custom selected color; any other value, such as night mode on,
            // uses the fixed text color resource.
            _colorSeleccionadoTextoCarrusel = ((((int)Resources.Configuration.UiMode & (int)UiMode.NightMask) == (int)UiMode.NightNo) ?
                selectedcolor :
                new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorpriTextoSchnet)));

            _colorNoSeleccionadoCarrusel = darkcolorcontent;

            // The carousel background keeps the fixed resource color even with custom colors on.
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.fondoCarruselSchNet));

            _colorPrincipal = primarycolor;
            _colorFooter = darkcolor;
            _colorSeleccionado = selectedcolor;

            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            linearLayoutProfesores.SetBackgroundColor(Resources.GetColor(Resource.Color.colorFicticioEffm));

            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // A repeat count of -1 makes the loading animation loop without end, like Loop(true)
            // in the other branches.
            loadingIndicator.RepeatCount = -1;
        }
    }
}
