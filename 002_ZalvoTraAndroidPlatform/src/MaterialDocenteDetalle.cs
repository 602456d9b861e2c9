/*
 * Shows the guides held by the shared MaterialDocenteController for the selected student and
 * subject, and opens a guide when its row is tapped. OnCreate applies the package-dependent theme
 * before inflating the layout and binds the views. setUIElement then reloads the controller's list
 * and attaches the nested adapter, or closes the activity if the reload fails. A tap stores the
 * guide in guiaSeleccionada and runs ShowGuia on a thread-pool thread. Files are downloaded and
 * handed to a viewer through a FileProvider URI, while URL resources get a HEAD request whose
 * content type picks an in-app viewer or a browser intent. Work on that thread reaches the UI only
 * through RunOnUiThread, and ShowLoading swaps the content and the Lottie overlay around it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using AndroidX.AppCompat.App;
using ZalvoTra;
using ZalvoTra.AL;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Uri = Android.Net.Uri;
using ZalvoTra.AndroidPlatform;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Java.IO;

using Android.Util;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;
using AndroidX.AppCompat.Widget;
using static Android.Widget.AdapterView;
using Com.Airbnb.Lottie;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Portrait-only activity that is also its own ListView item-click listener, so OnItemClick
    /// below receives the row taps.
    /// </summary>
    [Activity(Label = "@string/sidebar_material_docente", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MaterialDocenteDetalle : AndroidX.AppCompat.App.AppCompatActivity, IOnItemClickListener
    {
        /// <summary>
        /// Screen name sent to Firebase analytics on every OnResume.
        /// </summary>
        private string screenName = "Detalle_Modulo_Material_Docente";
        /// <summary>
        /// Shared controller singleton; the adapter reads this same instance, so the rows shown and
        /// the list indexed in OnItemClick are the same guiasAsignaturaList.
        /// </summary>
        private MaterialDocenteController dataLayer;
        LinearLayout linearLayoutMaterialDocenteDetalle;
        ListView listView;
        LinearLayout contenedor;
        TextView alumnoCursoLabel;
        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator;

        /// <summary>
        /// SetTema runs before base.OnCreate and SetContentView so the theme applies to the
        /// inflated layout. The view lookups must come before Toolbar, ShowLoading and SetColores,
        /// which dereference those fields. Toolbar must come before SetColores because SetColores
        /// colours mToolbar.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.materiaDoc_detalle);
            Utils.setContextCulture(this);

            dataLayer = MaterialDocenteController.Instance;

            SetTitleFragment(Resources.GetString(Resource.String.sidebar_material_docente));

            linearLayoutMaterialDocenteDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutContextMaterialDocenteDetalle);
            listView = FindViewById<ListView>(Resource.Id.listViewMaterialDocenteGuias);
            alumnoCursoLabel = FindViewById<TextView>(Resource.Id.textViewShowAlumnoCurso);
            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.lottie_animation_view_loading_indicator);
            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linear_layout_loading_indicator);

            Toolbar();

            // Starts with the loading overlay hidden and the content shown.
            ShowLoading(false);
            SetColores();
            setUIElement();

        }

        /// <summary>
        /// Request code sent with the storage permission request from both OnItemClick and
        /// ShowGuia.
        /// </summary>
        static int READ_PERMISSION_REQUEST_CODE = 1;


        /// <summary>
        /// Assigned in Toolbar(); SetColores and SetCustomColors use it, so both must run after
        /// Toolbar().
        /// </summary>
        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        /// <summary>
        /// Installs the layout's toolbar as the support action bar with a custom back icon;
        /// OnOptionsItemSelected handles the resulting home item.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Looks the toolbar up directly instead of using mToolbar, so it works when OnCreate calls
        /// it before Toolbar() runs. It writes the text into the toolbar's own TextView and clears
        /// the activity Title.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            var tituloToolbar = (TextView)FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).FindViewById(Resource.Id.tituloBarra);
            tituloToolbar.Text = title;
            Title = string.Empty;
        }

        /// <summary>
        /// Reports the screen view every time the activity returns to the foreground, not only on
        /// creation.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        /// <summary>
        /// ReloadGuiasList refreshes the controller's guide list. On success the adapter and the
        /// label read from that list; on failure the subject id is logged and the activity finishes
        /// without showing anything.
        /// </summary>
        private void setUIElement()
        {

            if (dataLayer.ReloadGuiasList())
            {

                listView.Adapter = new MDGuiaListAdapter(this, dataLayer);
                listView.OnItemClickListener = this;
                // For example, Nombres "Ana" and Curso "3B" give the label "Ana - 3B".
                alumnoCursoLabel.Text = dataLayer.alumnoSeleccionado.Nombres + " - " + dataLayer.alumnoSeleccionado.Curso;

            }
            else
            {

                System.Console.WriteLine("No se pudo recargar la lista de Guias asociadas a la asignatura Id: " + dataLayer.asignaturaSeleccionadaId.ToString());
                Finish();
            }
        }

        /// <summary>
        /// position indexes the controller's list directly, matching the adapter's indexer. Without
        /// storage permission it shows a toast, pauses the calling thread for one second, requests
        /// the permission and returns. The guide opens only on a later tap, once permission has
        /// been granted.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            var guia = dataLayer.guiasAsignaturaList[position];
            if (guia != null)
            {
                dataLayer.guiaSeleccionada = guia;
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Resource.String.sin_permiso_lectura_tarjeta, ToastLength.Long).Show();
                    });
                    Thread.Sleep(1000);
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.WriteExternalStorage }, READ_PERMISSION_REQUEST_CODE);

                    return;
                }
                // Download and network work run off the UI thread; ShowGuia posts every view
                // change back through RunOnUiThread.
                ThreadPool.QueueUserWorkItem(o => ShowGuia(guia));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Non-URL resources call eliminarGuia before descargarGuia,
        /// so each open fetches the file again instead of reusing a stored copy. URL resources go
        /// to OpenResource on this same thread.
        /// </summary>
        private void ShowGuia(ZalvoTra.MaterialDocente guiaSeleccionada)
        {
            RunOnUiThread(() => { ShowLoading(true); });

            if (guiaSeleccionada != null)
            {
                // Unlike OnItemClick, this branch does not return: after requesting permission it
                // goes on to the download.
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Resource.String.sin_permiso_lectura_tarjeta, ToastLength.Long).Show();
                    });
                    Thread.Sleep(1000);
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.WriteExternalStorage }, READ_PERMISSION_REQUEST_CODE);

                }

                // Any TipoRecurso other than "URL", compared case-insensitively so "url" and "Url"
                // also count, is treated as a downloadable file.
                if (guiaSeleccionada.TipoRecurso.ToUpper() != "URL")
                {
                    dataLayer.eliminarGuia(guiaSeleccionada.IdDocumento, guiaSeleccionada.NombreArchivo);

                    // A null path means the download failed; the else branch removes the file
                    // entry again, hides the loader and shows an error toast.
                    string path = dataLayer.descargarGuia(guiaSeleccionada.IdDocumento, guiaSeleccionada.NombreArchivo);
                    if (path != null)
                    {
                        System.Console.WriteLine("Path:" + path);

                        

                        Java.IO.File file = new Java.IO.File(path);
                        // The authority is the package name plus ".cl.fenbetor.SchoolNet_Mobile"
                        // and must match the FileProvider authority declared in the manifest, or
                        // GetUriForFile throws.
                        Uri uri = AndroidX.Core.Content.FileProvider.GetUriForFile(this, this.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);

                        // The extension is taken from the path suffix: ".../guia.pdf" gives "pdf"
                        // and then "application/pdf". An unknown extension leaves mimeType null.
                        string fileExtenstion = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(path);
                        string mimeType = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtenstion);

                        Intent targetIntent = new Intent(Intent.ActionView);
                        targetIntent.SetDataAndType(uri, mimeType);
                        targetIntent.SetFlags(ActivityFlags.NewTask);
                        // SetFlags replaces the whole flag set, so the intent ends up carrying
                        // GrantReadUriPermission, which lets the receiving app read the content
                        // URI.
                        targetIntent.SetFlags(ActivityFlags.GrantReadUriPermission);

                        // StartActivity runs on the UI thread. ActivityNotFoundException, raised
                        // when no installed app handles the MIME type, becomes a toast; other
                        // errors are only logged. The loader is hidden on both paths.
                        RunOnUiThread(() =>
                        {
                            try
                            {
                                System.Console.WriteLine("Entra en TRY!");
                                StartActivity(targetIntent);
                                ShowLoading(false);
                            }
                            catch (Exception error)
                            {
                                ShowLoading(false);
                                if (error is Android.Content.ActivityNotFoundException)
                                {
                                    Toast.MakeText(this, Resource.String.sin_app_para_abrir_archivo, ToastLength.Long).Show();
                                }
                                else
                                {
                                    System.Console.WriteLine("Error en ShowGuia: ");
                                    System.Console.WriteLine(error);
                                }
                            }
                        });
                    }
                    else
                    {
                        System.Console.WriteLine("Error al descargar el archivo");
                        dataLayer.eliminarGuia(guiaSeleccionada.IdDocumento, guiaSeleccionada.NombreArchivo);
                        RunOnUiThread(() =>
                        {
                            ShowLoading(false);
                            Toast.MakeText(this, Resources.GetString(Resource.String.error_descargar_guia), ToastLength.Long).Show();
                        });
                    }
                }
                else
                {
                    // Called from this worker thread, which matters because OpenResource's
                    // GetContentType does blocking network I/O.
                    OpenResource(guiaSeleccionada.URL);
                }
            }
            else
            {
                System.Console.WriteLine("No hay una guia seleccionada");   
            }
        }

        /// <summary>
        /// Returning true marks the item as handled; any other id falls through to the base
        /// implementation.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == 16908332)
            {
                //Hace que el boton back vuelva a la actividad anterior.
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }


        /// <summary>
        /// Must be called off the UI thread, because GetContentType blocks on a HEAD request; the
        /// target is then chosen on the UI thread. Office and PDF types go to
        /// MaterialDocenteVerDocumento wrapped in an online viewer URL. JPEG and PNG go there
        /// unwrapped, and any type containing text/html opens as an ACTION_VIEW intent. Any other
        /// non-empty type starts nothing, but the loader is still hidden.
        /// </summary>
        public void OpenResource(string url)
        {
            string contentType = GetContentType(url);

            RunOnUiThread(() =>
            {
                if (contentType != "")
                {

                    Intent intent = null;

                    // These are exact matches, so a header with parameters such as
                    // "application/pdf; charset=binary" matches none. The text/html test uses
                    // Contains, so "text/html; charset=UTF-8" does match.
                    if (contentType == "application/vnd.ms-powerpoint" || contentType == "application/pdf" || contentType == "application/msword" || contentType == "application/vnd.ms-excel")
                    {
                        intent = new Intent(this, typeof(MaterialDocenteVerDocumento));
                        // The resource URL is appended as the viewer's url query parameter.
                        intent.PutExtra("URL", "https://docs.google.com/viewerng/viewer?url=" + url);
                    }
                    else if (contentType == "image/jpeg" || contentType == "image/png")
                    {
                        intent = new Intent(this, typeof(MaterialDocenteVerDocumento));
                        intent.PutExtra("URL", url);
                    }
                    else if (contentType.Contains("text/html")) //pagina web o html 5
                    {
                        intent = new Intent();
                        intent.SetAction(Intent.ActionView);
                        intent.SetDataAndType(Android.Net.Uri.Parse(url), "text/html");
                    }

                    if (intent != null)
                    {
                        StartActivity(intent);
                    }
                }
                else
                {
                    Toast.MakeText(this, Resource.String.error_carga_contenido, ToastLength.Long).Show();
                }
                ShowLoading(false);
            });
        }
        /// <summary>
        /// A HEAD request fetches only the response headers. The Content-Type is returned as sent,
        /// parameters included. A missing header or any exception, such as a malformed URL or a
        /// network failure, gives "", which OpenResource treats as a load error.
        /// </summary>
        public string GetContentType(string url)
        {
            try
            {
                Java.Net.HttpURLConnection connection = (Java.Net.HttpURLConnection)new Java.Net.URL(url).OpenConnection();
                connection.RequestMethod = "HEAD";
                connection.Connect();
                return connection.ContentType == null ? "" : connection.ContentType; // Sin content type
            }
            catch (Exception e)
            {
                System.Console.WriteLine("No se pudo obtener el content type: " + e.Message);
                return "";
            }

        }

        /// <summary>
        /// Touches views, so callers on background threads wrap it in RunOnUiThread. show=true ends
        /// with the content container Gone and the overlay and animation Visible; false ends with
        /// the reverse. In both cases the visibility set last is the one that stays.
        /// </summary>
        private void ShowLoading(bool show)
        {
            var animEnd = AnimationUtils.LoadAnimation(this, Resource.Animation.end_animation);
            var animStart = AnimationUtils.LoadAnimation(this, Resource.Animation.start_animation);
            if (show)
            {
                contenedor.Visibility = ViewStates.Visible;
                contenedor.StartAnimation(animStart);
                contenedor.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.StartAnimation(animEnd);
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.Visibility = ViewStates.Visible;
            } 
            else
            {
                contenedor.Visibility = ViewStates.Gone;
                contenedor.StartAnimation(animEnd);
                contenedor.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.StartAnimation(animStart);
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Chooses the NoActionBar style by package name, since the layout supplies its own
        /// toolbar. Unrecognised package names get the same style as the first case.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    {
                        SetTheme(Resource.Style.SchoolNetMobile_NoActionBar);
                        break;
                    }
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    {
                        SetTheme(Resource.Style.PelreFenMobile_NoActionBar);
                        break;
                    }
                default:
                    {
                        SetTheme(Resource.Style.SchoolNetMobile_NoActionBar);
                        break;
                    }
            }
        }

        /// <summary>
        /// Colours the toolbar, the student label and the loading overlay, and picks the Lottie
        /// file, by package name. The default branch repeats the first case. In those two branches,
        /// when showCustoColors() is true, SetCustomColors runs last and overrides these colours
        /// and the animation.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    {
                        mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorAccentSchoolNet));
                        alumnoCursoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.colorAccentSchoolNet));
                        linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorAccentSchoolNet)));
                        loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                        loadingIndicator.Loop(true);
                        if (LookAndFeelController.showCustoColors())
                        {
                            SetCustomColors();
                        }
                        break;
                    }
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    {
                        linearLayoutMaterialDocenteDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.colorBackgroundNewUIEffm));
                        mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryEffm));
                        alumnoCursoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryEffm));
                        linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorPrimaryEffm)));
                        loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                        loadingIndicator.Loop(true);
                        break;
                    }
                default:
                    {
                        mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorAccentSchoolNet));
                        alumnoCursoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.colorAccentSchoolNet));
                        linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorAccentSchoolNet)));
                        loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                        loadingIndicator.Loop(true);
                        if (LookAndFeelController.showCustoColors())
                        {
                            SetCustomColors();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// ParseColor accepts a value such as "#1A2B3C". An empty or malformed string makes it
        /// throw out through SetColores into OnCreate.
        /// </summary>
        private void SetCustomColors()
        {
            var lookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(this);
            Color principalHexColor = Color.ParseColor(lookAndFeel.PrincipalHexColor);
            Color selectedHexColor = Color.ParseColor(lookAndFeel.SelectedHexColor);
            Color darkHexColor = Color.ParseColor(lookAndFeel.DarkHexColor);

            var window = Window;
            // SetStatusBarColor takes effect only when the window draws the system bar
            // backgrounds, hence this flag first.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(principalHexColor);

            mToolbar.SetBackgroundColor(principalHexColor);
            alumnoCursoLabel.SetBackgroundColor(principalHexColor);
            linearLayoutLoadingIndicator.SetBackgroundColor(principalHexColor);
            linearLayoutMaterialDocenteDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.colorBackgroundNewUIEffm));
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // An infinite RepeatCount keeps the custom animation looping, matching Loop(true) in
            // the other branches.
            loadingIndicator.RepeatCount = Android.Animation.ValueAnimator.Infinite;
        }

        /// <summary>
        /// Reads through to the controller's guiasAsignaturaList on every call instead of copying
        /// it, so Count and the rows follow the list as it stands. Item ids are simply the
        /// positions.
        /// </summary>
        public class MDGuiaListAdapter : BaseAdapter<ZalvoTra.MaterialDocente>
        {

            MaterialDocenteDetalle ct;
            MaterialDocenteController dataLayer;
            public MDGuiaListAdapter(MaterialDocenteDetalle controller, MaterialDocenteController dataLayer)
            {
                ct = controller;
                this.dataLayer = dataLayer;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override ZalvoTra.MaterialDocente this[int position] { get { return dataLayer.guiasAsignaturaList[position]; } }

            public override int Count {
                get { return dataLayer.guiasAsignaturaList.Count; }
            }

            

            /// <summary>
            /// convertView is reused when supplied, so every text field is reassigned on each call.
            /// That is why the empty-date branch explicitly blanks the date instead of leaving it
            /// alone.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;
                if (view == null) // no view to re-use, create new
                    view = ct.LayoutInflater.Inflate(Resource.Layout.materiaDoc_guiaDetalle, null);

                TextView guiaNombre = view.FindViewById<TextView>(Resource.Id.textViewLblMaterialDocenteGuiaNombreValue);
                TextView guiaFecha = view.FindViewById<TextView>(Resource.Id.textViewLblMaterialDocenteGuiaFechaValue);

                if (dataLayer.guiasAsignaturaList != null && dataLayer.guiasAsignaturaList.Count > 0)
                {
                    ZalvoTra.MaterialDocente guia = dataLayer.guiasAsignaturaList[position];

                    // A missing or empty file name shows the localised untitled label instead.
                    if (!string.IsNullOrEmpty(guia.NombreArchivo))
                    {
                        guiaNombre.Text = guia.NombreArchivo;
                    }
                    else
                    {
                        guiaNombre.Text = ct.Resources.GetString(Resource.String.multimedia_sin_titulo);
                    }


                    // The date is formatted for the current culture. An empty result blanks the
                    // date row rather than showing a bare label.
                    string FechaModificacion = Utils.obtenerFechaCompletaPorCultura2Digitos(ct, guia.FechaModificacion);
                    if (!string.IsNullOrEmpty(FechaModificacion))
                    {
                        guiaFecha.Text = ct.Resources.GetString(Resource.String.lbl_fecha) + " " + FechaModificacion;
                    }
                    else
                    {
                        guiaFecha.Text = "";
                    }

                }

                return view;
            }



        }

    }







}
