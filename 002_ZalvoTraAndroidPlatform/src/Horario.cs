/*
 * Shows one pupil's timetable for a chosen weekday, with a pupil carousel above it and day tabs.
 * OnCreateView finds the views, applies the theme colours and fills the carousel from
 * MenuController's pupils. OnActivityCreated queues cargaDatos on the thread pool. cargaDatos can
 * sync through HorarioController first, then reads the periods, classes and activities for the
 * selected pupil and day, and swaps them into the fields on the UI thread before setting a new
 * adapter. The adapter reads those fields straight from the fragment. OnPause raises
 * haveToCancelTasks so a running load stops before touching the UI, and OnResume restarts it
 * through cargaPendiente.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;
using Com.Airbnb.Lottie;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Section 12: the selected pupil's timetable for one weekday. Each row is a period of the
    /// pupil's level with the class held in it; the pupil's extracurricular activities of that day
    /// follow. Tapping a class opens HorarioDetalle for its subject.
    /// </summary>
    public class Horario : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Section and screen keys passed to EstadisticasController.registrarEstadistica each time
        /// the view is created.
        /// </summary>
        private const string SECCION = "horario";
        private const string PANTALLA = "principal";
        /// <summary>
        /// Screen name sent to Firebase Analytics on every OnResume.
        /// </summary>
        private const string screenName = "Modulo_Horario";

        private HorarioController dataLayer;
        private MenuController menuDataLayer;
        private VariablesSesionController vs;
        private List<Alumno> alumnos;
        private Alumno alumnoSeleccionado;
        private ConfigVisualizacionHorario configHorario;

        /// <summary>
        /// Periods of the selected day. Their count splits adapter positions: rows below it are
        /// periods and rows from it on are extracurricular activities.
        /// </summary>
        private List<DefinicionHoraria> dfList = new List<DefinicionHoraria>();
        /// <summary>
        /// Classes of the day, matched to periods by NumeroHora == NumHora. A period with no
        /// matching class shows dashes and cannot be tapped.
        /// </summary>
        private List<HorarioAlumno> horariosList = new List<HorarioAlumno>();
        private List<ExtracurricularesActividad> extList = new List<ExtracurricularesActividad>();
        /// <summary>
        /// Tab labels now shown. The count, 5 or 6, tells ListaDias whether the tabs must be
        /// rebuilt.
        /// </summary>
        private List<string> listaDias = new List<string>();
        // 0 is Monday, as HorarioController.reloadHorariosList expects.
        private int diaSeleccionado;

        private Activity _activity;
        private Context _thiscontext;
        private View _rootView;
        private LinearLayout linearLayoutHorario;
        private LinearLayout contenedor;
        private TextView nombreHijo;
        private TabLayout _tabLayoutDias;
        private ListView listView;
        private CustomSwipeRefresh refresher;
        private View noInternetConnection;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;
        private LinearLayout linearLayoutCarouselContainer;
        private RecyclerView carouselRecyclerView;

        /// <summary>
        /// mNames, mCourses, mImageUrls and mPublic are parallel lists with one entry per pupil, in
        /// the order of alumnos, given to the carousel adapter. A carousel position is therefore
        /// also an index into alumnos.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        private List<int> mPublic = new List<int>();

        //CAROUSEL
        private Color _colorSeleccionadoCarrusel;
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;
        private Color _colorPrincipal;

        /// <summary>
        /// Set by OnPause and cleared by OnResume. Worker threads read it to drop a load that
        /// finishes after the fragment has paused.
        /// </summary>
        private bool haveToCancelTasks = false;
        /// <summary>
        /// Set when a load was dropped because of a pause. OnResume then queues a new load without
        /// sync.
        /// </summary>
        private bool cargaPendiente;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The context is taken from the container, so the fragment has to be inflated into a
            // parent view.
            _thiscontext = container.Context;

            _rootView = inflater.Inflate(Resource.Layout.fragment_horario, container, false);
            linearLayoutHorario = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutHorario);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedorHorario);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombre_hijo_horario);
            _tabLayoutDias = _rootView.FindViewById<TabLayout>(Resource.Id.tabLayoutDiasHorario);
            listView = _rootView.FindViewById<ListView>(Resource.Id.lvHorario);
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.horario_refresher);
            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_loading_indicator_horario);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_carousel);

            // Runs after the views are found because it paints them, and before initCarousel,
            // which reads the carousel colour fields it sets.
            SetColores();

            refresher.SetListView(listView);
            // The empty text appears when the adapter count is zero, that is, when the day has no
            // periods and no activities.
            listView.EmptyView = _rootView.FindViewById<TextView>(Resource.Id.empty_horario);
            vs = new VariablesSesionController();
            dataLayer = new HorarioController();

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            // The no-connection banner goes in at index 0 of the root so it sits above the
            // timetable. setUIElement shows it, and its button only hides it.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection_module, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            noInternetConnection.FindViewById<Button>(Resource.Id.btn_no_internet).Click += (sender, e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            menuDataLayer = new MenuController();
            alumnos = menuDataLayer.getAlumnos();
            // With no pupils nothing is selected. cargaDatos later sends the user back to the main
            // menu in that case.
            alumnoSeleccionado = alumnos.Count > 0 ? dataLayer.GetAlumnoSeleccionado(alumnos) : null;

            // Carousel position of the selected pupil. It stays 0 when no pupil matches.
            var initialSelect = 0;
            for (int i = 0; i < alumnos.Count; i++)
            {
                mNames.Add(alumnos[i].Nombres);
                mCourses.Add(alumnos[i].Curso);
                // The photo URL becomes null when the photo configuration for the pupil's level
                // has Publicar other than 1.
                mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
                if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id)
                {
                    initialSelect = i;
                }
                // Unlike the photo flag, this uses the timetable configuration of the pupil's
                // level.
                mPublic.Add(dataLayer.getConfig(alumnos[i].NivelNumero).Publicar);
            }
            initCarousel(initialSelect);
            // The carousel stays invisible until the first load ends, when cargaDatos sets Alpha
            // back to 1.
            carouselRecyclerView.Alpha = 0;

            // Opens on today's weekday; Sunday opens on Monday.
            int hoy = (int)DateTime.Today.DayOfWeek - 1;
            // Example: Wednesday gives 3 - 1 = 2, so index 2 is used. Saturday gives 5, which
            // fails < 5, so it falls to 0, the same as Sunday's -1.
            diaSeleccionado = hoy >= 0 && hoy < 5 ? hoy : 0;

            return _rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The activity is kept in a field because worker threads post their UI work through
            // it.
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);

            // The first load syncs only when the section is due for sync. Either way it shows the
            // loading animation.
            ThreadPool.QueueUserWorkItem((o) => cargaDatos(new SeccionesController().mustSync(HorarioController.ID_SECCION), true));

            refresher.SetColorScheme(Resource.Color.textFullApp);
            // Pull-to-refresh always syncs before reloading.
            refresher.Refresh += (sender, e) => ThreadPool.QueueUserWorkItem(o => cargaDatos(true, true));
            listView.OnItemClickListener = this;
        }

        public override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            haveToCancelTasks = false;
            // A load dropped during the pause is restarted here with the loading animation. It
            // reads data without syncing again.
            if (cargaPendiente)
            {
                cargaPendiente = false;
                ThreadPool.QueueUserWorkItem(o => cargaDatos(false, true));
            }
        }

        public override void OnPause()
        {
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// Runs on a pool thread. When actualiza is true it first syncs with updateData and acts on
        /// the result. It then reads the pupils and the day's data again and hands them to the UI
        /// thread. Pull-to-refresh always syncs and the first load syncs only when due. The
        /// carousel and the OnResume restart do not sync. Tab changes neither sync nor show the
        /// loading animation.
        /// </summary>
        private void cargaDatos(bool actualiza, bool mustShowLoading)
        {
            if (mustShowLoading)
            {
                ShowLoading(true);
            }

            if (actualiza)
            {
                var result = dataLayer.updateData(true);
                // A pause during the sync drops the rest of the load. The loading animation, if
                // shown, stays until the restarted load hides it.
                if (haveToCancelTasks)
                {
                    cargaPendiente = true;
                    return;
                }
                // Only closing the session and showing a message are handled here. Any other
                // action goes on to the reload.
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

            // Pupils are read again so changes from a sync are picked up. If no pupil is left,
            // control goes back to the main menu.
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = alumnos.Count > 0 ? dataLayer.GetAlumnoSeleccionado(alumnos) : null;

            if (alumnoSeleccionado == null)
            {
                _activity.RunOnUiThread(() => ((ContainerActivity)_activity).ReloadMenuPrincipal());
                return;
            }

            // Kept in a field because the adapter reads VerBloques from it for each period row.
            configHorario = dataLayer.getConfig(alumnoSeleccionado.NivelNumero);
            // Saturday is offered only when the pupil has classes on it.
            bool conSabado = dataLayer.reloadHorariosList(alumnoSeleccionado, 5).Count > 0;
            // A Saturday tab left over from another pupil falls back to Monday when this pupil has
            // no Saturday classes.
            if (diaSeleccionado == 5 && !conSabado)
            {
                diaSeleccionado = 0;
            }
            // The three queries run on the worker thread. Only their results reach the UI thread.
            var df = dataLayer.reloadDFList(alumnoSeleccionado, diaSeleccionado);
            var horarios = dataLayer.reloadHorariosList(alumnoSeleccionado, diaSeleccionado);
            var ext = dataLayer.reloadExtList(alumnoSeleccionado, diaSeleccionado);

            // Checked again because the queries may finish after a pause.
            if (haveToCancelTasks)
            {
                cargaPendiente = true;
                return;
            }

            // The lists are swapped only on the UI thread, and a new adapter then reads them.
            // ListaDias runs after diaSeleccionado may have moved to Monday, so a rebuilt tab bar
            // selects the right day.
            _activity.RunOnUiThread(() =>
            {
                dfList = df;
                horariosList = horarios;
                extList = ext;
                setUIElement();
                ListaDias(conSabado);
                listView.Adapter = new HorarioListAdapter(this);

                if (mustShowLoading)
                {
                    ShowLoading(false);
                }
                refresher.Refreshing = false;
                carouselRecyclerView.Alpha = 1;
            });
        }

        /// <summary>
        /// The message is the name of a string resource, looked up by reflection. Empty or unknown
        /// names show nothing.
        /// </summary>
        private void DisplayMessage(string message)
        {
            _activity.RunOnUiThread(() =>
            {
                if (!string.IsNullOrEmpty(message))
                {
                    var campo = typeof(Resource.String).GetField(message);
                    if (campo != null)
                        Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                }
            });
        }

        private void setUIElement()
        {
            // HAS_INTERNET defaults to 1, so a missing value keeps the banner hidden.
            noInternetConnection.Visibility = vs.GetInt(vs.HAS_INTERNET, 1) != 1 ? ViewStates.Visible : ViewStates.Gone;
            nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
        }

        /// <summary>
        /// The day tabs are rebuilt only when Saturday comes or goes; the handler is detached while
        /// they are built so selecting the current day does not reload.
        /// </summary>
        private void ListaDias(bool conSabado)
        {
            // Example: switching from a pupil with Saturday classes to one without gives 5 against
            // 6 labels, so the tabs are rebuilt. With the same count the method returns and the
            // current tab selection stays.
            int dias = conSabado ? 6 : 5;
            if (listaDias.Count == dias)
            {
                return;
            }
            listaDias.Clear();
            _tabLayoutDias.TabSelected -= _tabLayoutDias_TabSelected;
            _tabLayoutDias.RemoveAllTabs();
            for (int i = 0; i < dias; i++)
            {
                // Each DIAS name is turned into a string resource by reflection, so the first six
                // DIAS entries have to name existing resources.
                listaDias.Add(Resources.GetString((int)typeof(Resource.String).GetField(dataLayer.DIAS[i]).GetValue(null)));
                // The second argument selects the tab for diaSeleccionado while the handler is
                // detached, so no load starts.
                _tabLayoutDias.AddTab(_tabLayoutDias.NewTab().SetText(listaDias[i]), i == diaSeleccionado);
            }
            _tabLayoutDias.TabMode = TabLayout.ModeScrollable;
            _tabLayoutDias.TabSelected += _tabLayoutDias_TabSelected;
        }

        private void _tabLayoutDias_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // The tabs are built in order from Monday, so the tab position is the day index: 0 is
            // Monday and 5 is Saturday.
            diaSeleccionado = e.Tab.Position;
            ThreadPool.QueueUserWorkItem((o) => cargaDatos(false, false));
        }

        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            // Positions from dfList.Count on are extracurricular rows and do not open details.
            if (position >= dfList.Count)
            {
                return;
            }
            HorarioAlumno horario = horariosList.Find(h => h.NumeroHora == dfList[position].NumHora);
            if (horario != null)
            {
                // The pupil and subject are stored in the session variables before HorarioDetalle
                // starts.
                vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionado.Id);
                vs.PutInt(vs.HORARIO_ID_ASIGNATURA, horario.IdAsignatura);
                StartActivity(new Intent(View.Context, typeof(HorarioDetalle)));
            }
        }

        /// <summary>
        /// Positions 0..dfList.Count-1 are the periods of the day, the rest the extracurricular
        /// activities.
        /// </summary>
        public class HorarioListAdapter : BaseAdapter<DefinicionHoraria>
        {
            /// <summary>
            /// The adapter reads dfList, extList, horariosList, configHorario and the colours
            /// straight from this fragment.
            /// </summary>
            Horario ct;

            public HorarioListAdapter(Horario ct)
            {
                this.ct = ct;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Returns a period, so it is valid only for positions below dfList.Count.
            /// </summary>
            public override DefinicionHoraria this[int position]
            {
                get { return ct.dfList[position]; }
            }

            public override int Count
            {
                // Example: 8 periods and 2 activities give 10 rows. Positions 8 and 9 map to
                // extList[0] and extList[1].
                get { return ct.dfList.Count + ct.extList.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;
                // Both row kinds use the same layout, so any recycled view can be refilled.
                if (view == null)
                {
                    view = ct._activity.LayoutInflater.Inflate(Resource.Layout.horario_item_row, null);
                }

                TextView bloque = view.FindViewById<TextView>(Resource.Id.bloque);
                TextView asignatura = view.FindViewById<TextView>(Resource.Id.asignaturaHorario);
                TextView profesor = view.FindViewById<TextView>(Resource.Id.profesor);
                TextView sala = view.FindViewById<TextView>(Resource.Id.sala);

                if (position < ct.dfList.Count)
                {
                    DefinicionHoraria dh = ct.dfList[position];
                    HorarioAlumno horario = ct.horariosList.Find(h => h.NumeroHora == dh.NumHora);

                    // As in HorarioDetalle: VerBloques 0 shows the time range, anything else the block number.
                    if (ct.configHorario == null || ct.configHorario.VerBloques == 0)
                    {
                        bloque.Text = dh.Desde + " - " + dh.Hasta;
                    }
                    else
                    {
                        bloque.Text = ct.Resources.GetString(Resource.String.block) + " " + dh.NumHora.ToString();
                    }

                    // An empty subject, teacher or room shows "-", and so does a period with no
                    // class.
                    asignatura.Text = horario != null && !string.IsNullOrEmpty(horario.NombreAsignatura) ? horario.NombreAsignatura : "-";
                    profesor.Text = horario != null && !string.IsNullOrEmpty(horario.NombreProfesor) ? horario.NombreProfesor : "-";
                    sala.Text = horario != null && !string.IsNullOrEmpty(horario.Sala) ? horario.Sala : "-";
                }
                else
                {
                    // The period count is subtracted to turn the row position into an index into
                    // extList.
                    ExtracurricularesActividad actividad = ct.extList[position - ct.dfList.Count];
                    bloque.Text = actividad.Horario;
                    asignatura.Text = actividad.Nombre;
                    profesor.Text = string.IsNullOrEmpty(actividad.Profesor) ? "-" : actividad.Profesor;
                    sala.Text = string.IsNullOrEmpty(actividad.Lugar) ? "-" : actividad.Lugar;
                }

                asignatura.SetTextColor(ct._colorPrincipal);
                return view;
            }
        }

        #region initCarousel

        /// <summary>
        /// Builds a horizontal list. It needs the colour fields already set by SetColores.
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

        void OnCarouselItemClick(object sender, int position)
        {
            // The position indexes alumnos, which matches the order of the carousel lists.
            Alumno data = alumnos[position];
            // Tapping the pupil already stored in ID_ALUMNO does nothing.
            if (data.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                if (dataLayer.getConfig(data.NivelNumero).Publicar == 1)
                {
                    // The id is stored before the reload, and the reload then picks the selected
                    // pupil again. A level whose timetable is not published shows an alert instead
                    // and keeps the current pupil.
                    vs.PutInt(vs.ID_ALUMNO, data.Id);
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
        /// Does nothing while paused. true fades the timetable out and shows the loading view in
        /// place of the carousel. false reverses this.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (haveToCancelTasks)
            {
                return;
            }

            _activity.RunOnUiThread(() =>
            {
                Animation inAnim = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in_medium);
                Animation outAnim = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out_medium);

                if (show)
                {
                    contenedor.StartAnimation(outAnim);
                    contenedor.Visibility = ViewStates.Gone;
                    carouselRecyclerView.Alpha = 0;
                    loadingIndicator.StartAnimation(inAnim);
                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutCarouselContainer.Visibility = ViewStates.Gone;
                }
                else
                {
                    contenedor.StartAnimation(inAnim);
                    contenedor.Visibility = ViewStates.Visible;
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
        /// The first case covers two package names with their own colours and animation. The
        /// default colours can then be overridden by a custom look and feel when
        /// LookAndFeelController allows it.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutHorario.SetBackgroundColor(Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm));
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary_effm);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.md_white_1000);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter_effm);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm);
                    _colorPrincipal = Resources.GetColor(Resource.Color.colorPrimaryEffm);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryEffm));

                    _tabLayoutDias.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tab_indicator_claro_effm));
                    _tabLayoutDias.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)Resources.GetColor(Resource.Color.tab_indicator_claro_effm));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryEffm)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);
                    break;
                default:
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.white);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackground);
                    _colorPrincipal = Resources.GetColor(Resource.Color.picker_colorPrimary);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary));

                    _tabLayoutDias.SetSelectedTabIndicatorColor((int)Resources.GetColor(Resource.Color.tab_indicator_claro));
                    _tabLayoutDias.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)Resources.GetColor(Resource.Color.tab_indicator_claro));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.picker_colorPrimary)));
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
        /// Colours come from hex strings in the generated look and feel, parsed with
        /// Color.ParseColor. The selected text colour depends on night mode: day mode uses the
        /// selected colour and night mode uses white.
        /// </summary>
        private void SetCustomColors()
        {
            var laf = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
            var colorPrincipal = Color.ParseColor(laf.PrincipalHexColor);
            var colorSelected = Color.ParseColor(laf.SelectedHexColor);
            var colorPrincipalContent = Color.ParseColor(laf.PrincipalHexColorContent);
            var colorDarkContent = Color.ParseColor(laf.DarkHexColorContent);

            _colorSeleccionadoCarrusel = colorPrincipalContent;
            _colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ? colorSelected : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.white));
            _colorNoSeleccionadoCarrusel = colorDarkContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.mainLayoutBackground));
            _colorPrincipal = colorPrincipal;

            nombreHijo.SetBackgroundColor(colorSelected);
            linearLayoutHorario.SetBackgroundColor(Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm));
            linearLayoutLoadingIndicator.SetBackgroundColor(colorPrincipal);

            _tabLayoutDias.SetSelectedTabIndicatorColor((int)colorPrincipalContent);
            _tabLayoutDias.SetTabTextColors((int)Resources.GetColor(Resource.Color.colorPrimarySchoolNetDark), (int)colorPrincipalContent);

            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // -1 makes the Lottie animation repeat without end.
            loadingIndicator.RepeatCount = -1;
        }

        #endregion
    }
}
