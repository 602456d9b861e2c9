/*
 * Shows the class plans of one subject for the selected pupil, each as a text row built from its
 * fields and its attachment count. OnCreate first fills the list from the local store through
 * PlanesClaseDAO. A thread-pool task then refreshes those plans through PlanesClaseController and
 * redraws the same list on the UI thread. The planes field holds the rows shown, in adapter order,
 * and OnItemClick indexes it by position, so it is replaced together with the adapter. Choosing an
 * attachment downloads it off the UI thread and opens it in another app through a FileProvider
 * content URI.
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
using ZalvoTra.DAL;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Planes de clase de una asignatura (extra "idAsignaturaSeleccionada") con su contenido completo;
    /// se abre cuando el colegio no muestra solo adjuntos y referencias. Muestra lo guardado, actualiza
    /// esos planes y sus adjuntos en segundo plano, y un toque abre los adjuntos del plan.
    /// </summary>
    [Activity(Label = "@string/sidebar_planes", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PlanDeClases : AppCompatActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Section and screen keys sent to EstadisticasController on each creation; screenName is
        /// the name sent to Firebase on each resume.
        /// </summary>
        private const string SECCION = "planes";
        private const string PANTALLA = "detalle";
        private string screenName = "Detalle_Modulo_Plan_de_Clases";

        private PlanesClaseController planesDataLayer;
        private PlanesClaseDAO pdcDAO;
        /// <summary>
        /// Defaults to 0 when the intent lacks the extra; this id selects both the stored plans
        /// shown and the plan ids sent for refresh.
        /// </summary>
        private int idAsignatura;
        private int idAlumno;
        private List<PlanesDeClase> planes = new List<PlanesDeClase>();

        private ListView listaPlanes;
        private TextView textViewEmptyState;
        private LinearLayout contenedor;
        private LinearLayout linearLayoutLoadingIndicator;
        private LottieAnimationView loadingIndicator;
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme has to be set before base.OnCreate and SetContentView, or the inflated
            // views keep the theme from the manifest.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.plan_de_clases);
            Utils.setContextCulture(this);
            planesDataLayer = new PlanesClaseController();
            pdcDAO = new PlanesClaseDAO();
            idAsignatura = Intent.GetIntExtra("idAsignaturaSeleccionada", 0);

            listaPlanes = FindViewById<ListView>(Resource.Id.listaPlanes);
            textViewEmptyState = FindViewById<TextView>(Resource.Id.textViewEmptyState);
            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);

            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_planes));
            SetColores();
            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            // idAlumno must be known before MostrarPlanes, which drops plans that belong to other
            // pupils.
            idAlumno = planesDataLayer.getAlumnoSeleccionado().Id;
            listaPlanes.OnItemClickListener = this;
            // Stored plans show right away; the background refresh below replaces them when it
            // finishes.
            MostrarPlanes();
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
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back_arrow);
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
        /// Pedir los planes por id trae también sus adjuntos (updatePlans solo los guarda así).
        /// </summary>
        private void cargaDatos()
        {
            // Runs on a pool thread: view changes go through RunOnUiThread, while the DAO and
            // controller calls stay on this thread.
            RunOnUiThread(() => ShowLoading(true));
            // Ids of the plans already stored for this subject, which are what updatePlans is
            // given to refresh.
            List<int> idPlanes = pdcDAO.getIdPlan(idAsignatura).Select(p => p.idplan).ToList();
            planesDataLayer.updatePlans(idAlumno, idPlanes);
            RunOnUiThread(() =>
            {
                MostrarPlanes();
                ShowLoading(false);
            });
        }

        private void MostrarPlanes()
        {
            // Keeps only the current pupil's plans, and the adapter below is built from this same
            // list, so list position n is planes[n].
            planes = pdcDAO.getPlanesDeClase(idAsignatura).Where(p => p.idalumno == idAlumno).ToList();
            listaPlanes.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, planes.Select(Describir).ToList());
            textViewEmptyState.Visibility = planes.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            listaPlanes.Visibility = planes.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Row layout: name on the first line, then the date range and hours, one line per
        /// non-empty field, and a count line only when there are attachments. Example: objetivos
        /// "Leer", empty contenidos and two attachments give an objetivos line with "Leer", no
        /// contenidos line, and plan_adjuntos formatted with 2.
        /// </summary>
        private string Describir(PlanesDeClase plan)
        {
            string texto = plan.nombre + "\n" + Resources.GetString(Resource.String.fechaDesde) + " " + plan.desde + " " +
                Resources.GetString(Resource.String.fechaHasta) + " " + plan.hasta + " · " + Resources.GetString(Resource.String.lbl_horas) + ": " + plan.horas;
            texto += Campo(Resource.String.plan_objetivos, plan.objetivos) + Campo(Resource.String.lbl_contenidos, plan.contenidos) +
                Campo(Resource.String.lbl_actividades, plan.actividades) + Campo(Resource.String.plan_tareas, plan.tareas) +
                Campo(Resource.String.plan_referencias, plan.referencias) + Campo(Resource.String.plan_nota, plan.nota);
            // The attachment list is fetched for each row built, only to take its count.
            int adjuntos = planesDataLayer.GetAllAdjuntosxPlanDeClasesNueva(plan.idplan).Count;
            if (adjuntos > 0)
                texto += "\n" + string.Format(Resources.GetString(Resource.String.plan_adjuntos), adjuntos);
            return texto;
        }

        private string Campo(int idTitulo, string valor)
        {
            // A null or empty value adds nothing; otherwise it adds a new line with the title, ":
            // " and the value, e.g. the plan_tareas title followed by ": Página 12".
            return string.IsNullOrEmpty(valor) ? "" : "\n" + Resources.GetString(idTitulo) + ": " + valor;
        }

        public void OnItemClick(AdapterView parent, View view, int position, long id)
        {
            // Attachments are read again at tap time rather than taken from the row text; a plan
            // with none ignores the tap.
            List<PlanesAdjuntos> adjuntos = planesDataLayer.GetAllAdjuntosxPlanDeClasesNueva(planes[position].idplan);
            if (adjuntos.Count == 0)
                return;
            var alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
            alert.SetTitle(planes[position].nombre);
            // The dialog lists names in the order of adjuntos, so args.Which picks the matching
            // entry.
            alert.SetItems(adjuntos.Select(a => a.nombre).ToArray(), (sender, args) =>
            {
                PlanesAdjuntos adjunto = adjuntos[args.Which];
                // A name containing ".exe" anywhere gets the tipo_invalido toast and is not
                // downloaded; a null name skips the test and is downloaded.
                if (adjunto.nombre != null && adjunto.nombre.Contains(".exe"))
                    Toast.MakeText(this, Resource.String.tipo_invalido, ToastLength.Long).Show();
                else
                    ThreadPool.QueueUserWorkItem(o => MostrarAdjunto(adjunto));
            });
            alert.Show();
        }

        /// <summary>
        /// Runs on a pool thread; each outcome, a viewer or a toast, is posted to the UI thread.
        /// </summary>
        private void MostrarAdjunto(PlanesAdjuntos adjunto)
        {
            try
            {
                // A null path from the download is reported with tipo_invalido and nothing opens.
                string route = planesDataLayer.descargarAdjunto(adjunto);
                if (route == null)
                {
                    RunOnUiThread(() => Toast.MakeText(this, Resource.String.tipo_invalido, ToastLength.Long).Show());
                    return;
                }
                // The authority is the package name plus a fixed suffix and must match a
                // FileProvider declared for the app; if none matches, the call throws and the
                // outer catch shows mensaje_error_archivo.
                var path = FileProvider.GetUriForFile(this, ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", new Java.IO.File(route));
                Intent intent = new Intent(Intent.ActionView);
                // The MIME type is looked up from the file extension; an unknown extension gives a
                // null type.
                intent.SetDataAndType(path, MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(route)));
                // Lets the receiving app read the content URI.
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                RunOnUiThread(() =>
                {
                    try
                    {
                        // Throws when no installed app handles the file type, which shows
                        // mensaje_error_al_lanzar_aplicacion instead.
                        StartActivity(intent);
                    }
                    catch (Exception)
                    {
                        Toast.MakeText(this, Resource.String.mensaje_error_al_lanzar_aplicacion, ToastLength.Long).Show();
                    }
                });
            }
            catch (Exception e)
            {
                Console.WriteLine("PlanDeClases::MostrarAdjunto: " + e.Message);
                RunOnUiThread(() => Toast.MakeText(this, Resource.String.mensaje_error_archivo, ToastLength.Long).Show());
            }
        }

        private void ShowLoading(bool show)
        {
            contenedor.Visibility = show ? ViewStates.Gone : ViewStates.Visible;
            linearLayoutLoadingIndicator.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetTema()
        {
            // The two listed package names get AppTheme; any other package gets the full-screen
            // theme.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppTheme);
                    break;
                default:
                    SetTheme(Resource.Style.AppFullScreenTheme);
                    break;
            }
        }

        private void SetColores()
        {
            // Same package split as SetTema: toolbar, loading background and Lottie animation
            // follow the package, and only the default branch may be overridden by custom colors.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.efColor));
                    linearLayoutLoadingIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.efColor));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
            // -1 makes the Lottie animation repeat without end, in both branches.
            loadingIndicator.RepeatCount = -1;
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors luk = LookAndFeelUtils.GenerateLookAndFeel(this);
            // PrincipalHexColor has to be a string Color.ParseColor accepts, such as "#RRGGBB".
            Android.Graphics.Color principalColor = Android.Graphics.Color.ParseColor(luk.PrincipalHexColor);
            // Needed for SetStatusBarColor to take effect.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(principalColor);
            mToolbar.SetBackgroundColor(principalColor);
            linearLayoutLoadingIndicator.SetBackgroundColor(principalColor);
        }
    }
}
