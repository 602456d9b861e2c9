/*
 * Lets a student check their own attachments for a school deliverable, add files, write a comment
 * and send the revision. OnCreate reads the alumno, entregable and entrega ids from the launching
 * Intent, wires the views and queues cargaDatos, which asks the controller to prepare the revision
 * and then builds the attachment list. Picking a file goes through CapturarArchivo and
 * OnActivityResult, which reads the bytes, checks the size, uploads on a pool thread and refreshes
 * the list. The adapter reports delete and download taps back through ItemClick. The controller
 * holds the loaded detail that every refresh re-reads, and the send button follows the confirm
 * checkbox through OnCheckedChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Content;
using Android.Net;
using Android.Provider;
using ZalvoTra;
using System.IO;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Widget;
using Java.Util;
using Newtonsoft.Json.Linq;

namespace ZalvoTra.AndroidPlatform
{


    /// <summary>
    /// Portrait-only screen that implements three listener interfaces, so it passes itself to the
    /// adapter, the attach row, the send button and the checkbox.
    /// </summary>
    [Activity(Label = "ActividadesEscolaresEnviarRevisionActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActividadesEscolaresEnviarRevisionActivity : AppCompatActivity, ActividadesEscolaresRevisionAdjuntoAdapter.AdapterClickListener, View.IOnClickListener, CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// Despite its name, this holds the NestedScrollView whose background SetCustomColors
        /// repaints.
        /// </summary>
        NestedScrollView _linearLayout_actividadesEscolaresRevision;
        LinearLayout _linearLayout_adjuntarArchivo;
        RecyclerView _recyclerView_adjuntosRevision;
        EditText _editText_comentario;
        CheckBox _checkbox_confirmar;
        Button _button_enviar;
        /// <summary>
        /// Shared by the download and upload paths; each creates a new dialog before showing it,
        /// and later callbacks dismiss whichever one was stored last.
        /// </summary>
        ProgressDialog loadingDialog;


        /// <summary>
        /// Created in OnCreate with the package name; it keeps the loaded activity detail,
        /// attachment lists and iterations that the other methods read back after each reload.
        /// </summary>
        ActividadesEscolaresController _actividadesEscolaresController;
        ActividadesEscolaresRevisionAdjuntoAdapter _adapter;

        private string _uuidAlumno = string.Empty;
        private string _uuidEntregable = string.Empty;
        /// <summary>
        /// Replaced after each successful upload with UuidEntrega from the refreshed detail, so a
        /// later send uses the entrega the upload produced.
        /// </summary>
        private string _uuidEntrega = string.Empty;
        /// <summary>
        /// Set in OnActivityResult from the file name or the display-name column, then read by the
        /// upload work item queued there.
        /// </summary>
        private string _nombreArchivo = string.Empty;
        /// <summary>
        /// Passed by CapturarArchivo; OnActivityResult handles any Ok result whatever the request
        /// code and compares with this value only for logging.
        /// </summary>
        public static int REQUEST_SELECT_FILE = 100;
        /// <summary>
        /// Compared only on the pre-Lollipop branch of OnActivityResult, where a match only logs.
        /// </summary>
        public static int FILECHOOSER_RESULTCODE = 1;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be set before base.OnCreate and SetContentView so the inflated
            // layout picks it up.
            SetTema();

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_actividades_escolares_revision);

            Utils.setContextCulture(this);
            // GetStringExtra returns null when an extra is absent, which replaces the empty-string
            // default.
            _uuidAlumno = Intent.GetStringExtra("UUID_ALUMNO");
            _uuidEntregable = Intent.GetStringExtra("UUID_ENTREGABLE");
            _uuidEntrega = Intent.GetStringExtra("UUID_ENTREGA");
            _linearLayout_actividadesEscolaresRevision = FindViewById<NestedScrollView>(Resource.Id.nestedScrollView1);
            _linearLayout_adjuntarArchivo = FindViewById<LinearLayout>(Resource.Id.linearLayout_adjuntarArchivo);
            _recyclerView_adjuntosRevision = FindViewById<RecyclerView>(Resource.Id.recyclerView_adjuntosRevision);
            _editText_comentario = FindViewById<EditText>(Resource.Id.editText_comentario);
            _checkbox_confirmar = FindViewById<CheckBox>(Resource.Id.checkbox_confirmar);
            _button_enviar = FindViewById<Button>(Resource.Id.button_enviar);
            // Must run before SetTitleFragment and SetColores, which both use mToolbar.
            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.actividadesEscolares));
            SetColores();
            _actividadesEscolaresController = new ActividadesEscolaresController(PackageName);

            _linearLayout_adjuntarArchivo.SetOnClickListener(this);
            _checkbox_confirmar.SetOnCheckedChangeListener(this);
            _button_enviar.SetOnClickListener(this);
            // The work item immediately posts back to the UI thread, so OnCreate returns before
            // the controller call starts.
            ThreadPool.QueueUserWorkItem(o => cargaDatos());
        }

        /// <summary>
        /// Installs the layout toolbar as the support action bar with a custom back icon; taps on
        /// it arrive in OnOptionsItemSelected.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_back_toolbar);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        public void SetTitleFragment(string title)
        {
            var textView = (TextView)mToolbar.FindViewById(Resource.Id.toolbar_title);
            textView.Text = title;
            // Clearing Title keeps the action bar from drawing its own title next to the custom
            // TextView.
            Title = string.Empty;
        }

        /// <summary>
        /// Builds a fresh adapter from the controller's current attachments for _uuidEntregable;
        /// _adapter stays null until this runs, and later refreshes reuse it through SetAdjuntos.
        /// </summary>
        private void MostrarAdjuntos()
        {
            LinearLayoutManager manager = new LinearLayoutManager(this);
            manager.Orientation = LinearLayoutManager.Vertical;

            _recyclerView_adjuntosRevision.SetLayoutManager(manager);

            System.Console.WriteLine("MostrarAdjuntos()");
            _adapter = new ActividadesEscolaresRevisionAdjuntoAdapter(this, _actividadesEscolaresController.ObtenerAdjuntosPropiosActividadesEscolaresDetalle(_uuidEntregable));
            _adapter.SetOnItemClickListener(this);

            _recyclerView_adjuntosRevision.SetAdapter(_adapter);
        }

        /// <summary>
        /// Although queued on a pool thread, all work is posted to the UI thread: the outer post
        /// greys out and disables the send button, and the inner post runs afterwards, awaiting
        /// PrepararEnvioRevision before MostrarAdjuntos reads the list.
        /// </summary>
        public async void cargaDatos()
        {

            RunOnUiThread(() =>
            {
                System.Console.WriteLine("recargaDatos:3");

                System.Console.WriteLine("recargaDatos:4");

                _button_enviar.SetBackgroundDrawable(GetDrawable(Resource.Drawable.btn_enviar_desdibujado));
                _button_enviar.Enabled = false;

                RunOnUiThread(async () =>
                {


                    // The task starts here and is awaited after the log line, so the log is
                    // written while it is still running.
                    var result = _actividadesEscolaresController.PrepararEnvioRevision(_uuidEntregable, _uuidAlumno);
                    System.Console.WriteLine("recargaDatos:9");
                    await result;

                    MostrarAdjuntos();



                });
            });

        }

        /// <summary>
        /// The accion strings come from the revision adapter: "eliminar" from the delete icon and
        /// "descargar" from the file name; any other value does nothing.
        /// </summary>
        public void ItemClick(AdjuntosPropiosActividadEscolarDetalle adjunto, string accion)
        {
            switch (accion)
            {

                // On confirmation the attachment is deleted, deleteAdjEntregaSN4Revision runs, the
                // detail is reloaded and only then is the list rebound, so the adapter reads the
                // list after the removal.
                case "eliminar":

                    var dialogBuilder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.AppCompatAlertDialogStyle);
                    dialogBuilder.SetTitle(GetString(Resource.String.IntenarNuevamenteDialog_Title));
                    dialogBuilder.SetMessage(GetString(Resource.String.eliminarAdjuntoMsg));
                    dialogBuilder.SetPositiveButton(GetString(Resource.String.ElegirOtros), delegate
                    {
                        RunOnUiThread(async () =>
                        {

                            bool eliminado = await _actividadesEscolaresController.eliminarArchivoAdjuntoRevision(adjunto.UuidAdjuntosPropios, _uuidAlumno);

                            await _actividadesEscolaresController.deleteAdjEntregaSN4Revision(_uuidAlumno);

                            var result = _actividadesEscolaresController.ObtenerDetalleActividad(_uuidAlumno, _uuidEntregable);
                            System.Console.WriteLine("recargaDatos:9");
                            await result;

                            _adapter.SetAdjuntos(_actividadesEscolaresController.ObtenerAdjuntosPropiosActividadesEscolaresDetalle(_uuidEntregable));
                            _adapter.NotifyDataSetChanged();

                            // The list is refreshed either way; the toast appears only when the
                            // controller reports the attachment as deleted.
                            if (eliminado)
                                Toast.MakeText(this, GetString(Resource.String.ajuntorEliminado), ToastLength.Short).Show();

                        });
                    });
                    // Disposes the builder; the dialog closes on its own after a button tap.
                    dialogBuilder.SetNegativeButton(GetString(Resource.String.btnCancelar), delegate
                    {
                        dialogBuilder.Dispose();
                    });
                    dialogBuilder.Create().Show();




                    break;

                // Shows an indeterminate dialog, gets a local path from DescargarArchivo, opens
                // that file, then posts Dismiss and Cancel for the stored dialog.
                case "descargar":
                    RunOnUiThread(() =>
                    {

                        // The two pelrefenfamilia package names get the professor dialog style;
                        // every other package gets the default.
                        loadingDialog = new ProgressDialog(this, (this.PackageName == "cl.fenbetor.pelrefenfamilia" || this.PackageName == "com.fenbetor.pelrefenfamilia.huawei") ? Resource.Style.AppCompatAlertDialogStyleProfessor : Resource.Style.AppCompatAlertDialogStyle);
                        loadingDialog.SetMessage(Resources.GetString(Resource.String.descargandoUrl));
                        loadingDialog.Indeterminate = true;
                        loadingDialog.Show();
                    });
                    var path = _actividadesEscolaresController.DescargarArchivo(adjunto);
                    MostrarArchivoDescargado(path);

                    RunOnUiThread(() =>
                    {
                        loadingDialog.Dismiss();
                        loadingDialog.Cancel();
                    });
                    break;


            }
        }

        /// <summary>
        /// Wraps the local file in a FileProvider content Uri whose authority is the app's package
        /// name plus a fixed suffix, and works out its MIME type from the extension: for example, a
        /// path ending in "tarea.pdf" gives "pdf" and then "application/pdf".
        /// </summary>
        private void MostrarArchivoDescargado(string path)
        {
            Java.IO.File file = new Java.IO.File(path);
            Android.Net.Uri path2 = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);

            string extension = MimeTypeMap.GetFileExtensionFromUrl(path);
            string mimeString = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(path2, mimeString);
            // GrantReadUriPermission lets the viewer app read the FileProvider Uri; the other
            // flags keep that viewer out of the history and start it in a new task.
            intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NoHistory | ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
            Intent chooser = Intent.CreateChooser(intent, "Open File");
            var activities = PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchAll);
            System.Console.WriteLine("activities.Count:: " + activities.Count);
            // The chooser starts only when at least one installed activity can view this type;
            // otherwise a toast is shown.
            if (activities.Count > 0)
            {
                StartActivity(chooser);
            }
            else
            {
                Toast.MakeText(this, Resource.String.ajusteTransporteArchivo, ToastLength.Short).Show();
                System.Console.WriteLine("itemClick::no se puede abrir el archivo ");
            }
        }


        /// <summary>
        /// The attach row opens the file picker. The send button posts work that hides the keyboard
        /// and picks a send path. After the switch, a detail reload is posted for every click,
        /// including the attach row.
        /// </summary>
        public async void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.linearLayout_adjuntarArchivo:

                    CapturarArchivo();

                    break;


                case Resource.Id.button_enviar:




                    RunOnUiThread(async () =>
                    {

                        var inputManager = (InputMethodManager)this.GetSystemService(Activity.InputMethodService);
                        inputManager.HideSoftInputFromWindow(v.WindowToken, HideSoftInputFlags.None);



                        // True when the controller currently lists no attachments of the student's
                        // own for this entregable.
                        bool noHayAdjuntos = (_actividadesEscolaresController.ObtenerAdjuntosPropiosActividadesEscolaresDetalle(_uuidEntregable).Count <= 0) ? true : false;

                        // A null iteration list is treated as an empty one.
                        var _iteraciones = _actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle();
                        if (_iteraciones == null)
                        {
                            _iteraciones = new List<IteracionesActividadEscolarDetalle>();
                        }

                        bool success = true;

                        // Example: zero iterations and zero attachments go to SubirTarea with null
                        // file fields; with one attachment, or with any iteration, SubirActividad
                        // runs instead.
                        if (_iteraciones.Count <= 0 && noHayAdjuntos)
                        {

                            //En primera instancia se hace el subir tarea con todo null
                            _actividadesEscolaresController.SubirTarea(null, null, null, _uuidAlumno, _uuidEntrega,
                                                                                         _uuidEntregable, _editText_comentario.Text.Trim());

                        }
                        else
                        {

                            // The last argument is "true" or "false" after ToLower; success stays
                            // true on the SubirTarea path, so that path always shows the toast and
                            // finishes.
                            success = await _actividadesEscolaresController.SubirActividad(_editText_comentario.Text.Trim(),
                                                                       _uuidAlumno, _uuidEntrega,
                                                                       _uuidEntregable, noHayAdjuntos.ToString().ToLower());
                        }



                        if (success)
                        {
                            Toast.MakeText(this, Resource.String.actividadesRevisionEnviada, ToastLength.Long).Show();

                            // Result.Ok with an empty Intent tells the calling screen that a
                            // revision was sent.
                            Intent returnIntent = new Intent();
                            SetResult(Result.Ok, returnIntent);
                            Finish();
                        }


                    });


                    break;
            }

            RunOnUiThread(async () =>
            {

                var result = _actividadesEscolaresController.ObtenerDetalleActividad(_uuidAlumno, _uuidEntregable);
                System.Console.WriteLine("recargaDatos:9");
                await result;


            });
        }

        /// <summary>
        /// Checking calls SetColores again to restore the package's send-button background and then
        /// enables the button; unchecking swaps in the faded drawable and disables it.
        /// </summary>
        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            if (isChecked)
            {
                SetColores();
                _button_enviar.Enabled = true;
            }
            else
            {
                _button_enviar.SetBackgroundDrawable(GetDrawable(Resource.Drawable.btn_enviar_desdibujado));
                _button_enviar.Enabled = false;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // A menu item with this fixed id closes the screen; every other item goes to the base
            // handling.
            if (item.ItemId == 16908332)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Requests any MIME type through ACTION_GET_CONTENT, and the result arrives in
        /// OnActivityResult; if no app can handle the request, the exception is caught and nothing
        /// happens.
        /// </summary>
        private void CapturarArchivo()
        {
            Intent i = new Intent();
            try
            {

                i.SetType("*/*");
                i.SetAction(Intent.ActionGetContent);


                StartActivityForResult(i, REQUEST_SELECT_FILE);


            }
            catch (ActivityNotFoundException)
            {
            }





        }

        /// <summary>
        /// On Lollipop and later, an Ok result shows a non-cancelable dialog, reads the whole file
        /// into memory, gets its size and name, and either rejects it or uploads it on a pool
        /// thread. For a scheme other than file or content, fileSize stays 0, the array stays empty
        /// and the upload still runs with those values.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            System.Console.WriteLine("OnActivityResult::1");
            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                System.Console.WriteLine("OnActivityResult::" + requestCode);
                System.Console.WriteLine("OnActivityResult::" + resultCode);
                if (requestCode == REQUEST_SELECT_FILE)
                {
                    System.Console.WriteLine("REQUEST_SELECT_FILE");
                }


                if (resultCode == Result.Ok)
                {

                    RunOnUiThread(() =>
                    {

                        // The two package names listed get the professor dialog style;
                        // SetCancelable(false) keeps the user from closing the dialog during the
                        // upload.
                        loadingDialog = new ProgressDialog(this, (this.PackageName == "cl.fenbetor.pelrefenfamilia" || this.PackageName == "com.fenbetor.pelrefenfamilia.huawei") ? Resource.Style.AppCompatAlertDialogStyleProfessor : Resource.Style.AppCompatAlertDialogStyle);
                        loadingDialog.SetMessage(Resources.GetString(Resource.String.descargandoUrl));
                        loadingDialog.Indeterminate = true;
                        loadingDialog.SetCancelable(false);
                        loadingDialog.Show();
                    });

                    Android.Net.Uri selectedImage = data.Data;
                    try
                    {
                        int fileSize = 0;
                        byte[] byteArray = new byte[0];
                        if (data.Data.Scheme.Equals("file"))
                        {
                            // For file URIs the bytes, size and name are read from the file's path.
                            Java.IO.File archivo = new Java.IO.File(selectedImage.Path);
                            System.IO.Stream fStream = ContentResolver.OpenInputStream(selectedImage);
                            MemoryStream fms = new MemoryStream();
                            fStream.CopyTo(fms);
                            byteArray = fms.ToArray();
                            fileSize = (int)archivo.Length();
                            _nombreArchivo = archivo.Name;
                            System.Console.WriteLine("OnActivityResult:file:fileSize " + fileSize);
                        }
                        else if (data.Data.Scheme.Equals("content"))
                        {
                            System.IO.Stream iStream = ContentResolver.OpenInputStream(selectedImage);
                            MemoryStream ms = new MemoryStream();
                            iStream.CopyTo(ms);
                            byteArray = ms.ToArray();

                            // For content URIs the name and size come from the first row of the
                            // OpenableColumns query; the size is read as a string and then
                            // converted.
                            var returnCursor = this.ContentResolver.Query(selectedImage, null, null, null, null);
                            int nameIndex = returnCursor.GetColumnIndex(IOpenableColumns.DisplayName);
                            int sizeIndex = returnCursor.GetColumnIndex(IOpenableColumns.Size);
                            returnCursor.MoveToFirst();
                            fileSize = Convert.ToInt32(returnCursor.GetString(sizeIndex));
                            _nombreArchivo = returnCursor.GetString(nameIndex);
                            System.Console.WriteLine("OnActivityResult:content:fileSize " + fileSize);
                            System.Console.WriteLine("OnActivityResult:content:name " + _nombreArchivo);

                        }
                        // 1048576 * 20 = 20,971,520 bytes; a 25,000,000-byte file is rejected,
                        // while one of exactly 20,971,520 bytes passes because the test is
                        // strictly greater.
                        if (fileSize > (1048576 * 20))
                        {
                            RunOnUiThread(() =>
                            {
                                loadingDialog.Dismiss();
                                loadingDialog.Cancel();
                            });
                            Toast.MakeText(this, "Archivo de peso mayor al soportado", ToastLength.Short).Show();
                        }
                        else
                        {
                            // Off the UI thread, the MIME type comes from the ContentResolver and
                            // a new Guid becomes the storage route; the bytes go to the
                            // "ActividadesEscolares" bucket, and then SubirTarea records the file
                            // with an empty comment.
                            ThreadPool.QueueUserWorkItem(o =>
                            {

                                string _tipoArchivo = GetMimeTypeOfUri(this, selectedImage);
                                string _rutaArchivo = System.Guid.NewGuid().ToString();

                                _actividadesEscolaresController.SubirArchivosBucket("ActividadesEscolares", byteArray, _nombreArchivo, _tipoArchivo, fileSize, _rutaArchivo);
                                _actividadesEscolaresController.SubirTarea(_nombreArchivo, _tipoArchivo, _rutaArchivo, _uuidAlumno, _uuidEntrega,
                                                                                             _uuidEntregable, "");

                                // Back on the UI thread, the detail is reloaded before
                                // _uuidEntrega and the adapter list are read, so both reflect the
                                // upload; the dialog is dismissed last.
                                RunOnUiThread(async () =>
                                {


                                    await _actividadesEscolaresController.ObtenerDetalleActividad(_uuidAlumno, _uuidEntregable);

                                    ActividadEscolarDetalle actividad = _actividadesEscolaresController.ObtenerActividadesEscolaresDetalle();
                                    _uuidEntrega = actividad.UuidEntrega;

                                    _adapter.SetAdjuntos(_actividadesEscolaresController.ObtenerAdjuntosPropiosActividadesEscolaresDetalle(_uuidEntregable));


                                    _adapter.NotifyDataSetChanged();


                                    loadingDialog.Dismiss();
                                    loadingDialog.Cancel();
                                });
                            });

                        }


                    }
                    catch (Java.IO.FileNotFoundException)
                    {
                        // If the picked file cannot be opened, the dialog is closed and nothing is
                        // uploaded.
                        RunOnUiThread(() =>
                        {
                            loadingDialog.Dismiss();
                            loadingDialog.Cancel();
                        });
                        return;
                    }


                }


            }
            else
            {
                // Before Lollipop, results are only logged.
                if (requestCode == FILECHOOSER_RESULTCODE)
                {
                    System.Console.WriteLine("FILECHOOSER_RESULTCODE");

                    System.Console.WriteLine("OnActivityResult::4");
                }
            }
        }

        public string GetMimeTypeOfUri(Context context, Android.Net.Uri uri)
        {
            // Returns the MIME type the ContentResolver reports for the Uri; this becomes the
            // upload's file type.
            return context.ContentResolver.GetType(uri);

        }

        /// <summary>
        /// Both pelrefenfamilia package names use the professor theme; every other package falls
        /// back to the default theme.
        /// </summary>
        private void SetTema()
        {
            switch (this.PackageName)
            {
                // This case and the default both select the same theme.
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.AppTheme_SinActionBar);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.AppTheme_SinActionBar_Professor);
                    break;
                default:
                    this.SetTheme(Resource.Style.AppTheme_SinActionBar);
                    break;
            }
        }

        /// <summary>
        /// Runs from OnCreate and each time the checkbox is checked. The two listed packages get a
        /// primaryDark toolbar, checkbox tint and the regular send drawable. All others get the
        /// pastel drawable, plus generated colors when showCustoColors returns true.
        /// </summary>
        private void SetColores()
        {

            switch (this.PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":

                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.primaryDark)));
                    _button_enviar.SetBackgroundResource(Resource.Drawable.btn_enviar);
                    AndroidX.Core.Widget.CompoundButtonCompat.SetButtonTintList(_checkbox_confirmar, Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.primaryDark))));
                    break;

                default:
                    _button_enviar.SetBackgroundResource(Resource.Drawable.btn_enviar_pastel);
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }


        }

        /// <summary>
        /// Parses the generated hex colors (ParseColor throws on an invalid string) and applies the
        /// principal color to the status bar and toolbar; the scroll view gets the backgroundLAF
        /// color.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            var principal = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            var selected = Android.Graphics.Color.ParseColor(colors.SelectedHexColor);
            var dark = Android.Graphics.Color.ParseColor(colors.DarkHexColor);

            var window = this.Window;
            // SetStatusBarColor only takes effect when the window draws the system bar
            // backgrounds.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(principal);

            mToolbar.SetBackgroundColor(principal);


            _linearLayout_actividadesEscolaresRevision.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.backgroundLAF)));
        }
    }
}
