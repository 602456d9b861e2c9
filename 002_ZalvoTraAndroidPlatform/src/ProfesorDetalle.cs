/*
 * Shows one teacher's details and timetable for the selected pupil, reading the teacher and pupil
 * ids from VariablesSesionController. OnCreate only sets up views and the email tap. A thread-pool
 * task then reads the teacher, pupil, display config, subjects and timetable blocks and builds the
 * row strings. A single RunOnUiThread block fills every view at once. If the teacher id finds no
 * teacher, the activity closes before any view is filled.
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
using Android.Widget;
using AndroidX.AppCompat.App;
using Com.Airbnb.Lottie;
using ZalvoTra.AL;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Datos de un profesor y su horario con el alumno seleccionado. El id llega en
    /// VariablesSesion (INFORMES_ID_PROFESOR) desde Profesores y CalificacionesDetalle.
    /// </summary>
    [Activity(Label = "@string/sidebar_profesores", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProfesorDetalle : AppCompatActivity
    {
        /// <summary>
        /// Keys for EstadisticasController; screenName is sent to Firebase on each resume.
        /// </summary>
        private const string SECCION = "profesores";
        private const string PANTALLA = "detalle_profesor";
        private string screenName = "Detalle_Modulo_Profesor";

        private ProfesoresController profesoresDataLayer;
        private VariablesSesionController vs;
        private Profesor profesor;
        private Alumno alumnoSeleccionado;

        private LinearLayout contenedor;
        private LinearLayout linearLayoutLoadingIndicator;
        private LottieAnimationView loadingIndicator;
        private ImageView foto;
        private TextView nombreHijo, nombreProfesor, emailText, asignaturasText, sinHorario;
        private LinearLayout emailLayout;
        private ListView listaHorario;
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Set before base.OnCreate so the layout inflates with this theme.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.profesor_detalle);
            Utils.setContextCulture(this);
            vs = new VariablesSesionController();
            profesoresDataLayer = new ProfesoresController();

            contenedor = FindViewById<LinearLayout>(Resource.Id.contenedor);
            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            foto = FindViewById<ImageView>(Resource.Id.foto);
            nombreHijo = FindViewById<TextView>(Resource.Id.nombreHijo);
            nombreProfesor = FindViewById<TextView>(Resource.Id.nombreProfesor);
            emailLayout = FindViewById<LinearLayout>(Resource.Id.emailLayout);
            emailText = FindViewById<TextView>(Resource.Id.emailText);
            asignaturasText = FindViewById<TextView>(Resource.Id.asignaturasText);
            listaHorario = FindViewById<ListView>(Resource.Id.listaHorario);
            sinHorario = FindViewById<TextView>(Resource.Id.sinHorario);

            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_profesores));
            SetColores();

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            // The address is read from the text view at tap time; it is filled only when the email
            // row is shown, and a hidden row takes no taps. ActionSendto with a mailto URI is
            // offered to mail apps.
            emailLayout.Click += (sender, e) =>
            {
                Intent intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + emailText.Text));
                StartActivity(intent);
            };

            // Loading runs off the UI thread; every view access inside cargaDatos goes through
            // RunOnUiThread.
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
        /// El horario del profesor une sus bloques con las horas de DefinicionHoraria, que trae
        /// HorarioController; se sincroniza solo si corresponde, como en Profesores.
        /// </summary>
        private void cargaDatos()
        {
            RunOnUiThread(() => ShowLoading(true));

            // -1 when the session holds no teacher id; if no teacher is found for it, the screen
            // closes below.
            int idProfesor = vs.GetInt(vs.INFORMES_ID_PROFESOR, -1);
            // Timetable data is updated before the teacher's blocks are read, so the blocks below
            // reflect it.
            new HorarioController().updateData(false);

            profesor = profesoresDataLayer.getProfesor(idProfesor);
            alumnoSeleccionado = new MenuController().getAlumno(vs.GetInt(vs.ID_ALUMNO, -1));
            if (profesor == null)
            {
                // Finish is posted to the UI thread and the method returns before the fill block
                // is queued.
                RunOnUiThread(() => Finish());
                return;
            }

            // Without a pupil there is no display config, and the email then shows whenever the
            // teacher has one.
            ConfigVisualizacionProfesores config = alumnoSeleccionado == null ? null : profesoresDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);
            string asignaturas = profesoresDataLayer.getAsignaturasStringByProfesor(idProfesor);
            // The teacher's subjects for the pupil id, used only to name each timetable block.
            List<Asignatura> listaAsignaturas = profesoresDataLayer.getAsignaturasByProfesorByNivel(idProfesor, vs.GetInt(vs.ID_ALUMNO, -1));
            List<ZalvoTra.Horario> horarios = profesoresDataLayer.getHorariosByProfesorByNivel(idProfesor);

            // Indexed by NumeroDia - 1 for each block below. For example, NumeroDia 3 with Desde
            // 10:00, Hasta 10:45 and a matching subject gives the miercoles string, " 10:00 -
            // 10:45 ", then that subject's NombreOficial. A day outside 1 to 7 gives an empty day
            // name, and a block whose subject is not in listaAsignaturas ends with no subject
            // name.
            string[] dias = {
                Resources.GetString(Resource.String.lunes), Resources.GetString(Resource.String.martes), Resources.GetString(Resource.String.miercoles),
                Resources.GetString(Resource.String.jueves), Resources.GetString(Resource.String.viernes), Resources.GetString(Resource.String.sabado),
                Resources.GetString(Resource.String.domingo) };
            // NumeroDia parte en 1 (lunes).
            List<string> bloques = horarios.Select(h =>
                (h.NumeroDia >= 1 && h.NumeroDia <= dias.Length ? dias[h.NumeroDia - 1] : "") + " " + h.Desde + " - " + h.Hasta + " " +
                listaAsignaturas.Find(a => a.Id == h.IdAsignatura)?.NombreOficial).ToList();

            // All view changes happen here after the data is ready, so the screen goes from
            // loading to complete in one step.
            RunOnUiThread(() =>
            {
                // Without a pupil the pupil line keeps its layout text.
                if (alumnoSeleccionado != null)
                    nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
                nombreProfesor.Text = profesor.Nombres + " " + profesor.ApPaterno + " " + profesor.ApMaterno;
                // An empty Foto leaves the layout's image in place.
                if (!string.IsNullOrEmpty(profesor.Foto))
                    foto.SetImageDrawable(Utils.base64ToDrawable(profesor.Foto));

                // The email row hides when there is no address or the level's config sets
                // NoMostrarEmail to 1; otherwise the address fills the text the click handler
                // reads.
                if (string.IsNullOrEmpty(profesor.Email) || (config != null && config.NoMostrarEmail == 1))
                    emailLayout.Visibility = ViewStates.Gone;
                else
                    emailText.Text = profesor.Email;

                asignaturasText.Text = asignaturas;

                // With no blocks the list is hidden and sinHorario shown in its place.
                if (bloques.Count > 0)
                {
                    listaHorario.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, bloques);
                    sinHorario.Visibility = ViewStates.Gone;
                }
                else
                {
                    listaHorario.Visibility = ViewStates.Gone;
                    sinHorario.Visibility = ViewStates.Visible;
                }
                ShowLoading(false);
            });
        }

        private void ShowLoading(bool show)
        {
            contenedor.Visibility = show ? ViewStates.Gone : ViewStates.Visible;
            linearLayoutLoadingIndicator.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void SetTema()
        {
            // The two listed packages get AppTheme_Fac; any other package gets AppTheme.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppTheme_Fac);
                    break;
                default:
                    SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        private void SetColores()
        {
            // Same package split as SetTema for toolbar color, loading color and Lottie animation;
            // only the default branch may switch to custom colors.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.facmobile_azul3));
                    linearLayoutLoadingIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.facmobile_azul3));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    linearLayoutLoadingIndicator.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
            // -1 loops the animation without end.
            loadingIndicator.RepeatCount = -1;
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            // PrincipalHexColor has to be a string Color.ParseColor accepts, such as "#RRGGBB".
            Android.Graphics.Color principal = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            // Required for SetStatusBarColor to have an effect.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(principal);
            mToolbar.SetBackgroundColor(principal);
            linearLayoutLoadingIndicator.SetBackgroundColor(principal);
        }
    }
}
