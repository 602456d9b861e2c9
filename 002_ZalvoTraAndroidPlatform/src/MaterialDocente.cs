/*
 * Lists the subjects with teaching material for the selected pupil and how many documents each
 * has, under a horizontal carousel for switching pupils. OnCreateView builds the views, colors and
 * carousel from the pupils held by the controller singleton. Loading runs on thread-pool threads
 * through cargaDatos, which may sync, works out the selected pupil again and passes UI work back
 * with RunOnUiThread. OnPause raises haveToCancelTasks so a running load stops and sets
 * cargaPendiente, and OnResume then replays that load without syncing. The list adapter and item
 * clicks read asignaturasList straight from the shared controller.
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
using Com.Airbnb.Lottie;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Section 14: the subjects of the selected pupil that have teaching material, with how many
    /// documents each has. Tapping one opens MaterialDocenteDetalle, which reads the subject from
    /// the controller singleton.
    /// </summary>
    public class MaterialDocente : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// These keys are used for the statistics record made in each OnCreateView; screenName is
        /// sent on each resume.
        /// </summary>
        private const string SECCION = "material_docente";
        private const string PANTALLA = "principal";
        private const string screenName = "Modulo_Material_Docente";

        private MaterialDocenteController dataLayer;
        private MenuController menuDataLayer;
        private VariablesSesionController vs;

        private Activity _activity;
        private Context _thiscontext;
        private View _rootView;
        private LinearLayout linearLayoutMaterialDocente;
        private LinearLayout contenedor;
        private TextView nombreHijo;
        private ListView listView;
        private CustomSwipeRefresh refresher;
        private View noInternetConnection;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;
        private LinearLayout linearLayoutCarouselContainer;
        private RecyclerView carouselRecyclerView;

        /// <summary>
        /// These are parallel lists with one entry per pupil, in dataLayer.alumnos order, handed to
        /// the carousel adapter. Index i refers to the same pupil in each, which
        /// OnCarouselItemClick relies on when it maps a position back to alumnos.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        /// <summary>
        /// Holds config.Publicar for the pupil's level, or 0 when there is no config.
        /// </summary>
        private List<int> mPublic = new List<int>();

        //CAROUSEL
        private Color _colorSeleccionadoCarrusel;
        /// <summary>
        /// Set by SetColores, which OnCreateView calls before initCarousel hands these values to
        /// the carousel adapter.
        /// </summary>
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;
        /// <summary>
        /// Also tints each subject name in the list rows.
        /// </summary>
        private Color _colorPrincipal;

        /// <summary>
        /// Set in OnPause and cleared in OnResume. cargaDatos checks it after the sync and before
        /// touching the UI, and ShowLoading checks it too.
        /// </summary>
        private bool haveToCancelTasks = false;
        /// <summary>
        /// Set when a load is dropped because the fragment paused; OnResume then queues one load
        /// without a sync.
        /// </summary>
        private bool cargaPendiente;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The container's context is kept for color lookups, the layout manager and analytics.
            // container must not be null here.
            _thiscontext = container.Context;

            _rootView = inflater.Inflate(Resource.Layout.fragment_material_docente, container, false);
            linearLayoutMaterialDocente = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutMaterialDocente);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedorMaterialDocente);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombre_hijo_material_docente);
            listView = _rootView.FindViewById<ListView>(Resource.Id.lvMaterialDocente);
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.material_docente_refresher);
            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_loading_indicator_material_docente);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearlayout_carousel);

            SetColores();

            refresher.SetListView(listView);
            listView.EmptyView = _rootView.FindViewById<TextView>(Resource.Id.empty_material_docente);
            vs = new VariablesSesionController();
            dataLayer = MaterialDocenteController.Instance;

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            // The offline banner is inflated on its own and inserted as the root view's first
            // child. Its button only hides it; setUIElement shows it again when the stored
            // HAS_INTERNET flag is not 1.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection_module, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            noInternetConnection.FindViewById<Button>(Resource.Id.btn_no_internet).Click += (sender, e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            menuDataLayer = new MenuController();
            // Pupils are reloaded here so the carousel can be built at once. With an empty list,
            // alumnoSeleccionado stays null and initialSelect stays 0.
            dataLayer.reloadAlumnos();
            Alumno alumnoSeleccionado = dataLayer.alumnos.Count > 0 ? dataLayer.GetAlumnoSeleccionado(dataLayer.alumnos) : null;

            var initialSelect = 0;
            for (int i = 0; i < dataLayer.alumnos.Count; i++)
            {
                Alumno alumno = dataLayer.alumnos[i];
                mNames.Add(alumno.Nombres);
                mCourses.Add(alumno.Curso);
                // A pupil's photo URL is passed only when the photo config for their level has
                // Publicar 1; otherwise the entry is null.
                mImageUrls.Add(menuDataLayer.getConfigFotos(alumno.NivelNumero).Publicar == 1 ? alumno.Foto : null);
                if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumno.Id)
                {
                    initialSelect = i;
                }
                ConfigVisualizacionMaterialDocente config = dataLayer.GetConfig(alumno.NivelNumero);
                mPublic.Add(config != null ? config.Publicar : 0);
            }
            initCarousel(initialSelect);
            // The carousel starts invisible and is shown when the first load finishes in
            // cargaDatos.
            carouselRecyclerView.Alpha = 0;

            return _rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);

            // The first load runs off the UI thread. It syncs only when SeccionesController says
            // this section needs it, and it always shows the loading state.
            ThreadPool.QueueUserWorkItem((o) => cargaDatos(new SeccionesController().mustSync(MaterialDocenteController.ID_SECCION), true));

            refresher.SetColorScheme(Resource.Color.textFullApp);
            // Pull-to-refresh always forces a sync.
            refresher.Refresh += (sender, e) => ThreadPool.QueueUserWorkItem(o => cargaDatos(true, true));
            listView.OnItemClickListener = this;
        }

        public override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            haveToCancelTasks = false;
            if (cargaPendiente)
            {
                cargaPendiente = false;
                // The replayed load skips the sync and only reads local data again.
                ThreadPool.QueueUserWorkItem(o => cargaDatos(false, true));
            }
        }

        public override void OnPause()
        {
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// Runs on a thread-pool thread. With actualiza it first calls SyncData and acts on the
        /// result: it closes the session or shows a message, and any other action carries on. It
        /// then reloads the pupils and, if none is selected, asks the container to rebuild its main
        /// menu and stops. Otherwise it rebuilds the list on the UI thread. Either pause check sets
        /// cargaPendiente and leaves the loading state on screen.
        /// </summary>
        private void cargaDatos(bool actualiza, bool mustShowLoading)
        {
            if (mustShowLoading)
            {
                ShowLoading(true);
            }

            if (actualiza)
            {
                var result = dataLayer.SyncData();
                // Checked right after the blocking sync, so a pause during the sync drops the rest
                // of the load, and the replay in OnResume skips the sync.
                if (haveToCancelTasks)
                {
                    cargaPendiente = true;
                    return;
                }
                // IdAccion is cast to int to match the ManejadorDeErrores action constants. The
                // cast to ContainerActivity requires the fragment to be hosted by one.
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

            // reloadAlumnos keeps a stored pupil; GetAlumnoSeleccionado also covers "none chosen yet".
            dataLayer.reloadAlumnos();
            dataLayer.alumnoSeleccionado = dataLayer.alumnos.Count > 0 ? dataLayer.GetAlumnoSeleccionado(dataLayer.alumnos) : null;

            // With no pupil at all, the container rebuilds its menu instead of this screen filling
            // the list, and the loading indicator and refresher stay as they are.
            if (dataLayer.alumnoSeleccionado == null)
            {
                _activity.RunOnUiThread(() => ((ContainerActivity)_activity).ReloadMenuPrincipal());
                return;
            }

            if (haveToCancelTasks)
            {
                cargaPendiente = true;
                return;
            }

            // The list the adapter reads is replaced on the UI thread, where the ListView reads it.
            _activity.RunOnUiThread(() =>
            {
                // Must come before the new adapter is set, because the adapter's Count and rows
                // read asignaturasList directly.
                dataLayer.ReloadAsignaturasList();
                setUIElement();
                listView.Adapter = new MaterialDocenteListAdapter(this);

                if (mustShowLoading)
                {
                    ShowLoading(false);
                }
                // Stops the pull-to-refresh spinner even when the load did not show the loading
                // state.
                refresher.Refreshing = false;
                carouselRecyclerView.Alpha = 1;
            });
        }

        /// <summary>
        /// message is treated as the name of a string resource and looked up by reflection as a
        /// field of Resource.String; the toast shows that resource's text. An empty message or an
        /// unknown name shows nothing.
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
            // HAS_INTERNET defaults to 1, so the banner shows only when a stored value other than
            // 1 exists.
            noInternetConnection.Visibility = vs.GetInt(vs.HAS_INTERNET, 1) != 1 ? ViewStates.Visible : ViewStates.Gone;
            nombreHijo.Text = dataLayer.alumnoSeleccionado.Nombres + " - " + dataLayer.alumnoSeleccionado.Curso;
        }

        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            // position indexes asignaturasList directly, matching the adapter, whose item ids are
            // also positions.
            var asignatura = dataLayer.asignaturasList[position];
            if (asignatura != null)
            {
                // The detail activity gets no extras and reads asignaturaSeleccionadaId from the
                // controller.
                dataLayer.asignaturaSeleccionadaId = asignatura.AsignaturaId;
                StartActivity(new Intent(View.Context, typeof(MaterialDocenteDetalle)));
            }
        }

        /// <summary>
        /// Holds no data of its own: Count, the indexer and rows read the fragment's
        /// asignaturasList on each call.
        /// </summary>
        public class MaterialDocenteListAdapter : BaseAdapter<ZalvoTra.MaterialDocente>
        {
            MaterialDocente ct;

            public MaterialDocenteListAdapter(MaterialDocente ct)
            {
                this.ct = ct;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override ZalvoTra.MaterialDocente this[int position]
            {
                get { return ct.dataLayer.asignaturasList[position]; }
            }

            public override int Count
            {
                get { return ct.dataLayer.asignaturasList.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;
                if (view == null)
                {
                    view = ct._activity.LayoutInflater.Inflate(Resource.Layout.material_docente_asignatura_row, null);
                }

                ZalvoTra.MaterialDocente asignatura = ct.dataLayer.asignaturasList[position];
                TextView nombre = view.FindViewById<TextView>(Resource.Id.textViewMaterialDocenteAsignatura);
                TextView cantidad = view.FindViewById<TextView>(Resource.Id.textViewMaterialDocenteCantidad);

                nombre.Text = asignatura.AsignaturaNombre;
                nombre.SetTextColor(ct._colorPrincipal);
                // The singular label is used only when CantGuias is exactly 1: a count of 1 uses
                // material_docente_documento, while 0 or 3 use material_docente_documentos.
                cantidad.Text = asignatura.CantGuias.ToString() + " " + ct.Resources.GetString(asignatura.CantGuias == 1 ? Resource.String.material_docente_documento : Resource.String.material_docente_documentos);
                return view;
            }
        }

        #region initCarousel

        /// <summary>
        /// Builds the horizontal carousel from the parallel pupil lists and the current colors;
        /// initialSelect marks the pupil shown as selected at start.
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
        /// position maps into dataLayer.alumnos and holds only while that list keeps the order used
        /// to build the carousel. Tapping the pupil already stored in ID_ALUMNO does nothing.
        /// Another pupil is stored and loaded without a sync only when their level's config has
        /// Publicar 1; otherwise the container shows an alert and the stored pupil stays.
        /// </summary>
        void OnCarouselItemClick(object sender, int position)
        {
            Alumno data = dataLayer.alumnos[position];
            if (data.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                ConfigVisualizacionMaterialDocente config = dataLayer.GetConfig(data.NivelNumero);
                if (config != null && config.Publicar == 1)
                {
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

        private void ShowLoading(bool show)
        {
            // While paused, the call is skipped entirely, so no UI work is queued for a hidden
            // fragment.
            if (haveToCancelTasks)
            {
                return;
            }

            _activity.RunOnUiThread(() =>
            {
                Animation inAnim = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in_medium);
                Animation outAnim = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out_medium);

                // Showing hides the content and the carousel container and fades in the indicator;
                // hiding undoes each of those steps.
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
        /// Picks colors by package name. The two listed packages get their own palette and
        /// animation, and all others get a default one that custom look-and-feel colors can then
        /// replace. Must run before initCarousel, which reads the carousel color fields.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutMaterialDocente.SetBackgroundColor(Resources.GetColor(Resource.Color.colorBackgroundNewUIEffm));
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary_effm);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.md_white_1000);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter_effm);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackgroundEffm);
                    _colorPrincipal = Resources.GetColor(Resource.Color.colorPrimaryEffm);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryEffm));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryEffm)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);
                    break;
                default:
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_picker_primary);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.white);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.picker_colorPrimaryFooter);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.mainLayoutBackground);
                    _colorPrincipal = Resources.GetColor(Resource.Color.colorAccentSchoolNet);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.colorAccentSchoolNet));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorAccentSchoolNet)));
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
        /// Replaces the default palette with colors parsed from hex strings. The selected text
        /// color uses the custom selected color in day mode and white in any other mode.
        /// RepeatCount -1 makes the animation loop without end.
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

            nombreHijo.SetBackgroundColor(colorPrincipal);
            linearLayoutMaterialDocente.SetBackgroundColor(Resources.GetColor(Resource.Color.colorBackgroundNewUIEffm));
            linearLayoutLoadingIndicator.SetBackgroundColor(colorPrincipal);

            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            loadingIndicator.RepeatCount = -1;
        }

        #endregion
    }
}
