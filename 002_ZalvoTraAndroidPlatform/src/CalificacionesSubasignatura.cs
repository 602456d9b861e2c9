/*
 * Shows one subassignment's name, weighting, average and partial grades for the student and period
 * held in the session. OnCreate themes the screen before inflating it, wires the toolbar and
 * records the visit. It then loads the subassignment from the intent extras plus session values
 * and closes the screen at once when nothing is found. Only after that does setUIElements fill the
 * views. The package name picks both the theme and the toolbar colour.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using ZalvoTra.AL;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Notas parciales de una subasignatura. Recibe "idSubasignatura" y "tipoCalificacion"; el alumno
    /// y el período salen de VariablesSesion, como en CalificacionesDetalle.
    /// </summary>
    [Activity(Label = "@string/sidebar_calificaciones", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CalificacionesSubasignatura : AppCompatActivity
    {
        /// <summary>
        /// SECCION and PANTALLA are sent once per creation to registrarEstadistica; screenName is
        /// sent to Firebase on every resume.
        /// </summary>
        private const string SECCION = "calificaciones";
        private const string PANTALLA = "detalle_subasignatura";
        private string screenName = "Detalle_Modulo_Calificaciones_Subasignatura";

        private CalificacionesController calificacionesDataLayer;
        private VariablesSesionController vs;
        private Subasignatura subasignatura;
        private Alumno hijoSeleccionado;

        private TextView nombreHijoView, subasignaturaText, ponderacionText, promedioText;
        private ListView listaParciales;
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The theme must be set before base.OnCreate and SetContentView so the inflated views
            // pick it up.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.calificaciones_subasignatura);
            Utils.setContextCulture(this);
            vs = new VariablesSesionController();
            calificacionesDataLayer = new CalificacionesController();

            nombreHijoView = FindViewById<TextView>(Resource.Id.nombreHijoView);
            subasignaturaText = FindViewById<TextView>(Resource.Id.subasignaturaText);
            ponderacionText = FindViewById<TextView>(Resource.Id.ponderacionText);
            promedioText = FindViewById<TextView>(Resource.Id.promedioText);
            listaParciales = FindViewById<ListView>(Resource.Id.listaParciales);

            // Toolbar must run first, because SetTitleFragment and SetColores both use mToolbar.
            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.calificaciones_detalle_title));
            SetColores();

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

            // A missing extra gives 0, a missing student id gives -1 and a missing period gives 1.
            // These values still go to getSubasignatura, and a null result is handled below.
            int idSubasignatura = Intent.GetIntExtra("idSubasignatura", 0);
            string tipoCalificacion = Intent.GetStringExtra("tipoCalificacion");
            int idAlumno = vs.GetInt(vs.ID_ALUMNO, -1);
            subasignatura = calificacionesDataLayer.getSubasignatura(idAlumno, vs.GetInt(vs.CALIFICACIONES_PERIODO, 1), tipoCalificacion, idSubasignatura);
            // hijoSeleccionado may be null; setUIElements then leaves the name view unchanged.
            hijoSeleccionado = new MenuController().getAlumno(idAlumno);

            // Returning here matters because setUIElements reads subasignatura without a null
            // check.
            if (subasignatura == null)
            {
                Finish();
                return;
            }
            setUIElements();
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbarNew);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            mToolbar.FindViewById<TextView>(Resource.Id.toolbarNewTitle).Text = title;
            // Clearing Title keeps the activity label from showing next to the custom title
            // TextView.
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

        private void setUIElements()
        {
            if (hijoSeleccionado != null)
                nombreHijoView.Text = hijoSeleccionado.Nombres + " - " + hijoSeleccionado.Curso;
            subasignaturaText.Text = subasignatura.Nombre;
            // The resource string is a format pattern, and Ponderacion fills its single {0} slot.
            ponderacionText.Text = string.Format(Resources.GetString(Resource.String.calificaciones_subasignatura_ponderacion), subasignatura.Ponderacion);

            // A null or empty average shows the notaGuion text and keeps the view's default
            // colour.
            if (!string.IsNullOrEmpty(subasignatura.Promedio))
            {
                promedioText.Text = subasignatura.Promedio;
                // "R" marca el promedio en rojo, como en CalificacionesDetalle.
                if (subasignatura.ColorPromedio == "R")
                    promedioText.SetTextColor(Android.Graphics.Color.Red);
                else
                    promedioText.SetTextColor(Resources.GetColor(Resource.Color.textGreen));
            }
            else
            {
                promedioText.Text = Resources.GetString(Resource.String.notaGuion);
            }

            List<string> parciales = new List<string>();
            // Partial indexes run from 1 to INDEX_MAXIMO_PARCIALES inclusive, and only non-null
            // grades make a row, so gaps are skipped. An unnamed partial is labelled with
            // txtParcial plus its index; for example, index 2 with grade 5.5 gives "<txtParcial>
            // 2: 5.5".
            for (int j = 1; j <= Subasignatura.INDEX_MAXIMO_PARCIALES; j++)
            {
                if (subasignatura.getParcial(j) == null)
                    continue;
                string nombre = subasignatura.getNombreParcial(j);
                parciales.Add((string.IsNullOrEmpty(nombre) ? Resources.GetString(Resource.String.txtParcial) + " " + j : nombre) + ": " + subasignatura.getParcial(j));
            }
            listaParciales.Adapter = new ArrayAdapter(this, Android.Resource.Layout.SimpleListItem1, parciales);
        }

        private void SetTema()
        {
            // The two listed package names get AppThemePelreFen; every other package gets
            // AppThemeK12.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppThemePelreFen);
                    break;
                default:
                    SetTheme(Resource.Style.AppThemeK12);
                    break;
            }
        }

        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_app2_primario));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.menu));
                    // Custom colours are only checked in the default branch, and they overwrite
                    // the toolbar colour just set.
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            Android.Graphics.Color principal = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            // Android only applies SetStatusBarColor when the window draws its system bar
            // backgrounds, so the flag must be added first.
            Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            Window.SetStatusBarColor(principal);
            mToolbar.SetBackgroundColor(principal);
        }
    }
}
