/*
 * Shows the selected person's messages in a list, with paging, a subject search, and year and
 * direction filters, and opens either a message's thread or a new-message screen. OnResume or a
 * swipe queues cargaDatos on a pool thread. cargaDatos builds the selectable persons, may fetch
 * the cloud configuration and a page of messages, re-reads the messages from the local database,
 * and then rebuilds the filters and the adapter on the UI thread. Each filter pass starts from a
 * fresh database read placed in temporalComunicaciones, narrows it into filtrado, and copies the
 * result into comunicacionesList, the list the adapter displays. Session variables hold the
 * refresh flag, the selected person and the chosen message's fields, and they are written before
 * another screen is started.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Com.Airbnb.Lottie;
using ZalvoTra.AL;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Also acts as its own list scroll listener, so that reaching the bottom of the list requests
    /// the next page.
    /// </summary>
    public class ComunicacionesFragment : AndroidX.Fragment.App.Fragment, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// SECCION and PANTALLA are the section and screen pair passed to registrarEstadistica each
        /// time the view is created.
        /// </summary>
        private const string SECCION = "comunicaciones";
        private const string PANTALLA = "principal";
        ComunicacionCloudController comunicacionesDataLayer;
        CloudConfiguracionController cloudConfiguracionController;
        MenuController menuDataLayer;
        Usuario session;
        /// <summary>
        /// comunicacionesList is the instance handed to the adapter. Filtering changes its contents
        /// in place, but reloadList and setUIElement replace it with a new instance and a new
        /// adapter.
        /// </summary>
        List<ComunicacionCloud> comunicacionesList;
        /// <summary>
        /// temporalComunicaciones is the source set a filter pass reads from. reloadList points it
        /// at the same instance as comunicacionesList, and filtrarComunicaciones clears it after
        /// each pass.
        /// </summary>
        List<ComunicacionCloud> temporalComunicaciones;
        /// <summary>
        /// filtrado holds the result of the last filter pass. ListView_ItemClick indexes into it
        /// while boolFiltrado is true.
        /// </summary>
        List<ComunicacionCloud> filtrado;
        List<string> anios;
        List<string> entradas;
        ListView listView;
        /// <summary>
        /// boolFiltrado chooses which list a tapped position indexes into: filtrado when true,
        /// comunicacionesList when false.
        /// </summary>
        bool boolFiltrado = true;
        bool seleccionEntrada = true;
        ComunicacionesListAdapter listAdapter;
        LinearLayout contenedor;
        LinearLayout linearLayout_animation_list_loading;
        LinearLayout linearLayout_comunicaciones;
        List<Persona> personas;
        Persona personaSeleccionada;
        VariablesSesionController vs;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// fromDetalle is set just before another screen is started, so that the next OnResume
        /// reloads the list even if the refresh flag is 0.
        /// </summary>
        private Boolean fromDetalle = false;
        LoginController loginDataLayer;

        Activity _activity;
        Context _thiscontext;
        Color _colorPrincipal;
        Color _colorSeleccionado;
        Color _colorFooter;

        View noInternetConnection;
        LottieAnimationView loadingIndicator;

        EditText busquedaCampo;
        Button anioBtn;
        Button entradaBtn;
        /// <summary>
        /// A seleccionadoAnio of "0" means no year filter. Otherwise it holds a year as text, such
        /// as the one shown on anioBtn.
        /// </summary>
        string seleccionadoAnio;
        string seleccionadoEntrada;
        RelativeLayout contenedorVacio;
        /// <summary>
        /// loadMore gates paging. It is cleared while a page request is running, or when there is
        /// no connection, and it is set again by refreshResults or resetOffset.
        /// </summary>
        Boolean loadMore = true;

        /// <summary>
        /// offset is the paging offset sent to the service. It grows by 10 for each page loaded by
        /// scrolling and goes back to 0 in resetOffset.
        /// </summary>
        int offset;
        /// <summary>
        /// haveToCancelTasks is set in OnPause and cleared in OnResume. Background loads check it
        /// to avoid touching views, and ShowLoading returns at once while it is set.
        /// </summary>
        bool haveToCancelTasks;
        private string screenName = "Modulo_Comunicaciones";
        private ImageView abrirFiltros;
        /// <summary>
        /// menuEnviar is captured in OnPrepareOptionsMenu, and updateData later toggles its
        /// visibility from the cloud configuration.
        /// </summary>
        private IMenuItem menuEnviar;
        private TextView title;

        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            // Without this flag the fragment's OnCreateOptionsMenu and OnPrepareOptionsMenu are
            // not called, so menuEnviar would never be set.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The context is taken from the container and reused for the package-name checks, for
            // colors and for the cloud calls.
            _thiscontext = container.Context;
            View view = inflater.Inflate(Resource.Layout.fragment_comunicaciones, container, false);
            LinearLayoutManager layout = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);

            linearLayout_comunicaciones = view.FindViewById<LinearLayout>(Resource.Id.linearLayout_comunicaciones);
            listView = view.FindViewById<ListView>(Resource.Id.anualList);
            contenedor = view.FindViewById<LinearLayout>(Resource.Id.contenedor);
            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            linearLayout_animation_list_loading = view.FindViewById<LinearLayout>(Resource.Id.linearLayout_animation_list_loading);
            loadingIndicator = view.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            busquedaCampo = view.FindViewById<EditText>(Resource.Id.busquedaCampoF);

            anioBtn = view.FindViewById<Button>(Resource.Id.anioBtn);
            entradaBtn = view.FindViewById<Button>(Resource.Id.entradaBtn);
            contenedorVacio = view.FindViewById<RelativeLayout>(Resource.Id.contenedorVacio);

            abrirFiltros = view.FindViewById<ImageView>(Resource.Id.btn_filtros);
            title = view.FindViewById<TextView>(Resource.Id.TxtTitulo);

            // The data controllers and the two message lists are created here. vs and the filter
            // lists are created later, in OnActivityCreated.
            menuDataLayer = new MenuController();
            comunicacionesDataLayer = new ComunicacionCloudController();
            cloudConfiguracionController = new CloudConfiguracionController();
            comunicacionesList = new List<ComunicacionCloud>();
            temporalComunicaciones = new List<ComunicacionCloud>();

            // SetColores styles views looked up above, so it must run after every FindViewById.
            SetColores();
            // Shows or hides the year and direction buttons together. The state of anioBtn decides
            // which way both go.
            abrirFiltros.Click += (sender, e) =>
            {
                if (anioBtn.Visibility == ViewStates.Visible)
                {
                    anioBtn.Visibility = ViewStates.Gone;
                    entradaBtn.Visibility = ViewStates.Gone;
                }
                else
                {
                    anioBtn.Visibility = ViewStates.Visible;
                    entradaBtn.Visibility = ViewStates.Visible;
                }
            };

            anioBtn.Click += (sender, e) =>
            {
                selectorAnio();
            };

            entradaBtn.Click += (sender, e) =>
            {
               selectorEntrada();
            };
            
            listView.ItemClick += ListView_ItemClick;

            // The search key on the soft keyboard runs HandleEditorAction.
            busquedaCampo.EditorAction += HandleEditorAction;

            EstadisticasController estadisticasController = new EstadisticasController();
            estadisticasController.registrarEstadistica(SECCION, PANTALLA);

            // The no-connection banner is added as the first child of the root, so it sits above
            // the content. setUIElement shows it when HAS_INTERNET is not 1, and its accept button
            // hides it.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection_notification, null);
            (view as ViewGroup).AddView(noInternetConnection, 0);
            noInternetConnection.FindViewById<Button>(Resource.Id.notificacion_button_aceptar).Click += delegate { noInternetConnection.Visibility = ViewStates.Gone; };

            System.Console.WriteLine("comunicaciones_OnCreateView");


            return view;
        }

        /// <summary>
        /// On the search key, reloads the full database list for the selected person and filters it
        /// by the typed text together with the current year and direction. If the database returns
        /// no messages, the displayed list is left unchanged. Other keys leave the event unhandled.
        /// personaSeleccionada must already have been set by cargaDatos.
        /// </summary>
        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            e.Handled = false;
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Search)
            {
                e.Handled = true;
                this.temporalComunicaciones = this.comunicacionesDataLayer.getComunicacionesUsuarioBD(this.personaSeleccionada.Id, this.personaSeleccionada.Tipo);
                if (this.temporalComunicaciones.Count > 0)
                {
                    this.filtrarComunicaciones();
                }
                this.hieKeyboard();
            }
        }
        /// <summary>
        /// Runs after OnCreateView. It creates the session controller and the filter lists, and it
        /// sets COMUNICACION_REFRESH to 1 so that the following OnResume performs a load.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);
            vs = new VariablesSesionController();
            filtrado = new List<ComunicacionCloud>();
            anios = new List<string>();
            entradas = new List<string>();

            refresher.SetColorScheme(Resource.Color.colorYaNoAmarillo);
            refresher.Refresh += refreshHandle;

            System.Console.WriteLine("comunicaciones_OnActivityCreated");

            vs.PutInt(vs.COMUNICACION_REFRESH, 1);
            // Paging is driven by OnScrollStateChanged on this fragment.
            listView.SetOnScrollListener(this);
        }

        /// <summary>
        /// Reloads only when the refresh flag is positive or the user is returning from a screen
        /// this fragment opened. Otherwise the list stays as it was.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            System.Console.WriteLine("comunicaciones_onresume");
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);

            haveToCancelTasks = false;

            if (vs.GetInt(vs.COMUNICACION_REFRESH, -1) > 0 || fromDetalle)
            {
                fromDetalle = false;
                resetOffset();
                // SeccionesController.mustSync decides whether this load fetches from the service
                // first, or only reads the local database.
                Boolean actualiza = new SeccionesController().mustSync(7, 0);
                // The load runs on a pool thread, and every view change inside it is posted with
                // RunOnUiThread.
                ThreadPool.QueueUserWorkItem(o => cargaDatos(actualiza));
            }
        }

        public override void OnPause()
        {
            // Setting the flag before the base call lets a running load notice the pause and skip
            // its UI work.
            haveToCancelTasks = true;
            base.OnPause();
        }

        /// <summary>
        /// A swipe always restarts from the first page and forces a service fetch.
        /// </summary>
        private void refreshHandle(object sender, EventArgs e)
        {
            resetOffset();
            ThreadPool.QueueUserWorkItem(o => cargaDatos(true));
        }
        /// <summary>
        /// Goes back to the first page and re-enables scroll paging.
        /// </summary>
        public void resetOffset()
        {
            offset = 0;
            loadMore = true;
        }

        /// <summary>
        /// Runs on a pool thread. The steps are: show loading, build the persons, record the
        /// selected person in session variables, optionally fetch from the service, stop if paused,
        /// store the reply permission and clear the refresh flag, reload from the database, then
        /// rebuild the filters and the adapter on the UI thread.
        /// </summary>
        private void cargaDatos(Boolean actualiza)
        {
            _activity.RunOnUiThread(() =>
            {
                ShowLoading(true);
            });
            // setAlumnosData may leave personaSeleccionada null, which the next check handles by
            // reloading the container's main menu.
            setAlumnosData();

            if (personaSeleccionada == null)
            {
                ((ContainerActivity)_activity).ReloadMenuPrincipal();
                return;
            }
            vs.PutInt(vs.COMUNICACION_TIPO_SELECCIONADA, personaSeleccionada.Tipo);
            vs.PutInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, personaSeleccionada.Id);
            vs.PutString(vs.COMUNICACION_QUIEN_RESPONDE, personaSeleccionada.Nombre);

            // When actualiza is false, no network call is made and only the database contents are
            // shown. A failed fetch takes the branch below.
            if (actualiza && !updateData())
            {
                // When the screen paused during the fetch, the load ends here without touching any
                // view, and the refresh flag makes the next OnResume load again.
                if(haveToCancelTasks)
                {
                    vs.PutInt(vs.COMUNICACION_REFRESH, 1);
                    return;
                }

                System.Console.WriteLine("Se cancela actualización de la UI por error en obtención de datos de servicios");
                // A fetch error that happens while the screen is still visible ends with the
                // loading indicator hidden and the empty placeholder shown.
                _activity.RunOnUiThread(() =>
                {
                    ShowLoading(false);
                    showEmptyState(true);
                });
                return;
            }

            // The pause is checked again after a successful fetch, so a screen that was left while
            // loading reloads on its next OnResume.
            if (haveToCancelTasks)
            {
                vs.PutInt(vs.COMUNICACION_REFRESH, 1);
                return;
            }

            // The reply permission from the cached cloud configuration is stored as text for other
            // screens.
            vs.PutString(vs.COMUNICACION_PUEDE_RESPONDER_CLOUD, cloudConfiguracionController.getobtenerConfigComCloud().permiteRespuestas.ToString());
            // Clearing the flag means a later OnResume does not reload unless fromDetalle is set
            // or the flag is set to 1 again.
            vs.PutInt(vs.COMUNICACION_REFRESH, 0);

            if (personaSeleccionada == null)
            {
                ((ContainerActivity)_activity).ReloadMenuPrincipal();
                return;
            }
            // reloadList reads the database on this pool thread and replaces comunicacionesList
            // before the UI block below uses it.
            reloadList();

            _activity.RunOnUiThread(() =>
            {
                try
                {
                    // setUIElement binds a new adapter to the fresh comunicacionesList and resets
                    // the filters. The null check below only matters when setUIElement failed
                    // before creating the adapter.
                    setUIElement();
                    extraerAnio();
                    crearFiltroEntrada();

                    // After reloadList, temporalComunicaciones is the same instance as
                    // comunicacionesList, so this checks whether the loaded list is empty.
                    showEmptyState(temporalComunicaciones.Count == 0);
                    if (listAdapter == null)
                    {
                        listAdapter = new ComunicacionesListAdapter(_activity,comunicacionesList, this);
                        listView.Adapter = listAdapter;
                        boolFiltrado = false;
                    }
                    listAdapter.NotifyDataSetChanged();
                    ShowLoading(false);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine("comunicacion_Error RunOnUiThread: " + e.Message);
                }
            });
        }

        /// <summary>
        /// Builds the persons whose messages can be shown: the family record first, as Tipo 1, then
        /// each student as Tipo 2. The selection comes from COMUNICACION_ID_PERSONA. When that is
        /// -1, the first person is chosen and saved. For example, a family record with Id 5 and
        /// students 8 and 9, with no stored id, selects Id 5 with Tipo 1. A stored id that matches
        /// no one makes Find return null. When no persons are built, personaSeleccionada keeps its
        /// previous value.
        /// </summary>
        private void setAlumnosData()
        {
            if (menuDataLayer != null)
            {
                var alumnos = menuDataLayer.getAlumnos();

                personas = new List<Persona>();
                Persona persona;

                var famData = menuDataLayer.getRelFam();
                if (famData != null)
                {
                    persona = new Persona();
                    persona.Id = famData.Id;
                    persona.Tipo = 1;
                    persona.Nombre = famData.Nombres;
                    persona.Nivel = null;

                    personas.Add(persona);
                }

                foreach (var alumno in alumnos)
                {
                    persona = new Persona();
                    persona.Id = alumno.Id;
                    persona.Tipo = 2;
                    persona.Nombre = alumno.Nombres;
                    persona.Nivel = alumno.NivelNumero;
                    personas.Add(persona);
                }

                if (personas.Count > 0)
                {
                    int idPersonaSeleccionada = vs.GetInt(vs.COMUNICACION_ID_PERSONA, -1);
                    if (idPersonaSeleccionada == -1)
                    {
                        personaSeleccionada = personas[0];
                        vs.PutInt(vs.COMUNICACION_ID_PERSONA, personaSeleccionada.Id);
                        vs.PutInt(vs.COMUNICACION_TIPO_PERSONA, personaSeleccionada.Tipo);
                    }
                    else
                    {
                        // The match is by Id only, and Find returns the first match, so the family
                        // record wins if a student shares its Id.
                        personaSeleccionada = personas.Find(x => x.Id == idPersonaSeleccionada);
                    }
                }
            }
         }

        /// <summary>
        /// Makes two service calls in order: the cloud configuration, then the page of messages at
        /// the current offset. It returns false when the configuration call returns false or
        /// throws, or when the messages call throws. The configuration also decides whether the
        /// new-message menu item is visible. That item is set in OnPrepareOptionsMenu.
        /// </summary>
        private bool updateData()
        {
            try
            {
                if (!cloudConfiguracionController.obtenerConfiguracionCloudServicio(_thiscontext.PackageName, false))
                {
                    return false;
                }
            }
            catch (Exception error)
            {
                System.Console.WriteLine("ComunicacionesFragment::Error al obtener configuración de cloud" + error.ToString());
                return false;
            }
            ComunicacionCloudConfiguracion config = cloudConfiguracionController.getobtenerConfigComCloud();
            if (config != null)
            {
                if (config.crearComunicacion)
                {
                    _activity.RunOnUiThread(() =>
                    {
                        menuEnviar.SetVisible(true);
                    });
                }
                else
                {
                    _activity.RunOnUiThread(() =>
                    {
                        menuEnviar.SetVisible(false);
                    });
                }
            }
            try
            {
                // The return value is not used. The displayed list is read from the database
                // afterwards by reloadList.
                comunicacionesDataLayer.getComunicacionesServicio(_thiscontext.PackageName,offset);
            }
            catch (Exception error)
            {
                System.Console.WriteLine("ComunicacionesFragment::Error al obtener comunicaciones de cloud" + error.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets the search text and both filters to "no filter", binds a new adapter, and then
        /// handles an open that came from a push notification. Any exception is logged and ends the
        /// method.
        /// </summary>
        void setUIElement()
        {
            try
            {
                // A missing HAS_INTERNET key counts as connected here, so the banner stays hidden.
                if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
                    noInternetConnection.Visibility = ViewStates.Visible;
                else
                    noInternetConnection.Visibility = ViewStates.Gone;


                this.busquedaCampo.Text = "";
                this.seleccionadoAnio = "0";
                seleccionadoEntrada = Resources.GetString(Resource.String.TODOS);

                this.extraerAnio();
                this.crearFiltroEntrada();

                listAdapter = new ComunicacionesListAdapter(_activity, comunicacionesList, this);
                listView.Adapter = listAdapter;
                boolFiltrado = false;

                //Actualización por notificación.
                if (vs.GetString(vs.COMUNICACION_ORIGEN_APERTURA, "").Equals("push"))
                {
                    foreach (ComunicacionCloud e in comunicacionesList)
                    {
                        if (e.uuid_comunicacion.Equals((string)vs.GetString(vs.COMUNICACION_ID_PUSH, "")))
                        {
                            var comunicacion = comunicacionesDataLayer.getComunicacionEspecificaBD(e.uuid_comunicacion, personaSeleccionada.Id, personaSeleccionada.Tipo);
                            vs.PutString(vs.COMUNICACION_ID, comunicacion.uuid_comunicacion);
                            vs.PutString(vs.COMUNICACION_ID_NUEVA, comunicacion.uuid_comunicacion);
                            vs.PutString(vs.COMUNICACION_VAR_AUX, "1");

                            if (comunicacion.remitente == null)
                            {
                                vs.PutString(vs.COMUNICACION_REMITENTE, Resources.GetString(Resource.String.userDefault_nombre));
                            }
                            else
                            {
                                vs.PutString(vs.COMUNICACION_REMITENTE, comunicacion.remitente);
                            }
                            if (comunicacion.asunto == "")
                            {
                                vs.PutString(vs.COMUNICACION_ASUNTO, "");
                            }
                            else
                            {
                                vs.PutString(vs.COMUNICACION_ASUNTO, comunicacion.asunto);
                            }
                            if (comunicacion.fecha != null)
                            {
                                // The date must match the exact pattern. Any other text throws,
                                // and the outer catch then stops the push handling.
                                DateTime date = DateTime.ParseExact(comunicacion.fecha, "yyyy-MM-dd HH:mm:ss", null);
                                vs.PutString(vs.COMUNICACION_FECHA, Utils.tinyDate2(this._thiscontext, date));
                            }
                            else
                            {
                                vs.PutString(vs.COMUNICACION_FECHA, "");
                            }

                            vs.PutString(vs.COMUNICACION_PUEDE_RESPONDER, comunicacion.permite_respuesta.ToString());
                            vs.PutString(vs.COMUNICACION_ENTRANTE, comunicacion.entrante.ToString());
                            vs.PutString(vs.COMUNICACION_URL_CONTENIDO, comunicacion.url_comunicacion);
                            vs.PutInt(vs.COMUNICACION_ADJUNTOS, comunicacion.adjuntos);
                            vs.PutString(vs.COMUNICACION_LEIDA, comunicacion.leido.ToString());
                            vs.PutString(vs.COMUNICACION_URL_COMUNICACION, comunicacion.url_comunicacion);

                            vs.PutString(vs.COMUNICACION_ID_PUSH, "");

                            var intent = new Intent(Activity, typeof(ComunicacionesHilo));
                            fromDetalle = true;
                            StartActivity(intent);
                        }
                    }
                }
                else
                {
                    // For a normal open, the push origin and the push id are cleared so that a
                    // later load does not treat them as pending.
                    vs.PutString(vs.COMUNICACION_ORIGEN_APERTURA, "");
                    vs.PutString(vs.COMUNICACION_ID_PUSH, "");
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("comunicacion_Error setUIElement: " + e.Message);
            }
        }

        /// <summary>
        /// Replaces comunicacionesList with the database list for the selected person, or with an
        /// empty list when the result is null. temporalComunicaciones is pointed at the same
        /// instance. Nothing changes when there is no controller or no selected person.
        /// </summary>
        void reloadList()
        {
            if (comunicacionesDataLayer == null || personaSeleccionada == null)
            {
                return;
            }

            comunicacionesList = comunicacionesDataLayer.getComunicacionesUsuarioBD(personaSeleccionada.Id, personaSeleccionada.Tipo);
            if (comunicacionesList == null)
                comunicacionesList = new List<ComunicacionCloud>();

            temporalComunicaciones = comunicacionesList;
        }


        /// <summary>
        /// After a filter pass with results, comunicacionesList holds the same items as filtrado,
        /// so either branch gives the same uuid for a displayed position.
        /// </summary>
        void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string item;
            
            if (boolFiltrado)
            {
                item = filtrado[e.Position].uuid_comunicacion;
                OnHandleSelection(item);
            }
            else
            {
                item = comunicacionesList[e.Position].uuid_comunicacion;
                OnHandleSelection(item);
            }
        }

        /// <summary>
        /// Reads the message from the database by uuid for the selected person, and stores its
        /// sender, subject, formatted date, reply permission, direction, content URL, attachment
        /// count and read state in session variables. It then starts ComunicacionesHilo. A null
        /// sender falls back to the default user name resource. A null date is stored as an empty
        /// string. fromDetalle makes the list reload when the user comes back.
        /// </summary>
        public void OnHandleSelection(string id)
        {
            var comunicacion = comunicacionesDataLayer.getComunicacionEspecificaBD(id, personaSeleccionada.Id, personaSeleccionada.Tipo);
            vs.PutString(vs.COMUNICACION_ID, comunicacion.uuid_comunicacion);
            vs.PutString(vs.COMUNICACION_ID_NUEVA, comunicacion.uuid_comunicacion);
            vs.PutString(vs.COMUNICACION_VAR_AUX, "1");

            if (comunicacion.remitente == null)
            {
                vs.PutString(vs.COMUNICACION_REMITENTE, Resources.GetString(Resource.String.userDefault_nombre));
            }
            else
            {
                vs.PutString(vs.COMUNICACION_REMITENTE, comunicacion.remitente);
            }
            if (comunicacion.asunto == "")
            {
                vs.PutString(vs.COMUNICACION_ASUNTO, "");
            }
            else
            {
                vs.PutString(vs.COMUNICACION_ASUNTO, comunicacion.asunto);
            }
            if (comunicacion.fecha != null)
            {
                // The stored text comes from Utils.tinyDate2. A date string in any format other
                // than the exact pattern throws here.
                DateTime date = DateTime.ParseExact(comunicacion.fecha, "yyyy-MM-dd HH:mm:ss", null);
                vs.PutString(vs.COMUNICACION_FECHA, Utils.tinyDate2(this._thiscontext, date));
            }
            else
            {
                vs.PutString(vs.COMUNICACION_FECHA, "");
            }

            vs.PutString(vs.COMUNICACION_PUEDE_RESPONDER, comunicacion.permite_respuesta.ToString());
            vs.PutString(vs.COMUNICACION_ENTRANTE, comunicacion.entrante.ToString());
            vs.PutString(vs.COMUNICACION_URL_CONTENIDO, comunicacion.url_comunicacion);
            vs.PutInt(vs.COMUNICACION_ADJUNTOS, comunicacion.adjuntos);
            vs.PutString(vs.COMUNICACION_LEIDA, comunicacion.leido.ToString());
            vs.PutString(vs.COMUNICACION_URL_COMUNICACION, comunicacion.url_comunicacion);

            // Clearing the push id keeps a later setUIElement from reopening a message that came
            // from a notification.
            vs.PutString(vs.COMUNICACION_ID_PUSH, "");
            var intent = new Intent(Activity, typeof(ComunicacionesHilo));
            fromDetalle = true;
            StartActivity(intent);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // The menu holds item_enviar, which is captured and toggled in OnPrepareOptionsMenu.
            inflater.Inflate(Resource.Menu.message_menu, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // item_enviar opens the new-message screen. Every other item goes to the base
            // handling.
            if (item.ItemId == Resource.Id.item_enviar)
            {
                var intent = new Intent(Activity, typeof(ComunicacionNueva));
                StartActivity(intent);
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Keeps a reference to the send item so that updateData can change its visibility later,
        /// and sets it now from the cached cloud configuration. When there is no configuration, the
        /// visibility is left unchanged. Exceptions here are swallowed.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            System.Console.WriteLine("comunicaciones_OnPrepareOptionsMenu");
            base.OnPrepareOptionsMenu(menu);
            
            var menu_enviar = menu.FindItem(Resource.Id.item_enviar);          
            menuEnviar = menu_enviar;
            
            ComunicacionCloudConfiguracion config = cloudConfiguracionController.getobtenerConfigComCloud();
            
            try
            {
                if (config != null)
                {

                    if (config.crearComunicacion)
                    {
                        _activity.RunOnUiThread(() =>
                        {
                            menuEnviar.SetVisible(true);
                        });
                    }
                    else
                    {
                        _activity.RunOnUiThread(() =>
                        { 
                            menuEnviar.SetVisible(false);
                        });
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches between the loading layout and the content container. It touches views, so it
        /// has to run on the UI thread, and it does nothing while the fragment is paused. With show
        /// set, it ends with the container gone and the loading layout visible. Without it, the
        /// container ends visible, the loading layout gone, and the swipe spinner stopped.
        /// </summary>
        void ShowLoading(bool show)
        {
            if (haveToCancelTasks)
                return;

            Animation fadeOut = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out);
            Animation fadeIn = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);

            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(fadeIn);
                contenedor.Visibility = ViewStates.Gone;

                loadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.StartAnimation(fadeOut);
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayout_animation_list_loading.Visibility = ViewStates.Visible;
                return;
            }

            contenedor.Visibility = ViewStates.Gone;
            contenedor.StartAnimation(fadeOut);
            contenedor.Visibility = ViewStates.Visible;

            loadingIndicator.Visibility = ViewStates.Visible;
            loadingIndicator.StartAnimation(fadeIn);
            loadingIndicator.Visibility = ViewStates.Gone;
            linearLayout_animation_list_loading.Visibility = ViewStates.Gone;
            refresher.Refreshing = false;
        }

        /// <summary>
        /// Rebuilds the year choices from temporalComunicaciones. Index 0 is the "all" label,
        /// followed by each distinct year in order of first appearance. Undated messages are
        /// skipped. For example, three messages from two distinct years give three entries. The
        /// button is enabled only when at least one year was found, and it shows the selected year
        /// unless seleccionadoAnio is null or "0".
        /// </summary>
        private void extraerAnio()
        {
            anios = new List<string>();
            anios.Add(Resources.GetString(Resource.String.all_comunicaciones));
            foreach (ComunicacionCloud com in this.temporalComunicaciones)
            {
                if (com.fecha != null)
                {
                    DateTime date = DateTime.ParseExact(com.fecha, "yyyy-MM-dd HH:mm:ss", null);
                    if (!anios.Contains(Convert.ToString(date.Year)))
                    {
                        anios.Add(Convert.ToString(date.Year));
                    }
                }
            }

            if ((anios.Count - 1) > 0)
            {

                if (seleccionadoAnio != null && seleccionadoAnio != "0")
                {
                    anioBtn.Text = seleccionadoAnio;
                }
                else
                {
                    anioBtn.Text = Resources.GetString(Resource.String.word_year);
                }
                anioBtn.Enabled = true;
            }
            else
            {
                anioBtn.Text = Resources.GetString(Resource.String.word_year);
                anioBtn.Enabled = false;
            }
        }

        private void crearFiltroEntrada()
        {
            entradas = new List<string>();
            entradas.Add(Resources.GetString(Resource.String.TODOS));
            entradas.Add(Resources.GetString(Resource.String.ENTRADA));
            entradas.Add(Resources.GetString(Resource.String.SALIDA));

            if ((entradas.Count - 1) > 0)
            {

                if (seleccionadoEntrada != null && seleccionadoEntrada != Resources.GetString(Resource.String.TODOS))
                {
                    entradaBtn.Text = seleccionadoEntrada;
                }
                else
                {
                    entradaBtn.Text = Resources.GetString(Resource.String.TODOS);
                }
                entradaBtn.Enabled = true;
            }
            else
            {
                entradaBtn.Text = Resources.GetString(Resource.String.TODOS);
                entradaBtn.Enabled = false;
            }
        }

        /// <summary>
        /// Shows a dialog of the current year choices. The tapped index maps straight into anios.
        /// Index 0 clears the year filter, and any other index selects that year. Both cases
        /// re-read the full database list first, so the search text and the direction filter are
        /// applied again along with the year.
        /// </summary>
        private void selectorAnio()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this.View.Context, 2131820546);

            builder.SetTitle(Resources.GetString(Resource.String.word_year));
            string[] items = new string[anios.Count];

            for (int i = 0; i < anios.Count; ++i)
            {
                items[i] = anios[i];
            }

            new ArrayAdapter(this.View.Context, Android.Resource.Layout.SimpleListItem1, items);

            var adapter = new IdiomasAdapter(_thiscontext, items.ToList());

            builder.SetAdapter(adapter, (s, args) =>
            {
                ListView actual = ((AlertDialog)s).ListView;

                // anios is read when the tap happens, so the index is checked against its current
                // size.
                if (args.Which >= 0 && args.Which < anios.Count
                    && anios[args.Which] != null)
                {
                    if (args.Which == 0)
                    {
                        anioBtn.Text = Resources.GetString(Resource.String.word_year);
                        this.seleccionadoAnio = "0";
                        temporalComunicaciones = comunicacionesDataLayer.getComunicacionesUsuarioBD(personaSeleccionada.Id, personaSeleccionada.Tipo);
                        filtrarComunicaciones();
                    }
                    else
                    {
                        temporalComunicaciones = comunicacionesDataLayer.getComunicacionesUsuarioBD(personaSeleccionada.Id, personaSeleccionada.Tipo);
                        this.seleccionadoAnio = anios[args.Which];
                        anioBtn.Text = seleccionadoAnio;
                        filtrarComunicaciones();
                    }
                }

            });
            builder.Show();
        }

        /// <summary>
        /// The dialog lists the whole, incoming and outgoing labels in the same order as entradas,
        /// so the tapped index maps by position. Index 0 clears the direction filter. Indexes 1 and
        /// 2 set the direction and refilter a fresh database read through
        /// filtrarComunicacionesEntrada.
        /// </summary>
        private void selectorEntrada()
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this.View.Context, 2131820546);

            builder.SetTitle(Resources.GetString(Resource.String.TODOS));
            string[] items = new string[3];
            items[0] = this.Resources.GetString(Resource.String.word_whole);
            items[1] = this.Resources.GetString(Resource.String.ENTRADA);
            items[2] = this.Resources.GetString(Resource.String.SALIDA);
            new ArrayAdapter(this.View.Context, Android.Resource.Layout.SimpleListItem1, items);

            var adapter = new IdiomasAdapter(_thiscontext, items.ToList());

            builder.SetAdapter(adapter, (s, args) =>
            {
                ListView actual = ((AlertDialog)s).ListView;

                if (args.Which >= 0 && args.Which < entradas.Count
                    && entradas[args.Which] != null)
                {
                    if (args.Which == 0)
                    {
                        entradaBtn.Text = Resources.GetString(Resource.String.TODOS);
                        this.seleccionadoEntrada = Resources.GetString(Resource.String.TODOS);
                        temporalComunicaciones = comunicacionesDataLayer.getComunicacionesUsuarioBD(personaSeleccionada.Id, personaSeleccionada.Tipo);
                        filtrarComunicaciones();
                    }
                    else
                    {
                        temporalComunicaciones.Clear();
                        temporalComunicaciones = comunicacionesDataLayer.getComunicacionesUsuarioBD(personaSeleccionada.Id, personaSeleccionada.Tipo);
                        this.seleccionadoEntrada = entradas[args.Which];
                        entradaBtn.Text = seleccionadoEntrada;
                        // SALIDA passes false and ENTRADA passes true. filtrarComunicaciones keeps
                        // messages whose entrante equals this value.
                        if (entradas[args.Which].Equals(Resources.GetString(Resource.String.SALIDA)))
                        {
                            this.filtrarComunicacionesEntrada(false);
                        }
                        else if (entradas[args.Which].Equals(Resources.GetString(Resource.String.ENTRADA)))
                        {
                            this.filtrarComunicacionesEntrada(true);
                        }
                    }
                }

            });
            builder.Show();
        }

        private void filtrarComunicaciones()
        {
            this.filtrado.Clear();
            this.filtrado = this.temporalComunicaciones.FindAll(comunicacion => busquedaCampo.Text != "" ? comunicacion.asunto.ToLower().Contains(busquedaCampo.Text.ToLower()) : true)
                                        .FindAll(comunicacion => { if (seleccionadoEntrada == Resources.GetString(Resource.String.TODOS )) return true; return comunicacion.entrante.Equals(this.seleccionEntrada); })
                                        .FindAll(comunicacion => {
                                        if (seleccionadoAnio == "0") return true;
                                        // A message with no date matches no year, as extraerAnio skips it.
                                        return comunicacion.fecha != null && (Convert.ToString(DateTime.ParseExact(comunicacion.fecha, "yyyy-MM-dd HH:mm:ss", null).Year)).Equals(seleccionadoAnio); });
            // The source set is emptied after each pass, so every caller reloads it from the
            // database before filtering again.
            this.temporalComunicaciones.Clear();
            if (this.filtrado.Count > 0)
            {
                showEmptyState(false);
                System.Console.WriteLine("comunicaciones_OnCreateViesaasdasdadsadsw " + this.filtrado.Count);
                this.comunicacionesList.Clear();
                this.comunicacionesList.AddRange(this.filtrado);
                listAdapter.NotifyDataSetChanged();
                boolFiltrado = true;
            }
            else
            {
                showEmptyState(true);
            }
        }

        /// <summary>
        /// Stores the entrante value to match, then filters with the current search text and year.
        /// </summary>
        private void filtrarComunicacionesEntrada(Boolean conversionBooleanseleccionadoEntrada)
        {
            this.seleccionEntrada = conversionBooleanseleccionadoEntrada;
            this.filtrarComunicaciones();
        }

        /// <summary>
        /// Uses the window token of the currently focused view, so something in the activity must
        /// have focus.
        /// </summary>
        private void hieKeyboard()
        {
            InputMethodManager inputManager = (InputMethodManager)this._activity.GetSystemService(Context.InputMethodService);

            inputManager.HideSoftInputFromWindow(this._activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
        }

        /// <summary>
        /// The empty placeholder and the list, refresher, search field, filter icon and title are
        /// toggled as a group, so exactly one of the two sides is shown.
        /// </summary>
        private void showEmptyState(Boolean show)
        {
            if (show)
            {
                contenedorVacio.Visibility = ViewStates.Visible;
                listView.Visibility = ViewStates.Gone;
                refresher.Visibility = ViewStates.Gone;
                busquedaCampo.Visibility = ViewStates.Gone;
                abrirFiltros.Visibility = ViewStates.Gone;
                title.Visibility = ViewStates.Gone;
            }
            else
            {
                contenedorVacio.Visibility = ViewStates.Gone;
                listView.Visibility = ViewStates.Visible;
                refresher.Visibility = ViewStates.Visible;
                busquedaCampo.Visibility = ViewStates.Visible;
                abrirFiltros.Visibility = ViewStates.Visible;
                title.Visibility = ViewStates.Visible;
            }

        }

        [Obsolete]
        private void SetColores()
        {
            // Colors and backgrounds depend on the app's package name. The two pelrefenfamilia
            // packages return before the shared colors below are set.
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    linearLayout_animation_list_loading.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext,Resource.Color.colorPrincipalDark)));
                    busquedaCampo.SetHintTextColor(Resources.GetColor(Resource.Color.colorColegioClaroGris));
                    abrirFiltros.SetColorFilter(Resources.GetColor(Resource.Color.colorColegioClaroRojo));
                    busquedaCampo.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_dark));
                    entradaBtn.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_dark));
                    anioBtn.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_dark));
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayout_animation_list_loading.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext,Resource.Color.colorColegioClaroRojo)));
                    linearLayout_comunicaciones.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPelreFenFamiliaGrisClaro));
                    busquedaCampo.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_filtro));
                    entradaBtn.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_filtro));
                    anioBtn.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_filtro));
                    return;
                default:
                    linearLayout_animation_list_loading.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext,Resource.Color.colorPrincipalDark)));
                    busquedaCampo.SetHintTextColor(Resources.GetColor(Resource.Color.colorColegioClaroGris));
                    abrirFiltros.SetColorFilter(this.Resources.GetColor(Resource.Color.colorColegioClaroRojo));
                    busquedaCampo.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_dark));
                    entradaBtn.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_dark));
                    anioBtn.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.round_button_dark));
                    break;
            }

            // These resource colors are the defaults, and SetCustomColors replaces them when
            // custom colors are enabled.
            _colorPrincipal = this.Resources.GetColor(Resource.Color.colorPrincipalDark);
            _colorFooter = this.Resources.GetColor(Resource.Color.colorFooterDark);
            _colorSeleccionado = this.Resources.GetColor(Resource.Color.colorPrincipalClaro);

            // Custom colors are applied after the package-specific styling, so they override the
            // loading background and the screen background.
            if (!LookAndFeelController.showCustoColors())
            {
                return;
            }

            SetCustomColors();
        }

        /// <summary>
        /// Takes the principal, selected and dark colors from LookAndFeelUtils as hex strings, and
        /// an unparseable string throws. It then recolors the loading layout, sets the screen
        /// background, and switches the loading animation to a custom asset that repeats without
        /// end. A RepeatCount of -1 is Lottie's infinite value.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

            Color principalColor = Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            Color selectedColor = Color.ParseColor(lookAndFeelColors.SelectedHexColor);
            Color footterColor = Color.ParseColor(lookAndFeelColors.DarkHexColor);


            _colorPrincipal = principalColor;
            _colorFooter = footterColor;
            _colorSeleccionado = selectedColor;

            linearLayout_animation_list_loading.SetBackgroundColor(_colorPrincipal);

            linearLayout_comunicaciones.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPelreFenFamiliaGrisClaro));
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            loadingIndicator.RepeatCount = -1;
        }

        /// <summary>
        /// Paging is handled only when scrolling stops, in OnScrollStateChanged, so this callback
        /// is left empty.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
        }

        /// <summary>
        /// When scrolling stops with the last row visible and paging enabled, it requests the next
        /// page on a pool thread. For example, offset goes from 0 to 10 on the first request and to
        /// 20 on the next. loadMore stays false until refreshResults finishes, which blocks
        /// duplicate requests. Here a missing HAS_INTERNET key counts as offline. Offline disables
        /// paging until resetOffset runs, with no request made.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
            if (scrollState == ScrollState.Idle)
            {
                if (listView.LastVisiblePosition == listView.Count - 1 && loadMore)
                {
                    if(vs.GetInt(vs.HAS_INTERNET, 0) == 0)
                    {
                        loadMore = false;
                        ShowLoading(false);
                        return;
                    }
                    offset = offset + 10;
                    loadMore = false;
                    ShowLoading(true);
                    ThreadPool.QueueUserWorkItem(o => refreshResults());
                }
            }
        }

        /// <summary>
        /// This runs on a pool thread. It fetches the page at the current offset and re-reads the
        /// database; the lists the adapter shows are refilled and filtered on the UI thread.
        /// </summary>
        public void refreshResults()
        {
            comunicacionesDataLayer.getComunicacionesServicio(_thiscontext.PackageName, offset);
            List<ComunicacionCloud> guardadas = comunicacionesDataLayer.getComunicacionesUsuarioBD(personaSeleccionada.Id, personaSeleccionada.Tipo);
            _activity.RunOnUiThread(() =>
            {
                // The new database contents are filtered with the current search text, year and
                // direction, so the next page respects the active filters.
                temporalComunicaciones.Clear();
                temporalComunicaciones.AddRange(guardadas);
                filtrarComunicaciones();
                loadMore = true;
                ShowLoading(false);
            });
        }
}
}
