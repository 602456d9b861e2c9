/*
 * Runs the student pick-up ("retiros") screen: a carousel of the guardian's students, a two-entry
 * selector that switches between pick-up requests and authorized people, a search box, a state
 * filter, a sort choice for requests and one action button. OnCreateView finds the views, applies
 * colors and builds the carousel and selector. OnActivityCreated stores the activity and queues
 * the first recargaDatos. recargaDatos clears the controller's local data, downloads
 * configuration, requests, authorized people and motives, then renders either CargarSolicitudes or
 * CargarAutorizados on the UI thread, depending on selectorSeleccionado. _cargandoDatos,
 * haveToCancelTasks and recargaPendiente coordinate overlapping reloads and pauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.Fragment.App;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Views.Animations;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidX.SwipeRefreshLayout.Widget;
using ZalvoTra.AL;
using Android.Widget;
using Android.Text;
using Android.Graphics;
using AndroidX.Core.Content;
using Newtonsoft.Json;
using Com.Airbnb.Lottie;
using System.Threading;
using static Android.Views.View;
using AndroidX.ConstraintLayout.Widget;
using Android.Content;
using Android.Content.PM;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Acts as the search box's text watcher, the click listener for the filter and sort icons, the
    /// action button and the person-type dialog buttons, and the request adapter's listener for
    /// attachment taps (itemClick).
    /// </summary>
    public class SalidaAlumnosFragment :
        AndroidX.Fragment.App.Fragment,
        ITextWatcher,
        IOnClickListener,
        RetiroSolicitudesAdapter.AdapterClickListener
    {
        private const string SECCION = "retiros";

        private AppCompatActivity _activity;
        private Context _thiscontext;
        private AlertDialog alertDialog;
        private AlertDialog.Builder dialogBuilder;
        private RetirosController _retiroController;
        private RetirosCargaInicialConfig _cargaInicialConfig;
        private ZalvoTra.AL.MenuController _menuDataLayer;
        private VariablesSesionController _vs;
        /// <summary>
        /// Re-entrancy guard for recargaDatos. While it is true, any further call returns at once,
        /// so a pull-to-refresh or tab change made during a running load is dropped, not queued.
        /// </summary>
        private Boolean _cargandoDatos = false;
        

        /// <summary>
        /// Replaced in OnCreateView with the selected student's cloud UUID, or null when there is
        /// none, and again on each carousel tap.
        /// </summary>
        public string alumnoUUID = "b148e9e2-5543-9a46-9a12-fb2cd4eddcf3";
        /// <summary>
        /// Sent to GetRetiroSolicitudes as the sort flag. MostrarOrden sets it to true for its
        /// first option and to false for its second.
        /// </summary>
        Boolean solicitudesOrdenamientoDesc = true;
        /// <summary>
        /// Index into ListaSelector. 0 is the requests tab and 1 is the authorized-people tab. It
        /// decides which list recargaDatos renders, which filter the search box and state dialog
        /// run, and what the action button opens. Any other value renders neither list.
        /// </summary>
        private int selectorSeleccionado;
        /// <summary>
        /// Holds the number of authorized people from the last CargarAutorizados and is set nowhere
        /// else. Acciones and OnClick compare it with numero_autorizados to block further
        /// additions.
        /// </summary>
        private int _currentCountauthorized;

        View _noInternetConnection;
        View _rootView;

        //carousel
        RecyclerView _carouselRecyclerView;
        public Alumno _alumnoSeleccionado;
        List<Alumno> _alumnos;

        // colores de cursos
        Color _colorSeleccionadoCarrusel = new Color();
        Color _colorSeleccionadoTextoCarrusel = new Color();
        Color _colorNoSeleccionadoCarrusel = new Color();
        Color _colorFondoCarrusel = new Color();

        Color _colorPrincipal = new Color();
        Color _colorSeleccionado = new Color();
        Color _colorFooter = new Color();

        // loading
        LottieAnimationView _loadingIndicator;
        LinearLayout _linearLayoutLoadingIndicator;
        LinearLayout _contenedor;
        LinearLayout _containerEmptyState;

        // campos
        ConstraintLayout _constraintLayout_salidaAlumnos;
        LinearLayout _linearLayoutCarouselContainer;
        EditText _editTextBuscar;
        ImageView _imageView_estado;
        ImageView _imageView_orden;
        Button _button_salidaAccion;

        // Con Collage RecyclerView
        RecyclerView _recyclerViewRetiros;
        RecyclerView _recyclerViewSelector;
        SwipeRefreshLayout refresher;
        RetiroSolicitudesAdapter retiroSolicitudesAdapter;
        RetiroAutorizadosAdapter retiroAutorizadosAdapter;

        /// <summary>
        /// mNames, mCourses, mImageUrls and mPublic are parallel lists filled in _alumnos order.
        /// Carousel position i therefore maps back to _alumnos[i] in OnCarouselItemClick.
        /// </summary>
        List<string> mNames = new List<string>();
        List<string> mCourses = new List<string>();
        List<string> mImageUrls = new List<string>();
        List<int> mPublic = new List<int>();

        string screenName = "Modulo_Salida_Alumnos";

        /// <summary>
        /// True from OnPause until the next OnResume. While it is set, ShowLoading does nothing and
        /// a finishing recargaDatos or add-person flow skips its UI work and sets recargaPendiente.
        /// </summary>
        private bool haveToCancelTasks;
        /// <summary>
        /// Set when work finished while the fragment was paused. OnResume consumes it and queues a
        /// fresh full reload.
        /// </summary>
        private bool recargaPendiente;

        /// <summary>
        /// Each resume is logged as a screen view. The flag is cleared before a pending reload is
        /// queued, because recargaDatos checks it after its downloads and would defer again if it
        /// were still set.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            this.haveToCancelTasks = false;
            if (recargaPendiente)
            {
                recargaPendiente = false;
                // Queued on the thread pool because recargaDatos awaits network calls. It posts
                // its UI changes back through RunOnUiThread.
                System.Threading.ThreadPool.QueueUserWorkItem(o => recargaDatos(false, true));
            }
        }

        public override void OnPause()
        {
            // Set before base.OnPause so that any reload already in flight sees the pause as soon
            // as its downloads finish.
            this.haveToCancelTasks = true;
            base.OnPause();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Uses the container's context, so the fragment must be inflated into a non-null
            // parent. Every later context use goes through this field.
            _thiscontext = container.Context;

            // Not attached here. The fragment manager adds the returned view itself.
            _rootView = inflater.Inflate(Resource.Layout.SalidaAlumnosFragment, container, false);

            // campos
            _constraintLayout_salidaAlumnos = (ConstraintLayout)_rootView.FindViewById(Resource.Id.constraintLayout_salidaAlumnos);
            _linearLayoutCarouselContainer = (LinearLayout)_rootView.FindViewById(Resource.Id.linearLayoutCarouselContainer);

            _carouselRecyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)_rootView.FindViewById(Resource.Id.carouselRecyclerView);
            _loadingIndicator = (LottieAnimationView)_rootView.FindViewById(Resource.Id.animation_view);
            _linearLayoutLoadingIndicator = (LinearLayout)_rootView.FindViewById(Resource.Id.linearLayoutLoadingIndicator);

            _contenedor = (LinearLayout)_rootView.FindViewById(Resource.Id.linearLayoutContentContainer);
            refresher = (SwipeRefreshLayout)_rootView.FindViewById(Resource.Id.pullToRefresh);

            _editTextBuscar = (EditText)_rootView.FindViewById(Resource.Id.field_buscar);
            _imageView_estado = (ImageView)_rootView.FindViewById(Resource.Id.imageView_estado);
            _imageView_orden = (ImageView)_rootView.FindViewById(Resource.Id.imageView_orden);
            _button_salidaAccion = (Button)_rootView.FindViewById(Resource.Id.button_salidaAccion);
            _recyclerViewRetiros = (RecyclerView)_rootView.FindViewById(Resource.Id.recyclerViewRetiro);
            _recyclerViewSelector = (RecyclerView)_rootView.FindViewById(Resource.Id.recyclerViewSelector);

            _containerEmptyState = (LinearLayout)_rootView.FindViewById(Resource.Id.containerEmptyState);

            // COLORES
            SetColores();

            // DataLayer
            _retiroController = new RetirosController();
            // The session values are read only for a log line in OnCarouselItemClick.
            _vs = new VariablesSesionController();

            // Starts as an empty configuration until a download fills the local store.
            // CargarSolicitudes reads permitir_retiros_apoderado from it, and the limit checks
            // read numero_autorizados.
            _cargaInicialConfig = new RetirosCargaInicialConfig();

            EstadisticasController estadisticaController = new EstadisticasController();
            // Records a usage statistic each time the view is created.
            estadisticaController.registrarEstadistica("sesiones_de_clase", "mapas");

            // no internet connection
            _noInternetConnection = inflater.Inflate(Resource.Layout.NoInternetConnection, null, false);
            ((ViewGroup)_rootView).AddView(_noInternetConnection, 0);
            // The no-internet view was inserted at index 0 of the root, which therefore must be a
            // ViewGroup. Retry only hides this overlay and starts no reload.
            _noInternetConnection.FindViewById<Button>(Resource.Id.retryButton).Click += delegate
            {
                _noInternetConnection.Visibility = ViewStates.Gone;
            };

            // DataLayer
            _menuDataLayer = new MenuController();

            // Obtenemos el alumno Seleccionado
            _alumnos = _menuDataLayer.getAlumnos();
            // The controller picks the selected student from the menu's list. If none is found,
            // the null-conditional below leaves alumnoUUID null.
            _alumnoSeleccionado = _retiroController.GetAlumnoSeleccionado(_alumnos);
            alumnoUUID = _alumnoSeleccionado?.IDCloudUUIDAlumno;

            // Defaults to 0, so the carousel highlights the first student when the selected Id
            // matches no entry. With three students and the selected one second, the loop sets it
            // to 1.
            int currentAlumno = 0;
            if (_alumnos != null)
            {
                Console.WriteLine("SalidaAlumnosFragment::1: " + JsonConvert.SerializeObject(_alumnos));
                for (int i = 0; i < _alumnos.Count; i++)
                {
                    mNames.Add(_alumnos[i].Nombres);
                    mCourses.Add(_alumnos[i].Curso);
                    mImageUrls.Add(_alumnos[i].Foto);
                    
                    // Compares the numeric Id rather than the cloud UUID. This dereferences
                    // _alumnoSeleccionado, so a selection is required whenever the list is
                    // non-null.
                    if(_alumnoSeleccionado.Id == _alumnos[i].Id)
                    {
                        currentAlumno = i;
                    }
                    // One entry is added per student, which keeps mPublic the same length as the
                    // other three carousel lists.
                    mPublic.Add(1); // al ser vista de apoderado siempre debe permitir el acceso
                }

                // The carousel adapter is only set when the student list exists. Otherwise the
                // carousel stays empty.
                initCarousel(currentAlumno);
            }

            // ShowLoading(true) makes the carousel transparent. It starts opaque here so it is
            // visible before the first load completes.
            _carouselRecyclerView.Alpha = 1;
            
            //se rellena el selector superior
            MostrarSelector();

            //el searchBox es un TextWatcher
            _editTextBuscar.AddTextChangedListener(this);
            // All three views share OnClick, which dispatches on the view Id.
            _imageView_estado.SetOnClickListener(this);
            _imageView_orden.SetOnClickListener(this);
            _button_salidaAccion.SetOnClickListener(this);

            return _rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Assigned before the first reload is queued. recargaDatos and ShowLoading go through
            // _activity, and while it is null their UI posts are skipped.
            _activity = (AppCompatActivity)Activity;
            base.OnActivityCreated(savedInstanceState);

            // Se cargan las solicitudes desde la BD
            System.Threading.ThreadPool.QueueUserWorkItem(o => {
                // The first load shows the loader. Its UI work runs after OnActivityCreated has
                // set _activity.
                recargaDatos(false, true);
            
            });

            // colores del refresher
            refresher.SetColorSchemeColors(new int[] { Resource.Color.kl_principal_headerPelrefen });

            // refresher
            refresher.Refresh += refreshHandle;
        }

        /// <summary>
        /// Pull-to-refresh runs the full reload off the UI thread. The refresher's spinner is
        /// stopped inside recargaDatos once rendering or the error path completes.
        /// </summary>
        private void refreshHandle(object sender, EventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(o => {
                recargaDatos(true);
            });
        }

        /// <summary>
        /// The order of this list defines selectorSeleccionado. Index 0 is the new-request label
        /// and index 1 is the authorized-people label. OnPeriodosItemClick rebuilds it to look up
        /// the tapped label.
        /// </summary>
        private List<string> ListaSelector()
        {
            List<String> list = new List<String>();
            list.Add(Resources.GetString(Resource.String.dlg_nuevoRetiro));
            list.Add(Resources.GetString(Resource.String.titulo_autorizados));
            return list;
        }

        /// <summary>
        /// Shows the two tabs as a horizontal list. A tapped position arrives in
        /// OnPeriodosItemClick as the index.
        /// </summary>
        private void MostrarSelector()
        {
            //Recycler Setup
            LinearLayoutManager _linearLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            _recyclerViewSelector.SetLayoutManager(_linearLayoutManager);

            PeriodosAdapter _periodosAdapter = new PeriodosAdapter(ListaSelector(), Resource.Layout.PeriodosItemLayout, _thiscontext, 0);
            _periodosAdapter.PeriodoItemClick += OnPeriodosItemClick;
            _recyclerViewSelector.SetAdapter(_periodosAdapter);
        }

        /// <summary>
        /// Shows the request states as a dialog list. The click handler calls
        /// ListaSelectorEstadosAndroid again with the same four labels and maps o.Which back to a
        /// Uuid, so both calls must return entries in the same order.
        /// </summary>
        private void MostrarEstados()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this.View.Context, Resource.Style.QuartzDarkDialog);
            alert.SetTitle(Resources.GetString(Resource.String.miBoleta_filtrarPor));
            EstadoSolicitudesAdapter adapter = new EstadoSolicitudesAdapter(_thiscontext, _retiroController.ListaSelectorEstadosAndroid(
                GetString(Resource.String.string_depEduacion_EstadoSolicitud_todos),
                GetString(Resource.String.string_depEduacion_EstadoSolicitud_aprobado),
                GetString(Resource.String.string_depEduacion_EstadoSolicitud_pendiente),
                GetString(Resource.String.string_depEduacion_EstadoSolicitud_rechazado)
                ));

            EventHandler<Android.Content.DialogClickEventArgs> handler = delegate (object s, Android.Content.DialogClickEventArgs o) {

                string uuid = _retiroController.ListaSelectorEstadosAndroid(
                    GetString(Resource.String.string_depEduacion_EstadoSolicitud_todos),
                    GetString(Resource.String.string_depEduacion_EstadoSolicitud_aprobado),
                    GetString(Resource.String.string_depEduacion_EstadoSolicitud_pendiente),
                    GetString(Resource.String.string_depEduacion_EstadoSolicitud_rechazado)
                )[o.Which].Uuid;

                // An entry whose Uuid is empty triggers a full reload instead of a filter, which
                // brings back the unfiltered list of the current tab.
                if (uuid == String.Empty)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                        recargaDatos(false);
                    });
                }
                else
                {
                    // The state Uuid goes through the same filters as the search text.
                    // FiltrarSolicitudes matches it as a lowercased substring of UuidEstado, while
                    // FiltrarAutorizados compares it exactly with the first state's Uuid.
                    switch (selectorSeleccionado)
                    {
                        case 0:
                            FiltrarSolicitudes(uuid);
                            break;
                        case 1:
                            FiltrarAutorizados(uuid);
                            break;
                    }
                    
                }
            };

            
            alert.SetAdapter(adapter, handler);
            alert.Show();


        }

        /// <summary>
        /// Offers two sort options. Choosing either stores the flag and rebuilds the request list
        /// from the local store, with no network call. The sort icon is hidden on the authorized
        /// tab, so this is reached from tab 0.
        /// </summary>
        private void MostrarOrden()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this.View.Context, Resource.Style.QuartzDarkDialog);
            alert.SetTitle(Resources.GetString(Resource.String.retiro_OrdenarPor));

            // Ordenamiento 
            List<String> ordenamientos = new List<String>();
            ordenamientos.Add(GetString(Resource.String.tituloFiltroMesAnterior));
            ordenamientos.Add(GetString(Resource.String.tituloFiltroMesMasAntiguo));
            EstadoSolicitudesAdapter adapter = new EstadoSolicitudesAdapter(_thiscontext, ordenamientos);

            EventHandler<Android.Content.DialogClickEventArgs> handler = delegate (object s, Android.Content.DialogClickEventArgs o) {
                // The handler maps the tapped row back through the same list shown in the dialog.
                // It compares label text rather than the index, so each branch depends on the two
                // resource strings being different.
                string clickDate = ordenamientos[o.Which];

                if (GetString(Resource.String.tituloFiltroMesAnterior).Equals(clickDate))
                    solicitudesOrdenamientoDesc = true;
                if (GetString(Resource.String.tituloFiltroMesMasAntiguo).Equals(clickDate))
                    solicitudesOrdenamientoDesc = false;

                CargarSolicitudes();
            };

            alert.SetAdapter(adapter, handler);
            alert.Show();
        }

        /// <summary>
        /// Runs from the action button as async void, so exceptions thrown after the await are not
        /// observed by the caller. The configuration is downloaded again first, so the permission
        /// and limit values are current when the dialogs open.
        /// </summary>
        private async void Acciones()
        {
            // Captured before the await and used once the configuration download has finished.
            var fragmentManager = FragmentManager;

            // Cargamos la info de configuración
            ShowLoading(true);
            // The stored configuration is deleted before the download so that GetInicialConfig
            // reads the new one, not a stale copy.
            _retiroController.EliminarConfigsIniciales();
            await _retiroController.GetCargaInicialConfig();
            _cargaInicialConfig = _retiroController.GetInicialConfig();
            ShowLoading(false);

            switch (selectorSeleccionado)
            {
                case 0:
                    var CrearSolicitudDialogFragment = new CrearSolicitudDialogFragment(this, _retiroController);
                    CrearSolicitudDialogFragment.Show(fragmentManager, "crearSolicitud");
                    break;
                case 1:
                    System.Console.WriteLine("_currentCountauthorized " + _currentCountauthorized.ToString());
                    System.Console.WriteLine("_cargaInicialConfig.numero_autorizados " + _cargaInicialConfig.numero_autorizados.ToString());

                    // Example: with numero_autorizados 3 and three people loaded, a toast is
                    // shown. With two, the person-type dialog opens.
                    if (_currentCountauthorized >= _cargaInicialConfig.numero_autorizados)
                    {
                        Toast.MakeText(_thiscontext, Resource.String.dlg_retiros_mensaje_maximos_autorizados_error, ToastLength.Long).Show();
                    }
                    else
                    {
                        // The builder and the created dialog are kept in fields. The dialog's
                        // three buttons are handled in OnClick, which dismisses alertDialog.
                        dialogBuilder = new AlertDialog.Builder(this.View.Context);
                        View dialogView = base.LayoutInflater.Inflate(Resource.Layout.dialog_retirar_tipo, null);

                        Button btnAgregarPersonaDialog = (Button)dialogView.FindViewById(Resource.Id.btnAgregarPersonaDialog);
                        Button btnAgregarPersonaExternaDialog = (Button)dialogView.FindViewById(Resource.Id.btnAgregarPersonaExternaDialog);
                        Button btnCancelarDialog = (Button)dialogView.FindViewById(Resource.Id.btnCancelarDialog);

                        btnAgregarPersonaDialog.SetOnClickListener(this);
                        btnAgregarPersonaExternaDialog.SetOnClickListener(this);
                        btnCancelarDialog.SetOnClickListener(this);

                        alertDialog = dialogBuilder.Create();
                        alertDialog.SetView(dialogView);
                        alertDialog.Show();
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Switches tabs. The search is cleared and the keyboard hidden before the reload, so the
        /// newly selected list appears unfiltered.
        /// </summary>
        private void OnPeriodosItemClick(object sender, int e)
        {
            String nombre = ListaSelector()[e];
            selectorSeleccionado = e;
            Console.WriteLine("OnDiasItemClick " + nombre + " " + e);
            //cuando se seleccionar alguna opción, refresca el RecyclerView de recursos
            _editTextBuscar.Text = String.Empty;
            _rootView.ClearFocus();
            hideKeyboard();
            System.Threading.ThreadPool.QueueUserWorkItem(o => {
                 recargaDatos(false);
            });
        }

        /// <summary>
        /// Rebuilds the request list from the controller's local store for the selected student and
        /// the current sort flag, with a new layout manager and adapter each time. It touches
        /// views, so callers must be on the UI thread, as recargaDatos, the sort dialog and
        /// ActualizarListaSolicitudes are. It requires _alumnoSeleccionado.
        /// </summary>
        private void CargarSolicitudes()
        {
            List<Solicitud> solicitudes = _retiroController.GetRetiroSolicitudes(_alumnoSeleccionado.IDCloudUUIDAlumno, solicitudesOrdenamientoDesc);

            System.Console.WriteLine("CargarSolicitudes: " + JsonConvert.SerializeObject(solicitudes));
            System.Console.WriteLine("CargarSolicitudes:solicitudesOrdenamientoDesc " + solicitudesOrdenamientoDesc.ToString());

            LinearLayoutManager _linearLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Vertical, false);
            _recyclerViewRetiros.SetLayoutManager(_linearLayoutManager);
            // Taps on attachments inside a request row reach itemClick through this fragment as
            // the adapter's listener.
            retiroSolicitudesAdapter = new RetiroSolicitudesAdapter(solicitudes, _activity, this);
            _recyclerViewRetiros.SetAdapter(retiroSolicitudesAdapter);
            _recyclerViewRetiros.HasFixedSize = false;

            // Set adapter click listener 
            retiroSolicitudesAdapter.SetOnItemClickListener(this);

            // check if allow permission to show button or not
            if (!_cargaInicialConfig.permitir_retiros_apoderado)
            {
                // When the configuration does not allow guardian pick-ups, the action button is
                // greyed and disabled. The custom-color step below is skipped, so the greyed
                // background is kept.
                _button_salidaAccion.SetBackgroundDrawable(base.Resources.GetDrawable(Resource.Color.verde_login_neutral));
                _button_salidaAccion.Enabled = false;
            }
            else
            {
                _button_salidaAccion.SetBackgroundDrawable(base.Resources.GetDrawable(Resource.Color.kl_principal_acentPelrefen));
                _button_salidaAccion.Enabled = true;

                // This must come after the accent background above, because SetCustomColors
                // replaces the button background with the principal color.
                if (LookAndFeelController.showCustoColors())
                {
                    SetCustomColors();
                }
            }


            // si la lista no tiene elementos muestro empty state
            if (solicitudes.Count == 0)
            {
                _containerEmptyState.Visibility = ViewStates.Visible;
            }
            else
            {
                _containerEmptyState.Visibility = ViewStates.Gone;
            }
            // Forces a redraw of the new adapter's rows after the empty-state toggle.
            retiroSolicitudesAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Opens a request's attachment. The controller returns a local file path, which is exposed
        /// through a FileProvider URI, typed by its extension, and offered in a chooser. The
        /// chooser only starts if some activity can view the intent; otherwise the failure is only
        /// logged.
        /// </summary>
        public void itemClick(Adjunto adjunto)
        {
            string rutaArchivo = _retiroController.DescargarArchivo(adjunto);
            Java.IO.File file = new Java.IO.File(rutaArchivo);

            // The authority string must match a provider declared in the app manifest, or
            // GetUriForFile throws.
            var apkURI = AndroidX.Core.Content.FileProvider.GetUriForFile(
                                _thiscontext,
                                _thiscontext.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile",
                                file);

            // The extension is taken from the path and mapped to a MIME type. For an unknown
            // extension the type can be null.
            var extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(rutaArchivo);
            var mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

            Intent intent = new Intent(Intent.ActionView);

            intent.SetDataAndType(apkURI, mimeType);
            intent.SetFlags(ActivityFlags.NewTask);
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
            var promptIntent = Intent.CreateChooser(intent, "Open File");
            // Resolves the plain view intent, not the chooser, and counts only activities that
            // accept the default category.
            var activities = _thiscontext.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);

            System.Console.WriteLine("activities.Count:: " + activities.Count.ToString());
            
            if (activities.Count > 0)
            {
                _thiscontext.StartActivity(promptIntent);
            }
            else
            {
                System.Console.WriteLine("itemClick::no se puede abrir el archivo ");
            }
        }

        /// <summary>
        /// Rebuilds the authorized-people list from the local store for the selected student and
        /// records its size for the limit checks. Unlike requests, the action button is always
        /// enabled here and no sort flag applies.
        /// </summary>
        private void CargarAutorizados()
        {
            List<AutorizadoTodo> autorizados = _retiroController.GetRetiroAutorizadoTodo(_alumnoSeleccionado.IDCloudUUIDAlumno);

            System.Console.WriteLine("CargarAutorizados: " + JsonConvert.SerializeObject(autorizados));
            // Logs the count from the previous load, because the field is updated further down.
            System.Console.WriteLine("CargarAutorizados.count: " + _currentCountauthorized.ToString());


            LinearLayoutManager _linearLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Vertical, false);
            _recyclerViewRetiros.SetLayoutManager(_linearLayoutManager);
            retiroAutorizadosAdapter = new RetiroAutorizadosAdapter(autorizados, _activity);
            _recyclerViewRetiros.SetAdapter(retiroAutorizadosAdapter);

            // This is the only place the count is refreshed. Acciones and OnClick then compare it
            // with numero_autorizados.
            _currentCountauthorized = autorizados.Count;

            // check if allow permission to show button or not
            _button_salidaAccion.SetBackgroundDrawable(base.Resources.GetDrawable(Resource.Color.kl_principal_acentPelrefen));
            _button_salidaAccion.Enabled = true;

            if (LookAndFeelController.showCustoColors())
            {
                SetCustomColors();
            }

            // si la lista no tiene elementos muestro empty state
            if (autorizados.Count == 0)
            {
                _containerEmptyState.Visibility = ViewStates.Visible;
            }
            else
            {
                _containerEmptyState.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Matches when the text appears in the lowercased motive, comment, description or state
        /// uuid. The search text is lowercased too, so typed capitals still
        /// match. Null or empty fields are skipped.
        /// </summary>
        private void FiltrarSolicitudes(String texto)
        {
            List<Solicitud> listaFiltrada = new List<Solicitud>();
            // Lowercased once here so that each field comparison below can use it. For example,
            // "Doc" becomes "doc" and matches a motive "Doctor visit".
            texto = texto.ToLower();

            // Queries the local store again on every keystroke, so the filter always starts from
            // the full list in the current sort order.
            foreach (Solicitud solicitud in _retiroController.GetRetiroSolicitudes(_alumnoSeleccionado.IDCloudUUIDAlumno, solicitudesOrdenamientoDesc))
            {
                if ((!String.IsNullOrEmpty(solicitud.Motivo) && solicitud.Motivo.ToLower().Contains(texto)) ||
                    (!String.IsNullOrEmpty(solicitud.Comentario) && solicitud.Comentario.ToLower().Contains(texto)) || 
                    (!String.IsNullOrEmpty(solicitud.Descripcion) && solicitud.Descripcion.ToLower().Contains(texto)) ||
                    (!String.IsNullOrEmpty(solicitud.UuidEstado) && solicitud.UuidEstado.ToLower().Contains(texto))
                    )
                {
                    Console.WriteLine("FiltrarSolicitudes__3_: ");
                    listaFiltrada.Add(solicitud);
                }
            }

            Console.WriteLine("FiltrarSolicitudes__4_: " + JsonConvert.SerializeObject(listaFiltrada));
            // The filter uses a fresh query in the current sort order and replaces the adapter's
            // list. Nothing is filtered until CargarSolicitudes has built the adapter.
            retiroSolicitudesAdapter?.filterList(listaFiltrada);
        }

        /// <summary>
        /// Keeps a person whose full name contains the text, compared in lowercase, or whose first
        /// state's Uuid equals the text exactly. The name test serves the search box and the Uuid
        /// test serves the state dialog.
        /// </summary>
        private void FiltrarAutorizados(String texto)
        {
            List<AutorizadoTodo> listaFiltrada = new List<AutorizadoTodo>();

            System.Console.WriteLine("FiltrarAutorizados: " + texto);

            foreach (AutorizadoTodo autorizadoTodo in _retiroController.GetRetiroAutorizadoTodo(_alumnoSeleccionado.IDCloudUUIDAlumno))
            {
                if (autorizadoTodo.NombreCompletoAutorizado.ToLower().Contains(texto.ToLower()) ||
                    (autorizadoTodo.Estados.Count>0 && autorizadoTodo.Estados[0].Uuid==texto)
                    )
                {
                    listaFiltrada.Add(autorizadoTodo);
                }
            }

            Console.WriteLine("FiltrarAutorizados__4_: " + JsonConvert.SerializeObject(listaFiltrada));
            // Does nothing until CargarAutorizados has created the adapter.
            retiroAutorizadosAdapter?.filterList(listaFiltrada);
        }

        /// <summary>
        /// Hides both the student carousel and the tab selector.
        /// </summary>
        private void _editTextBuscar_Click(object sender, EventArgs e)
        {
            _linearLayoutCarouselContainer.Visibility = ViewStates.Gone;
            _recyclerViewSelector.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Uses _activity, so it can only run after OnActivityCreated. It hides the soft keyboard
        /// for the root view's window and then drops focus.
        /// </summary>
        private void hideKeyboard()
        {
            var inputManager = (Android.Views.InputMethods.InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
            inputManager.HideSoftInputFromWindow(_rootView.WindowToken, 0);
            _rootView.ClearFocus();
        }

        /// <summary>
        /// Full reload. It must be started off the UI thread. It deletes local requests and
        /// configuration, then awaits in order the configuration, the current year's requests, two
        /// authorized-people downloads that differ only in their last flag, and the motives.
        /// Afterwards it re-renders the active tab on the UI thread. The awaits resume on pool
        /// threads, so every view change is posted through RunOnUiThread.
        /// </summary>
        public async void recargaDatos(Boolean forceSync, Boolean mustShowLoading = true)
        {
            // Every exit path below resets _cargandoDatos, including a pause, a false
            // reloadAlumnos result or a failed download.
            if (_cargandoDatos)
            {
                return;
            }
            _cargandoDatos = true;

            // Skipped when _activity is still null. The loader is only shown when the caller asks
            // for it.
            _activity?.RunOnUiThread(() => {
                if (mustShowLoading)
                {
                    this.ShowLoading(true);
                }
            });
            
            // Requires a selected student. Its cloud UUID is the key for every download below.
            Console.WriteLine("GetAlumnoSeleccionado: " + _alumnoSeleccionado.Id);

            // Local data is cleared before downloading. If a later download throws, the catch
            // returns without refilling it, so the store holds only what was fetched before the
            // failure.
            _retiroController.EliminarSolicitudes();

            // Store local control values.
            _retiroController.EliminarConfigsIniciales();

            try
            {
                await _retiroController.GetCargaInicialConfig();
                Console.WriteLine("SalidaAlumnosFragment: 1");

                // The year is the device's current calendar year as a string, for example "2024"
                // as produced by Year.ToString().
                await _retiroController.GetSolicitudesAlumno(_alumnoSeleccionado.IDCloudUUIDAlumno, "3892625f-a87c-4dba-8ea4-8efdf89993d4", System.DateTime.Now.Year.ToString());
                Console.WriteLine("SalidaAlumnosFragment: 2");

                await _retiroController.GetAutorizadosAlumno(_alumnoSeleccionado.IDCloudUUIDAlumno, "58fd64fd-476a-4386-8aca-318bcda674d6", "false");
                Console.WriteLine("SalidaAlumnosFragment: 3");

                // Same call as the one before, with the last flag as "true" instead of "false".
                // Both are awaited in turn before the motives.
                await _retiroController.GetAutorizadosAlumno(_alumnoSeleccionado.IDCloudUUIDAlumno, "58fd64fd-476a-4386-8aca-318bcda674d6", "true");
                Console.WriteLine("SalidaAlumnosFragment: 4");

                //Store motives
                await _retiroController.GetMotivos("58fd64fd-476a-4386-8aca-318bcda674d6");
                Console.WriteLine("SalidaAlumnosFragment: 5");
            }
            catch (Exception ex)
            {
                // On any download failure the guard is cleared and the spinner and loader are
                // stopped, then the method returns without rendering.
                Console.WriteLine("recargaDatos: " + ex.Message);
                _cargandoDatos = false;
                _activity?.RunOnUiThread(() => {
                    refresher.Refreshing = false;
                    if (mustShowLoading)
                    {
                        this.ShowLoading(false);
                    }
                });
                return;
            }

            // If the fragment was paused during the downloads, rendering is skipped and OnResume
            // runs a complete reload instead.
            if (this.haveToCancelTasks)
            {
                recargaPendiente = true;
                _cargandoDatos = false;
                return;
            }

            _activity?.RunOnUiThread(async () => {
                _button_salidaAccion.Text = Resources.GetString(Resource.String.solicitar_retiro);

                // The controller checks the student list against the fresh data. True renders the
                // active tab. False clears the guard and asks the hosting activity, which must be
                // a ContainerActivity, to reload the main menu.
                if (_retiroController.reloadAlumnos(_alumnos))
                {
                    Console.WriteLine("reloadAlumnos: true");
                    // This already runs on the UI thread, so Activity.RunOnUiThread executes the
                    // block immediately.
                    _activity.RunOnUiThread(() => {
                        // Read from the local store after the download so that CargarSolicitudes
                        // sees the current permission flag.
                        _cargaInicialConfig = _retiroController.GetInicialConfig();

                        // Tab 0 shows requests with the sort icon. Tab 1 shows authorized people
                        // without it, and the button label changes to match.
                        if (selectorSeleccionado == 0)
                        {
                            CargarSolicitudes();
                            _imageView_orden.Visibility = ViewStates.Visible;

                            _button_salidaAccion.Text = Resources.GetString(Resource.String.solicitar_retiro);
                        }
                        if (selectorSeleccionado == 1)
                        {
                            CargarAutorizados();
                            _imageView_orden.Visibility = ViewStates.Gone;

                            _button_salidaAccion.Text = Resources.GetString(Resource.String.dlg_autorizar_persona);
                        }

                        refresher.Refreshing = false;
                        // Cleared only after rendering, so a refresh started while rendering is
                        // still ignored.
                        _cargandoDatos = false;
                        _carouselRecyclerView.Alpha = 1;

                        if (mustShowLoading)
                        {
                            this.ShowLoading(false);
                        }
                    });
                }
                else
                {
                    Console.WriteLine("reloadAlumnos: false");
                    _cargandoDatos = false;
                    ((ContainerActivity)_activity).ReloadMenuPrincipal();
                }
            });
        }


        /// <summary>
        /// Public entry point that rebuilds the request list from the local store without a
        /// download. Call it on the UI thread.
        /// </summary>
        public void ActualizarListaSolicitudes()
        {
            CargarSolicitudes();
        }

        /// <summary>
        /// Public entry point that rebuilds the authorized-people list and its count from the local
        /// store. Call it on the UI thread.
        /// </summary>
        public void ActualizarListaAutorizados()
        {
            CargarAutorizados();
        }

        /* CAROUSEL */

        private void initCarousel(int initialSelect)
        {
            // Builds the carousel from the four parallel lists with the carousel colors as they
            // are at this call. It runs after SetColores in OnCreateView, so package-specific or
            // custom colors are already set.
            Console.WriteLine("initCarousel: init carousel");
            //Recycler Setup
            LinearLayoutManager _linearLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            _carouselRecyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)_rootView.FindViewById(Resource.Id.carouselRecyclerView);
            _carouselRecyclerView.SetLayoutManager(_linearLayoutManager);
            lib_carousel_android.CarouselViewAdapter carouselViewAdapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel,_colorFondoCarrusel);
            carouselViewAdapter.CarouselItemClick += OnCarouselItemClick;
            _carouselRecyclerView.SetAdapter(carouselViewAdapter);
        }

        void OnCarouselItemClick(object sender, int position)
        {
            // The position indexes _alumnos directly, relying on the carousel lists having been
            // filled in the same order.
            var alumno = _alumnos[position];
            Console.WriteLine("OnCarouselItemClick: " + position );
            Console.WriteLine("OnCarouselItemClick: " + alumno.Nombres);
            Console.WriteLine("OnCarouselItemClick: " + alumno.Id);
            Console.WriteLine("OnCarouselItemClick::alumno.IDCloudUUIDAlumno: " + alumno.IDCloudUUIDAlumno);
            Console.WriteLine("OnCarouselItemClick::alumno.IDCloudUUIDAlumno: " + alumno.IDCloudUUIDAlumno);
            Console.WriteLine("OnCarouselItemClick: " + _vs.GetInt(_vs.ID_ALUMNO, -1));

            // The selection is changed first, so the reload queued below downloads and renders
            // data for the tapped student. The current tab and any search text are kept.
            alumnoUUID = alumno.IDCloudUUIDAlumno;
            _alumnoSeleccionado = alumno;

            System.Threading.ThreadPool.QueueUserWorkItem(_ => {
                recargaDatos(false,true);
            });
        }

        /// <summary>
        /// Swaps the content for the loading animation or back, and must be called on the UI
        /// thread. While paused it does nothing, so a loader left visible by a paused flow is
        /// hidden by the reload OnResume queues.
        /// </summary>
        public void ShowLoading(bool show)
        {
            if (this.haveToCancelTasks)
            {
                return;
            }
            Animation fadeIn = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fadein);
            Animation fadeOut = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fadeout);

            if (show == true)
            {
                _contenedor.Visibility = ViewStates.Gone;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                // The carousel is made transparent rather than hidden, so its layout space stays
                // in place during loading.
                _carouselRecyclerView.Alpha = 0;
                _loadingIndicator.Visibility = ViewStates.Gone;
                _loadingIndicator.Visibility = ViewStates.Visible;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                _contenedor.Visibility = ViewStates.Visible;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                _carouselRecyclerView.Alpha = 1;
                _loadingIndicator.Visibility = ViewStates.Visible;
                _loadingIndicator.Visibility = ViewStates.Gone;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Chooses carousel colors, the loader background and the loader animation by the app's
        /// package name. The first case and the default branch use the same resource colors and
        /// apply custom look-and-feel colors when enabled. The middle case covers two package names
        /// with its own colors and button drawable, and never calls SetCustomColors.
        /// </summary>
        private void SetColores()
        {
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_acent_blue_carrusel));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_acent_blue_text_carrusel));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_notselected_carrusel));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_principal_header_neutral));

                    // The principal, footer and selected colors are assigned only in this case and
                    // in SetCustomColors.
                    _colorPrincipal = Resources.GetColor(Resource.Color.kl_principal_nueva_version);
                    _colorFooter = Resources.GetColor(Resource.Color.kl_principal_nueva_version_suave);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.kl_principal_nueva_version_seleccionado);

                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_principal_nueva_version)));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    // cambiamos animación
                    _loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    // -1 makes the animation loop indefinitely.
                    _loadingIndicator.RepeatCount = -1;
                    break;
                // Both package names share this branch. The action button gets a drawable resource
                // background here instead of a color.
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_acent_pelrefen_carrusel));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.department_carrusel_pelrefen_seleccionado));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.department_csarrusel_pelrefen_unselected));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.department_carrusel_pelrefen_unselected_fondo));

                    _button_salidaAccion.SetBackgroundResource(Resource.Drawable.button_rectangle_salidaalumno);

                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_principal_headerPelrefen)));

                    // cambiamos animación
                    _loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    _loadingIndicator.RepeatCount = -1;
                    break;
                default:
                    _colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_acent_blue_carrusel));
                    _colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_acent_blue_text_carrusel));
                    _colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_notselected_carrusel));
                    _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_principal_header_neutral));

                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_principal_nueva_version)));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    // cambiamos animación
                    _loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    _loadingIndicator.RepeatCount = -1;
                    break;
            }
        }

        /// <summary>
        /// Overrides colors with the generated look-and-feel. The hex strings are parsed with
        /// Color.ParseColor, which throws on a malformed value. It is called from SetColores and
        /// again on every list load while custom colors are enabled, so the button background is
        /// reset each time.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);


            Color colorPrincipal = Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            Color colorSeleccionado = Color.ParseColor(lookAndFeelColors.SelectedHexColor);
            Color colorFooter = Color.ParseColor(lookAndFeelColors.DarkHexColor);
            Color colorContent = Color.ParseColor(lookAndFeelColors.PrincipalHexColorContent);
            Color colorContentDark = Color.ParseColor(lookAndFeelColors.DarkHexColorContent);

            this._colorSeleccionadoCarrusel = colorContent;

            Color defaultTextColor = new Color();
            // Masking isolates the night bits. Light mode uses the selected color for carousel
            // text, while dark mode and an undefined mode both use the resource color.
            switch (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask)
            {
                case Android.Content.Res.UiMode.NightNo:
                    defaultTextColor = colorSeleccionado;
                    break;
                case Android.Content.Res.UiMode.NightYes:
                default:
                    defaultTextColor = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_acent_blue_text_carrusel));
                    break;
            }


            this._colorSeleccionadoTextoCarrusel = defaultTextColor;
            this._colorNoSeleccionadoCarrusel = colorContentDark;
            this._colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.kl_principal_header_neutral));

            this._colorPrincipal = colorPrincipal;
            this._colorFooter = colorFooter;
            this._colorSeleccionado = colorSeleccionado;

            // SetBackgroundColor replaces whatever drawable the button had, including the accent
            // drawable set in CargarSolicitudes.
            _button_salidaAccion.SetBackgroundColor(_colorPrincipal);

            _linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);

            _constraintLayout_salidaAlumnos.SetBackgroundColor(Resources.GetColor(Resource.Color.department_carrusel_pelrefen_unselected_fondo));


            // cambiamos animación
            _loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            _loadingIndicator.RepeatCount = -1;
        }

        #region TextWatcher
        /// <summary>
        /// Left empty because filtering runs in OnTextChanged.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {
        }

        /// <summary>
        /// Left empty because ITextWatcher requires it.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        /// <summary>
        /// Runs on each edit of the search box. Non-empty text hides the carousel container and
        /// filters the active tab with the full current text. Empty text only makes the carousel
        /// container visible again and runs no filter.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            Console.WriteLine("OnTextChanged: " + selectorSeleccionado);
            Console.WriteLine("OnTextChanged: " + s.ToString());

            if (s.ToString() != String.Empty )
            {
                _linearLayoutCarouselContainer.Visibility = ViewStates.Gone;

                switch (selectorSeleccionado)
                {
                    case 0:
                        FiltrarSolicitudes(s.ToString());
                        break;
                    case 1:
                        FiltrarAutorizados(s.ToString());
                        break;
                }
            } else
            {
                _linearLayoutCarouselContainer.Visibility = ViewStates.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Handles every registered view click. The three dialog-button cases come from the
        /// person-type dialog built in Acciones, which stored it in alertDialog. The method is
        /// async void, so failures after an await are not observed by the caller.
        /// </summary>
        public async void OnClick(View v)
        {
            Console.WriteLine("se hizo click!!");

            switch (v.Id)
            {
                case (Resource.Id.imageView_estado):
                    MostrarEstados();
                    break;

                case (Resource.Id.imageView_orden):
                    MostrarOrden();
                    break;

                case (Resource.Id.button_salidaAccion):
                    Acciones();
                    break;

                case Resource.Id.btnAgregarPersonaDialog:
                    alertDialog.Dismiss();
                    alertDialog.Cancel();

                    // Cargamos la info de configuración
                    ShowLoading(true);
                    _retiroController.EliminarConfigsIniciales();
                    await _retiroController.GetCargaInicialConfig();

                    // Unlike the external-person branch, this returns when paused, before hiding
                    // the loader; OnResume reloads, which hides it.
                    if (this.haveToCancelTasks)
                    {
                        recargaPendiente = true;
                        return;
                    }

                    _cargaInicialConfig = _retiroController.GetInicialConfig();
                    ShowLoading(false);

                    var countAuthorized = _retiroController.GetRetiroAutorizadoTodo(_alumnoSeleccionado.IDCloudUUIDAlumno);

                    // Uses the count from the last CargarAutorizados, not the list fetched just
                    // above.
                    if (_currentCountauthorized >= _cargaInicialConfig.numero_autorizados)
                    {
                        Toast.MakeText(_thiscontext, Resource.String.dlg_retiros_mensaje_maximos_autorizados_error, ToastLength.Long).Show();
                    } else
                    {
                        // All three dialogs in this file are shown with the same fragment tag.
                        AgregarPersonaDialogFragment AgregarPersonaDialogFragment = new AgregarPersonaDialogFragment(this, _retiroController);
                        var fragmentManager = FragmentManager;
                        AgregarPersonaDialogFragment.Show(fragmentManager, "crearSolicitud");
                    }

                    break;
                // Same flow as adding a known person, but it opens the external-person dialog and
                // has no pause check after the download.
                case Resource.Id.btnAgregarPersonaExternaDialog:
                    alertDialog.Dismiss();
                    alertDialog.Cancel();

                    // Cargamos la info de configuración
                    ShowLoading(true);
                    _retiroController.EliminarConfigsIniciales();
                    await _retiroController.GetCargaInicialConfig();
                    _cargaInicialConfig = _retiroController.GetInicialConfig();
                    ShowLoading(false);

                    if (_currentCountauthorized >= _cargaInicialConfig.numero_autorizados)
                    {
                        Toast.MakeText(_thiscontext, Resource.String.dlg_retiros_mensaje_maximos_autorizados_error, ToastLength.Long).Show();
                    }
                    else
                    {

                        AgregarPersonaExternaDialogFragment AgregarPersonaExternaDialogFragment = new AgregarPersonaExternaDialogFragment(this, _retiroController);
                        var fragmentManager = FragmentManager;
                        AgregarPersonaExternaDialogFragment.Show(fragmentManager, "crearSolicitud");
                    }

                    break;
                // Only closes the person-type dialog. Nothing is reloaded.
                case Resource.Id.btnCancelarDialog:
                    alertDialog.Cancel();
                    alertDialog.Dismiss();
                    Console.WriteLine("cancelar cancelar cancelar cancelar");
                    break;
            }
        }


    }
}
