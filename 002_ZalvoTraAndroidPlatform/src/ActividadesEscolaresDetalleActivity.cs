/*
 * Shows the detail of one school activity (a deliverable whose id arrives in the launching intent)
 * for the selected student, and lets the user open its attachments, open corrected files and start
 * a submission for review. OnCreate sets the theme, binds the views and colours, then queues
 * cargaDatos on a thread-pool thread; cargaDatos fetches the detail through
 * ActividadesEscolaresController and then fills every section on the UI thread. Attachment clicks
 * from the two adapters come back through the two itemClick overloads, which download on
 * background threads and hand the local path to a viewer intent. For multi-entry corrections,
 * obtenerCorrecciones stamps each correction image onto its page of a copy of the PDF before
 * opening that copy. The deadline text, the countdown badge and the review button all read the
 * same FechaLimite/FechaAtrasos/HoraCliente fields of the loaded detail.
 */
using System;
using Android.App;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Widget;
using Android.Content;
using Android.Views;
using Android.Content.PM;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using Autofac.Core;
using AndroidX.Core.Content;
using Com.Airbnb.Lottie;
using Android.Graphics;
using System.Threading.Tasks;
using Android.Webkit;
using Android.Runtime;
using Android.Text.Method;
using Android.Text;
using Android.Views.Animations;
using Android.Net;
using iText.Kernel.Pdf.Canvas;
using System.Linq;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using In = iText.IO.Image;
using Element = iText.Layout.Element;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Portrait-only screen; it is its own click listener for both attachment adapters and for the
    /// history header, so all those events land on methods of this class.
    /// </summary>
    [Activity(Label = "ActividadesEscolaresDetalleActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActividadesEscolaresDetalleActivity : AppCompatActivity, ActividadesEscolaresAdjuntoAdapter.AdapterClickListener, ActividadesEscolaresHistorialAdjuntoAdapter.AdapterClickListener, View.IOnClickListener  {

        const string SECCION = "actividad_escolar";
        const string PANTALLA = "detalle_actividad_escolar";
        /// <summary>
        /// Request code for the review screen; OnActivityResult only reacts to results carrying
        /// this code.
        /// </summary>
        readonly int LAUNCH_REVISION_ACTIVITY = 1;

        /// <summary>
        /// Deliverable id from the launching intent; it is used for the detail request, for the
        /// seen mark, and is passed on to the review screen.
        /// </summary>
        string _uuidEntregable;
        /// <summary>
        /// Starts true to match the history adapter, which MostrarHistorial builds in expanded
        /// mode; OnClick flips both together.
        /// </summary>
        private bool _expandHistory = true;

        ActividadesEscolaresController _actividadesEscolaresController; 
        private Alumno _alumnoSeleccionado;
        ZalvoTra.AL.MenuController _menuDataLayer = null;
        List<Alumno> _alumnos;
        /// <summary>
        /// Set only by cargaDatos after a successful request; every display, countdown and review
        /// method reads it, so they may run only after the load has finished.
        /// </summary>
        ActividadEscolarDetalle _actividadesEscolaresDetalle;
        ActividadesEscolaresHistorialAdapter _adapterHistorial;
        /// <summary>
        /// Holds the dialog of the most recent attachment click, so the background download closes
        /// that dialog.
        /// </summary>
        private Android.App.ProgressDialog loadingDialog;

        private LinearLayout _linearLayoutLoadingIndicator;
        LottieAnimationView _loadingIndicator;

        private LinearLayout _linearLayout_actividadesEscolares;
        private TextView _textView_fechaEntrega;
        private TextView _textView_diasRestantes;
        private Button _button_prepararEnvioRevision;
        private ImageView _imageView_expandirHistorial;
        private TextView _textView_totalHistorial;

        private TextView _textView_profesor;
        private TextView _textView_asignatura;
        private TextView _textView_tipoActividad;
        private TextView _textView_lugarEntrega;
        private TextView _textView_disponibleDesde;
        private TextView _textView_tituloActividad;
        private TextView _textView_descripcion;
        private TextView _textView_tituloEnlaceAsociado;
        private LinearLayout _linearLayout_enlacesAsociados;
        private RecyclerView _recyclerView_historial;
        private RecyclerView _recyclerView_adjuntos;
        private LottieAnimationView loadingIndicator;
        private LinearLayout linearLayoutLoadingIndicator;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;


        /// <summary>
        /// The order matters: culture and theme first, then the layout, then view lookups, then
        /// colours, and the background load last, since that load writes into the views bound here.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState) {
            Utils.setContextCulture(this);
            // The theme is applied before base.OnCreate and SetContentView so the inflated layout
            // picks up the variant's styles.
            SetTema();

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.actividades_escolares_detalle_activity);

            _actividadesEscolaresController = new ActividadesEscolaresController(PackageName);

            _menuDataLayer = new ZalvoTra.AL.MenuController();

            // GetStringExtra gives null when the extra is missing; the value is sent to the server
            // unchanged.
            _uuidEntregable = Intent.GetStringExtra("UUID_ENTREGABLE");

            SetTitleFragment(this.Resources.GetString(Resource.String.actividades_escolares_title));

            // loading progress
            _loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.indicadorCarga);
            _linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.relativeLayout_indicadorCarga);

            _linearLayout_actividadesEscolares = FindViewById<LinearLayout>(Resource.Id.linearLayout_actividadesEscolares);
            _textView_fechaEntrega = FindViewById<TextView>(Resource.Id.textView_fechaEntrega);
            _textView_diasRestantes = FindViewById<TextView>(Resource.Id.textView_diasRestantes);
            _button_prepararEnvioRevision = FindViewById<Button>(Resource.Id.button_prepararEnvioRevision);
            _imageView_expandirHistorial = FindViewById<ImageView> (Resource.Id.imageView_expandirHistorial);
            FrameLayout _frameLayoutHistorialHeader = FindViewById<FrameLayout>(Resource.Id.frameLayout_historialHeader);
            // Taps on the history header go to OnClick, which toggles the history between expanded
            // and collapsed.
            _frameLayoutHistorialHeader.SetOnClickListener(this);
            _textView_totalHistorial = FindViewById<TextView>(Resource.Id.textView_totalHistorial);

            _textView_profesor = FindViewById<TextView>(Resource.Id.textView_profesor);
            _textView_asignatura = FindViewById<TextView>(Resource.Id.textView_asignatura);
            _textView_tipoActividad = FindViewById<TextView>(Resource.Id.textView_tipoActividad);
            _textView_lugarEntrega = FindViewById<TextView>(Resource.Id.textView_lugarEntrega);
            _textView_disponibleDesde = FindViewById<TextView>(Resource.Id.textView_disponibleDesde);
            _textView_tituloActividad = FindViewById<TextView>(Resource.Id.textView_tituloActividad);
            _textView_descripcion = FindViewById<TextView>(Resource.Id.textView_descripcion);
            _textView_tituloEnlaceAsociado = FindViewById<TextView>(Resource.Id.textView_tituloEnlaceAsociado);
            _linearLayout_enlacesAsociados = FindViewById<LinearLayout>(Resource.Id.linearLayout_enlacesAsociados);
            _recyclerView_historial = FindViewById<RecyclerView>(Resource.Id.recyclerView_historial);
            _recyclerView_adjuntos = FindViewById<RecyclerView>(Resource.Id.recyclerView_adjuntos);

            // Toolbar must run before SetColores, because SetColores paints mToolbar and expects
            // the button and the loading views to be bound already.
            Toolbar();
            SetColores();

            _alumnos = _menuDataLayer.getAlumnos();
            ActEscolarController actEscolarController = new ActEscolarController();
            // The selected student is chosen by the controller from the full student list;
            // cargaDatos later reads its cloud id.
            _alumnoSeleccionado = _actividadesEscolaresController.GetAlumnoSeleccionado(_alumnos);
            System.Console.WriteLine("_alumnoSeleccionado id: " + _alumnoSeleccionado.Id + " Nombres: " + _alumnoSeleccionado.Nombres);
            // The network load runs on a pool thread so OnCreate returns at once; cargaDatos moves
            // each of its UI changes back to the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(o => cargaDatos());

        }

        /// <summary>
        /// Writes the title into the custom TextView inside the toolbar layout, not into the action
        /// bar.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            TextView mTitle = (TextView)mToolbar.FindViewById(Resource.Id.pageTitle);
            mTitle.Text = title;
            // The activity Title is cleared so the support action bar does not draw a second,
            // default title next to the custom one.
            Title = string.Empty;
        }
        /// <summary>
        /// Makes the layout toolbar the support action bar with a back arrow; OnOptionsItemSelected
        /// handles that arrow.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes this screen and returns to whichever activity launched it.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Picks the date shown as the deadline: FechaAtrasos wins whenever it is non-empty,
        /// otherwise FechaLimite, otherwise null. For example, limit "2024-05-10" with an empty
        /// late date shows the limit.
        /// </summary>
        private void MostrarFechaEntrega()
        {
            string fecha = string.IsNullOrEmpty(_actividadesEscolaresDetalle.FechaLimite) ? null : _actividadesEscolaresDetalle.FechaLimite;
            // The late date replaces the limit even when the limit itself is empty;
            // ValidarFechaEntrega later parses whatever text ends up in the view.
            fecha = string.IsNullOrEmpty(_actividadesEscolaresDetalle.FechaAtrasos) ? fecha : _actividadesEscolaresDetalle.FechaAtrasos;

            _textView_fechaEntrega.Text = fecha;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It shows the loader, awaits the detail request, marks a
        /// first view on the server, and then builds the whole screen in one UI-thread block.
        /// </summary>
        public async void cargaDatos()
        {
            Console.WriteLine("cargaDatos::" + "Inicia...");
            RunOnUiThread(() => {
                ShowLoading(true);
            });

            Task<Newtonsoft.Json.Linq.JObject> taskRespuesta = _actividadesEscolaresController.ObtenerDetalleActividad(_alumnoSeleccionado.IDCloudUUIDAlumno, _uuidEntregable);
            Console.WriteLine("recargaDatos:9");
            Newtonsoft.Json.Linq.JObject respuesta = await taskRespuesta;
            // The response must hold a boolean "success"; on false the server's "msg" is shown as
            // a toast and the screen closes, so nothing below runs.
            if (!(bool)respuesta["success"])
            {
                RunOnUiThread(() => {
                    ShowLoading(false);
                    Toast.MakeText(this, (string)respuesta["msg"], ToastLength.Long).Show();
                    this.Finish();
                });
                return;
            }

            // The detail object is taken from the controller only once the request above has
            // succeeded.
            _actividadesEscolaresDetalle = _actividadesEscolaresController.ObtenerActividadesEscolaresDetalle();

            if (_actividadesEscolaresDetalle.EnaStatus == null)
            {
                // la actividad ha sido vista por primera vez
                await _actividadesEscolaresController.MarcarActividadComoVisto(_alumnoSeleccionado.IDCloudUUIDAlumno, _uuidEntregable);
                // marcar como visto en server
            }

            // All view work happens inside this block, in the order below, because the pool thread
            // may not touch views.
            RunOnUiThread(async () =>
            {
                MostrarActividadesDetalle();

                // The attachment list stays unset when the detail has no attachments.
                if (_actividadesEscolaresController.ObtenerAdjuntoActividadesEscolaresDetalle().Count > 0)
                    MostrarAdjuntos();

                // With no history entries the expander and counter are hidden, and the history
                // adapter is never created.
                if (_actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle().Count > 0)
                    MostrarHistorial();
                else
                {
                    _imageView_expandirHistorial.Visibility = ViewStates.Gone;
                    _textView_totalHistorial.Visibility = ViewStates.Gone;
                }

                // MostrarFechaEntrega must run before ValidarFechaEntrega, which reads back and
                // reformats the text written here; the loader is hidden only after every section
                // is filled.
                MostrarFechaEntrega();
                PrepararEnviarRevision();
                ContadorLimiteActividad(_actividadesEscolaresDetalle);
                ValidarFechaEntrega();
                ShowLoading(false);
            });
        }

        /// <summary>
        /// Copies the detail fields into their views, then turns the Links string into one tappable
        /// TextView per link.
        /// </summary>
        private void MostrarActividadesDetalle()
        {
            _textView_profesor.Text = _actividadesEscolaresDetalle.NombreProfesor;
            _textView_asignatura.Text = _actividadesEscolaresDetalle.NombreAsignatura;
            _textView_tipoActividad.Text = _actividadesEscolaresDetalle.TipoTareaNombre;
            _textView_lugarEntrega.Text = _actividadesEscolaresDetalle.LugarEntregaNombre;
            _textView_disponibleDesde.Text = "El " + _actividadesEscolaresDetalle.DisponibleDesdeFecha + " - " + _actividadesEscolaresDetalle.DisponibleDesdeHora;
            _textView_tituloActividad.Text = _actividadesEscolaresDetalle.Titulo;
            _textView_descripcion.Text = _actividadesEscolaresDetalle.Descripcion;

            //Links
            var linksAsociados = _actividadesEscolaresDetalle.Links;

            // Links are handled as a bracketed list; a two-character value such as "[]" holds no
            // entries, so the section title is hidden.
            if (string.IsNullOrEmpty(linksAsociados) || linksAsociados.Length == 2)
            {
                _textView_tituloEnlaceAsociado.Visibility = ViewStates.Gone;
                return;
            }

            //recorrer lista de strings y agregar cada enlace
            string link = _actividadesEscolaresDetalle.Links.Substring(2, _actividadesEscolaresDetalle.Links.Length - 3).Trim();
            Console.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(link));

            // Strips the outer brackets and splits on commas; for ["a.com", "b.org"] this yields
            // the items "a.com" and "b.org", each still in quotes.
            string mLinks = _actividadesEscolaresDetalle.Links.Substring(1, _actividadesEscolaresDetalle.Links.Length - 2).Trim();
            string[] links = mLinks.Split(",");

            foreach (var it in links)
            {
                TextView tv = new TextView(this);
                tv.Text = string.Empty;
                // Drops the first and last character of each trimmed item, taking "a.com" with its
                // quotes down to a.com.
                tv.Text = it.Trim().Substring(1, it.Trim().Length - 2).Trim();
                tv.PaintFlags = PaintFlags.UnderlineText;
                tv.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.menu_title_color)));
                tv.MovementMethod = LinkMovementMethod.Instance;
                tv.Click += delegate (object vv, EventArgs e) {
                    
                    if (tv.Text.Contains("http://") || tv.Text.Contains("https://"))
                        StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(tv.Text)));
                    else
                        StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://" + tv.Text)));
                    
                };
                _linearLayout_enlacesAsociados.AddView(tv);
            }
        }

        /// <summary>
        /// Called by the attachment adapter. The progress dialog is shown on the UI thread while
        /// the file downloads on a pool thread; the dialog closes once DescargarArchivo returns the
        /// local path.
        /// </summary>
        public async void itemClick(AdjuntosActividadEscolarDetalle adjunto)
        {
            RunOnUiThread(() => {
                loadingDialog = new ProgressDialog(this, PackageName == "cl.fenbetor.pelrefenfamilia" ? Resource.Style.PelrefenLoaderStyle : Resource.Style.FenbetorLoaderStyle);
                loadingDialog.SetMessage(Resources.GetString(Resource.String.indicador_carga_descarga));
                loadingDialog.Indeterminate = true;
                loadingDialog.Show();
            });

            // DescargarArchivo blocks, so it runs off the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(o => {
                string path = _actividadesEscolaresController.DescargarArchivo(adjunto);
                  RunOnUiThread(() =>
                  {
                      loadingDialog.Dismiss();
                      loadingDialog.Cancel();
                  });
                  // The viewer is opened from the pool thread; MostrarArchivoDescargado itself
                  // only moves its toast onto the UI thread.
                  MostrarArchivoDescargado(path);
            });
        }

        /// <summary>
        /// Called by the history attachment adapter with an action string: "descargar" downloads
        /// and opens the file, and "correccion" builds and opens the corrected version.
        /// </summary>
        public async void itemClick(AdjuntosIteracionesActividadEscolarDetalle adjunto, string accion)
        {

                Console.WriteLine("ActividadesEscolaresDetalleActivity::itemClick " + accion);
                // The loader style is chosen from the package name, so each app variant gets its
                // own dialog look.
                ProgressDialog progressDialog = new ProgressDialog(this, PackageName == "cl.fenbetor.pelrefenfamilia" || PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Style.PelrefenLoaderStyle : Resource.Style.FenbetorLoaderStyle);

                RunOnUiThread(() => {
                    progressDialog.SetMessage(Resources.GetString(Resource.String.indicador_carga_descarga));
                    progressDialog.Indeterminate = true;
                    progressDialog.Show();
                });

                // Both action branches work on a pool thread and close the dialog from the UI
                // thread when they finish.
                if (accion == "descargar")
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(o => {
                        string path = _actividadesEscolaresController.DescargarArchivo(adjunto);
                        RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                            progressDialog.Cancel();
                        });
                        showFile(path);
                    });

                }

                // Corrections are fetched by type for this attachment and then handed to
                // obtenerCorrecciones, which decides whether to merge them into a PDF.
                if (accion == "correccion")
                {
                    Console.WriteLine("correccion 1");
                    System.Threading.ThreadPool.QueueUserWorkItem(o => {
                        List<CorreccionActividadEscolar> listaCorreccion = _actividadesEscolaresController.obtenerCorreccionesXTipoCorreccion(adjunto);
                        obtenerCorrecciones(adjunto, listaCorreccion);
                        RunOnUiThread(() =>
                        {
                            progressDialog.Dismiss();
                            progressDialog.Cancel();
                        });
                    });
                }
        }
        /// <summary>
        /// Turns a list of corrections into one file to open. With none, or a first entry without a
        /// path, nothing happens; a single entry opens directly as PDF; two or more are stamped
        /// page by page onto a copy of the first entry's file.
        /// </summary>
        void obtenerCorrecciones(AdjuntosIteracionesActividadEscolarDetalle adjunto, List<CorreccionActividadEscolar> listaCorreccion)
        {
            Console.WriteLine("obtenerCorrecciones::count: " +listaCorreccion.Count);
            if (listaCorreccion.Count == 0 || string.IsNullOrEmpty(listaCorreccion[0].filePath))
            {
                return;
            }

            // A single correction is opened as it is, with the MIME type forced to PDF whatever
            // its extension.
            if(listaCorreccion.Count == 1)
            {
                showFile(listaCorreccion[0].filePath, true);
                return;
            }

            string path = listaCorreccion[0].filePath;
            Console.WriteLine("correccion path: " + path);
            Console.WriteLine("correccion adjunto.Nombre: " + adjunto.Nombre);
            // The output sits next to the source with "correccion_" before the attachment name;
            // for name tarea.pdf, .../tarea.pdf becomes .../correccion_tarea.pdf. Every occurrence
            // of the name in the path is replaced.
            iText.Kernel.Pdf.PdfDocument pdfDoc = new iText.Kernel.Pdf.PdfDocument(new PdfReader(path), new PdfWriter(path.Replace(adjunto.Nombre, "correccion_" + adjunto.Nombre)));

            iText.Layout.Document document = new iText.Layout.Document(pdfDoc);

            // The loop visits every entry, the first included; entries with a negative page number
            // are skipped.
            foreach (CorreccionActividadEscolar correccion in listaCorreccion)
            {
                Console.WriteLine("correccion pagina: "+correccion.pagina);
                if (correccion.pagina >= 0)
                {

                    // The stored page number counts from zero while iText pages count from one, so
                    // page 0 maps to GetPage(1).
                    PdfPage page = pdfDoc.GetPage(correccion.pagina + 1);
                    PageSize pageSize = page.GetPageSize();

                    PdfCanvas canvas = new PdfCanvas(page);

                    Console.WriteLine("correccion pdfDoc.GetNumberOfPages()" + pdfDoc.GetNumberOfPages());
                    Console.WriteLine("correccion correccion.filePath" + correccion.filePath);
                    Element.Image newImg = new Element.Image(In.ImageDataFactory.Create(correccion.filePath, false));
                    // Width and height are cut to whole points before use; for an A4 page of
                    // 595.28 × 841.89 this gives 595 × 841.
                    float documentWidth = (int)page.GetPageSize().GetWidth();
                    float documentHeight = (int)page.GetPageSize().GetHeight();

                    
                    Console.WriteLine("correccion document.GetLeftMargin() " + document.GetLeftMargin());
                    Console.WriteLine("correccion document.GetRightMargin() " + document.GetRightMargin());
                    Console.WriteLine("correccion document.GetTopMargin() " + document.GetTopMargin());
                    Console.WriteLine("correccion document.GetBottomMargin() " + document.GetBottomMargin());

                    Console.WriteLine("correccion documentWidth " + documentWidth);
                    Console.WriteLine("correccion documentHeight " + documentHeight);

                    // ScaleToFit keeps the image's aspect ratio inside the page size; the negative
                    // margins cancel the document margins so the image can reach the page edges.
                    newImg.ScaleToFit((int)documentWidth, (int)documentHeight);
                    newImg.SetMarginLeft(-((int)document.GetLeftMargin()));
                    newImg.SetMarginRight(-((int)document.GetRightMargin()));
                    newImg.SetMarginTop(-((int)document.GetTopMargin()));
                    newImg.SetMarginBottom(-((int)document.GetBottomMargin()));

                    // A failure on one page is logged and that page is left unchanged, so the
                    // remaining corrections are still drawn.
                    try
                    {
                        iText.Layout.Canvas _canvas = new iText.Layout.Canvas(canvas, document.GetPageEffectiveArea(pageSize));
                        _canvas.Add(newImg);
                        _canvas.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("correccion exceptiom " + ex.Message);
                    }
                }
            }
            // Closing the PdfDocument writes the output file, which must exist before showFile
            // builds its URI.
            pdfDoc.Close();
            document.Close();
            showFile(path.Replace(adjunto.Nombre, "correccion_" + adjunto.Nombre));
        }
        /// <summary>
        /// Opens a local file with a view intent via the app's FileProvider. An empty or null path
        /// only logs, and when no application can open the file a toast is shown instead.
        /// </summary>
        void showFile(string path, bool forcePDF=false)
        {
            Console.WriteLine("showFile::Path:" + path);
            if (string.IsNullOrEmpty(path))
            {
                Console.WriteLine("showFile::Path not valid:" + path);
                return;
            }
            Java.IO.File file = new Java.IO.File(path);

            Intent intent = new Intent(Intent.ActionView);
            // The FileProvider authority is the running package name plus a fixed suffix, so it
            // differs per app variant.
            Android.Net.Uri uri = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);

            string mimeType;

            // The type is forced to PDF for corrections; otherwise it comes from the path's
            // extension, and MimeTypeMap returns null for an unknown extension.
            if (forcePDF)
                mimeType = "application/pdf";
            else
            {
                var extension = MimeTypeMap.GetFileExtensionFromUrl(path);
                mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            }

            intent.SetDataAndType(uri, mimeType);
            intent.SetFlags(ActivityFlags.NoHistory);
            intent.SetFlags(ActivityFlags.GrantReadUriPermission);

            var intentChooser = Intent.CreateChooser(intent, "Open File");

            // StartActivity is moved to the UI thread because showFile is called from pool
            // threads; a missing handler ends in the catch and its toast.
            RunOnUiThread(() => {
                try
                {
                    StartActivity(intent);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error al lanzar la aplicacion:" + e);
                    Toast.MakeText(this, Resource.String.actividades_escolares_archivo_sin_aplicacion, ToastLength.Long).Show();
                }
            });
        }

        /// <summary>
        /// Enables the review button only when the activity is active, within its deadline and not
        /// in one of the statuses "no_revisada", "aceptada" or "en_revision". It also wires the
        /// button to the review screen.
        /// </summary>
        private void PrepararEnviarRevision()
        {
            bool disabled = _actividadesEscolaresDetalle.EnaStatus == "no_revisada" || _actividadesEscolaresDetalle.EnaStatus == "aceptada" || _actividadesEscolaresDetalle.EnaStatus == "en_revision" || FueraDePlazo() || !_actividadesEscolaresDetalle.Activo ? true : false;
            _button_prepararEnvioRevision.Enabled = !disabled;

            // An enabled button gets the variant colours from SetColores, which replaces the blue
            // background set here; a disabled one stays orange.
            _button_prepararEnvioRevision.SetBackgroundDrawable(!disabled ? GetDrawable(Resource.Drawable.button_rounded_blue) : GetDrawable(Resource.Drawable.button_rounded_orange));

            if (!disabled)
            {
                SetColores();
            }
            else
            {
                _button_prepararEnvioRevision.SetBackgroundDrawable(GetDrawable(Resource.Drawable.button_rounded_orange));
            }

            // The handler is attached on each call; cargaDatos calls this method once per load.
            _button_prepararEnvioRevision.Click += delegate (object o, EventArgs e)
            {
                // The review screen receives the student, deliverable and delivery ids, and is
                // started for a result so OnActivityResult can close this screen after a
                // submission.
                var _intent = new Intent(this, typeof(ActividadesEscolaresEnviarRevisionActivity));
                _intent.PutExtra("UUID_ALUMNO", _alumnoSeleccionado.IDCloudUUIDAlumno);
                _intent.PutExtra("UUID_ENTREGABLE", _uuidEntregable);
                _intent.PutExtra("UUID_ENTREGA", _actividadesEscolaresDetalle.UuidEntrega);
                StartActivityForResult(_intent, LAUNCH_REVISION_ACTIVITY);
            };
        }

        /// <summary>
        /// True when the effective deadline (FechaAtrasos if set, else FechaLimite) is not after
        /// HoraCliente. With no FechaLimite there is no deadline and the result is false, even when
        /// FechaAtrasos is set.
        /// </summary>
        public bool FueraDePlazo()
        {
            if (!string.IsNullOrEmpty(_actividadesEscolaresDetalle.FechaLimite))
            {
                DateTime fechaEntrega = Convert.ToDateTime(_actividadesEscolaresDetalle.FechaLimite);

                if (!string.IsNullOrEmpty(_actividadesEscolaresDetalle.FechaAtrasos))
                {
                    fechaEntrega = Convert.ToDateTime(_actividadesEscolaresDetalle.FechaAtrasos);
                }

                DateTime fechaTablet = Convert.ToDateTime(_actividadesEscolaresDetalle.HoraCliente);

                // TimeSpan components share the sign of the span, so all four are zero or below
                // only when the deadline is at or before the client time, milliseconds aside. For
                // a deadline of 10:00:00 against 09:59:30, Seconds is 30 and the result is false.
                var horasRestantes = (fechaEntrega - fechaTablet).Hours;
                var segundosRestantes = (fechaEntrega - fechaTablet).Seconds;
                var minutosRestantes = (fechaEntrega - fechaTablet).Minutes;
                var diasRestantes = (fechaEntrega - fechaTablet).Days;

                if (diasRestantes <= 0 && horasRestantes <= 0 && minutosRestantes <= 0 && segundosRestantes <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the raw deadline text with a short formatted date, or with the no-deadline text
        /// when MostrarFechaEntrega left it empty; the non-empty text must parse with
        /// Convert.ToDateTime.
        /// </summary>
        public void ValidarFechaEntrega()
        {
            if (string.IsNullOrEmpty(_textView_fechaEntrega.Text))
                _textView_fechaEntrega.Text = GetString(Resource.String.actividades_escolares_no_hay_fecha_limite);
            else
            {
                DateTime fechaEntrega = Convert.ToDateTime(_textView_fechaEntrega.Text);
                _textView_fechaEntrega.Text = Utils.tinyDate2(this, fechaEntrega);
            }
        }

        /// <summary>
        /// Fills the countdown badge from the span between the effective deadline and HoraCliente.
        /// Days picks the colour band, and within the last day the text drops to hours, minutes and
        /// then seconds.
        /// </summary>
        public void ContadorLimiteActividad(ActividadEscolarDetalle actividad)
        {
            string dias = GetString(Resource.String.actividades_escolares_dias);
            string diasPoco = GetString(Resource.String.actividades_escolares_dias_poco);
            string diasMuchos = GetString(Resource.String.actividades_escolares_restan);
            string diasY = GetString(Resource.String.actividades_escolares_y);
            string horas = GetString(Resource.String.actividades_escolares_horas);
            string horasY = GetString(Resource.String.actividades_escolares_hora);
            string minutos = GetString(Resource.String.actividades_escolares_minutos);
            string minutosY = GetString(Resource.String.actividades_escolares_minuto);
            string segundoPoco = GetString(Resource.String.actividades_escolares_segundo_poco);
            string sinFecha = GetString(Resource.String.actividades_escolares_no_hay_fecha_limite);
            string fueraPlazo = GetString(Resource.String.actividades_escolares_fuera_plazo);

            if (!string.IsNullOrEmpty(actividad.FechaLimite))
            {
                DateTime fechaEntrega = Convert.ToDateTime(actividad.FechaLimite);

                if (!string.IsNullOrEmpty(actividad.FechaAtrasos))
                {
                    fechaEntrega = Convert.ToDateTime(actividad.FechaAtrasos);
                }

                DateTime fechaTablet = Convert.ToDateTime(actividad.HoraCliente);

                // Days is whole days and Hours, Minutes and Seconds are the remainders below it; 1
                // day 5 h 20 min gives 1, 5, 20 and 0.
                var horasRestantes = (fechaEntrega - fechaTablet).Hours;
                var segundosRestantes = (fechaEntrega - fechaTablet).Seconds;
                var minutosRestantes = (fechaEntrega - fechaTablet).Minutes;
                var diasRestantes = (fechaEntrega - fechaTablet).Days;

                // Bands by whole days: 7 or more, 6, 2 to 5, and 1 or less; all share the
                // "remaining N days" text.
                if (diasRestantes >= 7)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas7));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, diasRestantes, dias);
                }
                else if (diasRestantes > 5 && diasRestantes < 7)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas5));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, diasRestantes, dias);
                }
                else if (diasRestantes >= 2 && diasRestantes <= 5)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas3));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, diasRestantes, dias);
                }
                else if (diasRestantes == 1 && horasRestantes > 1)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1}d {2} {3}", diasMuchos, diasRestantes, diasY, horasRestantes + horas);
                }
                else if (diasRestantes == 1 && horasRestantes > 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1}d {2} {3}", diasMuchos, diasRestantes, diasY, horasRestantes + horas);
                }
                else if (diasRestantes == 1 && horasRestantes == 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, diasRestantes, diasPoco);
                }
                else if (diasRestantes == 0 && horasRestantes > 1 && minutosRestantes > 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1}h {2} {3}min", diasMuchos, horasRestantes, diasY, minutosRestantes);
                }
                else if (diasRestantes == 0 && horasRestantes > 1 && minutosRestantes == 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, horasRestantes, horas); 
                }
                else if (diasRestantes == 0 && horasRestantes == 1 && minutosRestantes > 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1}h {2} {3}min", diasMuchos, horasRestantes, diasY, minutosRestantes);
                }
                else if (diasRestantes == 0 && horasRestantes == 1 && minutosRestantes == 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, horasRestantes, horasY);
                }
                else if (diasRestantes == 0 && horasRestantes == 0 && minutosRestantes > 1)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, minutosRestantes, minutos); 
                }
                else if (diasRestantes == 0 && horasRestantes == 0 && minutosRestantes > 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = String.Format("{0} {1} {2}", diasMuchos, minutosRestantes, minutosY);
                }
                else if (diasRestantes == 0 && horasRestantes == 0 && minutosRestantes == 0 && segundosRestantes > 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = (segundoPoco ?? "");
                }
                else if (diasRestantes <= 0 && horasRestantes <= 0 && minutosRestantes <= 0 && segundosRestantes <= 0)
                {
                    _textView_diasRestantes.SetBackgroundDrawable(GetDrawable(Resource.Drawable.fechalimite_mas1));
                    _textView_diasRestantes.Text = (fueraPlazo ?? "");
                }


            }
            else
            {
                // Without FechaLimite the badge shows the no-deadline text and keeps its layout
                // background.
                _textView_diasRestantes.Text = sinFecha;
            }
            // White text is applied in every case, over whichever band background was chosen.
            _textView_diasRestantes.SetTextColor(Color.ParseColor("#FFFFFF"));
        }

        /// <summary>
        /// Opens a downloaded file through a chooser, but only after PackageManager confirms at
        /// least one activity accepts the intent; otherwise a short toast is shown on the UI
        /// thread.
        /// </summary>
        private void MostrarArchivoDescargado(string path)
        {
            Java.IO.File file = new Java.IO.File(path);
            Android.Net.Uri uri = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);
            string extension = MimeTypeMap.GetFileExtensionFromUrl(path);
            string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(uri, mimeType);
            // NewTask lets the chooser start from the pool thread's call, and
            // GrantReadUriPermission lets the chosen app read the FileProvider URI.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset | ActivityFlags.NoHistory | ActivityFlags.GrantReadUriPermission);

            Intent intentChooser = Intent.CreateChooser(intent, "Open File");
            // MatchAll counts every activity that can handle this URI and MIME type, disabled ones
            // included.
            IList<ResolveInfo> activities = PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchAll);
            Console.WriteLine("activities.Count:: " + activities.Count);
            Console.WriteLine("activities.extension:: " + extension);
            Console.WriteLine("activities.mimeType:: " + mimeType);
            if (activities.Count > 0)
            {
                StartActivity(intentChooser);
            }
            else
            {
                try
                {
                    RunOnUiThread(() => {
                        Toast.MakeText(this, Resource.String.actividades_escolares_archivo_sin_aplicacion, ToastLength.Short).Show();
                    });

                }
                catch (Exception ex)
                {
                    Console.WriteLine("itemClick::no se puede abrir el archivo " + ex.Message);
                    Console.WriteLine("itemClick::no se puede abrir el archivo ");

                }
            }
        }

        /// <summary>
        /// Builds the history list in expanded mode and shows its entry count. The expander and
        /// counter are visible only for more than one entry, since one entry has nothing to
        /// collapse.
        /// </summary>
        private void MostrarHistorial()
        {
            var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            _recyclerView_historial.SetLayoutManager(layoutManager);

            // The third argument starts the adapter expanded, matching the initial _expandHistory
            // value.
            _adapterHistorial = new ActividadesEscolaresHistorialAdapter(this, _actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle(), true);
            _textView_totalHistorial.Text = _actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle().Count.ToString();
            _recyclerView_historial.SetAdapter(_adapterHistorial);

            //si tiene mas de un historial mostrar el ver mas; 
            _imageView_expandirHistorial.Visibility = _actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle().Count > 1 ? ViewStates.Visible : ViewStates.Gone;
            _textView_totalHistorial.Visibility = _actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle().Count > 1 ? ViewStates.Visible : ViewStates.Gone;
            var adapterAdjuntos = new ActividadesEscolaresHistorialAdjuntoAdapter(this, null);
            adapterAdjuntos.SetOnItemClickListener(this);
        }

        /// <summary>
        /// Lists the activity's own attachments; taps come back to the single-argument itemClick.
        /// </summary>
        private void MostrarAdjuntos()
        {
            var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            _recyclerView_adjuntos.SetLayoutManager(layoutManager);

            var adapter = new ActividadesEscolaresAdjuntoAdapter(this, _actividadesEscolaresController.ObtenerAdjuntoActividadesEscolaresDetalle());
            _recyclerView_adjuntos.SetAdapter(adapter);
            adapter.SetOnItemClickListener(this);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == LAUNCH_REVISION_ACTIVITY)
            {
                // -1 is Android's RESULT_OK; after a completed submission this screen closes, and
                // any other result leaves it open.
                if ((int)resultCode == -1)
                {
                    this.Finish();
                }
            }
        }

        /// <summary>
        /// Shows or hides the full-screen Lottie loader with a fade; both animations are loaded on
        /// every call.
        /// </summary>
        void ShowLoading(bool show)
        {
            Animation animIn = AnimationUtils.LoadAnimation(this, Resource.Animation.fade_in);
            Animation animOut = AnimationUtils.LoadAnimation(this, Resource.Animation.fade_out);
            if (show)
            {
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                _loadingIndicator.Visibility = ViewStates.Gone;
                _loadingIndicator.StartAnimation(animIn);
                _loadingIndicator.Visibility = ViewStates.Visible;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                // On hide the indicator is made visible just long enough to start the fade-out and
                // is then set Gone with its container.
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                _loadingIndicator.Visibility = ViewStates.Visible;
                _loadingIndicator.StartAnimation(animOut);
                _loadingIndicator.Visibility = ViewStates.Gone;
                _linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Theme by app variant. Both pelrefen package names share one theme, and any other package
        /// falls back to AppTheme_1.
        /// </summary>
        void SetTema()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.AppTheme_1);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppTheme_1_pelrefen);
                    break;
                default:
                    SetTheme(Resource.Style.AppTheme_1);
                    break;
            }
        }

        /// <summary>
        /// Colours by variant. Pelrefen gets green buttons and its own loader. Other packages use
        /// blue and may switch to the school's custom colours.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    // mToolbar must already be set by Toolbar() before this runs; the variant's
                    // green button, colour and looping loader animation replace the defaults.
                    mToolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.color_pelrefen_1)));
                    _button_prepararEnvioRevision.SetBackgroundResource(Resource.Drawable.button_rounded_green);
                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.color_pelrefen_1)));
                    _loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    _loadingIndicator.Loop(true);
                    break;
                default:
                    _button_prepararEnvioRevision.SetBackgroundResource(Resource.Drawable.button_rounded_blue);
                    _linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.color_primary_medium)));
                    // Custom school colours are applied only for non-variant packages and only
                    // when LookAndFeelController allows them.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the school's colours to the status bar, toolbar and loader; each hex string must
        /// be a valid colour, since Color.ParseColor throws on anything else.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors lookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(this);

            Color colorColegio = Color.ParseColor(lookAndFeel.PrincipalHexColor);
            Color selectedItem = Color.ParseColor(lookAndFeel.SelectedHexColor);
            Color colorColegioDark = Color.ParseColor(lookAndFeel.DarkHexColor);

            global::Android.Views.Window window = this.Window;
            // The status bar colour only takes effect with DrawsSystemBarBackgrounds set, so the
            // flag is added first.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorColegio);

            mToolbar.SetBackgroundColor(colorColegio);
            _linearLayout_actividadesEscolares.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.gray_white_soft)));
            _linearLayoutLoadingIndicator.SetBackgroundColor(colorColegio);

            _loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            // A repeat count of -1 makes the Lottie animation loop indefinitely.
            _loadingIndicator.RepeatCount = -1;
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.frameLayout_historialHeader:
                    // Each tap flips the flag, changes the chevron, and rebuilds the adapter's
                    // list with the new mode; NotifyDataSetChanged makes the RecyclerView redraw
                    // every row.
                    if (!_expandHistory)
                    {
                        _expandHistory = true;
                        _imageView_expandirHistorial.SetImageDrawable(GetDrawable(Resource.Drawable.ic_chevron_up));
                        _adapterHistorial.updateList(_actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle(), _expandHistory);
                        _adapterHistorial.NotifyDataSetChanged();
                    }
                    else
                    {
                        _expandHistory = false;
                        _imageView_expandirHistorial.SetImageDrawable(GetDrawable(Resource.Drawable.ic_arrowleft));
                        _adapterHistorial.updateList(_actividadesEscolaresController.ObtenerIteracionActividadesEscolaresDetalle(), _expandHistory);
                        _adapterHistorial.NotifyDataSetChanged();
                    }

                    break;
            }
        }
    }
}
