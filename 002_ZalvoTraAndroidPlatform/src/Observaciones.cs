/*
 * Shows the observations of one student for one period in a fragment. OnCreateView finds the
 * views, applies colors by app package, fills a student carousel and builds the period tabs, and
 * OnActivityCreated queues cargaDatos on the thread pool. cargaDatos can sync through updateData,
 * then rereads the students, config and ProfJefe, and posts one UI-thread block that rebuilds the
 * list, the empty state and the ProfJefe button. Tab, recycler and carousel taps store the new
 * period or student in the session store and queue cargaDatos again. OnPause sets
 * haveToCancelTasks so a running load stops and marks itself pending, and OnResume restarts that
 * load.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Airbnb.Lottie;
using System.Globalization;
using ZalvoTra.AL;
using Google.Android.Material.Tabs;
using static Android.Views.View;
using Fragment = AndroidX.Fragment.App.Fragment;
using Android.Text;

namespace ZalvoTra.AndroidPlatform
{

    /// <summary>
    /// Implements the list item click interface because cargaDatos sets this fragment as the list's
    /// listener, so OnItemClick receives taps on observation rows.
    /// </summary>
    public class Observaciones : Fragment, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// SECCION and PANTALLA are the two keys passed to registrarEstadistica each time the view
        /// is created.
        /// </summary>
        const string SECCION = "observaciones";
        const string PANTALLA = "principal";

        /// <summary>
        /// This period number is passed to both observation queries in reloadList. It stays -1
        /// until a tab or recycler period tap sets it.
        /// </summary>
        int numeroPeriodo = -1;
        ObservacionesController observacionesDataLayer;

        MenuController menuDataLayer;
        /// <summary>
        /// This list is created in OnActivityCreated and then refilled in place by reloadList. The
        /// list adapter shares it, and OnItemClick indexes it by row position.
        /// </summary>
        List<Observacion> asignaturasObservacionesList;
        ObservacionPj observacionPj;
        ProfJefe profJefe;
        ObservacionesListAdapter listAdapter;
        List<Alumno> alumnos;
        Alumno alumnoSeleccionado;
        List<Periodo> periodosList;
        Periodo periodoSeleccionado;
        /// <summary>
        /// Holds whichever config was read last. OnCreateView leaves the last student's config
        /// here, cargaDatos the selected student's, and OnCarouselItemClick the tapped student's.
        /// </summary>
        ConfigVisualizacionObservaciones configObservaciones;
       
        VariablesSesionController vs;
        private bool fromDetail = false;

        LinearLayout linearLayoutObservacion;
        ListView listView;
        LinearLayout contenedor;
        LinearLayout layout_verObservacionProfJefe;
        Button btn_verObservacionProfJefe;
        Button periodoButton;
        LinearLayout promedioLayout;
        TextView promedioText;
        TextView profesorText;

        CustomSwipeRefresh refresher;

        /// <summary>
        /// Captured in OnActivityCreated before the first load is queued. Background loads post
        /// every UI change through it.
        /// </summary>
        Android.App.Activity _activity;

        Android.Graphics.Color _colorSeleccionadoCarrusel;
        Android.Graphics.Color _colorSeleccionadoTextoCarrusel;
        Android.Graphics.Color _colorNoSeleccionadoCarrusel;
        Android.Graphics.Color _colorFondoCarrusel;
        Android.Graphics.Color _colorPrincipal;
        Android.Graphics.Color _colorSeleccionado;
        Android.Graphics.Color _colorFooter;



        TextView textViewEmptyState;
        ImageView imageViewEmptyState;

        RecyclerView _recyclerViewPeriodos;
        TabLayout _tabLayoutPeriodos;



        View _rootView;
        RecyclerView carouselRecyclerView;

    


        Android.Content.Context _thiscontext;
        private View noInternetConnection;
        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator;
        LinearLayout linearLayoutCarouselContainer;
        LinearLayout relativeLayoutMenu;

        /// <summary>
        /// OnPause sets this flag and OnResume clears it. Worker threads read it to abandon a load,
        /// and ShowLoading reads it to do nothing.
        /// </summary>
        bool haveToCancelTasks = false;
        /// <summary>
        /// Set when a load is abandoned while paused. OnResume consumes it and queues one local
        /// reload with no sync.
        /// </summary>
        bool cargaPendiente = false;
        /// <summary>
        /// Kept so that the next load can detach this handler before attaching a fresh one.
        /// </summary>
        EventHandler verObservacionProfJefeClick;


        /// <summary>
        /// mNames, mCourses, mImageUrls and mPublic are parallel lists in alumnos order. One
        /// carousel position therefore indexes all of them and alumnos alike.
        /// </summary>
        List<string> mNames = new List<string>();
        List<string> mCourses = new List<string>();
        List<string> mImageUrls = new List<string>();


        /// <summary>
        /// Holds the Publicar flag of each student's observation config, at the same index as that
        /// student in alumnos.
        /// </summary>
        List<int> mPublic = new List<int>();

        String screenName = "Modulo_Observaciones";
        /// <summary>
        /// The order of steps matters. Views are looked up before SetColores, because it styles the
        /// loader, the tabs and the layout background. SetColores runs before initCarousel, because
        /// the carousel adapter takes the colors it sets. vs is created before setPeriodosData,
        /// which writes the period to it.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _thiscontext = container.Context;
            _rootView = inflater.Inflate(Resource.Layout.fragment_Observaciones, container, false);


            linearLayoutObservacion = (LinearLayout)_rootView.FindViewById(Resource.Id.observacion_layout_observacion);
          


            listView = (ListView)_rootView.FindViewById(Resource.Id.observacion_list);
            contenedor = (LinearLayout)_rootView.FindViewById(Resource.Id.AgendaScrollContenedor);
            periodoButton = (Button)_rootView.FindViewById(Resource.Id.observacion_btn_periodo);


            refresher = (CustomSwipeRefresh)_rootView.FindViewById(Resource.Id.observacion_refresher);

            loadingIndicator = (LottieAnimationView)_rootView.FindViewById(Resource.Id.observacion_btn_loadingIndicator);
            linearLayoutLoadingIndicator = (LinearLayout)_rootView.FindViewById(Resource.Id.observacion_linearLayout_loadingIndicator);
            linearLayoutCarouselContainer = (LinearLayout)_rootView.FindViewById(Resource.Id.observacion_linearLayout_carouselLayout);
            relativeLayoutMenu = (LinearLayout)_rootView.FindViewById(Resource.Id.observacionlayoutMenu);

            _recyclerViewPeriodos = (RecyclerView)_rootView.FindViewById(Resource.Id.observacion_recyclerView_periodos);
            _tabLayoutPeriodos = (TabLayout)_rootView.FindViewById(Resource.Id.observacion_tabLayout_periodos);

            layout_verObservacionProfJefe = (LinearLayout)_rootView.FindViewById(Resource.Id.observacion_layout_verObservacionprofJefe);
            btn_verObservacionProfJefe = (Button)_rootView.FindViewById(Resource.Id.observacion_btn_verObservacionProfJefe);

            textViewEmptyState = (TextView)_rootView.FindViewById(Resource.Id.observacion_textview_emptyState);
            imageViewEmptyState = (ImageView)_rootView.FindViewById(Resource.Id.observacion_imageview_emptyState);

            refresher.SetListView(listView);

            SetColores();


            //CONTROLLERS


            vs = new VariablesSesionController();
            observacionesDataLayer = new ObservacionesController();

            // Records one statistics entry for this section and screen on every view creation.
            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);


            // The banner is inserted at index 0 of the root, so it comes before the other
            // children. Because the root is cast to ViewGroup, the layout root must be a
            // ViewGroup.
            noInternetConnection = inflater.Inflate(Resource.Layout.layout_noInternetConnection, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);

            var btn_noInternetConnection = noInternetConnection.FindViewById<Button>(Resource.Id.layoutnointernt_btn_reintentarconnt);
            // The retry button only hides the banner. It does not queue a new load.
            btn_noInternetConnection.Click += (sender, e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };



            //OBTENEMOS DATOS
            menuDataLayer = new MenuController();
            // These reads run on the UI thread here. Later loads repeat them on a worker thread
            // inside cargaDatos.
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = observacionesDataLayer.getAlumnoSeleccionado();

            var selectedAlumno = 0;

            // With a null student list the loop is skipped and no carousel adapter is set.
            if (alumnos != null)
            {
                for (var i = 0; i < alumnos.Count; i++)
                {

                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // A photo URL is kept only when the student's level publishes photos.
                    // Otherwise null is added, so the indexes of the parallel lists stay aligned.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);

                    // selectedAlumno stays 0 when no student matches. For example, with no
                    // selected student in the session, the first card is highlighted.
                    if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        selectedAlumno = i;
                    }
                    // Each pass overwrites configObservaciones, so after the loop it holds the
                    // last student's config.
                    configObservaciones = observacionesDataLayer.GetConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configObservaciones.Publicar);

                }
                initCarousel(selectedAlumno);
            }
            // Runs even when alumnos is null, so the carousel view is looked up here as well;
            // the carousel stays hidden until a load finishes.
            carouselRecyclerView = _rootView.FindViewById(Resource.Id.carousel_recycler_view) as RecyclerView;
            carouselRecyclerView.Alpha = 0;


            // Builds the periods from alumnoSeleccionado and menuDataLayer, which are both set
            // above.
            setPeriodosData();


          
            
            return _rootView;
        }


        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            // Set this to true if you want the fragment to handle menu options.
            HasOptionsMenu = true;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Stored before the load is queued, because cargaDatos dereferences it on the worker
            // thread.
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);


            // Created here, before the first load, because reloadList clears and refills this list
            // instead of replacing it.
            asignaturasObservacionesList = new List<Observacion>();
            bool mustSync = true;
            SeccionesController seccionesController = new SeccionesController();
            // The arguments to mustSync are kept exactly as given. A false result makes the first
            // load read local data only.
            if (!seccionesController.mustSync(8, 0))
                mustSync = false;

            // The load runs off the UI thread and touches views only through RunOnUiThread.
            System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(mustSync));


            // The Refresh handler is attached after the first load is queued, and each pull queues
            // another load of its own.
            refresher.SetColorScheme(Resource.Color.refresh_color_scheme);
            refresher.Refresh += refreshHandle;

        }

        /// <summary>
        /// Pull-to-refresh asks for a sync, but cargaDatos asks mustSync again. A refresh may
        /// therefore reload local data only.
        /// </summary>
        private void refreshHandle(object sender, EventArgs e)
        {

            System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(true));

        }



        public override void OnResume()
        {
            base.OnResume();
            Console.WriteLine("onResume");
            var utilesFirebase = new UtilesFirebase();
            // Screen tracking is sent on every resume, including when returning from the detail
            // screen.
            utilesFirebase.trackFirebaseAnalytics(_thiscontext, Activity, screenName);

            // The flag is cleared before the pending check, so the restarted load is not abandoned
            // straight away.
            haveToCancelTasks = false;
            if (cargaPendiente)
            {
                cargaPendiente = false;
                System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
            }

        }

        public override void OnPause()
        {
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// Runs the load on a worker thread. With actualiza true it asks mustSync again, which may
        /// turn the sync off, and a failed sync ends the load. It then reads the students, the
        /// selected student, that student's config and the ProfJefe for its course. If the fragment
        /// was paused meanwhile, the work is left pending for OnResume. Otherwise every view update
        /// is posted to the UI thread in one block.
        /// </summary>
        private void cargaDatos(Boolean actualiza)
        {
            try
            {
                Console.WriteLine("cargaDatos: 1");
                // Posted instead of called directly, since this method runs on a pool thread.
                _activity.RunOnUiThread(() => ShowLoading(true));
                Console.WriteLine("cargaDatos: 2");
                // Each load creates fresh controllers, which also replaces the instances that the
                // UI handlers use afterwards.
                observacionesDataLayer = new ObservacionesController();
                Console.WriteLine("cargaDatos: 3");
                menuDataLayer = new MenuController();
                Console.WriteLine("cargaDatos: 4");

                if (actualiza)
                {
                    Console.WriteLine("cargaDatos: 5");
                    if (!new SeccionesController().mustSync(8,0))
                    {
                        Console.WriteLine("cargaDatos: 6");
                        actualiza = false;
                        Console.WriteLine("cargaDatos: 7");
                    }
                    Console.WriteLine("cargaDatos: 8");

                }
                Console.WriteLine("cargaDatos: 9");

                if (actualiza)
                {
                    Console.WriteLine("cargaDatos: 10");
                    if (updateData() == false)
                    {
                        // A failure caused by pausing leaves the load pending for OnResume. A
                        // failure from an IdAccion result while the fragment is active does not.
                        cargaPendiente = haveToCancelTasks;
                        _activity.RunOnUiThread(() =>
                        {
                            ShowLoading(false);
                            refresher.Refreshing = false;
                        });
                        return;
                    }
                }
                Console.WriteLine("cargaDatos: 11");
                alumnos = menuDataLayer.getAlumnos();
                Console.WriteLine("cargaDatos: 12");
                alumnoSeleccionado = observacionesDataLayer.getAlumnoSeleccionado();
                Console.WriteLine("cargaDatos: 13");
                // Without a selected student nothing is posted. Instead the container activity's
                // ReloadMenuPrincipal is called, from this worker thread.
                if (alumnoSeleccionado != null)
                {
                    Console.WriteLine("cargaDatos: 14");
                    configObservaciones = observacionesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
                    Console.WriteLine("cargaDatos: 15");
                    // The ProfJefe is looked up by the student's course string, not by the student
                    // id.
                    profJefe = menuDataLayer.getProfJefeByCurso(alumnoSeleccionado.Curso);
                    Console.WriteLine("cargaDatos: 16");

                    // Checked after the reads and before posting, so no view work is queued while
                    // paused. The refresher and loader are left as they are for the rerun.
                    if (haveToCancelTasks)
                    {
                        cargaPendiente = true;
                        return;
                    }


                    Console.WriteLine("cargaDatos: 17");
                    _activity.RunOnUiThread(() =>
                    {
                        // reloadList must run before the adapter is built, because it fills the
                        // list and observacionPj that the adapter receives.
                        reloadList();
                        Console.WriteLine("cargaDatos: 18");
                        setUIElement();

                        Console.WriteLine("cargaDatos: 19");

                        Console.WriteLine("cargaDatos: " + Newtonsoft.Json.JsonConvert.SerializeObject(asignaturasObservacionesList));
                        // A new adapter is built on each load, around the same list object that
                        // reloadList refilled.
                        listAdapter = new ObservacionesListAdapter(_activity, asignaturasObservacionesList, observacionPj, profJefe);
                        listView.Adapter = listAdapter;
                        listView.OnItemClickListener = this;
                        // With zero rows, the empty-state text and image take the place of the
                        // list.
                        if (asignaturasObservacionesList.Count ==0)
                        {
                            textViewEmptyState.Visibility= ViewStates.Visible;
                            imageViewEmptyState.Visibility = ViewStates.Visible;
                            listView.Visibility= ViewStates.Gone;

                        }
                        else
                        {
                            textViewEmptyState.Visibility = ViewStates.Gone;
                            imageViewEmptyState.Visibility = ViewStates.Gone;
                            listView.Visibility = ViewStates.Visible;
                        }

                        // The previous load's handler is removed before the new one is added, so
                        // one tap runs the launch once.
                        if (verObservacionProfJefeClick != null)
                            btn_verObservacionProfJefe.Click -= verObservacionProfJefeClick;
                        // The handler reads observacionPj and periodoSeleccionado at tap time, so
                        // it uses the values from the latest load. It stores the observation text,
                        // the period name and the PJ type for ObservacionesDetalle, then launches
                        // that screen with ClearTop.
                        verObservacionProfJefeClick = (sender, e) =>
                        {
                            Intent intent = new Intent(View.Context, typeof(ObservacionesDetalle));
                            intent.AddFlags(ActivityFlags.ClearTop);
                            vs.PutString(vs.OBSERVACION_PROFESOR_JEFE, observacionPj.Obs);
                            vs.PutString(vs.OBSERVACION_PERIODO_NOMBRE, periodoSeleccionado.Nombre);
                            vs.PutInt(vs.OBSERVACION_TIPO, ObservacionesController.OBSERVACION_PJ);
                            StartActivity(intent);
                        };
                        btn_verObservacionProfJefe.Click += verObservacionProfJefeClick;
                        ShowLoading(false);
                        refresher.Refreshing = false;

                        // The carousel becomes visible only here, after a load completes.
                        carouselRecyclerView.Alpha = 1;
                    });
                }
                else
                {
                    ((ContainerActivity)_activity).ReloadMenuPrincipal();
                }
            }
            catch (System.Exception ex)
            {
                // Nothing on screen is reset here, so the views keep whatever state the load had
                // reached.
                Console.WriteLine("Error cargaDatos: " + ex.Message);
            }

        }

        /// <summary>
        /// Builds periodosList with a final-period entry first, followed by the selected student's
        /// periods from menuDataLayer, then passes it to MostrarPeriodos. Tab and recycler
        /// positions index this list, so the final period is always at position 0.
        /// </summary>
        private void setPeriodosData()
        {
            Periodo periodoFinal = new Periodo();
            periodoFinal.Numero = ObservacionesController.PERIODO_FINAL;
            periodoFinal.Nombre = Resources.GetString(Resource.String.periodo_final);
            periodosList = new List<Periodo>();
            periodosList.Add(periodoFinal);
            // The final period is written as the session's selected period and read back just
            // after. Find therefore looks for the first entry, whose Numero was set to that same
            // value.
            vs.PutInt(vs.OBSERVACION_PERIODO, periodoFinal.Numero);

            int idPeriodoSeleccionado = vs.GetInt(vs.OBSERVACION_PERIODO, -1);
            // Without a selected student, the list holds only the final entry.
            if (alumnoSeleccionado != null)
                periodosList.AddRange(menuDataLayer.getPeriodos(alumnoSeleccionado.NivelNumero));
            periodoSeleccionado = periodosList.Find(x => x.Numero == idPeriodoSeleccionado);

            MostrarPeriodos();
        }

        /// <summary>
        /// Runs the remote update on the calling worker thread and turns its result into toasts.
        /// IdAccion 1 shows the message, closes the session and returns false. IdAccion 2 shows the
        /// message and returns true, and any other value returns true without a toast. Mensaje
        /// names a field of Resource.String, found by reflection, whose value is the string
        /// resource id. An unknown name produces no toast.
        /// </summary>
        private Boolean updateData()
        {
            ManejadorDeErrores.Accion accion = observacionesDataLayer.updateObservaciones();

            // Checked after the update, so a paused fragment gets no toast and the caller marks
            // the load pending.
            if (haveToCancelTasks)
                return false;

            Type stringType = typeof(Resource.String);

            if (accion.IdAccion == 1)
            {
                _activity.RunOnUiThread(() =>
                {
                    if (!System.String.IsNullOrEmpty(accion.Mensaje))
                    {
                        var campo = stringType.GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    }
                    ((ContainerActivity)_activity).closeSession();
                });
                return false;
            }
            if (accion.IdAccion == 2)
            {
                if (!System.String.IsNullOrEmpty(accion.Mensaje))
                {
                    _activity.RunOnUiThread(() =>
                    {
                        var campo = stringType.GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    });
                }
            }

            return true;
        }

        /// <summary>
        /// Must run on the UI thread, since it changes the visibility of the ProfJefe button
        /// layout. The list is refilled in place, so the adapter and OnItemClick keep seeing the
        /// same instance. The button shows only when observacionPj exists and its Obs is non-empty.
        /// A null record, null text or empty text hides it.
        /// </summary>
        private void reloadList()
        {
            asignaturasObservacionesList.Clear();
            // Both queries use numeroPeriodo, which only the tab and recycler period handlers set.
            asignaturasObservacionesList.AddRange(observacionesDataLayer.getObservaciones(alumnoSeleccionado.Id, numeroPeriodo));
            observacionPj = observacionesDataLayer.getObservacionesPj(alumnoSeleccionado.Id, numeroPeriodo);

            Console.WriteLine("reloadList::observacionPj: " + Newtonsoft.Json.JsonConvert.SerializeObject(observacionPj));

            Console.WriteLine("btnObservacionPJ:: " + Newtonsoft.Json.JsonConvert.SerializeObject(observacionPj));
            if (observacionPj != null)
            {
                if (observacionPj.Obs != null && !observacionPj.Obs.Equals(string.Empty))
                {
                    layout_verObservacionProfJefe.Visibility = ViewStates.Visible;
                }
                else
                {
                    layout_verObservacionProfJefe.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                layout_verObservacionProfJefe.Visibility = ViewStates.Gone;
            }

            Console.WriteLine("reloadList: " + Newtonsoft.Json.JsonConvert.SerializeObject(asignaturasObservacionesList));
        }

        /// <summary>
        /// HAS_INTERNET defaults to 1, so a missing value counts as online and hides the banner.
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


                // If Find matched no period, periodoSeleccionado is null here, and the exception
                // that follows is logged by the catch below.
                periodoButton.Text = periodoSeleccionado.Nombre;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine("Error setUIElement: " + ex.Message);
            }

        }

        /// <summary>
        /// Shows the same periodosList in two ways: as a horizontal RecyclerView and as scrollable
        /// tabs. Both tap paths end in the same session write and reload.
        /// </summary>
        private void MostrarPeriodos()
        {
            LinearLayoutManager horizontalLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);

            _recyclerViewPeriodos.SetLayoutManager(horizontalLayoutManager);

            PeriodosAdapter periodosAdapter = new PeriodosAdapter(periodosList, Resource.Layout.fragment_observaciones_periodos, _thiscontext);
            periodosAdapter.PeriodoItemClick += OnPeriodosItemClick;
            _recyclerViewPeriodos.SetAdapter(periodosAdapter);

            for (int i = 0; i < periodosList.Count; i++)
            {
                // One tab is appended per period in list order, so a tab's position equals its
                // index in periodosList.
                _tabLayoutPeriodos.AddTab(_tabLayoutPeriodos.NewTab().SetText(periodosList[i].Nombre));
            }
            _tabLayoutPeriodos.TabMode = TabLayout.ModeScrollable;

            // Removing the handler before adding it keeps a single subscription if this method
            // runs again.
            _tabLayoutPeriodos.TabSelected -= _tabLayoutPeriodo_TabSelected;
            _tabLayoutPeriodos.TabSelected += _tabLayoutPeriodo_TabSelected;
        }

        /// <summary>
        /// Maps the tab position to periodosList. Choosing the period already stored in the session
        /// does nothing. Example: with the final entry stored, selecting position 0 is ignored,
        /// while position 2 stores periodosList[2].Numero, sets numeroPeriodo and
        /// periodoSeleccionado, and queues a local reload.
        /// </summary>
        private void _tabLayoutPeriodo_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            int periodo = periodosList[e.Tab.Position].Numero;
            Console.WriteLine("OnPeriodosItemClick 1 " + periodo);
            if (periodo != vs.GetInt(vs.OBSERVACION_PERIODO, -1))
            {
                vs.PutInt(vs.OBSERVACION_PERIODO, periodo);
                Console.WriteLine("OnPeriodosItemClick 2");
                Console.WriteLine("OBSERVACION_PERIODO 2:: " + vs.GetInt(vs.OBSERVACION_PERIODO, -1));

                numeroPeriodo = periodo;
                periodoSeleccionado = periodosList[e.Tab.Position];

                System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
            }
        }

        /// <summary>
        /// Follows the same steps as the tab handler, using the recycler's item index in place of
        /// the tab position.
        /// </summary>
        private void OnPeriodosItemClick(object sender, int e)
        {
            int periodo = periodosList[e].Numero;
            Console.WriteLine("OnPeriodosItemClick 1 " + periodo);
            if (periodo != vs.GetInt(vs.OBSERVACION_PERIODO, -1))
            {
                vs.PutInt(vs.OBSERVACION_PERIODO, periodo);
                Console.WriteLine("OnPeriodosItemClick 2");
                Console.WriteLine("OBSERVACION_PERIODO 2:: " + vs.GetInt(vs.OBSERVACION_PERIODO, -1));

                numeroPeriodo = periodo;
                periodoSeleccionado = periodosList[e];

                System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
            }
        }


        /// <summary>
        /// The row position indexes asignaturasObservacionesList directly, so it must be the same
        /// list the adapter holds. The session gets the subject type, the observation id, the
        /// subject name and the period name. The ProfJefe text is reset to empty, replacing any
        /// value the ProfJefe button stored.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 1");
            //Se toma el objeto a mostrar
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 7");
            Observacion asignaturaObservacion = asignaturasObservacionesList[position];
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 8");
            vs.PutInt(vs.OBSERVACION_TIPO, ObservacionesController.OBSERVACION_ASIGNATURA);
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 9");
            vs.PutInt(vs.OBSERVACION_ID, asignaturaObservacion.IdObservacion);
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 10");
            vs.PutString(vs.OBSERVACION_NOMBRE_ASIGNATURA, asignaturaObservacion.NombreInternoAsig);
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 11");
            Console.WriteLine("OBSERVACIONES.OnItemClick:: " + Newtonsoft.Json.JsonConvert.SerializeObject(asignaturasObservacionesList));
            Console.WriteLine("OBSERVACIONES.OnItemClick:: 12");
            vs.PutString(vs.OBSERVACION_PERIODO_NOMBRE, periodoSeleccionado.Nombre);
            vs.PutString(vs.OBSERVACION_PROFESOR_JEFE, string.Empty);
            Intent intent = new Intent(View.Context, typeof(ObservacionesDetalle));
            fromDetail = true;
            StartActivity(intent);
        }

        /// <summary>
        /// Builds a single-choice dialog of student names in alumnos order, and range-checks the
        /// picked index before using it. Picking the student already in the session does nothing.
        /// Otherwise the student is stored and loaded only when its level publishes observations,
        /// and a toast is shown when it does not. Here cargaDatos runs directly inside the dialog
        /// callback, not on the thread pool.
        /// </summary>
        private void muestraSeleccionarHijo()
        {
            if (alumnos != null)
            {
                Console.WriteLine("se lanza selector de hijo");
                var builder = new Android.App.AlertDialog.Builder(_activity);
                builder.SetTitle(Resource.String.seleccioneHijo);

                var strings = new string[alumnos.Count];


                for (int i = 0; i < alumnos.Count; i++)
                {
                    strings[i] = alumnos[i].Nombres;
                }

                var adapter = new ArrayAdapter(_activity, Android.Resource.Layout.SimpleListItemSingleChoice, strings);

                builder.SetAdapter(adapter, (s, args) =>
                {
                    var x = ((Android.App.AlertDialog)s).ListView;

                    if (args.Which >= 0 && args.Which < alumnos.Count)
                    {
                        var alumno = alumnos[args.Which];
                        if (alumno.Id != vs.GetInt(vs.ID_ALUMNO, -1))
                        {
                            if (observacionesDataLayer.GetConfig(alumno.NivelNumero).Publicar == 1)
                            {
                                vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                                cargaDatos(false);
                            }
                            else
                            {
                                Toast.MakeText(_activity, Resource.String.no_publica_datos_alumno, ToastLength.Long).Show();
                            }
                        }
                    }

                });


                builder.Show();

            }
        }

        /// <summary>
        /// Uses the same dialog pattern over periodosList. A period number that differs from
        /// periodoSeleccionado.Numero is stored in the session, and a local reload is queued.
        /// </summary>
        private void muestraSeleccionarPeriodo()
        {
            if (periodosList != null)
            {
                Console.WriteLine("se lanza selector de periodos");
                var builder = new Android.App.AlertDialog.Builder(_activity);
                builder.SetTitle(Resource.String.seleccionePeriodo);

                var strings = new string[periodosList.Count];


                for (int i = 0; i < periodosList.Count; i++)
                {
                    strings[i] = periodosList[i].Nombre;
                }

                var adapter = new ArrayAdapter(_activity, Android.Resource.Layout.SimpleListItemSingleChoice, strings);

                builder.SetAdapter(adapter, (s, args) =>
                {
                    var x = ((Android.App.AlertDialog)s).ListView;

                    if (args.Which >= 0 && args.Which < periodosList.Count)
                    {
                        var periodo = periodosList[args.Which].Numero;
                        if (periodo != periodoSeleccionado.Numero)
                        {
                            vs.PutInt(vs.OBSERVACION_PERIODO, periodo);
                            System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
                        }
                    }
                });


                builder.Show();
            }
        }

        /// <summary>
        /// The observations menu is added only when a session user exists and its Tipo is 1. Other
        /// users get only the base menu.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);

            Usuario usuario = LoginController.Instance.getSession();

            if (usuario != null && usuario.Tipo == 1)
            {
               
                menuInflater.Inflate(Resource.Menu.menu_observaciones, menu);
            }


        }

        /// <summary>
        /// The period item is reported as handled here, with no further action. Every other item
        /// goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.observacion_btn_periodo)
            {
                return true;
            }
           
            return base.OnOptionsItemSelected(item);
        }

        #region carousel
        /**********CAROUSEL *************/

        private void initCarousel(int initialSelect)
        {
            // initialSelect is the alumnos index highlighted first. The four parallel lists go
            // into the adapter together, so they must have equal length.
            LinearLayoutManager horizontalLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = _rootView.FindViewById(Resource.Id.carousel_recycler_view) as RecyclerView;
            carouselRecyclerView.SetLayoutManager(horizontalLayoutManager);

            lib_carousel_android.CarouselViewAdapter carouselViewAdapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            carouselViewAdapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(carouselViewAdapter);
        }

        /// <summary>
        /// position indexes alumnos, which relies on the carousel being built from lists in that
        /// order. Tapping the student already in the session does nothing. When the level publishes
        /// observations, the id is stored for this screen and for the agenda, then a local reload
        /// is queued. Otherwise the container activity's alert is shown and the session is left
        /// unchanged.
        /// </summary>
        private void OnCarouselItemClick(object sender, int position)
        {
            Alumno alumno = alumnos[position];

            if (alumno.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                configObservaciones = observacionesDataLayer.GetConfig(alumno.NivelNumero);
                if (configObservaciones.Publicar == 1)
                {
                    vs.PutInt(vs.ID_ALUMNO, alumno.Id);

                    //En agenda se necesita el idalumno para crear nuevos eventos academicos.
                    vs.PutInt(vs.AGENDA_ID_ALUMNO, alumno.Id);

                    System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
                }
                else
                {
                    ((ContainerActivity)_activity).ShowAlert();
                }
            }
        }

        /// <summary>
        /// Returns the number of the first period of the given level whose start is strictly before
        /// now and whose end is strictly after now. Both dates are parsed with en-US rules. A
        /// period whose dates fail to parse is logged and skipped. When no period matches, -10000
        /// is returned.
        /// </summary>
        private int getPeriodoActual(int nivel)
        {
            List<Periodo> periodosL = new MenuController().getPeriodos(nivel);
            DateTime today = DateTime.Now;
            foreach (Periodo periodo in periodosL)
            {
                try
                {
                    DateTime startDate = DateTime.Parse(periodo.FechaInicio, CultureInfo.CreateSpecificCulture("en-US"));
                    DateTime endDate = DateTime.Parse(periodo.FechaTermino, CultureInfo.CreateSpecificCulture("en-US"));

                    // CompareTo returns 0 at the exact start or end instant, so those two instants
                    // do not count as inside the period.
                    if (DateTime.Now.CompareTo(startDate) > 0 && endDate.CompareTo(DateTime.Now) > 0)
                    {
                        return periodo.Numero;
                    }
                }
                catch (FormatException exc)
                {
                    Console.WriteLine("Formato de la fecha no valido:" + exc);
                }

            }
            return -10000;
        }
        #endregion

        /// <summary>
        /// Swaps the content and the loader. With show true, it fades the content out and hides it,
        /// makes the carousel transparent, hides the carousel container and fades the loader in.
        /// With false it does the reverse. Each view is made visible before its animation starts
        /// and set to its final visibility right after. While paused it returns at once, leaving
        /// the views as they were.
        /// </summary>
        private void ShowLoading(Boolean show)
        {
            if (haveToCancelTasks)
                return;

            // Both animations are loaded from _activity on every call, so this method needs the
            // activity captured in OnActivityCreated.
            Android.Views.Animations.Animation fadeInAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.anim_fadeIn);
            Android.Views.Animations.Animation fadeOutAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.anim_fadeOut);

            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(fadeOutAnimation);
                contenedor.Visibility = ViewStates.Gone;

                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;

                carouselRecyclerView.Alpha = 0;

                loadingIndicator.StartAnimation(fadeInAnimation);
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;

                linearLayoutCarouselContainer.Visibility = ViewStates.Gone;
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

                linearLayoutCarouselContainer.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Picks the carousel colors, tab colors, loader background and loader animation by the
        /// app's package name. The first case and the default set the same carousel, tab and loader
        /// values; the first also fills _colorPrincipal, _colorFooter and _colorSeleccionado. Both
        /// then let SetCustomColors override these values when LookAndFeelController allows it. The
        /// two-name case never applies custom colors, and it also gives the observation layout its
        /// own background.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSncarouselSeleccionado);
                    _colorSeleccionadoTextoCarrusel= (Android.Graphics.Color)Resources.GetColor(Resource.Color.white);
                    _colorNoSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSncarouselNoSeleccionado);
                    _colorFondoCarrusel= (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorFondo);

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.colorSNcolorPrincipal))); // fondo loading en el carousel
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    //Generico
                    _colorPrincipal= (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSNcolorPrincipal);
                    _colorFooter = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSNcolorFooter);
                    _colorSeleccionado = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSNcolorSeleccionado);

                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.colorSNperiodoLineaSeleccionado));
                    _tabLayoutPeriodos.SetBackgroundColor((Android.Graphics.Color)Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.black), (int)Resources.GetColor(Resource.Color.colorSNperiodoLineaSeleccionado));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();

                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutObservacion.SetBackgroundColor((Android.Graphics.Color)Resources.GetColor(Resource.Color.colorFondoRedEDFACIL));

                    _colorSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorEFcarouselSeleccionado);
                    _colorSeleccionadoTextoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorEFcarouselTextoSeleccionado);
                    _colorNoSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorEFcarouselNoSeleccionado);
                    _colorFondoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorFondoRedEDFACIL);


                    // This assignment replaces the one made above, so the selected carousel color
                    // in this case ends up as efm_secondary.
                    _colorSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.efm_secondary);
                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.efm_primary_variant));
                    _tabLayoutPeriodos.SetBackgroundColor((Android.Graphics.Color)Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.black), (int)Resources.GetColor(Resource.Color.efm_primary_variant));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.efm_primary))); // fondo loading en el carousel
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);

                    break;

            default:
                    _colorSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSncarouselSeleccionado);
                    _colorSeleccionadoTextoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.white);
                    _colorNoSeleccionadoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorSncarouselNoSeleccionado);
                    _colorFondoCarrusel = (Android.Graphics.Color)Resources.GetColor(Resource.Color.colorFondo);

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.colorSNcolorPrincipal))); // fondo loading en el carousel
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.colorSNperiodoLineaSeleccionado));
                    _tabLayoutPeriodos.SetBackgroundColor((Android.Graphics.Color)Resources.GetColor(Android.Resource.Color.Transparent));
                    _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.black), (int)Resources.GetColor(Resource.Color.colorSNperiodoLineaSeleccionado));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();

                    }
                    break;
            }
        }

        /// <summary>
        /// Overrides the package colors with colors generated by LookAndFeelUtils. Every hex string
        /// goes through Color.ParseColor, which throws on text it cannot parse, and nothing here
        /// catches that exception. The carousel highlight and the tab indicator and text use the
        /// principal content color, and the loader background uses the principal color.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            //_colorPrincipal
            Android.Graphics.Color principalColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColor);

            //_colorSeleccionado
            Android.Graphics.Color selectedColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.SelectedHexColor);

            //_colorFooter
            Android.Graphics.Color darkColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.DarkHexColor);

            Android.Graphics.Color principalContentColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColorContent);
            Android.Graphics.Color darkContentColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.DarkHexColorContent);

            _colorSeleccionadoCarrusel = principalContentColor;

            // The selected carousel text uses the selected color when the night bits equal
            // NightNo. For any other value, for example NightYes, it uses white instead.
            _colorSeleccionadoTextoCarrusel = ((int)Resources.Configuration.UiMode & (int)Android.Content.Res.UiMode.NightMask) == (int)Android.Content.Res.UiMode.NightNo ? selectedColor : new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.white));
            _colorNoSeleccionadoCarrusel = darkContentColor;
            _colorFondoCarrusel = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.colorFondo));

            _colorPrincipal = principalColor;
            _colorFooter = darkColor;
            _colorSeleccionado = selectedColor;

            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            linearLayoutObservacion.SetBackgroundColor((Android.Graphics.Color)Resources.GetColor(Resource.Color.colorFondoRedEDFACIL));
            // Boton Periodos
            _tabLayoutPeriodos.SetSelectedTabIndicatorColor((int)principalContentColor);
            _tabLayoutPeriodos.SetBackgroundColor((Android.Graphics.Color)Resources.GetColor(Android.Resource.Color.Transparent));
            _tabLayoutPeriodos.SetTabTextColors((int)Resources.GetColor(Resource.Color.black), (int)principalContentColor);
           
             loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // RepeatCount -1 makes the Lottie animation repeat without end, like Loop(true) in
            // SetColores.
            loadingIndicator.RepeatCount = -1;

        }

    }
}
