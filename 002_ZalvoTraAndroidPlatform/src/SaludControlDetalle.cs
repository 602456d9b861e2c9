/*
 * Shows one medical check-up record for a pupil. OnCreate sets the theme, then finds every value
 * TextView and its surrounding row layout and wires the toolbar and colours. It then loads the
 * check-up whose id an earlier screen stored under SALUD_ID_CONTROL, and the pupil that check-up
 * belongs to. setUIElements copies each value into its TextView and collapses rows whose optional
 * text is null or empty. When no check-up is found, the layout is left as inflated.
 */
using System;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.App;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZalvoTra.AL;
using Android.Preferences;
using static Android.Graphics.ColorSpace;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/title_control", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SaludControlDetalle : AppCompatActivity
    {
        private const string SECCION = "salud";
        private const string PANTALLA = "detalle";

        /// <summary>
        /// Screen name sent to analytics each time the screen resumes.
        /// </summary>
        private string screenName = "Detalle_Modulo_Salud";
        private ControlMedico controlMedico;
        /// <summary>
        /// Session variables where earlier screens leave the id of the selected record.
        /// </summary>
        private ZalvoTra.AL.VariablesSesionController vs;
        /// <summary>
        /// Owner of the record, looked up by IdAlumno; it stays null when no record was found.
        /// </summary>
        private Alumno alumno;

        /// <summary>
        /// Each value TextView pairs with a row layout below. When a value is missing,
        /// setUIElements hides the whole row, not just the text.
        /// </summary>
        private TextView alumnoText;
        private TextView fechaText;
        private TextView cursoText;
        private TextView edadText;
        private TextView tallaText;
        private TextView pesoText;
        private TextView imcText;

        private LinearLayout alumnoLayout;
        private LinearLayout fechaLayout;
        private LinearLayout cursoLayout;
        private LinearLayout edadLayout;
        private LinearLayout tallaLayout;
        private LinearLayout pesoLayout;
        private LinearLayout imcLayout;

        private LinearLayout linearLayoutSaludControlDetalle;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is applied before base.OnCreate and SetContentView so that the inflated
            // views use it.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.layout_salud_control_detalle);

            Utils.setContextCulture(this);
            vs = new ZalvoTra.AL.VariablesSesionController();

            SetTitleFragment(Resources.GetString(Resource.String.title_control));

            linearLayoutSaludControlDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutSaludControlDetalle);

            alumnoText = FindViewById<TextView>(Resource.Id.alumno);
            fechaText = FindViewById<TextView>(Resource.Id.fecha);
            cursoText = FindViewById<TextView>(Resource.Id.curso);
            edadText = FindViewById<TextView>(Resource.Id.edad);
            tallaText = FindViewById<TextView>(Resource.Id.talla);
            pesoText = FindViewById<TextView>(Resource.Id.peso);
            imcText = FindViewById<TextView>(Resource.Id.imc);

            alumnoLayout = FindViewById<LinearLayout>(Resource.Id.alumnoLayout);
            fechaLayout = FindViewById<LinearLayout>(Resource.Id.fechaLayout);
            cursoLayout = FindViewById<LinearLayout>(Resource.Id.cursoLayout);
            edadLayout = FindViewById<LinearLayout>(Resource.Id.edadLayout);
            tallaLayout = FindViewById<LinearLayout>(Resource.Id.tallaLayout);
            pesoLayout = FindViewById<LinearLayout>(Resource.Id.pesoLayout);
            imcLayout = FindViewById<LinearLayout>(Resource.Id.imcLayout);

            Toolbar();
            // SetColores reads mToolbar, so it must come after Toolbar().
            SetColores();

            SaludController controller = new SaludController();
            // -1 is passed when no id was stored. If getControl returns null, setUIElements
            // returns early.
            controlMedico = controller.getControl(vs.GetInt(vs.SALUD_ID_CONTROL, -1));
            ZalvoTra.AL.MenuController menu = new ZalvoTra.AL.MenuController();
            // The pupil is looked up only when a check-up was found.
            if (controlMedico != null)
            {
                alumno = menu.getAlumno(controlMedico.IdAlumno);
            }

            // Runs after both lookups, because it reads controlMedico and alumno.
            setUIElements();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarSaludControlDetalle);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_material);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Looks the toolbar up by id rather than through mToolbar, so it can run before Toolbar().
        /// The text goes into the custom title TextView, and the activity title is blanked so it is
        /// not shown as well.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView titulo = (TextView)FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarSaludControlDetalle).FindViewById(Resource.Id.titleContenido);
            titulo.Text = title;
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            UtilesFirebase utiles = new UtilesFirebase();
            // Reports screenName on every resume, not only on first creation.
            utiles.trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the back arrow enabled in Toolbar(); it finishes this screen.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        private void setUIElements()
        {
            // Without a record no field is touched, so every row keeps its layout defaults.
            if (controlMedico == null) { return; }

            //alumno
            if (alumno != null && !String.IsNullOrEmpty(alumno.Nombres))
            {
                alumnoText.Text = alumno.Nombres;
            }
            else
            {
                // Hidden when the pupil was not found or has no names.
                alumnoLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            //fecha
            fechaText.Text = new Utils().obtenerFechaPorCultura_conAnio(this, controlMedico.Fecha, true);

            // curso
            if (!String.IsNullOrEmpty(controlMedico.Curso))
            {
                // Curso, Edad, Peso and Imc share one rule: a null or empty value collapses the
                // row with Gone. The date above and Talla below are always filled; Talla goes
                // through ToString() because it is not a string.
                cursoText.Text = controlMedico.Curso;
            }
            else
            {
                cursoLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            //edad
            if (!String.IsNullOrEmpty(controlMedico.Edad))
            {
                edadText.Text = controlMedico.Edad;
            }
            else
            {
                edadLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            // Talla
            tallaText.Text = controlMedico.Talla.ToString();

            // Peso
            if (!String.IsNullOrEmpty(controlMedico.Peso))
            {
                pesoText.Text = controlMedico.Peso;
            }
            else
            {
                pesoLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            //Imc
            if (!String.IsNullOrEmpty(controlMedico.Imc))
            {
                imcText.Text = controlMedico.Imc;
            }
            else
            {
                imcLayout.Visibility = Android.Views.ViewStates.Gone;
            }

        }

        private void SetTema()
        {
            // The first package name and any unknown one get ThemeColegios; only the two other
            // listed names get Theme_Fam.
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.ThemeColegios);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.Theme_Fam);
                    break;
                default:
                    SetTheme(Resource.Style.ThemeColegios);
                    break;
            }
        }

        private void SetColores()
        {
            // Follows SetTema's split. The ThemeColegios packages get the fixed toolbar colour,
            // which SetCustomColors replaces when LookAndFeelController.showCustoColors() is true.
            // The Theme_Fam packages get fixed toolbar and page colours.
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_colegios_background));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":

                    linearLayoutSaludControlDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_familia_principal));

                    break;

                default:

                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_colegios_background));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
            }
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colores = LookAndFeelUtils.GenerateLookAndFeel(this);
            Color colorPrimary = Color.ParseColor(colores.PrincipalHexColor);
            Color colorSelected = Color.ParseColor(colores.SelectedHexColor);
            Color colorDark = Color.ParseColor(colores.DarkHexColor);
            Window window = this.Window;
            // A window draws a status bar colour only when this flag is set, so the flag comes
            // before SetStatusBarColor.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorPrimary);
            mToolbar.SetBackgroundColor(colorPrimary);
            // The page background keeps the fixed family colour even on this custom-colour path.
            linearLayoutSaludControlDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
        }
    }
}
