/*
 * Shows one communication: subject, sender, date, an HTML body in a WebView and a list of
 * attachments that open in another app. OnCreate themes and inflates the screen, then queues
 * cargaDatos on the thread pool. That worker looks the communication up by the ids stored in the
 * session, refreshes its content from the server, reads the body and attachments, and posts a
 * single UI update. The adjuntos field is filled by cargaDatos and read by OnItemClick, which is
 * registered only once the field holds at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Com.Airbnb.Lottie;
using ZalvoTra.AL;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Contenido de una comunicación (edición EF). El id llega por VariablesSesion: COMUNICACION_ID
    /// como entero cuando es mayor que 0 y como texto en otro caso, igual que lo guarda
    /// ComunicacionesEFFragment.
    /// </summary>
    [Activity(Label = "@string/sidebar_comunicaciones", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ComunicacionesEFContent : AppCompatActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// SECCION and PANTALLA go to registrarEstadistica once per creation; screenName goes to
        /// Firebase on every resume.
        /// </summary>
        private const string SECCION = "comunicaciones";
        private const string PANTALLA = "detalle";
        private string screenName = "Detalle_Modulo_Comunicaciones";

        private ComunicacionesController comunicacionesDataLayer;
        private VariablesSesionController vs;
        private Comunicacion comunicacion;
        private List<ComunicacionAdjunto> adjuntos;

        private LinearLayout contenedor;
        private LinearLayout linearLayoutLoadingIndicator;
        private LottieAnimationView loadingIndicator;
        private TextView asuntoText, remitenteText, fechaText, adjuntosLabel;
        private WebView contenidoWebView;
        private ListView listaAdjuntos;
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme must be set before base.OnCreate and SetContentView to affect the inflated
            // views.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.comunicaciones_ef_content);
            Utils.setContextCulture(this);
            vs = new VariablesSesionController();
            comunicacionesDataLayer = new ComunicacionesController();

            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            asuntoText = FindViewById<TextView>(Resource.Id.asuntoText);
            remitenteText = FindViewById<TextView>(Resource.Id.remitenteText);
            fechaText = FindViewById<TextView>(Resource.Id.fechaText);
            adjuntosLabel = FindViewById<TextView>(Resource.Id.adjuntosLabel);
            contenidoWebView = FindViewById<WebView>(Resource.Id.contenidoWebView);
            listaAdjuntos = FindViewById<ListView>(Resource.Id.listaAdjuntos);

            // Toolbar must run before SetTitleFragment and SetColores, which both use mToolbar.
            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_comunicaciones));
            SetColores();

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            // cargaDatos blocks on lookups and downloads, so it runs off the UI thread and touches
            // views only through RunOnUiThread.
            ThreadPool.QueueUserWorkItem(o => cargaDatos());
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24px);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            mToolbar.FindViewById<TextView>(Resource.Id.toolbarTitle).Text = title;
            Title = string.Empty;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Descarga el contenido y los adjuntos (updateContent) y luego lo lee de la base; getContent
        /// marca la comunicación como leída.
        /// </summary>
        private void cargaDatos()
        {
            RunOnUiThread(() => ShowLoading(true));

            // A missing or non-positive numeric id switches to the text form of COMUNICACION_ID.
            // idComunicacionString stays null whenever the numeric id is used.
            int idComunicacion = vs.GetInt(vs.COMUNICACION_ID, -1);
            string idComunicacionString = idComunicacion > 0 ? null : vs.GetString(vs.COMUNICACION_ID, "");
            // When COMUNICACION_ID_PERSONA is absent, the person id falls back to
            // COMUNICACION_ID_ALUMNO and then to -1.
            int idPersona = vs.GetInt(vs.COMUNICACION_ID_PERSONA, vs.GetInt(vs.COMUNICACION_ID_ALUMNO, -1));
            int tipoPersona = vs.GetInt(vs.COMUNICACION_TIPO_PERSONA, -1);

            // With a numeric id, the lookup scoped to person and type is tried first, then the
            // lookup by id alone.
            if (idComunicacion > 0)
                comunicacion = comunicacionesDataLayer.getComunicacion(idPersona, tipoPersona, idComunicacion) ?? comunicacionesDataLayer.getComunicacion(idComunicacion);
            else
                comunicacion = comunicacionesDataLayer.getComunicacion(idComunicacionString);

            // If no communication is found, the screen closes without filling any view.
            if (comunicacion == null)
            {
                RunOnUiThread(() => Finish());
                return;
            }

            // A failed refresh is only logged, so the screen shows whatever getContent and
            // getAdjuntos return without it.
            try
            {
                comunicacionesDataLayer.updateContent(comunicacion, comunicacion.IdPersona, comunicacion.TipoUsuario);
            }
            catch (Exception e)
            {
                Console.WriteLine("ComunicacionesEFContent::updateContent: " + e.Message);
            }

            string contenido;
            // This uses the same choice of id form as the lookup above, so content and attachments
            // use the key that found the communication.
            if (idComunicacion > 0)
            {
                contenido = comunicacionesDataLayer.getContent(idComunicacion, comunicacion.IdPersona, comunicacion.TipoUsuario);
                adjuntos = comunicacionesDataLayer.getAdjuntos(idComunicacion, comunicacion.IdPersona, comunicacion.TipoUsuario);
            }
            else
            {
                contenido = comunicacionesDataLayer.getContent(idComunicacionString, comunicacion.IdPersona, comunicacion.TipoUsuario);
                adjuntos = comunicacionesDataLayer.getAdjuntos(idComunicacionString, comunicacion.IdPersona, comunicacion.TipoUsuario);
            }

            RunOnUiThread(() =>
            {
                asuntoText.Text = comunicacion.Asunto;
                remitenteText.Text = (comunicacion.NombreRemitente + " " + comunicacion.ApellidoRemitente).Trim();
                // FechaIngreso is parsed with the invariant culture; if parsing fails, the raw
                // text is shown unchanged.
                fechaText.Text = DateTime.TryParse(comunicacion.FechaIngreso, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime fecha) ? Utils.tinyDate2(this, fecha) : comunicacion.FechaIngreso;
                // An empty or null body is replaced by the error_carga_contenido text, which is
                // loaded as HTML.
                contenidoWebView.LoadDataWithBaseURL(null, string.IsNullOrEmpty(contenido) ? Resources.GetString(Resource.String.error_carga_contenido) : contenido, "text/html", "UTF-8", null);

                // The click listener is attached only when there are attachments, so OnItemClick
                // never sees an empty list. Otherwise the label and the list are both hidden.
                if (adjuntos.Count > 0)
                {
                    listaAdjuntos.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, adjuntos.Select(a => a.Nombre).ToList());
                    listaAdjuntos.OnItemClickListener = this;
                }
                else
                {
                    adjuntosLabel.Visibility = ViewStates.Gone;
                    listaAdjuntos.Visibility = ViewStates.Gone;
                }
                // Hiding the indicator last keeps the content hidden until every view is filled.
                ShowLoading(false);
            });
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // position indexes adjuntos directly, because the adapter's names were built from it
            // in the same order.
            ComunicacionAdjunto adjunto = adjuntos[position];
            // The download runs on a pool thread; the chooser and the toasts are posted back to
            // the UI thread.
            ThreadPool.QueueUserWorkItem(o => mostrarAdjunto(adjunto));
        }

        private void mostrarAdjunto(ComunicacionAdjunto adjunto)
        {
            try
            {
                string path = comunicacionesDataLayer.descargarAdjunto(comunicacion.RutaColegio, adjunto.Nombre, adjunto.Ruta);
                Java.IO.File file = new Java.IO.File(path);
                // The authority must match a FileProvider registered for the app; otherwise
                // GetUriForFile throws and the outer catch shows mensaje_error_archivo.
                Android.Net.Uri uri = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);
                // The MIME type comes from the path's extension; for example, a path ending in
                // .pdf gives application/pdf, and an unknown extension gives null.
                string mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(path));

                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, mimeType);
                // The flag lets the app picked in the chooser read the content URI.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                RunOnUiThread(() =>
                {
                    // This inner catch covers failure to start the chooser. Errors while
                    // downloading or building the URI are caught by the outer catch, which shows a
                    // different message.
                    try
                    {
                        StartActivity(Intent.CreateChooser(intent, adjunto.Nombre));
                    }
                    catch (Exception)
                    {
                        Toast.MakeText(this, Resource.String.mensaje_error_al_lanzar_aplicacion, ToastLength.Long).Show();
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("ComunicacionesEFContent::mostrarAdjunto: " + e.Message);
                RunOnUiThread(() => Toast.MakeText(this, Resource.String.mensaje_error_archivo, ToastLength.Long).Show());
            }
        }

        private void ShowLoading(bool show)
        {
            // Content and indicator are always opposite: one is Visible and the other Gone.
            contenedor.Visibility = show ? ViewStates.Gone : ViewStates.Visible;
            linearLayoutLoadingIndicator.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetTema()
        {
            // The two listed package names get AppThemePelreFen; every other package gets
            // AppTheme.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppThemePelreFen);
                    break;
                default:
                    SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.efColor));
                    linearLayoutLoadingIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.item_backcarruselpelrefen));
                    // Each branch picks its own Lottie asset for the loading indicator.
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    // Custom colours are only checked in the default branch, and they overwrite
                    // the toolbar and indicator colours just set.
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
            // A RepeatCount of -1 makes the Lottie animation repeat without end while it is
            // visible.
            loadingIndicator.RepeatCount = -1;
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            Android.Graphics.Color principal = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            // The status bar colour only takes effect once the window draws system bar
            // backgrounds, so the flag is added first.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(principal);
            mToolbar.SetBackgroundColor(principal);
            linearLayoutLoadingIndicator.SetBackgroundColor(principal);
        }
    }
}
