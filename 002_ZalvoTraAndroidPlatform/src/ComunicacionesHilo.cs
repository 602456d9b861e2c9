/*
 * Shows the message thread of one communication and lets the user reply with optional attachments.
 * OnCreate reads the selected communication's keys from VariablesSesionController, asks the cloud
 * controller to fetch the thread and mark it read, then lists the stored entries through
 * ComunicacionesHiloAdapter. Files are picked through a system chooser, and OnActivityResult hands
 * the result to a thread-pool worker. That worker validates each file, base64-encodes it into
 * adjuntos and shows the list, where the user can tap an entry to remove it. Sending also runs on
 * a worker, posts the text with adjuntos and returns every dialog and view change to the UI thread
 * with RunOnUiThread.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.DocumentFile.Provider;
using AndroidX.RecyclerView.Widget;
using ZalvoTra.AL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Uri = Android.Net.Uri;



namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/sidebar_comunicaciones", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ComunicacionesHilo : AndroidX.AppCompat.App.AppCompatActivity
    {

        private ProgressDialog loadingDialog;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;
        private TextView hiloVacio;
        private ListView listView;
        private RelativeLayout adjuntosView;
        private EditText mensajeEnviar;
        private Button enviarBtn;
        private Button adjuntoBtn;
        /// <summary>
        /// Set true by each attach click and false once a picker result has been processed, so
        /// GetDataFromResult only acts on a result that follows a click.
        /// </summary>
        bool hasFiles = true;
        private RecyclerView recyclerViewAdjuntos;
        private ImageView loadingIndicator;
        private LinearLayout container;
        /// <summary>
        /// Communication id captured in OnCreate; OnResume writes it back to COMUNICACION_ID_NUEVA
        /// because opening a thread entry's attachments overwrites that key.
        /// </summary>
        private string idComunicacion = "";


        private List<ComunicacionCloudHilo> listaDeHilos;
        private VariablesSesionController vs;
        private CloudConfiguracionController cloudConfiguracionController;
        private ComunicacionCloudController comunicacionCloudController;
        private Usuario session;
        int idIntranet;

        /// <summary>
        /// Limit in thousands of bytes, used both for each file and for the running total; file
        /// lengths are divided by GET_MB before comparing, so 25000 here stands for 25,000,000
        /// bytes.
        /// </summary>
        private const long MAX_ATTACHMENT_SIZE = 25000L;//KB
        private const int ATTACHMENT_REQUEST_CODE = 100;
        /// <summary>
        /// Divisor that turns a byte length into the unit of MAX_ATTACHMENT_SIZE; for example
        /// 3,400,000 bytes becomes 3400.
        /// </summary>
        private const int GET_MB = 1000;
        /// <summary>
        /// Extra posts allowed after a failed send that carries attachments; countRetry counts them
        /// and is only ever incremented.
        /// </summary>
        private const int MAX_RETRY_ATTACH = 3;
        private bool cargandoDatos = false;


        /// <summary>
        /// File name mapped to size in MAX_ATTACHMENT_SIZE units for every queued attachment; its
        /// keys match the names in adjuntos because both gain a name together and lose it together.
        /// </summary>
        private Dictionary<String, long> attachmentMap;
        private int countRetry = 0;

        /// <summary>
        /// Attachments waiting to be sent, each holding a base64 data URI; null until the first
        /// picker result and passed as is to the reply post.
        /// </summary>
        private List<ComunicacionCloudAdjuntoEnviar> adjuntos;
        private ComunicacionNuevaAdjuntoListAdapter adjuntoListAdapter;


        /// <summary>
        /// Views are looked up before the visibility rules use them, and the session user is read
        /// before idIntranet feeds the service calls further down.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            this.Title = this.Resources.GetString(Resource.String.sidebar_comunicaciones);
            SetContentView(Resource.Layout.comunicaciones_hilo);
            Toolbar();
            this.hiloVacio = FindViewById<TextView>(Resource.Id.hiloComVacio);
            this.listView = FindViewById<ListView>(Resource.Id.listaMensajesHilo);
            this.adjuntosView = FindViewById<RelativeLayout>(Resource.Id.adjuntoParaEnviar);
            this.mensajeEnviar = FindViewById<EditText>(Resource.Id.mensajeParaEnviarHilo);
            this.enviarBtn = FindViewById<Button>(Resource.Id.enviarBtn);
            this.adjuntoBtn = FindViewById<Button>(Resource.Id.adjuntoBtn);
            this.recyclerViewAdjuntos = FindViewById<RecyclerView>(Resource.Id.recyclerViewComunicacionesNuevaAdjuntos);
            this.loadingIndicator = FindViewById<ImageView>(Resource.Id.loadingIndicator);
            this.container = FindViewById<LinearLayout>(Resource.Id.container);

            this.vs = new VariablesSesionController();
            this.cloudConfiguracionController = new CloudConfiguracionController();
            this.comunicacionCloudController = new ComunicacionCloudController();



            this.session = LoginController.Instance.getSession();
            this.attachmentMap = new Dictionary<string, long>();
            this.idIntranet = session.IdIntranetColegio;

            string asuntoVar = vs.GetString(vs.COMUNICACION_ASUNTO, "");

            // The attachment row is shown only when the stored flag is exactly "True" and the
            // cloud configuration allows replies; the default "0" never matches, so a missing key
            // hides the row.
            if (vs.GetString(vs.COMUNICACION_PUEDE_RESPONDER, "0").Equals("True") && cloudConfiguracionController.getobtenerConfigComCloud().permiteRespuestas)
            {
                this.adjuntosView.Visibility = ViewStates.Visible;
                this.mensajeEnviar.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible rather than Gone, so the row still takes its space in the layout.
                this.adjuntosView.Visibility = ViewStates.Invisible;
            }

            var puedeResponder = vs.GetString(vs.COMUNICACION_PUEDE_RESPONDER, "");
            Console.WriteLine("ComunicacionesHilo:: OnCreate:: puedeResponder: " + puedeResponder);

            try
            {
                // The buttons follow the same flag compared case-insensitively; an empty value
                // leaves them as the layout defines them, and any other value removes them.
                if (puedeResponder.Length > 0)
                {
                    if (puedeResponder.ToLower() == "true")
                    {
                        this.enviarBtn.Visibility = ViewStates.Visible;
                        this.adjuntoBtn.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        this.enviarBtn.Visibility = ViewStates.Gone;
                        this.adjuntoBtn.Visibility = ViewStates.Gone;
                    }

                }

                idComunicacion = vs.GetString(vs.COMUNICACION_ID_NUEVA, "");
            }
            catch (Exception ex)
            {
                Console.WriteLine("ComunicacionesHilo:: OnCreate::  error: " + ex.Message);
            }

            // The dialog is created here on the UI thread before the work item is queued, so each
            // branch of SendAnswer has it to dismiss.
            enviarBtn.Click += delegate
            {
                Console.WriteLine("ComunicacionesHilo:: OnCreate:: boton enviar");

                loadingDialog = ProgressDialog.Show(this, "", Resources.GetString(Resource.String.esperar), true);

                // The post runs on a thread-pool thread; asuntoVar was read once in OnCreate and
                // captured here.
                System.Threading.ThreadPool.QueueUserWorkItem(o => SendAnswer(asuntoVar));

            };


            adjuntoBtn.Click += delegate
            {
                // Re-arms GetDataFromResult, which ignores picker results once hasFiles is false.
                hasFiles = true;
                getAttachments(new string[] { "application/msword",
                                               "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                                               "application/vnd.ms-powerpoint",
                                               "application/vnd.openxmlformats-officedocument.presentationml.presentation",
                                               "application/vnd.ms-excel",
                                               "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                                               "text/plain",
                                               "application/pdf",
                                                "image/*",
                                               "video/mp4",
                                               "video/quicktime"});
            };


            string uuidComunicacion = vs.GetString(vs.COMUNICACION_ID_NUEVA, "");
            // Opened from ComunicacionesFragment: fetch the message's thread and mark it read before listing it.
            this.comunicacionCloudController.getHTMLComunicacionMobileServicio(vs.GetString(vs.COMUNICACION_URL_CONTENIDO, ""), vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, 0), idIntranet, vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, 0), uuidComunicacion, this.PackageName);
            if (vs.GetString(vs.COMUNICACION_LEIDA, "") != "True") this.comunicacionCloudController.postMarcarComoLeidaServicio(uuidComunicacion, idIntranet, vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, 0), vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, 0), this.PackageName);
            this.listaDeHilos = this.comunicacionCloudController.getHilosBD(uuidComunicacion, vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, 0), vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, 0));

            // An empty thread shows the hiloVacio placeholder instead of the list; attachment taps
            // on a row go to the OnAttachmentsItemClick overload taking a ComunicacionCloudHilo.
            if (listaDeHilos.Count > 0)
            {
                hiloVacio.Visibility = ViewStates.Gone;
                listView.Visibility = ViewStates.Visible;
                ComunicacionesHiloAdapter adapter = new ComunicacionesHiloAdapter(this, listaDeHilos, vs.GetString(vs.COMUNICACION_QUIEN_RESPONDE, ""));
                adapter.AttachmentItemClick += OnAttachmentsItemClick;
                listView.Adapter = adapter;
            }
            else
            {
                hiloVacio.Visibility = ViewStates.Visible;
                listView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Makes the layout's toolbar the action bar with a back arrow; that arrow arrives as
        /// Android.Resource.Id.Home in OnOptionsItemSelected, which finishes the activity.
        /// </summary>
        private void Toolbar()
        {
            this.mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(this.mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.arrow_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Writes the title into a text view inside the toolbar and clears the activity title, so
        /// the toolbar's own title text stays empty.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView titleFragment = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).FindViewById<TextView>(Resource.Id.titleFragmentPosition);
            titleFragment.Text = title;
            Title = string.Empty;
        }


        /// <summary>
        /// Runs on a thread-pool thread, so every view change goes through RunOnUiThread. The reply
        /// takes the communication id read fresh from COMUNICACION_ID_NUEVA, the
        /// COMUNICACION_QUIEN_RESPONDE value and adjuntos, which may be null or empty, and a return
        /// of 1 counts as success.
        /// </summary>
        private void SendAnswer(String asuntoVar)
        {
            if (this.mensajeEnviar.Text.Length > 0)
            {
                Console.WriteLine("ComunicacionesHilo:: OnCreate:: boton enviar:: Se envia mensaje");

                string idComunicacion = vs.GetString(vs.COMUNICACION_ID_NUEVA, "");

                if (this.comunicacionCloudController.postResponderComunicacionServicio(vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, 0), asuntoVar,
                    this.mensajeEnviar.Text, vs.GetString(vs.COMUNICACION_QUIEN_RESPONDE, ""), "persona",
                    idComunicacion, vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, 0), adjuntos, this.PackageName) == 1)
                {
                    // On success the text box is cleared, COMUNICACION_REFRESH is set to 1, and
                    // closing the alert leaves this screen through OnBackPressed.
                    this.RunOnUiThread(() =>
                    {
                        loadingDialog.Dismiss();
                        this.mensajeEnviar.Text = "";
                        var builderAlert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        builderAlert.SetTitle(this.Resources.GetString(Resource.String.informacion));
                        builderAlert.SetMessage(this.Resources.GetString(Resource.String.detalle_mensaje_enviado));
                        builderAlert.SetNeutralButton(this.Resources.GetString(Resource.String.aceptar), delegate
                        {
                            OnBackPressed();
                        });
                        builderAlert.Show();
                        vs.PutInt(vs.COMUNICACION_REFRESH, 1);
                    });
                }
                else
                {
                    // Only sends with attachments are retried, recursively on the same worker
                    // thread. With countRetry at 0, a post that keeps failing is tried four times
                    // in all before the failure alert; the counter is not reset, so later sends
                    // get only the retries left.
                    if (adjuntos != null && adjuntos.Count > 0 && countRetry < MAX_RETRY_ATTACH)
                    {
                        countRetry++;
                        SendAnswer(asuntoVar);
                    }
                    else
                    {
                        this.RunOnUiThread(() =>
                        {
                            loadingDialog.Dismiss(); AndroidX.AppCompat.App.AlertDialog.Builder builderAlert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            builderAlert.SetTitle(this.Resources.GetString(Resource.String.informacion));
                            builderAlert.SetMessage(this.Resources.GetString(Resource.String.detalle_mensaje_no_enviado));
                            builderAlert.SetNeutralButton(this.Resources.GetString(Resource.String.aceptar), delegate { });
                            builderAlert.Show();

                        });
                    }
                }
            }
            else
            {
                // An empty message is not posted, but the dialog opened by the click is still
                // dismissed here.
                this.RunOnUiThread(() =>
                {
                    Console.WriteLine("ComunicacionesHilo:: OnCreate:: boton enviar:: No se debería envia mensaje");
                    loadingDialog.Dismiss();
                    AndroidX.AppCompat.App.AlertDialog.Builder builderAlert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                    builderAlert.SetTitle(this.Resources.GetString(Resource.String.informacion));
                    builderAlert.SetMessage(this.Resources.GetString(Resource.String.detalle_mensaje_no_enviado_mje_vacio));
                    builderAlert.SetNeutralButton(this.Resources.GetString(Resource.String.aceptar), delegate { });
                    builderAlert.Show();

                });
            }
        }

        /// <summary>
        /// Stores the entry's uuid in COMUNICACION_ID_NUEVA before opening the attachment screen;
        /// OnResume puts this activity's own id back when the user returns.
        /// </summary>
        private void OnAttachmentsItemClick(object sender, ComunicacionCloudHilo c)
        {
            VariablesSesionController vs = new VariablesSesionController();
            vs.PutString(vs.COMUNICACION_ID_NUEVA, c.uuid_comunicacion);
            var attachmentIntent = new Intent(this, typeof(AdjuntoComunicacion));
            StartActivity(attachmentIntent);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        Finish();
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Restores the key overwritten by OnAttachmentsItemClick, so a later SendAnswer replies to
        /// this communication and not to whatever the attachment screen was opened with.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (vs != null)
            {
                vs.PutString(vs.COMUNICACION_ID_NUEVA, idComunicacion);
            }

        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// The result is processed on a thread-pool thread, so reading and base64-encoding the
        /// files stays off the UI thread.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            ThreadPool.QueueUserWorkItem(o => GetDataFromResult(requestCode, resultCode, data));
        }

        /// <summary>
        /// Handles a result only when it carries ATTACHMENT_REQUEST_CODE, Ok and data after an
        /// attach click; any other result shows a generic error toast. Several picked files arrive
        /// in ClipData and a single one in Data, and each goes through getAttachmentData before the
        /// list is redrawn.
        /// </summary>
        public void GetDataFromResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (!hasFiles)
                return;
            if (requestCode == ATTACHMENT_REQUEST_CODE && resultCode == Result.Ok && data != null)
            {
                this.RunOnUiThread(() =>
                    ShowProgress()
                );


                // The list is created on the first accepted result, and later picks add to it.
                if (adjuntos == null)
                {
                    adjuntos = new List<ComunicacionCloudAdjuntoEnviar>();
                }
                if (data.ClipData != null)
                {
                    for (int i = 0; i < data.ClipData.ItemCount; i++)
                    {
                        getAttachmentData(data.ClipData.GetItemAt(i).Uri);
                    }
                }
                else
                {
                    getAttachmentData(data.Data);
                }

                this.RunOnUiThread(() =>
                {
                    HideProgress();
                    showAttachments(adjuntos);
                });

                hasFiles = false;
            }
            else
            {
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.mensaje_error_archivo), ToastLength.Long).Show();
                });
            }
        }

        /// <summary>
        /// Checks run in this order, and each one shows a toast and returns on failure: allowed
        /// extension, single file size, duplicate name among queued files, then total size. The
        /// whole file is read into memory and encoded before the duplicate check runs.
        /// </summary>
        public void getAttachmentData(Uri data)
        {
            if (adjuntos != null)
            {

                // The DocumentFile supplies the display name and the stream supplies the length;
                // if either is null the file is skipped without a message.
                DocumentFile document = DocumentFile.FromSingleUri(this, data);
                Stream attachmentFile = ContentResolver.OpenInputStream(data);
                if (attachmentFile != null && document != null)
                {
                    if (!IsValidDocumen(Utils.GetExtensionFrom(document.Name)))
                    {
                        this.RunOnUiThread(() =>

                                {
                                    Toast.MakeText(this, this.Resources.GetString(Resource.String.mensajeExtensionNoValidas), ToastLength.Long).Show();
                                });
                        return;
                    }

                    // Integer division truncates: 25,000,999 bytes gives 25000 and passes, while
                    // 25,001,000 bytes gives 25001 and is rejected.
                    long fileSize = attachmentFile.Length / GET_MB;
                    if (fileSize > MAX_ATTACHMENT_SIZE)
                    {
                        this.RunOnUiThread(() =>

                                {
                                    Toast.MakeText(this, this.Resources.GetString(Resource.String.mensaje_archivo_excede_30_mb, document.Name), ToastLength.Long).Show();
                                });
                        return;
                    }

                    // Files are matched by display name only, so two different files with the same
                    // name count as a repeat.
                    List<ComunicacionCloudAdjuntoEnviar> repeatItems = adjuntos.FindAll(name => name.name == document.Name);
                    byte[] bytes = Utils.getBytesFromFile(attachmentFile);
                    if (bytes == null)
                        return;
                    string mimeType = Utils.GetMimeType(document.Name);
                    // If GetMimeType returns application/pdf, the value becomes
                    // "data:application/pdf;base64," followed by the encoded bytes.
                    string encodedBase64 = "data:" + mimeType + ";base64," + Convert.ToBase64String(bytes);

                    if (repeatItems.Count > 0)
                    {
                        this.RunOnUiThread(() =>
                        {
                            // One toast is shown for each queued entry with the same name.
                            foreach (var item in repeatItems)
                                Toast.MakeText(this, this.Resources.GetString(Resource.String.mensaje_archivo_repetido, document.Name), ToastLength.Long).Show();
                        });
                        return;
                    }

                    // The new size is added before summing so the total includes it. For example,
                    // with 20000 and 4000 already queued, a new 2000 brings the sum to 26000,
                    // which is over the limit, so the entry is taken back out and the file is
                    // dropped.
                    attachmentMap.Add(document.Name, fileSize);
                    long attachmentSizeMap = 0;
                    foreach (KeyValuePair<string, long> item in attachmentMap)
                    {
                        attachmentSizeMap += item.Value;
                    }
                    if (attachmentSizeMap > MAX_ATTACHMENT_SIZE)
                    {
                        attachmentMap.Remove(document.Name);
                        this.RunOnUiThread(() =>

                                {
                                    Toast.MakeText(this, this.Resources.GetString(Resource.String.mensaje_archivos_excede_30_mb, document.Name), ToastLength.Long).Show();
                                });
                        return;
                    }
                    adjuntos.Add(new ComunicacionCloudAdjuntoEnviar(document.Name, mimeType, encodedBase64));
                }
            }
            else
            {
                // GetDataFromResult creates the list before its calls, so this branch runs only on
                // a direct call made before any list exists.
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, this.Resources.GetString(Resource.String.mensaje_error_archivo), ToastLength.Long).Show();
                });
            }
        }

        public bool IsValidDocumen(string extension)
        {
            List<string> validExtensions = new List<string>(new string[] { "doc", "docx", "png", "jpeg", "jpg", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "txt", "pdf", "mp4", "mov" });
            return validExtensions.Contains(extension);
        }

        public void getAttachments(String[] types)
        {
            var attachmentIntent = new Intent(Intent.ActionGetContent);
            attachmentIntent.SetType("*/*");
            attachmentIntent.PutExtra(Intent.ExtraAllowMultiple, true);
            attachmentIntent.PutExtra(Intent.ExtraMimeTypes, types);
            attachmentIntent.AddCategory(Intent.CategoryOpenable);
            try
            {
                StartActivityForResult(Intent.CreateChooser(attachmentIntent,
                        this.Resources.GetString(Resource.String.seleccione_archivo)), ATTACHMENT_REQUEST_CODE);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.StackTrace);
                Toast.MakeText(this, this.Resources.GetString(Resource.String.mensaje_no_puede_buscar_archivos), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Builds a fresh adapter over the same adjuntos list each time; removal taps come back as
        /// an index to the int overload below.
        /// </summary>
        public void showAttachments(List<ComunicacionCloudAdjuntoEnviar> attachments)
        {
            adjuntoListAdapter = new ComunicacionNuevaAdjuntoListAdapter(attachments);
            adjuntoListAdapter.AttachmentItemClick += OnAttachmentsItemClick;
            recyclerViewAdjuntos.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
            recyclerViewAdjuntos.HasFixedSize = true;
            recyclerViewAdjuntos.SetAdapter(adjuntoListAdapter);
        }
        /// <summary>
        /// Removes the entry by index from both the size map and the list, so the running total in
        /// getAttachmentData stays in step; the adapter shares this list, so notifying it is enough
        /// to redraw.
        /// </summary>
        private void OnAttachmentsItemClick(object sender, int e)
        {
            attachmentMap.Remove(adjuntos[e].name);
            adjuntos.RemoveAt(e);
            adjuntoListAdapter.NotifyDataSetChanged();
        }

        private void HideProgress()
        {
            loadingIndicator.Visibility = ViewStates.Gone;
            container.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides the main container while files are processed; HideProgress reverses this after the
        /// last file.
        /// </summary>
        private void ShowProgress()
        {
            loadingIndicator.Visibility = ViewStates.Visible;
            container.Visibility = ViewStates.Gone;
        }
    }
}
