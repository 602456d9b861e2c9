/*
 * Shows the reports for the selected child, with a horizontal carousel for switching child, and
 * opens a chosen report file in an outside viewer. OnCreateView builds the carousel from the child
 * list. OnActivityCreated queues the first cargaDatos on the thread pool, and cargaDatos may sync
 * through updateData, then refills informesList and rebuilds the list adapter on the UI thread.
 * OnPause sets haveToCancelTasks and OnResume clears it; while it is set, background work stops
 * touching the UI, and a stopped load sets cargaPendiente so OnResume runs it again. The selected
 * child lives in session values under ID_ALUMNO, which reloadList reads to fetch that child's
 * reports.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Java.IO;
using File = Java.IO.File;
using ZalvoTra.AL;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;


namespace ZalvoTra.AndroidPlatform
{
    public class Informes : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Section and screen keys that OnCreateView passes to registrarEstadistica each time the
        /// view is built.
        /// </summary>
        private const string SECCION = "informes";
        private const string PANTALLA = "principal";

        /// <summary>
        /// Replaced by a new controller at the start of every cargaDatos call, so each load works
        /// with a fresh instance.
        /// </summary>
        private InformesController informesDataLayer;

        private MenuController menuDataLayer;
        /// <summary>
        /// Created empty in OnActivityCreated, then cleared and refilled in place by reloadList;
        /// the list adapter and OnItemClick index into it.
        /// </summary>
        private List<Informe> informesList;

        private LinearLayout linearLayoutInformes;
        private ListView listView;
        private InformesListAdapter listAdapter;
        private TextView nombreHijo;
        private LinearLayout contenedor;
        private Alumno alumnoSeleccionado;
        private List<Alumno> alumnos;
        /// <summary>
        /// Holds the last config fetched. The OnCreateView loop leaves the last child's config
        /// here, cargaDatos replaces it with the selected child's, and a carousel click replaces it
        /// with the clicked child's; reloadList reads its Publicar.
        /// </summary>
        private ConfigVisualizacionInformes configInformes;
        /// <summary>
        /// Only created in OnActivityCreated, so every method that reads session values must run
        /// after that point.
        /// </summary>
        private VariablesSesionController vs;
        private CustomSwipeRefresh refresher;
        private Activity _activity;
        private Context _thiscontext;
        /// <summary>
        /// The four carousel colors are set by SetColores and handed to the carousel adapter in
        /// initCarousel, so SetColores must run first.
        /// </summary>
        private Android.Graphics.Color _colorSeleccionadoCarrusel;
        private Android.Graphics.Color _colorSeleccionadoTextoCarrusel;
        private Android.Graphics.Color _colorNoSeleccionadoCarrusel;
        private Android.Graphics.Color _colorFondoCarrusel;
        private Android.Graphics.Color _colorPrincipal;
        private Android.Graphics.Color _colorSeleccionado;
        private Android.Graphics.Color _colorFooter;

        /// <summary>
        /// Banner inflated without a parent and inserted as the root view's first child;
        /// setUIElement shows it when the stored connection flag is not 1.
        /// </summary>
        View noInternetConnection;
        private Com.Airbnb.Lottie.LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;
        private LinearLayout linearLayoutCarouselContainer;
        private TextView textViewEmptyState;
        private ImageView imageViewEmptyState;

        private View _rootView;
        RecyclerView carouselRecyclerView;

        /// <summary>
        /// Parallel lists built in OnCreateView: index i in each one describes alumnos[i], and the
        /// carousel adapter relies on that shared order.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        /// <summary>
        /// An entry is null when the photo config for that child's level does not publish.
        /// </summary>
        private List<string> mImageUrls = new List<string>();
        /// <summary>
        /// The report config's Publicar value for each child's level, in the same order as alumnos.
        /// </summary>
        private List<int> mPublic = new List<int>();

        private String screenName = "Modulo_Informes";
        /// <summary>
        /// True between OnPause and OnResume. Background loads, updateData, ShowInforme and
        /// ShowLoading check it and stop early.
        /// </summary>
        private bool haveToCancelTasks = false;
        /// <summary>
        /// Set when a load was stopped because the fragment was paused; OnResume clears it and
        /// queues a load without sync.
        /// </summary>
        private bool cargaPendiente;

        public Informes() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed for the framework to call OnCreateOptionsMenu on this fragment.
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Request code passed with the storage permission request in ShowInforme.
        /// </summary>
        static int READ_PERMISSION_REQUEST_CODE = 1;

        public override void OnResume()
        {
            base.OnResume();
            // Sends a screen-view event on every resume, not only on the first display.
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
            // Cleared before the pending check, because a load queued here would otherwise stop
            // again at once.
            haveToCancelTasks = false;
            if (cargaPendiente)
            {
                cargaPendiente = false;
                ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
            }
        }

        public override void OnPause()
        {
            haveToCancelTasks = true;
            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Uses the container's context, so this fragment expects to be attached to a parent
            // view group.
            _thiscontext = container.Context;

            _rootView = inflater.Inflate(Resource.Layout.fragment_informes, container, false);
            linearLayoutInformes = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutInformes);
            listView = _rootView.FindViewById<ListView>(Resource.Id.listView1);
            nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombreHijo);
            contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
            loadingIndicator = _rootView.FindViewById<Com.Airbnb.Lottie.LottieAnimationView>(Resource.Id.loadingIndicator);
            linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCarouselContainer);
            textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.textViewEmptyState);
            imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.imageViewEmptyState);

            // Runs after the views are found because it sets their backgrounds and the loading
            // animation, and before initCarousel because the carousel adapter takes its colors.
            SetColores();

            refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.refresher);
            refresher.SetListView(listView);
            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);
            // The banner goes at child index 0, above the rest of the layout. Its retry button
            // only hides it and starts no load.
            noInternetConnection = inflater.Inflate(Resource.Layout.no_internet_connection, null, false);
            ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
            noInternetConnection.FindViewById<Button>(Resource.Id.buttonRetryNoInternet).Click += (sender, e) =>
            {
                noInternetConnection.Visibility = ViewStates.Gone;
            };

            informesDataLayer = new InformesController();
            menuDataLayer = new ZalvoTra.AL.MenuController();

            // The child list feeds the carousel, and the stored selection decides which carousel
            // item starts highlighted.
            alumnos = menuDataLayer.getAlumnos();
           
            alumnoSeleccionado = informesDataLayer.getAlumnoSeleccionado();

            // Stays 0 when no child matches the stored selection, so the first carousel item is
            // highlighted.
            var indexSelected = 0;

            if (alumnos != null)
            {
                for (int i = 0; i < alumnos.Count; i++)
                {
                    mNames.Add(alumnos[i].Nombres);
                    mCourses.Add(alumnos[i].Curso);
                    // For example, a child whose level photo config has Publicar 0 gets a null URL
                    // and shows no photo.
                    mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
                    // alumnoSeleccionado is null when no child's level publishes, as cargaDatos
                    // also checks.
                    if (alumnoSeleccionado != null && alumnoSeleccionado.Id == alumnos[i].Id)
                    {
                        indexSelected = i;
                    }
                    // Fetches each child's level config, so the carousel receives its Publicar
                    // value in mPublic.
                    configInformes = informesDataLayer.GetConfig(alumnos[i].NivelNumero);
                    mPublic.Add(configInformes.Publicar);
                }
                initCarousel(indexSelected);

            }

            // The carousel stays invisible until cargaDatos finishes its first load and sets Alpha
            // back to 1.
            carouselRecyclerView.Alpha = 0f;

            return _rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Captured here because cargaDatos and the download methods run on pool threads and
            // post back through this activity.
            _activity = Activity;
            base.OnActivityCreated(savedInstanceState);
           
            informesList = new List<Informe>();
            vs = new VariablesSesionController();

            refresher.SetColorScheme(new int[]{
                Resource.Color.colorAccent,
            });

            // A pull-to-refresh always loads with sync, through refreshHandle.
            refresher.Refresh += refreshHandle;

            // The first load syncs only when the section controller says the reports section must
            // sync; otherwise it reads local data.
            ThreadPool.QueueUserWorkItem(o => cargaDatos(new SeccionesController().mustSync(InformesController.ID_SECCION)));
        }

        private void refreshHandle(object sender, EventArgs e)
        {
            // Queued off the UI thread because cargaDatos may make a blocking sync call.
            ThreadPool.QueueUserWorkItem(o => cargaDatos(true));
        }

        /// <summary>
        /// Recarga la vista al momento de seleccionar un hijo diferente.
        /// </summary>
        /// <param name="actualiza">Indica si actualiza o no la lista dependiendo de la configuración</param>
        private void cargaDatos(bool actualiza)
        {
            // cargaDatos runs on a pool thread, so each UI change is posted to the activity's UI
            // thread.
            _activity.RunOnUiThread(() => ShowLoading(true));
            menuDataLayer = new ZalvoTra.AL.MenuController();
            informesDataLayer = new InformesController();
            if (actualiza)
            {
                // updateData returns false when it was cancelled by a pause or when it closed the
                // session. cargaPendiente is then set only for the pause case, so a closed session
                // is not retried.
                if (!updateData())
                {
                    cargaPendiente = haveToCancelTasks;
                    return;
                }
            }
            // Checked again after the sync, because the sync may take long enough for the fragment
            // to be paused meanwhile.
            if (haveToCancelTasks)
            {
                cargaPendiente = true;
                return;
            }
            // Re-reads the children and the selection, so a change saved by the carousel or by the
            // sync takes effect here.
            alumnos = menuDataLayer.getAlumnos();
            alumnoSeleccionado = informesDataLayer.getAlumnoSeleccionado();
            // With no selected child the list is not built; the hosting ContainerActivity reloads
            // its main menu instead.
            if (alumnoSeleccionado != null)
            {
                configInformes = informesDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
                _activity.RunOnUiThread(() =>
                {
                    // reloadList refills informesList, which the shown adapter and OnItemClick
                    // read, so it runs on the UI thread; the adapter is then rebuilt over it.
                    reloadList();
                    setUIElement();
                    listAdapter = new InformesListAdapter(_activity, informesList);
                    listView.Adapter = listAdapter;
                    listView.OnItemClickListener = this;

                    // An empty list, including one left empty because the level does not publish,
                    // shows the empty-state text and image instead of the list.
                    if (informesList.Count == 0)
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
                    // Ends the pull-to-refresh spinner and shows the carousel again after the list
                    // is in place.
                    refresher.Refreshing = false;
                    carouselRecyclerView.Alpha = 1.0f;
                });
            } else
            {
                ((ContainerActivity)_activity).ReloadMenuPrincipal();
            }
        }

        /// <summary>
        /// Called on the UI thread from cargaDatos, and any exception is written to the console
        /// instead of being thrown.
        /// </summary>
        private void setUIElement()
        {
            try
            {
                // The stored flag defaults to 1, so a missing value counts as connected and keeps
                // the banner hidden.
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
                    // The header shows name and course, for example "Ana - 3B".
                    nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
                }
            }
            catch(Exception e)
            {
                System.Console.WriteLine("Error setUIElement: "+e.Message);
            }
        }

        /// <summary>
        /// Runs the blocking report sync and maps its result to whether cargaDatos should go on:
        /// true to keep loading, false to stop.
        /// </summary>
        private bool updateData()
        {
            ManejadorDeErrores.Accion a = informesDataLayer.updateInformes();
            // Checked right after the sync, so a pause during the sync drops the result before any
            // session or message action runs.
            if (haveToCancelTasks)
            {
                return false;
            }
            switch (a.IdAccion)
            {
                // A session-close action ends the session through the container activity and stops
                // the load.
                case ManejadorDeErrores.accion_cerrar_sesion:
                    {
                        ((ContainerActivity)_activity).closeSession();
                        return false;
                    }
                // A message action shows a dialog and the load still continues, so the list is
                // rebuilt from local data.
                case ManejadorDeErrores.accion_mostrar_mensaje:
                    {
                        DisplayMessage(a.Mensaje);
                        break;
                    }
                default: break;
            }
            return true;
        }

        private void DisplayMessage(String message)
        {
            _activity.RunOnUiThread(() =>
            {
                // An empty or null message gives a null field, so no dialog is shown.
                var campo = String.IsNullOrEmpty(message) ? null : typeof(Resource.String).GetField(message);
                if (campo != null)
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(_activity, Resource.Style.Dialog);
                    alert.SetTitle(Resources.GetString(Resource.String.error));
                    alert.SetCancelable(false);
                    // The message is a field name of Resource.String, looked up by reflection. A
                    // name with no matching field shows no dialog.
                    alert.SetMessage(Resources.GetString((int)campo.GetValue(null)));
                    // The accept button only disposes the builder. Because the dialog is not
                    // cancelable, this button is the only way to close it.
                    alert.SetPositiveButton(Resource.String.aceptar, delegate
                    {
                        alert.Dispose();
                    });
                    alert.Show();
                }
            });
        }

        private void reloadList()
        {
            // Guards against a load that runs without a selected child; the list is then left
            // exactly as it was.
            if (informesDataLayer == null || alumnoSeleccionado == null)
            {
                System.Console.WriteLine("InformesViewController::reloadList::alumnoSeleccionado o informesDataLayer nulo.");
                return;
            }
            if (informesList == null)
            {
                informesList = new List<Informe>();
            }
            else {
                informesList.Clear();
            }
            // When the level does not publish reports, the list stays cleared and cargaDatos shows
            // the empty state.
            if (configInformes.Publicar == 1)
            {
                // Reports are fetched for the child id in session values, with -1 when none is
                // stored.
                informesList.AddRange(informesDataLayer.getInformesByAlumno(vs.GetInt(vs.ID_ALUMNO, -1)));
            }
        }

        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            // Captured on the UI thread before queuing, so the work item keeps this report if the
            // list is reloaded meanwhile.
            Informe informe = informesList[position];
            ThreadPool.QueueUserWorkItem(o =>ShowInforme(informe));

        }

        /// <summary>
        /// Runs on a pool thread from OnItemClick. It checks the storage permission and then opens
        /// the report through the branch that fits the device's API level.
        /// </summary>
        private void ShowInforme(Informe informe)
        {
            Console.WriteLine("Activity: " + _activity);
            // When the permission is missing, a toast is shown and the permission is requested.
            // This method goes on to open the report right after the request, without waiting for
            // the answer.
            if (ContextCompat.CheckSelfPermission(_activity, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                if (haveToCancelTasks)
                {
                    return;
                }
                _activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(_activity, Resource.String.esperar_permiso, ToastLength.Long).Show();
                    });
                // This runs on a pool thread, so the one-second pause blocks no UI while the toast
                // shows.
                Thread.Sleep(1000);
                ActivityCompat.RequestPermissions(_activity, new String[] { Android.Manifest.Permission.WriteExternalStorage }, READ_PERMISSION_REQUEST_CODE);
            
            }
            try
            {
                // Build.VERSION.Sdk is a string and is parsed to compare levels. At 23, which is
                // Android 6.0, or above, the file is shared through a content URI; below that it
                // is shared through a file URI.
                int levelApi = Convert.ToInt32(Build.VERSION.Sdk);
                Console.WriteLine("Informes::ShowInforme:: levelApi: " + levelApi);
                if (levelApi >= 23)
                {
                    visualizarInforme(informe);
                }
                else
                {
                    visualizarInformeApiLevel(informe);
                }
            }
            catch (Android.Util.AndroidRuntimeException a)
            {
                Console.WriteLine("1");
                Console.WriteLine(a);
                Console.WriteLine(a.Message);
            }
            catch (System.Exception a)
            {
                Console.WriteLine("2");
                // A missing viewer app gets a toast; every other error is only written to the
                // console.
                if (a is ActivityNotFoundException)
                {

                    _activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(Context, Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                        });
                }
                Console.WriteLine(a);
            }
        }

        /// <summary>
        /// Valída si la version de android compatible con permisos en tiempo de ejecución.
        /// </summary>
        /// <param name="informe">Informe.</param>
        private void visualizarInforme(Informe informe)
        {
            

            try
            {
                _activity.RunOnUiThread(() => ShowLoading(true));
                Console.WriteLine("ENTRA visualizarInforme");
                // Deletes earlier files for this report before downloading again. The key is
                // IdAlumno, a dot, then IdEvento; for example child 12 and event 340 give
                // "12.340".
                informesDataLayer.eliminarInformes(informe.IdAlumno+"."+informe.IdEvento);
                // A null file name means the download gave no file, which leads to the
                // download-error toast below.
                string file_name = informesDataLayer.descargarInforme(informe);
                if (file_name != null)
                {

                    File file = new File(file_name);

                    Console.WriteLine("Ruta del archivo: ");
                    Console.WriteLine(file_name);

                    // The authority is the package name plus a fixed suffix. FileProvider only
                    // resolves it when it matches a provider declared in the app manifest.
                    Android.Net.Uri uri = FileProvider.GetUriForFile(Context, Context.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);

                    // The MIME type comes from the file extension; for example "informe.pdf" gives
                    // "pdf" and then "application/pdf".
                    var ext = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(file_name);
                    var mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext);

                    Intent viewIntent = new Intent(Intent.ActionView);
                    viewIntent.SetDataAndType(uri, mimeType);
                    viewIntent.SetFlags(ActivityFlags.NoHistory);
                    // The read grant lets the chosen viewer app open the content URI.
                    viewIntent.SetFlags(ActivityFlags.GrantReadUriPermission);


                    // A chooser lets the user pick among the apps that can show this type.
                    Intent intent = Intent.CreateChooser(viewIntent, "Open File");


                    // StartActivity is called on the UI thread, and a missing viewer app there is
                    // shown as a toast.
                    _activity.RunOnUiThread(() =>
                        {
                            try
                            {
                                ShowLoading(false);
                                StartActivity(intent);
                            }
                            catch (System.Exception e)
                            {
                                ShowLoading(false);
                                if (e is ActivityNotFoundException)
                                {
                                    Toast.MakeText(_activity, Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                                }
                                Console.WriteLine(e);

                            }

                        });

                }
                else
                {
                    _activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(_activity, Resource.String.error_descargar_informe, ToastLength.Long).Show();
                            ShowLoading(false);
                        });

                }

            }
            catch (DataLayerException)
            {
                _activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(Context, Resource.String.error_descargar_informe, ToastLength.Long).Show();
                    });
            }
            catch (System.Exception e)
            {
                if (e is ActivityNotFoundException)
                {
                    _activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(Context, Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                        });
                }
                _activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(Context, Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                    });

                Console.WriteLine(e);
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Valída si la version de android es inferior a la 6.0.
        /// </summary>
        /// <param name="informe">Informe.</param>
        private void visualizarInformeApiLevel(Informe informe)
        {
            try
            {
                Console.WriteLine("ENTRA visualizarInformeApiLevel");
                informesDataLayer.eliminarInformes(informe.IdAlumno + "." + informe.IdEvento);
                string file_name = informesDataLayer.descargarInforme(informe);
                if (file_name != null)
                {
                    // A plain file URI, with no provider and no read grant.
                    Android.Net.Uri pdfPath = Android.Net.Uri.FromFile(new File(file_name));

                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(pdfPath, "application/pdf");

                    intent.SetFlags(ActivityFlags.ClearTop);
                    // The loading state is hidden after the viewer starts, or in the catch when it
                    // fails.
                    _activity.RunOnUiThread(() =>
                        {
                            try
                            {
                                StartActivity(intent);
                                ShowLoading(false);
                            }
                            catch (System.Exception e)
                            {
                                ShowLoading(false);
                                if (e is ActivityNotFoundException)
                                {
                                    Toast.MakeText(_activity, Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                                }
                                Console.WriteLine(e);

                            }
                        });

                }
                else
                {
                    // A null file name here gives the report-generation error text, not the
                    // download error used in the content-URI path.
                    _activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(_activity, Resource.String.error_generar_informe, ToastLength.Long).Show();
                            ShowLoading(false);
                        });
                }


            }
            catch (System.Exception e)
            {
                if (e is ActivityNotFoundException)
                {
                    _activity.RunOnUiThread(() =>
                        {
                            Toast.MakeText(Context,  Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                        });
                }
                _activity.RunOnUiThread(() =>
                    {
                        Toast.MakeText(Context, Resource.String.app_informes_error_applicacion_no_instalada, ToastLength.Long).Show();
                    });

                Console.WriteLine(e);
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Si está habilitado mostrar pantalla de carga
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            if (loadingIndicator.Visibility == ViewStates.Visible)
            {
                ShowLoading(false);
            }
        }


        /// <summary>
        /// Muestra el dialogo de seleccion de hijo.
        /// </summary>
        private void muestraSeleccionarHijo()
        {
            if (alumnos != null)
            {
                Console.WriteLine("se lanza selector de hijo");
                var dlg = new AlertDialog.Builder(_activity);
                dlg.SetTitle(Resource.String.appname_informes_title_selecciona_hijo);

                String[] nombres = new String[alumnos.Count];
                for (int i = 0; i < alumnos.Count; i++)
                {
                    nombres[i] = alumnos[i].Nombres;

                }
                var itemsAdapter = new ArrayAdapter(_activity, Android.Resource.Layout.SimpleListItem1, nombres);
                dlg.SetAdapter(itemsAdapter, (s, args) =>
                {
                    var listView = ((AlertDialog)s).ListView;
                    if (args.Which >= 0 && args.Which < alumnos.Count)
                    {
                        var seleccionado = alumnos[args.Which];

                        if (seleccionado.Id != vs.GetInt(vs.ID_ALUMNO, -1))
                        {
                            if (informesDataLayer.GetConfig(seleccionado.NivelNumero).Publicar == 1)
                            {
                                vs.PutInt(vs.ID_ALUMNO, seleccionado.Id);
                                cargaDatos(false);
                            }
                            else
                            {
                                Toast.MakeText(_activity, Resource.String.app_informes_error_sin_permisos, ToastLength.Long).Show();
                            }


                        }
                    }
                });
                dlg.Show();
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // The menu is added only when there is a session and its user Tipo equals
            // LoginController.TIPO_APODERADO.
            Usuario usuario = LoginController.Instance.getSession();
            if (usuario != null)
            {

                if (usuario.Tipo == LoginController.TIPO_APODERADO)
                {
                    inflater.Inflate(Resource.Menu.actionbar_menu_informes, menu);
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {

                default:
                    // Every item goes to the base handling, because no item has its own case.
                    return base.OnOptionsItemSelected(item);
            }
        }

        private void initCarousel(int initialSelect)
        {
            // Horizontal and not reversed, so the first child is at the start.
            LinearLayoutManager llm = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = (RecyclerView)_rootView.FindViewById(Resource.Id.recyclerView);
            carouselRecyclerView.SetLayoutManager(llm);
            // The adapter gets the parallel lists, the index to highlight and the colors; taps
            // come back through CarouselItemClick with the item position.
            var adapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect,
                   _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            adapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(adapter);
        }

        private void OnCarouselItemClick(object sender, int position)
        {

            // The position indexes alumnos because the carousel lists were built in the same
            // order.
            var alumnoSeleccionable = alumnos[position];

            // Tapping the child that is already selected does nothing.
            if (alumnoSeleccionable.Id != vs.GetInt(vs.ID_ALUMNO, -1))
            {
                configInformes = informesDataLayer.GetConfig(alumnoSeleccionable.NivelNumero);
                // A publishing level stores the child id under both the reports key and the agenda
                // key, then reloads without sync. Otherwise the container shows an alert and the
                // selection stays unchanged.
                if (configInformes.Publicar == 1)
                {
                    vs.PutInt(vs.ID_ALUMNO, alumnoSeleccionable.Id);
                    vs.PutInt(vs.AGENDA_ID_ALUMNO, alumnoSeleccionable.Id);
                    ThreadPool.QueueUserWorkItem(o =>cargaDatos(false));
                }
                else
                {
                    ((ContainerActivity)_activity).ShowAlert();
                }
            }
        }

        /// <summary>
        /// Must run on the UI thread, and it does nothing while the fragment is paused. Showing
        /// hides the content and carousel behind the loading panel; hiding does the reverse. The
        /// fade animations are loaded again on every call.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (haveToCancelTasks)
            {
                return;
            }
            var fadeOutAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out);
            var fadeInAnimation = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);
            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(fadeOutAnimation);
                contenedor.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                carouselRecyclerView.Alpha = 0f;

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
                carouselRecyclerView.Alpha = 1f;

                loadingIndicator.StartAnimation(fadeOutAnimation);
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutCarouselContainer.Visibility = ViewStates.Visible;
            }
        }

        private void SetColores()
        {
            // Picks colors and the loading animation by package name. The first case and the
            // default set the same values, and only those two may apply custom colors. The second
            // case, matching two package names, uses its own palette and never applies custom
            // colors.
            switch (_thiscontext.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorBlueLight);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.colorBlue);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorBlueDark);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.colorBlueFondoCarrusel);
                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.Mobile_Primary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.Mobile_Primary_Background)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.Loop(true);
                    _colorPrincipal = Resources.GetColor(Resource.Color.Mobile_Primary_Background);
                    _colorFooter = Resources.GetColor(Resource.Color.Mobile_DarkPrimary_Background);
                    _colorSeleccionado = Resources.GetColor(Resource.Color.Mobile_Selected_Background);
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutInformes.SetBackgroundColor(Resources.GetColor(Resource.Color.pelrefen_background_1));
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.pelrefen_brightness_2);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.pelrefen_colorMorado);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.pelrefen_colorMoradoOscuro);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.pelrefen_background_1);
                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.Mobile_Primary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.PelrefenPurpleLight)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.Loop(true);
                    break;
                default:
                    _colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorBlueLight);
                    _colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.colorBlue);
                    _colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.colorBlueDark);
                    _colorFondoCarrusel = Resources.GetColor(Resource.Color.colorBlueFondoCarrusel);
                    nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.Mobile_Primary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.Mobile_Primary_Background)));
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
        /// Overrides the palette with colors from LookAndFeelUtils. Color.ParseColor throws on a
        /// hex string it cannot parse.
        /// </summary>
        private void SetCustomColors()
        {

            LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
            Android.Graphics.Color primary = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
            Android.Graphics.Color selectedBackground = Android.Graphics.Color.ParseColor(lookAndFeelColors.SelectedHexColor);
            Android.Graphics.Color primaryDark = Android.Graphics.Color.ParseColor(lookAndFeelColors.DarkHexColor);
            Android.Graphics.Color primaryContent = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColorContent);
            Android.Graphics.Color primaryDarkContent = Android.Graphics.Color.ParseColor(lookAndFeelColors.DarkHexColorContent);
            _colorSeleccionadoCarrusel = primaryContent;
            // In day mode the selected carousel text uses the selected background color; in night
            // mode, or when the mode is undefined, it uses the fixed blue color.
            _colorSeleccionadoTextoCarrusel =
                (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ?
                selectedBackground : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlue));
            _colorNoSeleccionadoCarrusel = primaryDarkContent;
            _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.colorBlueFondoCarrusel));
            _colorPrincipal = primary;
            _colorFooter = primaryDark;
            _colorSeleccionado = selectedBackground;
            nombreHijo.SetBackgroundColor(selectedBackground);
            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            linearLayoutInformes.SetBackgroundColor(Resources.GetColor(Resource.Color.pelrefen_background_1));
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // A repeat count of -1 makes the Lottie animation loop without end, like Loop(true) in
            // SetColores.
            loadingIndicator.RepeatCount = -1;
           
        }
    }
}
