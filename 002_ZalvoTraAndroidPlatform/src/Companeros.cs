/*
 * Shows the classmates of the currently selected child, with a horizontal carousel of the user's
 * children above a list of classmates that opens a detail screen on tap. OnCreateView finds the
 * views, applies colors, fills per-child parallel lists for the carousel, then queues cargaDatos
 * on the thread pool. cargaDatos can sync first through updateData, then reloads the selected
 * child, its configs and its classmates, and posts the list, empty state and loading indicator
 * changes to the UI thread. haveToCancelTasks is set in OnPause and cleared in OnResume so
 * background loads stop early, and cargaPendiente records a dropped load for OnResume to queue
 * again. Pull-to-refresh and carousel taps also queue cargaDatos.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using ZalvoTra;
using System.Threading;
using static ZalvoTra.ManejadorDeErrores;
using Android.Graphics;
using ZalvoTra.AL;
using Com.Airbnb.Lottie;
using AndroidX.Core.Content;
using lib_carousel_android;
using AdapterView = Android.Widget.AdapterView;

namespace ZalvoTra.AndroidPlatform
{
    [MetaData("android.app.searchable", Resource = "@xml/searchable")]
    public class Companeros : Fragment, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Classmates of the selected child, replaced by each completed cargaDatos; OnItemClick
        /// indexes it by list position, so it must stay the list the current adapter was built
        /// from.
        /// </summary>
        List<ZalvoTra.Companeros> companerosList = new List<ZalvoTra.Companeros>();
        /// <summary>
        /// mNames, mCourses, mImageUrls and mPublic are parallel: index i in each describes
        /// alumnos[i], and the carousel adapter reads them by the same position.
        /// </summary>
        private List<String> mNames = new List<String>();
        private List<String> mCourses = new List<String>();
        /// <summary>
        /// Holds null for a child whose level photo config has Publicar other than 1, so that
        /// child's photo is not passed to the carousel.
        /// </summary>
        private List<String> mImageUrls = new List<String>();
        private List<int> mPublic = new List<int>();
        /// <summary>
        /// Sent to analytics tracking on every OnResume.
        /// </summary>
        private string screenName = "Modulo_Companeros";
        /// <summary>
        /// SECCION and PANTALLA are the section and screen keys passed to registrarEstadistica once
        /// per OnCreateView.
        /// </summary>
        const string SECCION = "compañeros";
        const string PANTALLA = "principal";

        #region declaración de objetos

        private CompanerosController companerosDataLayer;
        private MenuController menuDataLayer;

        LinearLayout linearLayoutCompaneros;
        ListView listView;
        private CompanerosListAdapter listAdapter;
        TextView nombreHijo;
        LinearLayout contenedor;
        Alumno alumnoSeleccionado;
        /// <summary>
        /// Children of the session; position-aligned with the carousel, since OnCarouselItemClick
        /// indexes it with the tapped carousel position, and replaced by cargaDatos on a background
        /// thread.
        /// </summary>
        List<Alumno> alumnos;
        ConfigVisualizacionCompaneros configCompaneros;
        VariablesSesionController vs;
        CustomSwipeRefresh refresher;

        #endregion

        /// <summary>
        /// Container context taken in OnCreateView; SetColores, initCarousel and analytics use it,
        /// so it must be set before they run.
        /// </summary>
        Context _thiscontext;
        private Color _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel;
        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;
        ConfigVisualizacionFotografias configFotos;
        private View _rootView;
        RecyclerView carouselRecyclerView;
        TextView textViewEmptyState;
        ImageView imageViewEmptyState;
        View noInternetConnection;
        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator, linearLayoutCarouselContainer;

        /// <summary>
        /// Written by lifecycle callbacks on the UI thread and read by thread-pool loads; true from
        /// OnPause until the next OnResume.
        /// </summary>
        private bool haveToCancelTasks;

        /// <summary>
        /// Set when a load was dropped while paused; holds whether it must sync. OnResume runs it
        /// again.
        /// </summary>
        private bool? cargaPendiente;

        /// <summary>
        /// Enables the fragment's participation in the options menu.
        /// </summary>
        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Tracks the screen, clears the cancel flag, then replays a load dropped while paused;
        /// cargaPendiente is cleared before queuing so one resume replays it only once, keeping its
        /// sync choice.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            haveToCancelTasks = false;
            if (cargaPendiente.HasValue)
            {
                bool actualizaPendiente = cargaPendiente.Value;
                cargaPendiente = null;
                ThreadPool.QueueUserWorkItem(o => cargaDatos(actualizaPendiente));
            }
        }

        public override void OnPause()
        {
            // Set before base.OnPause so loads already running see the flag as early as possible.
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// Builds the view tree and starts the first load; the order matters because SetColores
        /// colors views found above and sets the carousel colors that initCarousel hands to the
        /// adapter.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _thiscontext = container.Context;
            _rootView = inflater.Inflate(Resource.Layout.fragment_companeros, container, false);

            linearLayoutCompaneros = _rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_companeros);
            listView = _rootView.FindViewById<ListView>(Resource.Id.listView);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.tituloGrupos);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.container_companeros);
            loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator_companeros);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_loading_indicator_companeros);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_container_carousel_companeros);
            textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.empty_text_companeros);
            imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.icon_empty_companeros);

            SetColores();

            // Pull to refresh init
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.refresher);
            // The refresher is tied to the list view; a pull raises Refresh, handled by
            // refreshHandle.
            refresher.SetListView(listView);
            listView.OnItemClickListener = this;
            refresher.SetColorScheme(new int[] { Resource.Color.header_background_sn });

            refresher.Refresh += refreshHandle;

            companerosDataLayer = new CompanerosController();
            vs = new VariablesSesionController();

            EstadisticasController estadisticas = new EstadisticasController();
            estadisticas.registrarEstadistica(SECCION, PANTALLA);

            // The no-internet view is inflated without a parent and inserted as the root's first
            // child; its retry button only hides it, and setUIElement decides its visibility on
            // each load.
            noInternetConnection = inflater.Inflate(Resource.Layout.fragment_noInternet, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            noInternetConnection.FindViewById<Button>(Resource.Id.reintentarBtn).Click += (object sender, EventArgs e) => {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            menuDataLayer = new MenuController();
            // Children and the selected child are read synchronously here so the carousel can be
            // built before the first background load.
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = companerosDataLayer.getAlumnoSeleccionado();

            // cargando fotos a carousel
            int initialSelect = 0;
            // With no children the carousel is still created, empty.
            mNames.Clear();
            mCourses.Clear();
            mImageUrls.Clear();
            mPublic.Clear();
            // With a null children list every parallel list stays empty and initialSelect stays 0.
            if (alumnos != null)
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);

                    ConfigVisualizacionFotografias configFotos2 = menuDataLayer.getConfigFotos(alumnos[i].NivelNumero);
                    // Example: two children whose levels have photo Publicar 1 and 0 give
                    // mImageUrls = [first child's Foto, null].
                    mImageUrls.Add(configFotos2.Publicar == 1 ? alumnos[i].Foto : null);

                    // initialSelect becomes the index of the selected child; if none matches, the
                    // first item stays selected.
                    if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        initialSelect = i;
                    }
                    // configCompaneros is overwritten per child here, so after the loop it holds
                    // the last child's config until cargaDatos sets the selected child's.
                    configCompaneros = companerosDataLayer.GetConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configCompaneros.Publicar);
                }

            }

            initCarousel(initialSelect);

            // The carousel stays invisible (alpha 0) until a load finishes and sets alpha back to
            // 1.
            carouselRecyclerView.Alpha = 0;

            // mustSync decides whether the first load syncs with the server before reading local
            // data.
            bool mustSync = new SeccionesController().mustSync(3, 0);
            ThreadPool.QueueUserWorkItem(o => cargaDatos(mustSync));

            return _rootView;
        }

        // Actualizando via pull to refresh
        void refreshHandle(object sender, EventArgs e)
        {
            // Pull-to-refresh always requests a sync.
            ThreadPool.QueueUserWorkItem(o => cargaDatos(true));
        }

        /// <summary>
        /// Runs on a thread-pool thread; controllers are recreated per call, then an optional sync,
        /// a paused check, local reads and one posted UI update follow in that order.
        /// </summary>
        private void cargaDatos(Boolean actualiza)
        {
            menuDataLayer = new MenuController();
            companerosDataLayer = new CompanerosController();

            if (actualiza)
            {
                try
                {
                    // Every UI post is wrapped so an exception from posting or updating views is
                    // ignored and the background thread ends quietly.
                    Activity.RunOnUiThread(() =>
                    {
                        ShowLoading(true);
                    });
                }
                catch (Exception) { }


                // On a failed or paused sync the spinner and loading view are hidden; if paused,
                // cargaPendiente becomes true so OnResume retries with a sync.
                if (!updateData())
                {
                    if (haveToCancelTasks) { cargaPendiente = true; }
                    try
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            ShowLoading(false);
                            refresher.Refreshing = false;
                        });
                    }
                    catch (Exception) { }

                    return;
                }
            }

            // Paused before applying data: a pending load is recorded without lowering an earlier
            // request; if a dropped sync already stored true, a later non-sync drop leaves it
            // true.
            if (haveToCancelTasks) { cargaPendiente = cargaPendiente ?? false; return; }

            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = companerosDataLayer.getAlumnoSeleccionado();

            // With no selected child the container activity is asked to reload its main menu and
            // loading stops; any exception from that call is ignored.
            if (alumnoSeleccionado == null)
            {
                try
                {
                    ((ContainerActivity)Activity).ReloadMenuPrincipal();
                }
                catch (Exception) { }
                return;
            }

            // Both configs are read by the selected child's level: photos for the list adapter,
            // classmates for the empty-state wording.
            configFotos = menuDataLayer.getConfigFotos(alumnoSeleccionado.NivelNumero);
            configCompaneros = companerosDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);

            companerosList = companerosDataLayer.getClassmatesByConfig();

            try
            {
                Activity.RunOnUiThread(() =>
                {
                    setUIElement();
                    // The empty-state text and icon are chosen by Publicar but shown only when the
                    // classmate list is empty: 0 selects the message about making classmates
                    // visible, any other value the no-classmates message.
                    if (configCompaneros.Publicar == 0)
                    {
                        textViewEmptyState.Text = this.Resources.GetString(Resource.String.letVisibleCompaneros);
                        imageViewEmptyState.SetImageResource(Resource.Drawable.queue_pager_24);
                    }
                    else
                    {
                        textViewEmptyState.Text = this.Resources.GetString(Resource.String.noClassmates);
                        imageViewEmptyState.SetImageResource(Resource.Drawable.icon_alert);
                    }
                    // poblamos lista
                    listAdapter = new CompanerosListAdapter(Activity, companerosList, configFotos);
                    listView.Adapter = listAdapter;
                    if (companerosList.Count == 0)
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
                    // Reveals the carousel hidden in OnCreateView or by ShowLoading(true).
                    carouselRecyclerView.Alpha = 1;
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads HAS_INTERNET from session variables, defaulting to 1 when absent; any value other
        /// than 1 shows the no-internet view, and exceptions are only logged.
        /// </summary>
        private void setUIElement()
        {
            try
            {
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else noInternetConnection.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error setUIElement: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs updateCompaneros on the calling background thread. Returns false when paused
        /// meanwhile, when IdAccion is 1 (after posting an optional message and closeSession), or
        /// on any exception; IdAccion 2 with a message posts a toast and returns true, and other
        /// values return true without UI.
        /// </summary>
        private Boolean updateData()
        {
            Accion accion;
            accion = companerosDataLayer.updateCompaneros();

            if (haveToCancelTasks) { return false; }

            try
            {
                if (accion.IdAccion == 1)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        // Mensaje holds a string resource name, resolved by reflection; an unknown
                        // name shows no message.
                        var campoMensaje = string.IsNullOrEmpty(accion.Mensaje) ? null : typeof(Resource.String).GetField(accion.Mensaje);
                        if (campoMensaje != null)
                            Toast.MakeText(Activity, (int)campoMensaje.GetValue(null), ToastLength.Long).Show();
                        ((ContainerActivity)Activity).closeSession();
                    });
                    return false;
                }
                else if (accion.IdAccion == 2 && !string.IsNullOrEmpty(accion.Mensaje))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        // No empty check is repeated here because the branch condition already
                        // rejected a null or empty Mensaje.
                        var campoMensaje = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campoMensaje != null)
                            Toast.MakeText(Activity, (int)campoMensaje.GetValue(null), ToastLength.Long).Show();
                    });
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the tapped classmate's AlumId in session variables for the detail activity; the
        /// intent carries no extras, so the id travels only through that value.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            ZalvoTra.Companeros companero = companerosList[position];
            Intent i = new Intent(View.Context, typeof(CompanerosDetalle));
            vs.PutInt(vs.COMPANERO_ID, companero.AlumId);
            StartActivity(i);
        }

        /// <summary>
        /// Sets a horizontal layout manager and an adapter fed with the parallel lists, the initial
        /// index and the four carousel colors, so SetColores must have run.
        /// </summary>
        void initCarousel(int initialSelect)
        {
            //Carousel
            LinearLayoutManager layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = (RecyclerView)_rootView.FindViewById(Resource.Id.recyclerview);
            carouselRecyclerView.SetLayoutManager(layoutManager);

            CarouselViewAdapter carouselAdapter = new CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic,
                initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            // Carousel taps come back through OnCarouselItemClick with the adapter position.
            carouselAdapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(carouselAdapter);
        }

        /// <summary>
        /// Tapping the already stored child does nothing; otherwise the id is written to both
        /// ID_ALUMNO and AGENDA_ID_ALUMNO and a non-sync load rereads the selected child. With no
        /// stored id the default -1 matches no child, so any tap loads.
        /// </summary>
        void OnCarouselItemClick(object sender, int position)
        {
            Alumno alumno = alumnos[position];
            if (vs.GetInt(vs.ID_ALUMNO, -1) != alumno.Id)
            {
                vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                vs.PutInt(vs.AGENDA_ID_ALUMNO, alumno.Id);
                ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
            }
        }

        /// <summary>
        /// Does nothing while paused. show=true hides the content container and carousel and shows
        /// the loading animation and its layout; false reverses this. Any exception is ignored.
        /// </summary>
        private void ShowLoading(Boolean show)
        {
            if (haveToCancelTasks) { return; }

            try
            {
                Animation fadeOutAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_out);
                Animation fadeInAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_in);

                if (show)
                {
                    contenedor.Visibility = ViewStates.Visible;
                    contenedor.StartAnimation(fadeInAnimation);
                    contenedor.Visibility = ViewStates.Gone;

                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    carouselRecyclerView.Alpha = 0;

                    loadingIndicator.StartAnimation(fadeOutAnimation);
                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutCarouselContainer.Visibility = ViewStates.Gone;
                }
                else
                {
                    contenedor.Visibility = ViewStates.Gone;
                    contenedor.StartAnimation(fadeOutAnimation);
                    contenedor.Visibility = ViewStates.Visible;

                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    carouselRecyclerView.Alpha = 1;

                    loadingIndicator.StartAnimation(fadeInAnimation);
                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutCarouselContainer.Visibility = ViewStates.Visible;
                }

            }
            catch (Exception) { }

        }

        /// <summary>
        /// Chooses carousel, header and loading colors and the loading animation by package name;
        /// two branches then let custom look-and-feel colors override the values they just set when
        /// showCustoColors returns true, while the two-package branch never does.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_seleccionado_carrusel);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.color_seleccionado_texto_carrusel);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_no_seleccionado_carrusel);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.color_fondo_version);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.header_background_sn));
                    nombreHijo.SetTextColor(Resources.GetColor(Resource.Color.header_text_color_sn));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBackground_sn)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);

                    _colorPrincipal = Resources.GetColor(Resource.Color.colorBackground_sn);
                    _colorFooter = Resources.GetColor(Resource.Color.colorPrincipal_sn);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.color_selected);
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    // This branch leaves _colorPrincipal, _colorFooter and _colorSeleccionado at
                    // their defaults.
                    linearLayoutCompaneros.SetBackgroundColor(Resources.GetColor(Resource.Color.color_window_blanco_gris));

                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_seleccionado_carrusel_pelrefen);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.color_seleccionado_texto_carrusel_effm);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_no_seleccionado_carrusel_pelrefen);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.color_window_blanco_gris);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.header_background_notas_effm));
                    nombreHijo.SetTextColor(Resources.GetColor(Resource.Color.color_card_effm));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBackground)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);
                    break;
                default:
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_seleccionado_carrusel);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.color_seleccionado_texto_carrusel);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.color_no_seleccionado_carrusel);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.color_fondo_version);

                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.header_background_sn));
                    nombreHijo.SetTextColor(Resources.GetColor(Resource.Color.header_text_color_sn));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBackground_sn)));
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
        /// Parses hex strings from the generated look and feel with Color.ParseColor, which throws
        /// on a malformed string, and replaces the carousel, main, footer and selected colors plus
        /// the loading background and animation.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors LookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
            Color PrincipalColor = Color.ParseColor(LookAndFeel.PrincipalHexColor);
            Color SelectedColor = Color.ParseColor(LookAndFeel.SelectedHexColor);
            Color DarkColor = Color.ParseColor(LookAndFeel.DarkHexColor);
            Color PrincipalColorContent = Color.ParseColor(LookAndFeel.PrincipalHexColorContent);
            Color DarkColorContent = Color.ParseColor(LookAndFeel.DarkHexColorContent);
            _colorSeleccionadoCarrusel = PrincipalColorContent;
            // The selected text uses SelectedColor only when the night bits say not night; night
            // or undefined mode falls back to the resource color.
            _colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightNo ? SelectedColor : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.color_seleccionado_texto_carrusel));
            _colorNoSeleccionadoCarrusel = DarkColorContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.color_fondo_version));

            _colorPrincipal = PrincipalColor;
            _colorFooter = DarkColor;
            _colorSeleccionado = SelectedColor;
            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            linearLayoutCompaneros.SetBackgroundColor(Resources.GetColor(Resource.Color.color_window_blanco_gris));

            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // LottieDrawable.Infinity makes the custom loading animation repeat without end.
            loadingIndicator.RepeatCount = LottieDrawable.Infinity;
        }
    }
}
