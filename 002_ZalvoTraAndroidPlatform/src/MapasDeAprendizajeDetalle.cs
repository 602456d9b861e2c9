/*
 * Shows one learning map for a pupil. It reads the pupil, subject, period and map ids from the
 * Intent extras and loads the subject, period and map through MapasAprendizajeController. It then
 * walks two levels of child maps below the map and flattens them into a plain string list. The
 * theme is set before base.OnCreate, and the toolbar is bound before the title and colors are
 * applied, because both write into it. If loading the map throws, the activity closes before any
 * text is set.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Un mapa de aprendizaje con sus aprendizajes (segundo nivel) y los indicadores de cada uno
    /// (tercer nivel), leídos de la base que llenó MapasDeAprendizajeFragment. Extras: ID_ALUMNO
    /// (texto), ID_ASIGNATURA, ID_PERIODO e ID_MAPA.
    /// </summary>
    [Activity(Label = "@string/sidebar_mapas_de_aprendizaje", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MapasDeAprendizajeDetalle : AppCompatActivity
    {
        /// <summary>
        /// These are the section and screen keys passed to registrarEstadistica each time OnCreate
        /// runs.
        /// </summary>
        private const string SECCION = "mapas";
        private const string PANTALLA = "detalle";
        private string screenName = "Detalle_Modulo_Mapas_De_Aprendizaje";

        private MapasAprendizajeController mapasAprendizajeController;
        private TextView asignaturaText, periodoText, enunciadoText, textViewEmptyState;
        private ListView listaAprendizajes;
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme must be chosen before base.OnCreate and SetContentView so that the
            // inflated views use it.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.mapa_aprendizaje_detalle);
            Utils.setContextCulture(this);
            mapasAprendizajeController = new MapasAprendizajeController();

            asignaturaText = FindViewById<TextView>(Resource.Id.asignaturaText);
            periodoText = FindViewById<TextView>(Resource.Id.periodoText);
            enunciadoText = FindViewById<TextView>(Resource.Id.enunciadoText);
            textViewEmptyState = FindViewById<TextView>(Resource.Id.textViewEmptyState);
            listaAprendizajes = FindViewById<ListView>(Resource.Id.listaAprendizajes);

            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_mapas_de_aprendizaje));
            SetColores();

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            string idAlumno = Intent.GetStringExtra("ID_ALUMNO");
            // A missing int extra falls back to 0, and the controller receives that 0.
            int idMapa = Intent.GetIntExtra("ID_MAPA", 0);
            AsignaturaMPA asignatura = mapasAprendizajeController.GetAsignatura(Intent.GetIntExtra("ID_ASIGNATURA", 0));
            PeriodoMPA periodo = mapasAprendizajeController.GetPeriodo(Intent.GetIntExtra("ID_PERIODO", 0));

            MapaMPA mapa;
            // The exception message goes to the console, and the method returns right after
            // Finish, so no later line runs without a map.
            try
            {
                mapa = mapasAprendizajeController.GetMapa(idAlumno, idMapa);
            }
            catch (Exception e)
            {
                Console.WriteLine("MapasDeAprendizajeDetalle::GetMapa: " + e.Message);
                Finish();
                return;
            }

            // Null-conditional access passes null instead of throwing when the subject or period
            // lookup found nothing.
            asignaturaText.Text = asignatura?.NombreInterno;
            periodoText.Text = periodo?.Nombre;
            enunciadoText.Text = Describir(mapa);

            // Flattens the tree: each child map becomes one line, followed by its own children
            // indented with spaces and a bullet. For example, child A with children B and C yields
            // "A", "    • B", "    • C". Levels deeper than that are not read.
            List<string> aprendizajes = new List<string>();
            foreach (MapaMPA hijo in mapasAprendizajeController.GetMapas(idAlumno, mapa.Id))
            {
                aprendizajes.Add(Describir(hijo));
                foreach (MapaMPA nieto in mapasAprendizajeController.GetMapas(idAlumno, hijo.Id))
                    aprendizajes.Add("    • " + Describir(nieto));
            }

            // Exactly one of the list and the empty-state text ends up visible.
            if (aprendizajes.Count > 0)
            {
                listaAprendizajes.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, aprendizajes);
                textViewEmptyState.Visibility = ViewStates.Gone;
            }
            else
            {
                listaAprendizajes.Visibility = ViewStates.Gone;
                textViewEmptyState.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Enunciado seguido, si existen, de la evaluación, el indicador y la observación.
        /// </summary>
        private string Describir(MapaMPA mapa)
        {
            // For example, Enunciado "X", Eval "E", Indicador "I" and no Observacion give "X (E)",
            // a newline, then "I". Null or empty parts are skipped along with their separators.
            string texto = mapa.Enunciado;
            if (!string.IsNullOrEmpty(mapa.Eval))
                texto += " (" + mapa.Eval + ")";
            if (!string.IsNullOrEmpty(mapa.Indicador))
                texto += "\n" + mapa.Indicador;
            if (!string.IsNullOrEmpty(mapa.Observacion))
                texto += "\n" + mapa.Observacion;
            return texto;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The screen view is reported on every resume, not only on creation.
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
            // Needs Toolbar() to have run first, because mToolbar is null until then. Title is
            // blanked so the action bar does not show a second title.
            mToolbar.FindViewById<TextView>(Resource.Id.toolbarTitle).Text = title;
            Title = string.Empty;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow set in Toolbar() only closes this activity.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SetTema()
        {
            // The two listed packages get their own theme, and every other package uses AppTheme.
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
            // Uses the same package split as SetTema. Only the default branch can switch to the
            // custom look-and-feel colors, which replace the toolbar color set just before.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.efColor));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
        }

        private void SetCustomColors()
        {
            // The principal color comes as a hex string and is parsed here. The status bar color
            // only takes effect with DrawsSystemBarBackgrounds set, so the flag is added first.
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            Android.Graphics.Color principal = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(principal);
            mToolbar.SetBackgroundColor(principal);
        }
    }
}
