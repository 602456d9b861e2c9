/*
 * Shows the attachments of one communication in a list and opens a chosen one in an external app.
 * OnResume builds the controllers and loads the list on a thread-pool thread, reading the
 * communication id, person and type from session values, then sets the adapter on the UI thread. A
 * tap queues mostrarAdjunto on the thread pool, which stores the attachment id in the session,
 * downloads the file through the controller, wraps it in a FileProvider URI and starts a chooser,
 * sending every view change back through RunOnUiThread. A download failure swaps the list for an
 * empty-state panel that its button dismisses.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;
using ZalvoTra.AL;
using System;
using System.Collections.Generic;
using System.Threading;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/sidebar_comunicaciones", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AdjuntoComunicacion : AppCompatActivity, AdapterView.IOnItemClickListener
    {
        private ListView listView;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;
        /// <summary>
        /// Request code sent along with the write-storage permission request in mostrarAdjunto.
        /// </summary>
        private static int READ_PERMISSION_REQUEST_CODE = 1;
        private ProgressDialog loadingDialog;

        /// <summary>
        /// Filled by cargaDatos on a worker thread and read by OnItemClick and mostrarAdjunto; it
        /// stays null until the first load finishes.
        /// </summary>
        private List<ComunicacionCloudAdjunto> listaDeAdjuntos;
        private ComunicacionCloudController comunicacionCloudController;

        private VariablesSesionController vs;


        LinearLayout empty_state;
        Button aceptarEmpty;

        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.Title = this.Resources.GetString(Resource.String.sidebar_comunicaciones);
            SetContentView(Resource.Layout.adjuntos_comunicacion);
            // Toolbar must run before SetColores, because SetColores paints mToolbar, which would
            // still be null otherwise.
            Toolbar();
            SetColores();

            listView = FindViewById<ListView>(Resource.Id.ListaAdjuntos);
            empty_state = FindViewById<LinearLayout>(Resource.Id.empty_state);
            aceptarEmpty = FindViewById<Button>(Resource.Id.aceptarEmpty);

        }

        protected override void OnResume()
        {
            base.OnResume();
            // The controllers are rebuilt on every resume, so each return to the activity reloads
            // the attachments.
            comunicacionCloudController = new ComunicacionCloudController();
            vs = new VariablesSesionController();

            // Loading runs off the UI thread; the views it later touches were already found in
            // OnCreate, which runs before OnResume.
            ThreadPool.QueueUserWorkItem(o => cargaDatos());
           
        }

 
        private void cargaDatos()
        {
            // Missing session values fall back to an empty id and to zero for person and type, and
            // these are passed unchanged to getAdjuntosBD.
            String idComunicacion = vs.GetString(vs.COMUNICACION_ID_NUEVA, "");
            listaDeAdjuntos = comunicacionCloudController.getAdjuntosBD(idComunicacion, vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, 0), vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, 0));
            // The adapter and the click listener are attached together on the UI thread, so a tap
            // can only arrive once listaDeAdjuntos has been assigned.
            RunOnUiThread(() =>
            {
                ComunicacionAdjuntoListAdapter adapter = new ComunicacionAdjuntoListAdapter(this, listaDeAdjuntos);
                listView.Adapter = adapter;
                listView.OnItemClickListener = this;
            });

        }

        /// <summary>
        /// Runs on a thread-pool thread queued by OnItemClick, so the download and the sleep block
        /// only that thread, while the dialog, toasts and StartActivity go through RunOnUiThread.
        /// </summary>
        private void mostrarAdjunto(String idAdjunto)
        {

            RunOnUiThread(() =>
           {
               loadingDialog = ProgressDialog.Show(this, "", Resources.GetString(Resource.String.id_cargando), true);

           });

            // Without write-storage permission the dialog is closed, a rejection toast is shown,
            // and after one second the permission is requested; execution then falls through to
            // the download below.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {

                RunOnUiThread(() =>
                {
                    loadingDialog.Dismiss();

                    Toast.MakeText(this, Resource.String.permissions_rechazo, ToastLength.Long).Show();


                });


                Thread.Sleep(1000); // Waits for 1 second (1000 milliseconds)

                ActivityCompat.RequestPermissions(
                           this, new String[]{Android.Manifest.Permission.WriteExternalStorage,
                           },
                           READ_PERMISSION_REQUEST_CODE);
            }


            // The id is saved to the session before the lookup, even when no matching attachment
            // is found.
            vs.PutString(vs.COMUNICACION_ID_ADJUNTO, idAdjunto);

            if (comunicacionCloudController != null && listaDeAdjuntos != null)
            {
                // Find returns the first attachment whose uuid matches, or null, in which case
                // nothing further happens.
                ComunicacionCloudAdjunto c = listaDeAdjuntos.Find(x=>x.uuid_adjunto==idAdjunto);
                if (c != null)
                {
                    try
                    {
                        // Returns the local path of the downloaded file; an exception here or
                        // while building the URI and intent lands in the outer catch.
                        String path = comunicacionCloudController.descargarAdjuntoComunicacion(c.uuid_adjunto,c.nombre_adjunto,c.url_descarga);
                        System.Console.WriteLine("Path:" + path);
                     
                        Java.IO.File file = new Java.IO.File(path);
                            // The authority is the package name plus a fixed suffix and must match
                            // a FileProvider declared for the app, or GetUriForFile throws.
                            Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, this.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);
                            // The MIME type is looked up from the path's extension; for an unknown
                            // extension GetMimeTypeFromExtension returns null.
                            String fileExtension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(path);
                            String mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtension);

                            Intent intent = new Intent();
                            intent.SetAction(Intent.ActionView);
                            intent.SetDataAndType(photoURI, mimeType);
                            intent.SetFlags(ActivityFlags.NoHistory);
                            intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                            // The chooser lets the user pick which installed app shows the file.
                            var _intentChooser = Intent.CreateChooser(intent, "Open File");


                            RunOnUiThread(() =>
                            {
                            
                                // The dialog is dismissed on both paths, and a failure to start
                                // the chooser is only reported with a toast.
                                try
                                {
                                    loadingDialog.Dismiss(); 
                                    StartActivity(_intentChooser);
                                }
                                catch (System.Exception e)
                                {
                                    loadingDialog.Dismiss();
                                    System.Console.WriteLine("Error al lanzar la aplicacion:" + e);
                                    Toast.MakeText(this, Resource.String.mensaje_error_al_lanzar_aplicacion, ToastLength.Long).Show();
                                }
                            });

                      

                    }
                    catch (System.Exception e)
                        {
                            System.Console.WriteLine("Error descargar(1) :" + e);

                        // On a download failure the list is hidden behind the empty-state panel,
                        // and pressing aceptarEmpty shows the list again.
                        RunOnUiThread(() =>
                        {
                            loadingDialog.Dismiss();
                            empty_state.Visibility = ViewStates.Visible;
                            listView.Visibility = ViewStates.Gone;

                            aceptarEmpty.Click += delegate
                            {
                                listView.Visibility = ViewStates.Visible;
                                empty_state.Visibility = ViewStates.Gone;
                            };
                        });
                        

                    }

                }


            }

        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // position indexes listaDeAdjuntos directly, which lines up because the adapter was
            // built from that same list.
            ThreadPool.QueueUserWorkItem(o => mostrarAdjunto(listaDeAdjuntos[position].uuid_adjunto));
         
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
            { // identificador que se le da al boton con la flechita de volver atrás.
                Finish();


                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Installs the layout's toolbar as the action bar with a back-arrow icon; home-as-up makes
        /// the arrow raise the menu item handled in OnOptionsItemSelected.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_view);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true); // flechita
        }

        /// <summary>
        /// Writes the text into the toolbar's own text view and empties the activity Title, so the
        /// action bar's default title is blank.
        /// </summary>
        public void SetTitleFragment(String title)
        {
            var title_fragment = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_view).FindViewById<TextView>(Resource.Id.title_fragment);
            title_fragment.Text = title;
            this.Title = System.String.Empty;
        }

        private void SetColores()
        {

            // Toolbar colour depends on the installed package name; only the two pelrefen packages
            // skip custom colours.
            switch (PackageName)
            {
                case ("cl.fenbetor.SchoolNet_Mobile"):

                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.cl_schoolnet)));
                    // Custom colours are laid over the default toolbar colour only when
                    // LookAndFeelController.showCustoColors returns true.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;


                case ("cl.fenbetor.pelrefenfamilia"):
                case ("com.fenbetor.pelrefenfamilia.huawei"):

                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.cl_pelrefen)));
                    break;
                default:
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.cl_schoolnet)));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
            }


        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors l = LookAndFeelUtils.GenerateLookAndFeel(this);
            // Color.ParseColor throws if PrincipalHexColor is not a valid colour string.
            Android.Graphics.Color mColorPrimary = Android.Graphics.Color.ParseColor(l.PrincipalHexColor);
            Window window = Window;
            // DrawsSystemBarBackgrounds has to be set for SetStatusBarColor to take effect; the
            // same colour then goes to the toolbar.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            // finally change the color
            window.SetStatusBarColor(mColorPrimary);
            mToolbar.SetBackgroundColor(mColorPrimary);




        }


    }
}
