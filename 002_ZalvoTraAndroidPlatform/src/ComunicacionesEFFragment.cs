/*
 * Shows the communications for whichever person is selected in a horizontal carousel, with
 * pull-to-refresh, a loading animation and a no-internet banner. OnActivityCreated builds the
 * controllers, queues a first background load that also asks the server for updates, and then
 * builds the carousel, which sets personaSeleccionada. cargaDatos always runs on a thread-pool
 * thread. It may call updateData, then rebuilds the list under cargaLock through reloadList, and
 * posts the adapter swap back to the UI thread. The list loads only once a person is selected.
 * Carousel taps, pull-to-refresh and returning from the detail screen each queue another
 * cargaDatos, and these can overlap.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.FloatingActionButton;
using lib_carousel_android;
using Newtonsoft.Json;
using Android.Widget;
using Android.Views;
using Android.App;
using Android.Views.Animations;
using Com.Airbnb.Lottie;
using static ZalvoTra.ManejadorDeErrores;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using static Android.Widget.AdapterView;

namespace ZalvoTra.AndroidPlatform
{
    public class ComunicacionesEFFragment :
        AndroidX.Fragment.App.Fragment,
        IOnItemClickListener

    {
        /// <summary>
        /// Section and screen names passed to registrarEstadistica each time the view is created.
        /// </summary>
        private const String SECCION = "comunicaciones";
        private const String PANTALLA = "principal";
        private ComunicacionesController comunicacionesDataLayer;
        private Usuario session;
        private System.Collections.Generic.List<Comunicacion> comunicacionesList;
        /// <summary>
        /// Written by reloadList while cargaLock is held, then read by cargaDatos inside the same
        /// lock.
        /// </summary>
        private System.Collections.Generic.List<Comunicacion> comunicacionesCargadas;
        /// <summary>
        /// Loads queued by refresh, carousel taps and OnResume can run at the same time; this lock
        /// keeps their reloadList calls and reads of comunicacionesCargadas from interleaving.
        /// </summary>
        private readonly object cargaLock = new object();
        private ListView listView;
        private ComunicacionesEFListAdapter listAdapter;
        private LinearLayout contenedor;
        private List<Persona> personas;
        private ConfigVisualizacionComunicaciones configComunicaciones;
        private Persona personaSeleccionada;
        private VariablesSesionController vs;
        private SwipeRefreshLayout refresher;
        private RelativeLayout linearLayout_comunicaciones;
        /// <summary>
        /// Set by OnItemClick before opening the detail screen, and consumed once by OnResume to
        /// reload the list on return.
        /// </summary>
        private bool fromDetalle = false;
        private View noInternetConnection;
        private LottieAnimationView loadingIndicator;


        /// <summary>
        /// Captured so worker threads can reach RunOnUiThread and a Context without touching the
        /// fragment's Activity property.
        /// </summary>
        private Android.App.Activity _activity;
        View rootView;
        RecyclerView carouselRecyclerView;
        private Android.Graphics.Color _colorSeleccionadoCarrusel;
        private Android.Graphics.Color _colorSeleccionadoTextoCarrusel;
        private Android.Graphics.Color _colorNoSeleccionadoCarrusel;
        private Android.Graphics.Color _colorFondoCarrusel;

        public override void OnCreate(Bundle savedState)
        {
            base.OnCreate(savedState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.layout_comunicacionesef, container, false);

            linearLayout_comunicaciones = (RelativeLayout)rootView.FindViewById(Resource.Id.linearLayout_comunicaciones);
            listView = (ListView)rootView.FindViewById(Resource.Id.listView_comunicaciones);
            contenedor = (LinearLayout)rootView.FindViewById(Resource.Id.container);
            refresher = (SwipeRefreshLayout)rootView.FindViewById(Resource.Id.swipe_refresh_pelrefen);
            loadingIndicator = (LottieAnimationView)rootView.FindViewById(Resource.Id.loadingIndicator);
            // The ListView shows this TextView whenever the adapter is empty, for example for a
            // person whose posting config is off.
            listView.EmptyView = (TextView)rootView.FindViewById(Resource.Id.empty);

            var evento = new EstadisticasController();
            evento.registrarEstadistica(SECCION, PANTALLA);

            // The banner is inserted as child 0 of the root and starts visible until setUIElement
            // runs after a load.
            noInternetConnection = inflater.Inflate(Resource.Layout.layout_nointernetconnection, null);
            ((ViewGroup)rootView).AddView(noInternetConnection, 0);
            Button button_retryConnection = noInternetConnection.FindViewById<Button>(Resource.Id.button_retryconnection);
            // Retry only hides the banner; it does not queue a new load.
            button_retryConnection.Click += (object sender, EventArgs e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            return rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            _activity = Activity;

            base.OnActivityCreated(savedInstanceState);
            vs = new VariablesSesionController();
            comunicacionesDataLayer = new ComunicacionesController();

            comunicacionesList = new System.Collections.Generic.List<Comunicacion>();

            // The first load always asks the server for updates; later loads from OnResume and
            // carousel taps pass false.
            bool mustSync = true;

            var seccionesDatalayer = new SeccionesController();
            seccionesDatalayer.mustSync(7, 0);

            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                cargaDatos(mustSync);
            });

            // The refresh spinner is colored with the communications tab text color.
            refresher.SetColorScheme(new[] { Resource.Color.tab_menotes_text_color });

            refresher.Refresh += refreshHandle;
            // SetColores must run before initCarousel, because the carousel adapter is built from
            // the four colors it stores.
            SetColores();

            initCarousel();


        }

        public override void OnResume()
        {
            base.OnResume();

            // Returning from the detail activity reloads from local data without a server update.
            if (fromDetalle)
            {
                fromDetalle = false;

                System.Threading.ThreadPool.QueueUserWorkItem(o =>
                {
                    cargaDatos(false);
                });
            }
        }

        private void refreshHandle(object sender, EventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                cargaDatos(true);
            });
        }

        /// <summary>
        /// Runs off the UI thread. If actualiza is true and updateData reports a closed session,
        /// nothing else runs. Otherwise, when a person is selected, the list is rebuilt under the
        /// lock and the adapter is replaced on the UI thread. A final hide of the loading indicator
        /// is posted in every non-aborted case, so with a person selected it is hidden twice.
        /// </summary>
        private void cargaDatos(bool actualiza)
        {
            _activity.RunOnUiThread(() =>
            {
                ShowLoading(true);
            });

            if (actualiza)
            {
                if (!updateData())
                {
                    return;
                }
            }

            if (personaSeleccionada != null)
            {
                System.Collections.Generic.List<Comunicacion> lista;
                lock (cargaLock)
                {
                    reloadList();
                    // Taking the reference inside the lock means the UI-thread lambda gets the
                    // list this call built, even if a later load reassigns the field.
                    lista = comunicacionesCargadas;
                }
                _activity.RunOnUiThread(() =>
                {
                    setUIElement();
                    comunicacionesList = lista;
                    // A new adapter is created on every load instead of updating the existing one;
                    // OnItemClick indexes comunicacionesList, so both must be swapped together.
                    listAdapter = new ComunicacionesEFListAdapter(_activity, comunicacionesList);
                    listView.Adapter = listAdapter;
                    listView.OnItemClickListener = this;

                    ShowLoading(false);
                    refresher.Refreshing = false;
                });
            }

            _activity.RunOnUiThread(() =>
            {
                ShowLoading(false);
            });
        }



        /// <summary>
        /// Picks from personas by index, so the index must be within the carousel list. It records
        /// the person's id and type in session variables.
        /// </summary>
        private void setPersonaSeleccionada(int indexPersonaSeleccionada)
        {
            personaSeleccionada = personas[indexPersonaSeleccionada];
            vs.PutInt(vs.COMUNICACION_ID_PERSONA, personaSeleccionada.Id);
            vs.PutInt(vs.COMUNICACION_TIPO_PERSONA, personaSeleccionada.Tipo);
        }

        /// <summary>
        /// Asks the controller to sync. IdAccion 1 shows the optional message, closes the session
        /// through the host activity and returns false. IdAccion 2 only shows the optional message.
        /// Any other value returns true silently.
        /// </summary>
        private bool updateData()
        {
            Accion accion = comunicacionesDataLayer.updateComunicaciones();
            if (accion.IdAccion == 1)
            {
                _activity.RunOnUiThread(() =>
                {
                    if (!string.IsNullOrEmpty(accion.Mensaje))
                    {
                        // Mensaje must match the name of a Resource.String field; otherwise no
                        // message shows.
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    }
                    // The host activity must be a ContainerActivity, or this cast throws on the UI
                    // thread.
                    var Contenedor = (ContainerActivity)_activity;
                    Contenedor.closeSession();
                });
                return false;
            }
            else if (accion.IdAccion == 2)
            {
                if (!string.IsNullOrEmpty(accion.Mensaje))
                {
                    _activity.RunOnUiThread(() =>
                    {
                        var campo = typeof(Resource.String).GetField(accion.Mensaje);
                        if (campo != null)
                            Toast.MakeText(_activity, (int)campo.GetValue(null), ToastLength.Long).Show();
                    });
                }
            }
            return true;
        }

        private void setUIElement()
        {
            // A missing HAS_INTERNET value defaults to 1, so the banner stays hidden until
            // something stores another value.
            if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
            {
                noInternetConnection.Visibility = ViewStates.Visible;
            }
            else
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// For a type 2 person, communications are loaded only when that person's level config has
        /// Publicar == 1; otherwise the list stays empty. Every other type uses the parameterless
        /// getByPersona. The new list is published to comunicacionesCargadas before it is filled,
        /// so callers must hold cargaLock until this returns.
        /// </summary>
        private void reloadList()
        {
            var lista = new System.Collections.Generic.List<Comunicacion>();
            comunicacionesCargadas = lista;
            Console.WriteLine("-------------: " + personaSeleccionada.Id);
            if (personaSeleccionada.Tipo == 2)
            {
                configComunicaciones = comunicacionesDataLayer.GetConfig((int)personaSeleccionada.Nivel);
                if (configComunicaciones.Publicar == 1)
                {
                    lista.AddRange(comunicacionesDataLayer.getByPersona((int)personaSeleccionada.Id, 2));
                }
            }
            else
            {
                lista.AddRange(comunicacionesDataLayer.getByPersona());
            }
        }
        #region Eventos
        /// <summary>
        /// Uses the same list the adapter was built from, so position maps directly. A positive
        /// numeric id is stored as an int; otherwise the string id is stored under the same
        /// COMUNICACION_ID key.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            Comunicacion comunicacion;
            comunicacion = comunicacionesList[position];
            Console.WriteLine("idcomunicacion: " + comunicacion.IdComunicacion);
            Console.WriteLine("idcomunicacionString: " + comunicacion.IdComunicacionString);
            if (comunicacion.IdComunicacion > 0)
            {
                vs.PutInt(vs.COMUNICACION_ID, comunicacion.IdComunicacion);
            }
            else
            {
                vs.PutString(vs.COMUNICACION_ID, comunicacion.IdComunicacionString);
            }
            Intent intent = new Intent(View.Context, typeof(ComunicacionesEFContent));

            fromDetalle = true;

            StartActivity(intent);
        }

        #endregion

        /// <summary>
        /// Each branch sets a starting visibility, starts the fade, then sets the final visibility
        /// at once. Showing hides the content container and the empty view and shows the Lottie
        /// indicator; hiding does the reverse.
        /// </summary>
        private void ShowLoading(bool show)
        {
            Animation animation_fast_fadein = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fast_fade_in);
            Animation animation_fast_fadeout = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fast_fade_out);

            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(animation_fast_fadeout);
                contenedor.Visibility = ViewStates.Gone;

                loadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.StartAnimation(animation_fast_fadein);
                loadingIndicator.Visibility = ViewStates.Visible;

                listView.EmptyView.Visibility = ViewStates.Gone;
            }
            else
            {
                contenedor.Visibility = ViewStates.Gone;
                contenedor.StartAnimation(animation_fast_fadein);
                contenedor.Visibility = ViewStates.Visible;

                loadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.StartAnimation(animation_fast_fadeout);
                loadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// showPost runs parallel to the person list, with one entry per person. Type 2 persons
        /// take their level's Publicar value; all others get 1. For example, [type 1, type 2 with
        /// Publicar 0] gives [1, 0]. The initially selected index comes from integraCarousel and is
        /// applied before the adapter is built.
        /// </summary>
        private void initCarousel()
        {
            Utils utils = new Utils();
            DataCarousel dataCarousel = utils.integraCarousel(_activity, 7);

            this.personas = dataCarousel.alumnosCarousel;
            this.setPersonaSeleccionada(dataCarousel.indexSelectedCarousel);

            var showPost = new List<int>();
            foreach (var persona in dataCarousel.alumnosCarousel)
            {
                if (persona.Tipo == 2)
                {
                    // This overwrites the shared configComunicaciones field; reloadList overwrites
                    // it again on the next load.
                    configComunicaciones = comunicacionesDataLayer.GetConfig((int)persona.Nivel);
                    showPost.Add(configComunicaciones.Publicar);
                }
                else
                {
                    showPost.Add(1);
                }
            }
            LinearLayoutManager horizontalLayoutManager = new LinearLayoutManager(_activity, LinearLayoutManager.Horizontal, false);
            this.carouselRecyclerView = (RecyclerView)rootView.FindViewById(Resource.Id.rv_carouselPersons);
            this.carouselRecyclerView.SetLayoutManager(horizontalLayoutManager);
            CarouselViewAdapter adapter = new CarouselViewAdapter(_activity, dataCarousel.namesCarousel, dataCarousel.photosCarousel, dataCarousel.cursoCarousel, showPost,
                                                                   dataCarousel.indexSelectedCarousel, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            adapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(adapter);

        }//initCarousel

        /// <summary>
        /// A type 1 person is always selectable. Any other type is selected only when its level
        /// config has Publicar == 1. Otherwise the host's alert is shown and the previous selection
        /// and list stay as they were.
        /// </summary>
        private void OnCarouselItemClick(object sender, int position)
        {
            var persona = personas[position];
            if (persona.Tipo == 1)
            {
                setPersonaSeleccionadayCargaDatos(persona);
            }
            else
            {
                ComunicacionesController comu = new ComunicacionesController();
                var config = comu.GetConfig((int)persona.Nivel);


                if (config.Publicar == 1)
                {
                    setPersonaSeleccionadayCargaDatos(persona);
                }
                else
                    ((ContainerActivity)_activity).ShowAlert();
            }
        }

        /// <summary>
        /// Unlike setPersonaSeleccionada, this also stores COMUNICACION_ID_ALUMNO, and ID_ALUMNO
        /// for non-type-1 persons, then reloads without a server update.
        /// </summary>
        private void setPersonaSeleccionadayCargaDatos(Persona persona)
        {
            personaSeleccionada = persona;
            vs.PutInt(vs.COMUNICACION_ID_ALUMNO, persona.Id);
            if (persona.Tipo != 1)
            {
                vs.PutInt(vs.ID_ALUMNO, persona.Id);
            }
            vs.PutInt(vs.COMUNICACION_ID_PERSONA, persona.Id);
            vs.PutInt(vs.COMUNICACION_TIPO_PERSONA, personaSeleccionada.Tipo);
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                cargaDatos(false);
            });
        }


        private void SetColores()
        {
            _colorSeleccionadoCarrusel = new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.item_selcarruselpelrefen));
            _colorSeleccionadoTextoCarrusel = new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.item_seltextocarruselpelrefen));
            _colorNoSeleccionadoCarrusel = new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.item_btncarruselpelrefen)); ;
            _colorFondoCarrusel = new Android.Graphics.Color(ContextCompat.GetColor(_activity, Resource.Color.item_backcarruselpelrefen));

            linearLayout_comunicaciones.SetBackgroundColor(Resources.GetColor(Resource.Color.item_backcarruselpelrefen));
            loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
            // A repeat count of -1 makes the Lottie loading animation loop indefinitely.
            loadingIndicator.RepeatCount = -1;
        }

    }
}
