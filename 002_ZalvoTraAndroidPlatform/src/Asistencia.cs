/*
 * Shows one student's attendance record in an Android fragment: either absences or late arrivals,
 * picked through a two-button segment, for the student chosen in a carousel and the term chosen in
 * a horizontal period strip. OnCreateView binds the views, applies colors per package name, fills
 * the carousel and queues CargaDatos on a thread-pool thread. CargaDatos can first sync through
 * the attendance controller, then posts back to the UI thread to rebuild the segment, the period
 * strip, the header figures and the list adapter, in that order. The selected student, the
 * selected term and the detail keys live in the shared session-variables store, and the detail
 * activities started on a row tap read them from there. OnPause and OnResume set two flags so that
 * a load abandoned while paused runs again on resume.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using ZalvoTra.AL;
using AndroidX.Core.Content;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The fragment registers itself as the row-click listener of the list and as the
    /// checked-change listener of the segment, so both events come back into this class.
    /// </summary>
    public class Asistencia : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener,
                 RadioGroup.IOnCheckedChangeListener
    {
        /// <summary>
        /// Screen name sent to the analytics helper on every resume.
        /// </summary>
        private String screenName = "Modulo_Asistencia";
        /// <summary>
        /// Section and screen keys recorded once through EstadisticasController each time the view
        /// is created.
        /// </summary>
        private const string SECCION = "asistencia";
        private const string PANTALLA = "principal";
        private const int ACTIVE = 1;
        /// <summary>
        /// CargaDatos replaces this controller at the start of every load, so reads after a sync go
        /// through a fresh instance.
        /// </summary>
        private AsistenciaController asistenciaDataLayer;
        private MenuController menuDataLayer;
        /// <summary>
        /// Header for the selected student, read again by reloadList and by CargarValoresPeriodos;
        /// when it is null, the list, the labels and the row clicks all do nothing.
        /// </summary>
        private EncabezadoConducta encabezadoConducta;
        /// <summary>
        /// These four lists are created once in OnCreateView and cleared by each reloadList. Only
        /// the list that matches the checked segment and the attendance mode gets refilled, and
        /// setAdapter and OnItemClick index that same list by position, so the three switches must
        /// stay in step.
        /// </summary>
        private List<InasistenciaDiaria> listaInasistenciaDiaria;
        private List<InasistenciaHoraDetalle> listaInasistenciaHoraDetalle;
        private List<InasistenciaHoraAcumulada> listaInasistenciaHoraAcumulada;
        private List<Atraso> listaAtrasos;
        private List<Alumno> alumnos;
        private Alumno alumnoSeleccionado;
        /// <summary>
        /// Session store shared with the rest of the app; ID_ALUMNO, INASISTENCIA_PERIODO,
        /// HAS_INTERNET and the detail keys are read and written through it.
        /// </summary>
        private VariablesSesionController vs;
        /// <summary>
        /// Publication flags for one school level, each compared with 1. The carousel loop in
        /// OnCreateView overwrites it once per student, and CargaDatos then sets it for the
        /// selected student's level before any display method reads it.
        /// </summary>
        private ConfigVisualizacionConducta configVisualizacionConducta;
        private Atraso atraso;
        private InasistenciaDiaria inasistenciaDiaria;
        private InasistenciaHoraDetalle inasistenciaHoraDetalle;
        private InasistenciaHoraAcumulada inasistenciaHoraAcumulada;
        /// <summary>
        /// Pull-to-refresh control: its Refresh event starts a load that always syncs, and the end
        /// of CargaDatos clears its Refreshing state.
        /// </summary>
        private CustomSwipeRefresh refresher;
        /// <summary>
        /// Taken from the container in OnCreateView; its PackageName chooses the color branch and
        /// which extra views are shown.
        /// </summary>
        private Context _thiscontext;

        // COLORES 
        private Color _colorSeleccionadoCarrusel;
        /// <summary>
        /// SetColores or SetCustomColors fill these fields. initCarousel hands the four carousel
        /// colors to the adapter, so SetColores must run before initCarousel.
        /// </summary>
        private Color _colorSeleccionadoTextoCarrusel;
        private Color _colorNoSeleccionadoCarrusel;
        private Color _colorFondoCarrusel;
        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;

        //COLORES

        //DESCARGA
        List<Periodo> periodoslist;
        /// <summary>
        /// Index 0 is the summary entry and the level's periods follow it, so an adapter position
        /// in the period strip is also an index into this list.
        /// </summary>
        private Periodo periodoSeleccionado;
        //DESCARGA

        //contenedor info para acceder a resumen
        Android.Widget.LinearLayout contentPorcentaje;
        /// <summary>
        /// RefreshInfoCounts shows or hides this block and contentPorcentaje from the publication
        /// flags.
        /// </summary>
        Android.Widget.LinearLayout contentCantidad;
        //contenedor info para acceder a resumen

        //nuevo info para acceder a resumen
        Android.Widget.LinearLayout constraintLayout3AlDia;
        /// <summary>
        /// The extra summary rows whose names end in AlDia are hidden in OnCreateView unless the
        /// package name is one of the two checked there, and CargarValoresPeriodos fills them only
        /// for those same two names.
        /// </summary>
        Android.Widget.LinearLayout constraintLayout4AlDia;
        Android.Widget.ImageView imageViewIconoAsistenciaAlDia;
        Android.Widget.TextView textViewPorcentajeAsistenciaAlDia;
        Android.Widget.TextView textViewTextoAsistenciaAlDia;
        Android.Widget.ImageView imageViewIconoInasistencaAlDia;
        Android.Widget.TextView nitemsDesplegarLabelAlDia;
        Android.Widget.TextView itemDesplegarLabelAlDia;
        //nuevo info para acceder a resumen
        AndroidX.ConstraintLayout.Widget.ConstraintLayout constraintLayoutAsistencia;
        /// <summary>
        /// Area that ShowLoading fades out while a load runs and fades back in when it ends.
        /// </summary>
        private Android.Widget.LinearLayout contenedorInfo;
        private ListView tablaDatos;
        private Android.Widget.BaseAdapter adapter;


        private TextView muestraAlumnoLabel;
        private TextView porcAsistenciaLabel;
        private TextView textViewPorcentajeAsistencia;
        private TextView textViewTextoAsistencia;
        private TextView itemDesplegarLabel;
        private TextView nitemsDesplegarLabel;
        /// <summary>
        /// Its CheckedRadioButtonId decides which list reloadList fills, which adapter setAdapter
        /// builds, which labels setUIElement writes and which detail screen OnItemClick opens.
        /// </summary>
        private SegmentedGroup segmentoAsistencia;
        private RadioButton btnInasistencias;
        private RadioButton btnAtrasos;
        private ImageView imageViewIconoAsistencia;
        private ImageView imageViewIconoInasistenca;

        //periodos
        private RecyclerView _recyclerViewPeriodos;

        /// <summary>
        /// Banner inflated in OnCreateView as the first child of the root; setUIElement shows it
        /// whenever the HAS_INTERNET session value is not 1.
        /// </summary>
        private View noInternetConnection;

        //Primer carrusel NPIC

        private Com.Airbnb.Lottie.LottieAnimationView loadingIndicator;
        /// <summary>
        /// Loading overlay that ShowLoading toggles together with loadingIndicator.
        /// </summary>
        private Android.Widget.LinearLayout linearLayoutLoadingIndicator;
        private Android.Widget.LinearLayout linearLayoutCarouselContainer;
        private Android.Widget.LinearLayout contenedorSegmentedControl;
        private View _rootView;
        private RecyclerView carouselRecyclerView;
        /// <summary>
        /// These four lists run parallel to alumnos, one entry per student in the same order, so a
        /// carousel position maps straight to an index in alumnos in OnCarouselItemClick.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        private List<int> mPublic = new List<int>();

        //Primer carrusel NPIC
        private bool haveToCancelTasks = false;
        /// <summary>
        /// haveToCancelTasks becomes true in OnPause and false in OnResume, and the background load
        /// checks it before touching the UI. cargaPendiente records a load that was abandoned that
        /// way, so that OnResume can run it again.
        /// </summary>
        private bool cargaPendiente = false;
        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            // Needed so that the framework calls OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Records a screen view on every resume, not only the first.
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, this.Activity, screenName);

            // The cancel flag is cleared before the pending load is queued; otherwise the new load
            // would see the old flag and give up at once.
            haveToCancelTasks = false;
            if (cargaPendiente)
            {
                cargaPendiente = false;
                // The re-run passes false, so it skips the sync and only re-reads local data.
                ThreadPool.QueueUserWorkItem(o => CargaDatos(false));
            }
        }

        public override void OnPause()
        {
            // Set before the base call so that a background load checking the flag stops touching
            // the UI as early as possible.
            haveToCancelTasks = true;
            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The container must be non-null here because its context becomes _thiscontext.
            _thiscontext = container.Context;
            // attachToRoot is false; the framework adds the returned view to the container itself.
            _rootView = inflater.Inflate(Resource.Layout.asistencia, container, false);

            //contenedor info para acceder a resumen
            contentPorcentaje = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.contentPorcentaje);
            contentCantidad = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.contentCantidad);
            //contenedor info para acceder a resumen
            constraintLayout3AlDia = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.constraintLayout3AlDia);
            constraintLayout4AlDia = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.constraintLayout4AlDia);
            imageViewIconoAsistenciaAlDia = _rootView.FindViewById<Android.Widget.ImageView>(Resource.Id.imageViewIconoAsistenciaAlDia);
            textViewPorcentajeAsistenciaAlDia = _rootView.FindViewById<Android.Widget.TextView>(Resource.Id.textViewPorcentajeAsistenciaAlDia);
            textViewTextoAsistenciaAlDia = _rootView.FindViewById<Android.Widget.TextView>(Resource.Id.textViewTextoAsistenciaAlDia);
            imageViewIconoInasistencaAlDia = _rootView.FindViewById<Android.Widget.ImageView>(Resource.Id.imageViewIconoInasistencaAlDia);
            nitemsDesplegarLabelAlDia = _rootView.FindViewById<Android.Widget.TextView>(Resource.Id.nitemsDesplegarLabelAlDia);
            itemDesplegarLabelAlDia = _rootView.FindViewById<Android.Widget.TextView>(Resource.Id.itemDesplegarLabelAlDia);
            //nuevo info para acceder a resumen
            constraintLayoutAsistencia = _rootView.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.constraintLayoutAsistencia);
            contenedorInfo = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.contenedorInfo);
            tablaDatos = _rootView.FindViewById<ListView>(Resource.Id.tablaDatos);
            muestraAlumnoLabel = _rootView.FindViewById<TextView>(Resource.Id.muestraAlumnoLabel);
            porcAsistenciaLabel = _rootView.FindViewById<TextView>(Resource.Id.porcAsistenciaLabel);
            textViewPorcentajeAsistencia = _rootView.FindViewById<TextView>(Resource.Id.textViewPorcentajeAsistencia);
            textViewTextoAsistencia = _rootView.FindViewById<TextView>(Resource.Id.textViewTextoAsistencia);
            itemDesplegarLabel = _rootView.FindViewById<TextView>(Resource.Id.itemDesplegarLabel);
            nitemsDesplegarLabel = _rootView.FindViewById<TextView>(Resource.Id.nitemsDesplegarLabel);
            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.swifeRefresh);
            loadingIndicator = _rootView.FindViewById<Com.Airbnb.Lottie.LottieAnimationView>(Resource.Id.loadingIndicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            linearLayoutCarouselContainer = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.linearLayoutCarouselContainer);
            contenedorSegmentedControl = _rootView.FindViewById<Android.Widget.LinearLayout>(Resource.Id.contenedorSegmentedControl);
            
            _recyclerViewPeriodos = _rootView.FindViewById<RecyclerView>(Resource.Id.rvPeriodos);
            segmentoAsistencia = _rootView.FindViewById<SegmentedGroup>(Resource.Id.segmentoAsistencia);
            btnInasistencias = _rootView.FindViewById<RadioButton>(Resource.Id.btnInasistencias);
            btnInasistencias.Text = Resources.GetString(Resource.String.text_asistencia_inasistencias);
            // Created here, before the late-arrivals label, because that label needs getColegio().
            menuDataLayer = new MenuController();
            btnAtrasos = _rootView.FindViewById<RadioButton>(Resource.Id.btnAtrasos);
            // The school's country code is compared in lower case: "AR" or "ar" picks
            // asistencia_atrasos_etiqueta, and any other code picks text_asistencia_atrasos.
            // setUIElement repeats the same rule for its count label.
            btnAtrasos.Text = Resources.GetString( (menuDataLayer.getColegio().Pais.ToLower() == "ar") ? Resource.String.asistencia_atrasos_etiqueta : Resource.String.text_asistencia_atrasos);
            // The button is checked before the listener is attached a few lines below, so this
            // default does not call OnCheckedChanged.
            btnInasistencias.Checked = true;
            imageViewIconoAsistencia = _rootView.FindViewById<Android.Widget.ImageView>(Resource.Id.imageViewIconoAsistencia);
            imageViewIconoInasistenca = _rootView.FindViewById<Android.Widget.ImageView>(Resource.Id.imageViewIconoInasistencia);

            segmentoAsistencia.setApp(_thiscontext.PackageName);
            // From here on, every change of the checked button recolors the labels and reloads the
            // list through OnCheckedChanged.
            this.segmentoAsistencia.SetOnCheckedChangeListener(this);

            // Must come after every view it colors is bound and before initCarousel, which reads
            // the carousel colors this call sets.
            SetColores();

            vs = new VariablesSesionController();
            // Stores 0 as the term. Since 0 is not -1, setPeriodosData keeps it instead of looking
            // up the current term, so the screen opens on the entry numbered 0 or, if there is
            // none, on the summary through its fallback. RefreshInfoCounts treats 0 like the
            // summary.
            vs.PutInt(vs.INASISTENCIA_PERIODO, 0);
            listaInasistenciaDiaria = new List<InasistenciaDiaria>();
            listaInasistenciaHoraDetalle = new List<InasistenciaHoraDetalle>();
            listaInasistenciaHoraAcumulada = new List<InasistenciaHoraAcumulada>();
            listaAtrasos = new List<Atraso>();
            // The list shows this text view whenever its adapter has no rows.
            tablaDatos.EmptyView = _rootView.FindViewById<TextView>(Resource.Id.empty);
            refresher.SetColorScheme(Resource.Color.colorPrimary);
            // A pull-to-refresh always starts a syncing load through refreshHandle.
            refresher.Refresh += refreshHandle;
            refresher.SetListView(tablaDatos);
            EstadisticasController estadisticasController = new EstadisticasController();
            // One statistic is recorded per view creation, using the section and screen constants.
            estadisticasController.registrarEstadistica(SECCION, PANTALLA);

            // Inflated without a parent and then inserted at index 0 of the root, which requires
            // the root layout to be a ViewGroup for the cast below.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection, null, false);
            ViewGroup rootView = (ViewGroup)_rootView;
            rootView.AddView(noInternetConnection, 0);

            Button retryButton = noInternetConnection.FindViewById<Button>(Resource.Id.retryButton);
            // Retry only hides the banner; the next load sets its visibility again in
            // setUIElement.
            retryButton.Click += delegate
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            // This instance serves the publication lookups for the carousel below; CargaDatos
            // replaces it later.
            asistenciaDataLayer = new AsistenciaController();
            //para control de visibilidad
            if (_thiscontext.PackageName != "cl.fenbetor.pelrefenfamilia" && _thiscontext.PackageName != "com.fenbetor.pelrefenfamilia.huawei")
            {
                // For any other package name, both extra summary rows stay hidden for the whole
                // life of the view.
                constraintLayout3AlDia.Visibility = ViewStates.Gone;
                constraintLayout4AlDia.Visibility = ViewStates.Gone;
            }

            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = asistenciaDataLayer.getAlumnoSeleccionado();

            // Stays 0, the first student, when no student matches the selection.
            int positionSelectAlumno = 0;

            if (alumnos != null)
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // A student's photo URL is passed only when their level's photo config has
                    // Publicar equal to 1; otherwise the carousel gets null for that entry.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
                    // getAlumnoSeleccionado may return null even when the list is non-null, so
                    // the selection is checked before comparing ids.
                    if(alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        positionSelectAlumno = i;
                    }

                    // Reads the flags for each student's level. mPublic gets 1 when either list is
                    // published: for example, absences 0 and late arrivals 1 still give 1, while 0
                    // and 0 give 0.
                    configVisualizacionConducta = asistenciaDataLayer.getConfigVisualizacionConductaXNivel(alumnos[i].NivelNumero);
                    mPublic.Add((configVisualizacionConducta.InasistenciasPublicar == 1 || configVisualizacionConducta.AtrasosPublicar == 1) ? 1 : 0);
                }
                // initCarousel is the only place that assigns carouselRecyclerView, so it runs
                // only when a student list exists.
                initCarousel(positionSelectAlumno);
            }

            // The carousel stays invisible at alpha 0 until the first load finishes and CargaDatos
            // sets alpha back to 1.
            carouselRecyclerView.Alpha = 0;

            var syncController = new SeccionesController();

            // The result decides whether the first load syncs with the server or only reads local
            // data.
            bool mustSync = syncController.mustSync(2, 0);

            // The first load runs off the UI thread; it posts its UI work back through
            // RunOnUiThread.
            ThreadPool.QueueUserWorkItem(o => CargaDatos(mustSync));

            return _rootView;
        }

        /// <summary>
        /// Pull-to-refresh handler: always queues a load that syncs first.
        /// </summary>
        private void refreshHandle(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(o => CargaDatos(true));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It shows the loader, optionally syncs, gives up if the
        /// fragment paused (marking the load as pending), re-reads the student list and the
        /// selection, loads the selected level's flags, and then refreshes the UI in one posted
        /// block. If no student is selected, it reloads the main menu instead of drawing.
        /// </summary>
        private void CargaDatos(bool actualiza)
        {
            try
            {
                // The activity can be null once the fragment is detached; the exception is
                // swallowed and the load goes on.
                this.Activity.RunOnUiThread(() => {
                    ShowLoading(true);
                });
            } catch(Exception x)
            {

            }
            asistenciaDataLayer = new AsistenciaController();

            Console.WriteLine("cargaDatos, actualiza: " + actualiza);
            if (actualiza)
            {
                // A failed or cancelled sync ends the load here. It becomes pending only when the
                // failure came from a pause, not from a session close.
                if (!this.updateData())
                {
                    if (haveToCancelTasks)
                    {
                        cargaPendiente = true;
                    }
                    return;
                }
            }
            // Second check, for a pause that happened during the non-sync path or after a
            // successful sync.
            if (haveToCancelTasks)
            {
                cargaPendiente = true;
                return;
            }
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = asistenciaDataLayer.getAlumnoSeleccionado();
            // Without a selected student there is nothing to show, so the container activity
            // rebuilds its main menu and this load stops.
            if(alumnoSeleccionado == null)
            {
                ((ContainerActivity)this.Activity).ReloadMenuPrincipal();
                return;
            }
            Console.WriteLine("alumnoSeleccionado.Nivel: " + alumnoSeleccionado.NivelNumero);
            Console.WriteLine("alumnoSeleccionado.Nombres: " + alumnoSeleccionado.Nombres);
            Console.WriteLine("alumnoSeleccionado.Curso: " + alumnoSeleccionado.Curso);
            // Every display step after this reads these flags, so they must belong to the selected
            // student's level.
            configVisualizacionConducta = asistenciaDataLayer.getConfigVisualizacionConductaXNivel(alumnoSeleccionado.NivelNumero);

            try
            {
                // The order matters. RefreshSegmentoAsistencia sets the checked button,
                // setPeriodosData sets periodoSeleccionado and the stored term, and MuestraDatos
                // then reads both. Moving MuestraDatos earlier would load lists for a stale
                // segment or term.
                this.Activity.RunOnUiThread(() => {
                    RefreshSegmentoAsistencia();
                    setPeriodosData();
                    MuestraDatos();
                    ShowLoading(false);
                    refresher.Refreshing = false;
                    carouselRecyclerView.Alpha = 1;
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Enables, checks and shows the two buttons from the flags. Absences are checked when
        /// published, otherwise late arrivals are. For example, absences 0 and late arrivals 1 hide
        /// the absence button and check the late one. With both flags at 0, the late button is
        /// checked but hidden, and the whole segment is gone.
        /// </summary>
        private void RefreshSegmentoAsistencia()
        {
            btnInasistencias.Enabled = (configVisualizacionConducta.InasistenciasPublicar == 1);
            btnAtrasos.Enabled = (configVisualizacionConducta.AtrasosPublicar == 1);

            // Child 0 is taken as the absence button and child 1 as the late one, following the
            // layout order; the null checks cover a segment with fewer children.
            RadioButton btnInasistenciasSegmento = (RadioButton)segmentoAsistencia.GetChildAt(0);
            RadioButton btnAtrasosSegmento = (RadioButton)segmentoAsistencia.GetChildAt(1);
            if (btnInasistenciasSegmento != null)
            {
                btnInasistenciasSegmento.Checked = (configVisualizacionConducta.InasistenciasPublicar == 1);
                btnInasistenciasSegmento.Visibility = (configVisualizacionConducta.InasistenciasPublicar == 1) ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }
            if (btnAtrasosSegmento != null)
            {
                btnAtrasosSegmento.Checked = !(configVisualizacionConducta.InasistenciasPublicar == 1);
                btnAtrasosSegmento.Visibility = (configVisualizacionConducta.AtrasosPublicar == 1) ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }

            // Redraws the segment background after its children's visibility and checked state
            // have changed.
            segmentoAsistencia.updateBackground();

            this.segmentoAsistencia.Visibility =
                (configVisualizacionConducta.InasistenciasPublicar == 1 ||
                 configVisualizacionConducta.AtrasosPublicar == 1)
                    ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            // Recolors the button texts to match the check just made.
            RefreshChecked();
        }
        /// <summary>
        /// Shows the count block when either list is published. A stored term above 0 shows the
        /// percentage block if either the per-term or the overall percentage is published; 0, -1 or
        /// any lower value needs the overall flag alone. For example, term 2 with the per-term flag
        /// 1 and the overall flag 0 is visible, while term 0 with the same flags is hidden.
        /// </summary>
        private void RefreshInfoCounts()
        {
            this.contentCantidad.Visibility =  (configVisualizacionConducta.InasistenciasPublicar == 1 ||
                                                configVisualizacionConducta.AtrasosPublicar == 1) 
                                                ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

            if (vs.GetInt(vs.INASISTENCIA_PERIODO, -1) > 0)
            {
                this.contentPorcentaje.Visibility = (configVisualizacionConducta.PorcAsistenciaPeriodoPublicar == 1 || configVisualizacionConducta.PorcAsistenciaPublicar == 1)
                                                    ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }
            else
            {
                this.contentPorcentaje.Visibility = (configVisualizacionConducta.PorcAsistenciaPublicar == 1)
                                                    ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            }
        }
        /// <summary>
        /// Recolors the two button texts for the checked button, and only for the package names
        /// tested below; other packages keep the colors from SetColores. When nothing is checked,
        /// nothing changes.
        /// </summary>
        private void RefreshChecked()
        {
            int checkedId = segmentoAsistencia.CheckedRadioButtonId;
            if (checkedId == Resource.Id.btnAtrasos)
            {
                Console.WriteLine("OnCheckedChanged, btnAtrasos.Text:" + btnAtrasos.Text);

                // For this package name, the checked button gets the white text resource and the
                // other one gets gray.
                if ("cl.fenbetor.SchoolNet_Mobile".Equals(_thiscontext.PackageName))
                {
                    btnAtrasos.SetTextColor(Resources.GetColor(Resource.Color.colorBlancoText));
                    btnInasistencias.SetTextColor(Resources.GetColor(Resource.Color.colorTextGrayGooLike));
                }
                // For these two package names, both buttons are white whichever one is checked.
                if ("cl.fenbetor.pelrefenfamilia".Equals(_thiscontext.PackageName) || "com.fenbetor.pelrefenfamilia.huawei".Equals(_thiscontext.PackageName))
                {
                    btnAtrasos.SetTextColor(Resources.GetColor(Resource.Color.colorWhite));
                    btnInasistencias.SetTextColor(Resources.GetColor(Resource.Color.colorWhite));
                }
            }
            else if (checkedId == Resource.Id.btnInasistencias)
            {
                Console.WriteLine("OnCheckedChanged, btnInasistencias.Text:" + btnInasistencias.Text);

                if ("cl.fenbetor.SchoolNet_Mobile".Equals(_thiscontext.PackageName))
                {
                    btnInasistencias.SetTextColor(Resources.GetColor(Resource.Color.colorBlancoText));
                    btnAtrasos.SetTextColor(Resources.GetColor(Resource.Color.colorTextGrayGooLike));
                }
                if ("cl.fenbetor.pelrefenfamilia".Equals(_thiscontext.PackageName) || "com.fenbetor.pelrefenfamilia.huawei".Equals(_thiscontext.PackageName))
                {
                    btnInasistencias.SetTextColor(Resources.GetColor(Resource.Color.colorWhite));
                    btnAtrasos.SetTextColor(Resources.GetColor(Resource.Color.colorWhite));
                }
            }

        }

        /// <summary>
        /// Posts to the UI thread, and RunOnUiThread runs at once when the caller is already on it.
        /// reloadList must run before setUIElement and setAdapter, because both read the lists it
        /// fills; setAdapter also runs inside setUIElement through CargarValoresPeriodos, so the
        /// adapter is built twice per call.
        /// </summary>
        private void MuestraDatos()
        {
            this.Activity.RunOnUiThread(() => {
                reloadList();
                setUIElement();
                setAdapter();
                this.tablaDatos.OnItemClickListener = this;
                RefreshInfoCounts();
            });
        }

        private void setPeriodosData()
        {
            // preparar combo de periodos
            Periodo periodoResumen = new Periodo();
            // The summary entry is placed first, so periodoslist[0] is always the summary whatever
            // the level's periods are.
            periodoResumen.Numero = ((int)CalificacionesRow.PERIODO_RESUMEN);
            periodoResumen.Nombre = Resources.GetString(Resource.String.titulo_resumen);
            periodoslist = new List<Periodo>();
            periodoslist.Add(periodoResumen);
            // -1 means no term is stored. It tries the current term by date first, then the
            // summary. For example, -1 with a current term numbered 2 stores 2.
            int idPeriodoSeleccionado = vs.GetInt(vs.INASISTENCIA_PERIODO, -1);
            if (idPeriodoSeleccionado == -1)
            {
                idPeriodoSeleccionado = this.getPeriodoActual(alumnoSeleccionado.NivelNumero);
            }
            if (idPeriodoSeleccionado == -1)
            {
                idPeriodoSeleccionado = ((int)CalificacionesRow.PERIODO_RESUMEN);
            }

            // The choice is written back so that RefreshInfoCounts, CargarValoresPeriodos and
            // OnPeriodosItemClick all see the same term.
            vs.PutInt(vs.INASISTENCIA_PERIODO, idPeriodoSeleccionado);

            // The level's periods follow the summary, which keeps list indexes equal to adapter
            // positions in the period strip.
            periodoslist.AddRange(menuDataLayer.getPeriodos(alumnoSeleccionado.NivelNumero));
            this.periodoSeleccionado = periodoslist.Find(x => x.Numero == idPeriodoSeleccionado);

            //se asigna el periodo de resumen en caso de que no se alla seleccionado periodo
            if (this.periodoSeleccionado == null)
            {
                // This lookup finds the summary entry added at the head of the list, so the
                // fallback does not come back null.
                this.periodoSeleccionado = periodoslist.Find(x => x.Numero == CalificacionesRow.PERIODO_RESUMEN);
                // This fallback stores the summary as the attendance term, replacing the
                // unmatched value.
                vs.PutInt(vs.INASISTENCIA_PERIODO, this.periodoSeleccionado.Numero);
            }

            //if de periodos
            if (configVisualizacionConducta.PorcAsistenciaPeriodoPublicar == 1)
            {
                // The strip is set up only when per-term percentages are published;
                // periodoSeleccionado is chosen either way and still filters the lists.
                MostrarPeriodos();
            }
        }

        /// <summary>
        /// Returns the number of the first period of the level whose start and end strictly enclose
        /// the current time, or -1 if none does. Dates are parsed with the en-US culture, so month
        /// comes before day. A period whose date fails to parse is logged and skipped, and the
        /// remaining periods are still checked.
        /// </summary>
        private int getPeriodoActual(int nivel)
        {
            // Uses its own MenuController rather than menuDataLayer; the two return the same
            // periods for the level.
            MenuController menuController = new MenuController();
            List<Periodo> periodos = menuController.getPeriodos(nivel);

            foreach (Periodo periodo in periodos)
            {
                try
                {
                    DateTime fechaInicioPeriodo = DateTime.Parse(periodo.FechaInicio, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    DateTime fechaTerminoPeriodo = DateTime.Parse(periodo.FechaTermino, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                    // Both comparisons are strict, so the exact start or end instant counts as
                    // outside the period.
                    if (DateTime.Now.CompareTo(fechaInicioPeriodo) > 0 && fechaTerminoPeriodo.CompareTo(DateTime.Now) > 0)
                    {
                        return periodo.Numero;
                    }
                }
                catch (FormatException fe)
                {
                    Console.WriteLine("Formato de la fecha no valido:" + fe);
                }
            }


            return -1;
        }

        /// <summary>
        /// Re-reads the student list and picks the one whose Id equals the stored ID_ALUMNO. The
        /// result is null when no id matches, and the call needs getAlumnos to return a list.
        /// </summary>
        private void setAlumnosData()
        {
            alumnos = menuDataLayer.getAlumnos();
            int idAlumnoSeleccionado = vs.GetInt(vs.ID_ALUMNO, -1);
            alumnoSeleccionado = alumnos.Find(x => x.Id == idAlumnoSeleccionado);
        }

        /// <summary>
        /// Runs the attendance sync on the calling worker thread and returns whether loading should
        /// go on. A pause during the sync discards its result. Action 1 closes the session and
        /// stops. Action 2 shows its message but continues, and any other action continues
        /// silently.
        /// </summary>
        private bool updateData()
        {
            ManejadorDeErrores.Accion action = asistenciaDataLayer.updateAsistencia();
            if (haveToCancelTasks)
            {
                return false;
            }
            switch (action.IdAccion)
            {
                case 1:
                    ((ContainerActivity)this.Activity).closeSession();
                    return false;
                case 2:
                    this.DisplayMessage(action.Mensaje);
                    break;
            }
            return true;
        }

        /// <summary>
        /// The message is the name of a string resource, not display text. It is resolved by
        /// reflection on Resource.String, so an unknown name shows no dialog.
        /// </summary>
        private void DisplayMessage(string message)
        {
            // Marshalled to the UI thread because updateData calls it from a worker thread.
            this.Activity.RunOnUiThread(() => {
                // The reflected field is a static resource id, so it is read with a null target
                // and cast to int before GetString.
                var campo = string.IsNullOrEmpty(message) ? null : typeof(Resource.String).GetField(message);
                if (campo != null)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this.Activity, Resource.Style.MyDialogTheme);
                    alert.SetTitle(Resources.GetString(Resource.String.message_dialog_title));
                    // Not cancelable, so only the OK button closes the dialog.
                    alert.SetCancelable(false);

                    alert.SetMessage(Resources.GetString((int)campo.GetValue(null)));
                    alert.SetPositiveButton(Resource.String.text_button_ok, (senderAlert, args) =>
                    {
                        alert.Dispose();
                    });

                    alert.Show();
                }
            });
        }

        /// <summary>
        /// Clears all four lists, then reads the header for the stored student id. Only if a header
        /// exists does it refill the one list that matches the segment and the mode; the others
        /// stay empty. For example, absences checked with HoraDetalle mode fills
        /// listaInasistenciaHoraDetalle through the grouped getter. Each refill replaces the list
        /// object held in the field.
        /// </summary>
        private void reloadList()
        {
            this.listaInasistenciaDiaria.Clear();
            this.listaInasistenciaHoraDetalle.Clear();
            this.listaInasistenciaHoraAcumulada.Clear();
            this.listaAtrasos.Clear();
            //encabezado del display de asistencia y atrasos
            encabezadoConducta = asistenciaDataLayer.getEncabezadoConductaXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1));
            if (encabezadoConducta != null)
            {
                Console.WriteLine("% asistencia: " + encabezadoConducta.PorcAsist);
                Console.WriteLine("Modo asistencia: " + encabezadoConducta.ModoAsistencia);
                Console.WriteLine("Total inasistencias: " + encabezadoConducta.TotalInasistencias);
                Console.WriteLine("id alumno: " + encabezadoConducta.IdAlumno);


                // The header's mode picks one of three absence shapes; a mode that matches none of
                // them leaves every absence list empty.
                int tipoInasistencia = encabezadoConducta.ModoAsistencia;
                switch (this.segmentoAsistencia.CheckedRadioButtonId)
                {
                    case Resource.Id.btnAtrasos:
                        // A late-arrivals list is fetched only when published and filtered by
                        // periodoSeleccionado, which setPeriodosData or OnPeriodosItemClick set
                        // beforehand.
                        if (configVisualizacionConducta.AtrasosPublicar == 1)
                        {
                            System.Console.WriteLine("Si despliega atrasos obtiene lista");
                            this.listaAtrasos = asistenciaDataLayer.getAtrasosXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1), periodoSeleccionado);
                            Console.WriteLine("listaAtrasos.Count: " + listaAtrasos.Count);
                        }
                        break;
                    case Resource.Id.btnInasistencias:
                        if (configVisualizacionConducta.InasistenciasPublicar == 1)
                        {
                            switch (tipoInasistencia)
                            {
                                case (int)EncabezadoConducta.tipoInasistencia.Diaria:
                                    listaInasistenciaDiaria = asistenciaDataLayer.getInasistenciaDiariaXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1), periodoSeleccionado);
                                    Console.WriteLine("listaInasistenciaDiaria.Count: " + listaInasistenciaDiaria.Count);
                                    break;
                                case (int)EncabezadoConducta.tipoInasistencia.HoraDetalle:
                                    listaInasistenciaHoraDetalle = asistenciaDataLayer.getInasistenciaHoraDetalleAgrupadaXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1), periodoSeleccionado);
                                    Console.WriteLine("listaInasistenciaHoraDetalle.Count: " + listaInasistenciaHoraDetalle.Count);
                                    break;
                                case (int)EncabezadoConducta.tipoInasistencia.Hora:
                                    listaInasistenciaHoraAcumulada = asistenciaDataLayer.getInasistenciaHoraAcumuladaXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1), periodoSeleccionado);
                                    Console.WriteLine("ListaInasistenciaHoraAcumulada.Count: " + listaInasistenciaHoraAcumulada.Count);
                                    break;
                            }
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Builds the list adapter for the checked button and the header's mode. When no button is
        /// checked, the default branch shows daily absences. An absence mode that matches no case
        /// keeps the previous adapter. Nothing happens when the header is null.
        /// </summary>
        private void setAdapter()
        {
            if (encabezadoConducta != null)
            {
                int tipoInasistencia = encabezadoConducta.ModoAsistencia;

                switch (this.segmentoAsistencia.CheckedRadioButtonId)
                {
                    case Resource.Id.btnAtrasos:
                        adapter = new AsistenciaAtrasoListAdapter(this.Activity, listaAtrasos);
                        break;
                    case Resource.Id.btnInasistencias:
                        switch (tipoInasistencia)
                        {
                            case (int)EncabezadoConducta.tipoInasistencia.Diaria:
                                adapter = new AsistenciaInasistenciaDiariaListAdapter(this.Activity, listaInasistenciaDiaria);
                                break;
                            case (int)EncabezadoConducta.tipoInasistencia.HoraDetalle:
                                adapter = new AsistenciaInasistenciaHoraDetalleListAdapter(this.Activity, listaInasistenciaHoraDetalle);
                                break;
                            case (int)EncabezadoConducta.tipoInasistencia.Hora:
                                adapter = new AsistenciaInasistenciaHoraAcumuladaListAdapter(this.Activity, listaInasistenciaHoraAcumulada);
                                break;
                        }
                        break;
                    default:
                        adapter = new AsistenciaInasistenciaDiariaListAdapter(this.Activity, listaInasistenciaDiaria);
                        break;
                }
                // The adapter is built over the already-filled list, then attached so the ListView
                // draws its rows.
                adapter.NotifyDataSetChanged();
                tablaDatos.Adapter = adapter;
            }
        }

        /// <summary>
        /// Sets the no-internet banner and the student label, written as names, a dash, then the
        /// course. With a header present, it fills the percentages through CargarValoresPeriodos
        /// and then the count labels for the checked button. Any exception is only logged, leaving
        /// the labels set so far.
        /// </summary>
        public void setUIElement()
        {
            try
            {
                // The default is 1, so a missing HAS_INTERNET value counts as online and keeps the
                // banner hidden.
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                {
                    noInternetConnection.Visibility = ViewStates.Visible;
                }
                else
                {
                    noInternetConnection.Visibility = ViewStates.Gone;
                }
                muestraAlumnoLabel.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
                if (encabezadoConducta != null)
                {
                    CargarValoresPeriodos();

                    Console.WriteLine("segmentoAsistencia.CheckedRadioButtonId: " + segmentoAsistencia.CheckedRadioButtonId);

                    int tipoInasistencia = encabezadoConducta.ModoAsistencia;

                    switch (this.segmentoAsistencia.CheckedRadioButtonId)
                    {
                        case Resource.Id.btnAtrasos:
                            if (configVisualizacionConducta.AtrasosPublicar == 1)
                            {
                                itemDesplegarLabel.Text = Resources.GetString((menuDataLayer.getColegio().Pais.ToLower() == "ar") ? Resource.String.asistencia_atrasos_etiqueta : Resource.String.text_asistencia_atrasos);
                                // The late count is the size of the list just loaded for the
                                // selected term; for example, four rows show "4".
                                nitemsDesplegarLabel.Text = this.listaAtrasos.Count.ToString();
                            }
                            else
                            {
                                itemDesplegarLabel.Text = Resources.GetString(Resource.String.text_asistencia_no_display);
                                nitemsDesplegarLabel.Text = "";
                            }
                            break;
                        case Resource.Id.btnInasistencias:
                            System.Console.WriteLine("Si despliega inasistencia, según tipo obtiene lista");
                            if (configVisualizacionConducta.InasistenciasPublicar == 1)
                            {
                                System.Console.WriteLine("tipoInasistencia: " + tipoInasistencia);
                                switch (tipoInasistencia)
                                {
                                    case (int)EncabezadoConducta.tipoInasistencia.Diaria:
                                        itemDesplegarLabel.Text = Resources.GetString(Resource.String.text_asistencia_inasistencias);
                                        // In all three absence modes the count comes from the
                                        // header's TotalInasistencias, not from the list size;
                                        // only the caption differs.
                                        nitemsDesplegarLabel.Text = encabezadoConducta.TotalInasistencias.ToString();
                                        break;
                                    case (int)EncabezadoConducta.tipoInasistencia.HoraDetalle:
                                        itemDesplegarLabel.Text = Resources.GetString(Resource.String.text_asistencia_clasesPerdidas);
                                        nitemsDesplegarLabel.Text = encabezadoConducta.TotalInasistencias.ToString();
                                        break;
                                    case (int)EncabezadoConducta.tipoInasistencia.Hora:
                                        itemDesplegarLabel.Text = Resources.GetString(Resource.String.text_asistencia_horas);
                                        nitemsDesplegarLabel.Text = encabezadoConducta.TotalInasistencias.ToString();
                                        break;
                                }
                            }
                            else
                            {
                                // With absences not published, both labels are blanked.
                                itemDesplegarLabel.Text = "";
                                nitemsDesplegarLabel.Text = "";
                            }
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error setUIElement: " + ex.Message);
            }
     
        }

        /// <summary>
        /// Lays out the period strip horizontally over periodoslist. The stored term number, or 0
        /// when none is stored, seeds lastCheckedPosition. Taps go to OnPeriodosItemClick.
        /// </summary>
        private void MostrarPeriodos()
        {
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(_thiscontext,
                (int)Android.Widget.Orientation.Horizontal, false);
            _recyclerViewPeriodos.SetLayoutManager(layoutManager);
            var adapter = new PeriodosAdapter(periodoslist, Resource.Layout.item_periodo_calificaciones, _thiscontext);
            var idPeriodoSeleccionado = vs.GetInt(vs.INASISTENCIA_PERIODO, -1);
            adapter.lastCheckedPosition = idPeriodoSeleccionado == -1 ? 0 : idPeriodoSeleccionado;
            adapter.PeriodoItemClick += OnPeriodosItemClick;
            _recyclerViewPeriodos.SetAdapter(adapter);
        }

        /// <summary>
        /// Reads the header again for the stored student. Terms 1 to 5 use their own percentage
        /// field; any other stored value, including the summary, 0 and -1, uses the overall
        /// PorcAsist. A comma is replaced by a dot, so "87,5" shows as "87.5". Any exception, for
        /// example a null percentage string, is swallowed and setAdapter still runs.
        /// </summary>
        private void CargarValoresPeriodos () {
            encabezadoConducta = asistenciaDataLayer.getEncabezadoConductaXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1));
            if (encabezadoConducta != null)
            {
                int tipoInasistencia = encabezadoConducta.ModoAsistencia;

                try
                {
                    switch (vs.GetInt(vs.INASISTENCIA_PERIODO, -1))
                    {
                        case 1:
                            Console.WriteLine("case 1");
                            Console.WriteLine("case 1.1:: " + encabezadoConducta.PorcentajeAsistenciaPeriodo1);
                            textViewPorcentajeAsistencia.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo1.Replace(",", "."));
                            textViewTextoAsistencia.Text = Resources.GetString(Resource.String.text_asistencia_asistencia);
                            // The percentage and the caption are joined with no separator between
                            // them.
                            porcAsistenciaLabel.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo1.Replace(",", ".")) + Resources.GetString(Resource.String.text_asistencia_asistencia);
                            break;
                        case 2:
                            Console.WriteLine("case 2");
                            Console.WriteLine("case 2.1:: " + encabezadoConducta.PorcentajeAsistenciaPeriodo2);
                            textViewPorcentajeAsistencia.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo2.Replace(",", "."));
                            textViewTextoAsistencia.Text = Resources.GetString(Resource.String.text_asistencia_asistencia);
                            porcAsistenciaLabel.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo2.Replace(",", ".")) + Resources.GetString(Resource.String.text_asistencia_asistencia);
                            break;
                        case 3:
                            Console.WriteLine("case 3");
                            textViewPorcentajeAsistencia.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo3.Replace(",", "."));
                            textViewTextoAsistencia.Text = Resources.GetString(Resource.String.text_asistencia_asistencia);
                            porcAsistenciaLabel.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo3.Replace(",", ".")) + Resources.GetString(Resource.String.text_asistencia_asistencia);
                            break;
                        case 4:
                            Console.WriteLine("case 4");
                            textViewPorcentajeAsistencia.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo4.Replace(",", "."));
                            textViewTextoAsistencia.Text = Resources.GetString(Resource.String.text_asistencia_asistencia);
                            porcAsistenciaLabel.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo4.Replace(",", ".")) + Resources.GetString(Resource.String.text_asistencia_asistencia);
                            break;
                        case 5:
                            Console.WriteLine("case 5");
                            textViewPorcentajeAsistencia.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo5.Replace(",", "."));
                            textViewTextoAsistencia.Text = Resources.GetString(Resource.String.text_asistencia_asistencia);
                            porcAsistenciaLabel.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaPeriodo5.Replace(",", ".")) + Resources.GetString(Resource.String.text_asistencia_asistencia);
                            break;
                        default:
                            Console.WriteLine("case 6.1");
                            Console.WriteLine("case 6.1:: " + encabezadoConducta.PorcAsist);
                            textViewPorcentajeAsistencia.Text = String.Format("{0:f1}", encabezadoConducta.PorcAsist.Replace(",", "."));
                            Console.WriteLine("case 6.2");
                            textViewTextoAsistencia.Text = Resources.GetString(Resource.String.text_asistencia_asistencia);
                            Console.WriteLine("case 6.3");
                            porcAsistenciaLabel.Text = String.Format("{0:f1}", encabezadoConducta.PorcAsist.Replace(",", ".")) + Resources.GetString(Resource.String.text_asistencia_asistencia);
                            Console.WriteLine("case 6.4");
                            break;
                    }

                    //nuevo resumen para this.Activity.PackageName
                    if ("cl.fenbetor.pelrefenfamilia".Equals(_thiscontext.PackageName) || "com.fenbetor.pelrefenfamilia.huawei".Equals(_thiscontext.PackageName))
                    {
                        // Only for the two package names tested just above;
                        // TotalInasistenciasAlDia is assigned directly as the text.
                        textViewTextoAsistenciaAlDia.Text = Resources.GetString(Resource.String.texto_asistencia_asistencia);
                        itemDesplegarLabelAlDia.Text = Resources.GetString(Resource.String.text_asistencia_inasistencias);
                        textViewPorcentajeAsistenciaAlDia.Text = String.Format("{0:f1}", encabezadoConducta.PorcentajeAsistenciaAlDia.Replace(",", "."));
                        nitemsDesplegarLabelAlDia.Text = encabezadoConducta.TotalInasistenciasAlDia;
                    }
                }
                catch
                {

                }

                // The adapter is rebuilt here because this method can change encabezadoConducta,
                // which setAdapter reads.
                setAdapter();
            }
        }


        /// <summary>
        /// e is the strip position, so it indexes periodoslist directly. periodoSeleccionado is
        /// updated on every tap, but the list reloads only when the term number differs from the
        /// stored one; tapping the summary while the summary is stored does nothing more.
        /// </summary>
        void OnPeriodosItemClick(object sender, Int32 e)
        {
            periodoSeleccionado = periodoslist[e];
            int numPeriodoSeleccionado = periodoslist[e].Numero;

            System.Console.WriteLine("OnPeriodosItemClick 1 " + numPeriodoSeleccionado);
            if (numPeriodoSeleccionado != vs.GetInt(vs.INASISTENCIA_PERIODO, -1))
            {
                vs.PutInt(vs.INASISTENCIA_PERIODO, numPeriodoSeleccionado);
                System.Console.WriteLine("OnPeriodosItemClick 2");

                // Reloads from local data only; changing the term never syncs.
                MuestraDatos();
            }
        }

        /// <summary>
        /// The row position indexes the list that matches the checked button and the mode, because
        /// setAdapter built the adapter over that same list. It writes the detail keys to the
        /// session and starts the matching detail activity with the serialized student. With no
        /// header, a tap does nothing.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {

            Intent intent = null;
            if (encabezadoConducta != null)
            {
                int tipoInasistencia = encabezadoConducta.ModoAsistencia;

                Console.WriteLine("position: " + position);
                switch (this.segmentoAsistencia.CheckedRadioButtonId)
                {
                    case Resource.Id.btnAtrasos:
                        atraso = this.listaAtrasos[position];
                        // Late arrivals store the row's Id as INASISTENCIA_INDICE and 0 as
                        // INASISTENCIA_TIPO.
                        vs.PutInt(vs.INASISTENCIA_INDICE, atraso.Id);
                        vs.PutInt(vs.INASISTENCIA_TIPO, 0);
                        intent = new Intent(this.View.Context, typeof(AsistenciaDetalleAtraso));
                        break;
                    case Resource.Id.btnInasistencias:
                        System.Console.WriteLine("Si despliega inasistencia, según tipo obtiene lista");
                        switch (tipoInasistencia)
                        {
                            case (int)EncabezadoConducta.tipoInasistencia.Diaria:
                                inasistenciaDiaria = this.listaInasistenciaDiaria[position];
                                vs.PutInt(vs.INASISTENCIA_INDICE, inasistenciaDiaria.Id);
                                // Daily absences store the row's Id and 1 as the type.
                                vs.PutInt(vs.INASISTENCIA_TIPO, 1);
                                intent = new Intent(this.View.Context, typeof(AsistenciaDetalleInasistenciaDiaria));
                                break;
                            case (int)EncabezadoConducta.tipoInasistencia.HoraDetalle:
                                {
                                    inasistenciaHoraDetalle = this.listaInasistenciaHoraDetalle[position];
                                    vs.PutInt(vs.INASISTENCIA_INDICE, inasistenciaHoraDetalle.Id);
                                    // Absences in HoraDetalle mode store the row Id, the mode
                                    // value as the type, the subject id and the date as a string.
                                    vs.PutInt(vs.INASISTENCIA_TIPO, (int)EncabezadoConducta.tipoInasistencia.HoraDetalle);
                                    vs.PutInt(vs.INASISTENCIA_HORA_DETALLE_IDASIGNATURA, inasistenciaHoraDetalle.IdAsignatura);
                                    vs.PutString(vs.INASISTENCIA_HORA_DETALLE_FECHA, inasistenciaHoraDetalle.Fecha.ToString());
                                    intent = new Intent(this.View.Context, typeof(AsistenciaDetalleInasistenciaHoraDetalle));
                                }
                                break;
                            case (int)EncabezadoConducta.tipoInasistencia.Hora:
                                {
                                inasistenciaHoraAcumulada = this.listaInasistenciaHoraAcumulada[position];
                                // Absences in Hora mode store the subject and the period instead
                                // of a row id, together with the mode value as the type.
                                vs.PutInt(vs.ID_ASIGNATURA, inasistenciaHoraAcumulada.IdAsignatura);
                                vs.PutInt(vs.PERIODO, inasistenciaHoraAcumulada.Periodo);
                                vs.PutInt(vs.INASISTENCIA_TIPO, (int)EncabezadoConducta.tipoInasistencia.Hora);
                                intent = new Intent(this.View.Context, typeof(AsistenciaDetalleInasistenciaHoraAcumulada));
                            }
                                break;
                        }
                        break;
                }
                System.Console.WriteLine("alumnoSeleccionado.Nombres: " + alumnoSeleccionado.Nombres);
                // The detail activity receives the selected student under the "alumnoObj" extra,
                // in the form UtilesString.serialize produces.
                string alumnoSeleccionadoStr = UtilesString.serialize(alumnoSeleccionado);
                intent.PutExtra("alumnoObj", alumnoSeleccionadoStr);
                this.StartActivity(intent);
            }
        }

        /// <summary>
        /// Adds the start menu only when a session exists and its user Tipo is 1; otherwise only
        /// the base items stay.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
        {
            base.OnCreateOptionsMenu(menu, menuInflater);
            Usuario usr = ZalvoTra.AL.LoginController.Instance.getSession();
            if (usr != null && usr.Tipo == 1)
            {
                menuInflater.Inflate(Resource.Menu.menu_inicio, menu);

            }
        }

        /// <summary>
        /// Defers every menu item to the base implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Recolors the button texts, then reloads the list and labels for the new button from
        /// local data, without syncing.
        /// </summary>
        public void OnCheckedChanged(RadioGroup group, int checkedId)
        {
            RefreshChecked();
            MuestraDatos();
        }

        //Primer carrusel NPIC
        private void initCarousel(int initialSelect)
        {
            // Builds the horizontal carousel over the four parallel lists, starting at
            // initialSelect and using the carousel colors SetColores set. Taps go to
            // OnCarouselItemClick.
            RecyclerView.LayoutManager carouselLayoutManager = new LinearLayoutManager(_thiscontext, (int)Android.Widget.Orientation.Horizontal, false);
            carouselRecyclerView = _rootView.FindViewById<RecyclerView>(Resource.Id.carouselRecyclerView);
            carouselRecyclerView.SetLayoutManager(carouselLayoutManager);
            var carouselAdapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic ,initialSelect,
                                                                               _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            carouselAdapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(carouselAdapter);
        }

        /// <summary>
        /// The position indexes alumnos, since the carousel lists were built in the same order. A
        /// student whose level publishes neither list is not selected; the activity shows its alert
        /// and the current data stays.
        /// </summary>
        void OnCarouselItemClick(object sender, int position)
        {
            Alumno alumno = alumnos[position];

            ConfigVisualizacionConducta configVis = asistenciaDataLayer.getConfigVisualizacionConductaXNivel(alumno.NivelNumero);

            if ((configVis.InasistenciasPublicar == 1 || configVis.AtrasosPublicar == 1))
            {
                // The student id goes both to ID_ALUMNO, which this screen reads, and to
                // AGENDA_ID_ALUMNO.
                vs.PutInt(vs.ID_ALUMNO, alumno.Id);
                vs.PutInt(vs.AGENDA_ID_ALUMNO, alumno.Id);
                // Resetting the term to 0 keeps the previous student's term from carrying over;
                // setPeriodosData then resolves 0 as in OnCreateView.
                vs.PutInt(vs.INASISTENCIA_PERIODO, (int)0);

                // Switching students re-reads local data only and does not sync.
                ThreadPool.QueueUserWorkItem(o => CargaDatos(false));
            }
            else
            {
                ((ContainerActivity)this.Activity).ShowAlert();
            }
        }

        /// <summary>
        /// Must run on the UI thread, which its callers ensure through RunOnUiThread. It does
        /// nothing while the fragment is paused. Each branch makes a view visible just long enough
        /// to start its fade, then sets that view's final visibility. show hides the info area and
        /// the carousel and brings in the loader; hide does the reverse.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (haveToCancelTasks)
            {
                return;
            }
            Android.Views.Animations.Animation animFadeIn = Android.Views.Animations.AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.mi_fade_in_rapido);
            Android.Views.Animations.Animation animFadeOut = Android.Views.Animations.AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.mi_fade_out_rapido);
            if (show)
            {
                this.contenedorInfo.Visibility = ViewStates.Visible;
                this.contenedorInfo.StartAnimation(animFadeOut);
                this.contenedorInfo.Visibility = ViewStates.Gone;
                this.loadingIndicator.Visibility = ViewStates.Gone;
                this.linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                this.carouselRecyclerView.Alpha = 0f;
                this.loadingIndicator.StartAnimation(animFadeIn);
                this.loadingIndicator.Visibility = ViewStates.Visible;
                this.linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                this.contenedorInfo.Visibility = ViewStates.Gone;
                this.contenedorInfo.StartAnimation(animFadeIn);
                this.contenedorInfo.Visibility = ViewStates.Visible;
                this.loadingIndicator.Visibility = ViewStates.Visible;
                this.linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                this.carouselRecyclerView.Alpha = 1f;
                this.loadingIndicator.StartAnimation(animFadeOut);
                this.loadingIndicator.Visibility = ViewStates.Gone;
                this.linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /* Código para cargar los colores */

        private void SetColores()
        {
            // Picks colors by package name. The first branch and the default branch set the same
            // view colors, and the first branch also fills _colorPrincipal, _colorFooter and
            // _colorSeleccionado. Both can then apply custom colors on top. The branch for the two
            // shared-case package names uses a dark theme and never applies custom colors.
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryText));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryCarousel));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorTabFenbetorDesinchronized));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFenbetorWhite));

                    muestraAlumnoLabel.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimary)));
                    this.contenedorSegmentedControl.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFenbetorWhite)));
                    btnInasistencias.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlancoText)));
                    btnAtrasos.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorTextGrayGooLike)));
                    porcAsistenciaLabel.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimary)));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorAsistenciaFondoLoadingSN)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    // A repeat count of -1 makes the loading animation loop for as long as it is
                    // shown.
                    loadingIndicator.RepeatCount = -1;


                    _colorPrincipal = _thiscontext.Resources.GetColor(Resource.Color.colorAsistenciaFondoLoadingSN);
                    _colorFooter = _thiscontext.Resources.GetColor(Resource.Color.colorButtonBackgroundDefaultSN);
                    _colorSeleccionado = _thiscontext.Resources.GetColor(Resource.Color.colorFullRedSN);

                    // Custom colors come last, so they override the fixed colors set above.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    //constraintLayoutAsistencia equivalente a scrollViewAsistencia
                    constraintLayoutAsistencia.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlackEffm)));

                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelect)); ;
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorTabFenbetorDesinchronizedEffm));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlackEffm));

                    muestraAlumnoLabel.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorWhite)));

                    itemDesplegarLabel.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    nitemsDesplegarLabel.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));

                    btnInasistencias.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorWhite)));
                    btnAtrasos.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorWhite)));
                    porcAsistenciaLabel.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    /*nuevos oficiales desde aquí*/
                    textViewPorcentajeAsistencia.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    imageViewIconoAsistencia.SetColorFilter(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)), Android.Graphics.PorterDuff.Mode.Multiply);
                    textViewTextoAsistencia.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    imageViewIconoInasistenca.SetColorFilter(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)), Android.Graphics.PorterDuff.Mode.Multiply);
                    //nuevo resumen usamos los colores oficiales
                    imageViewIconoAsistenciaAlDia.SetColorFilter(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)), Android.Graphics.PorterDuff.Mode.Multiply);
                    textViewPorcentajeAsistenciaAlDia.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    textViewTextoAsistenciaAlDia.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    imageViewIconoInasistencaAlDia.SetColorFilter(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)), Android.Graphics.PorterDuff.Mode.Multiply);
                    nitemsDesplegarLabelAlDia.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));
                    itemDesplegarLabelAlDia.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorEffmCarouselSelectText)));

                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlackEffmLightOpacity)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.RepeatCount = -1;
                    break;
                default:
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryText));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryCarousel));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorTabFenbetorDesinchronized));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFenbetorWhite));

                    muestraAlumnoLabel.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimary)));
                    this.contenedorSegmentedControl.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFenbetorWhite)));
                    btnInasistencias.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlancoText)));
                    btnAtrasos.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorTextGrayGooLike)));
                    porcAsistenciaLabel.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimary)));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorAsistenciaFondoLoadingSN)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.RepeatCount = -1;
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;

            }
        }

        /// <summary>
        /// Parses the look-and-feel hex colors with Color.ParseColor, which throws on text it
        /// cannot parse. It then recolors the carousel, the labels, the icons, the loader and the
        /// segment tint. Because it runs inside SetColores, before initCarousel, the carousel
        /// adapter receives the custom colors.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors LookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            Color _atHomeColor = Color.ParseColor(LookAndFeel.PrincipalHexColor);
            Color _selected_color = Color.ParseColor(LookAndFeel.SelectedHexColor);
            Color _dark_color = Color.ParseColor(LookAndFeel.DarkHexColor);
            Color _customColorPrincipalContent = Color.ParseColor(LookAndFeel.PrincipalHexColorContent);
            Color _customColorDarkContent = Color.ParseColor(LookAndFeel.DarkHexColorContent);

            _colorSeleccionadoCarrusel = _customColorPrincipalContent;
            // The mask keeps only the night bits of UiMode. Only the NightNo value selects the
            // custom selected color; a night value or an undefined one falls back to the fixed
            // carousel resource.
            _colorSeleccionadoTextoCarrusel = (((int)_thiscontext.Resources.Configuration.UiMode) & (int)Android.Content.Res.UiMode.NightMask) == (int)Android.Content.Res.UiMode.NightNo
                                                 ? _selected_color 
                                                 : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorPrimaryCarousel));
            _colorNoSeleccionadoCarrusel = _customColorDarkContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorFenbetorWhite));

            _colorPrincipal = _atHomeColor;
            _colorFooter = _dark_color;
            _colorSeleccionado = _selected_color;

            loadingIndicator.RepeatCount = -1;

            this.linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            //constraintLayoutAsistencia equivalente a scrollViewAsistencia
            constraintLayoutAsistencia.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlackEffm)));
            // The segment container gets the same dark background as the layout, replacing the
            // light color SetColores set.
            contenedorSegmentedControl.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlackEffm)));


            this.itemDesplegarLabel.SetTextColor(_customColorPrincipalContent);
            this.nitemsDesplegarLabel.SetTextColor(_customColorPrincipalContent);
            btnInasistencias.SetTextColor(_customColorPrincipalContent);
            btnAtrasos.SetTextColor(_customColorPrincipalContent);
            porcAsistenciaLabel.SetTextColor(_customColorPrincipalContent);
            //nuevos oficiales desde aquí
            textViewPorcentajeAsistencia.SetTextColor(_customColorPrincipalContent);
            imageViewIconoAsistencia.SetColorFilter(_customColorPrincipalContent, Android.Graphics.PorterDuff.Mode.Multiply);
            textViewTextoAsistencia.SetTextColor(_customColorPrincipalContent);
            imageViewIconoInasistenca.SetColorFilter(_customColorPrincipalContent, Android.Graphics.PorterDuff.Mode.Multiply);
            imageViewIconoAsistenciaAlDia.SetColorFilter(_customColorPrincipalContent, Android.Graphics.PorterDuff.Mode.Multiply);
            textViewPorcentajeAsistenciaAlDia.SetTextColor(_customColorPrincipalContent);
            textViewTextoAsistenciaAlDia.SetTextColor(_customColorPrincipalContent);
            imageViewIconoInasistencaAlDia.SetColorFilter(_customColorPrincipalContent, Android.Graphics.PorterDuff.Mode.Multiply);
            nitemsDesplegarLabelAlDia.SetTextColor(_customColorPrincipalContent);
            itemDesplegarLabelAlDia.SetTextColor(_customColorPrincipalContent);
            //nuevos oficiales hasta aquí

            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // The custom loading animation also loops, like the fixed ones.
            loadingIndicator.RepeatCount = -1;

            // Alpha 50 out of 255 (about 20 percent opacity) keeps the selected color's RGB. For
            // example, a selected color with R 200, G 30 and B 30 becomes Argb(50, 200, 30, 30).
            Android.Graphics.Color tintColor = Android.Graphics.Color.Argb(50, _selected_color.R, _selected_color.G, _selected_color.B);
            segmentoAsistencia.setTintColor(tintColor);
        }

        /* FIN Código para cargar los colores */
        //FIN Primer carrusel NPIC

    }
}
