/*
 * Shows one nursing visit record for a pupil. OnCreate sets the theme, finds a value TextView and
 * a row layout for each field, and wires the toolbar and colours. It then loads the visit whose id
 * sits under SALUD_ID_VISITA and, through that visit's IdAlumno, the pupil. setUIElements fills
 * each field and its title label from string resources, or collapses the whole row when the value
 * is null or empty; only the date row is always shown. With no visit found, the layout is left as
 * inflated.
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
    [Activity(Label = "@string/title_visita", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class SaludVisitaDetalle : AppCompatActivity
    {
        private const string SECCION = "salud";
        private const string PANTALLA = "detalle";

        /// <summary>
        /// Screen name sent to analytics each time the screen resumes.
        /// </summary>
        private string screenName = "Modulo_Salud_Visita_Detalle";
        /// <summary>
        /// Loaded once in OnCreate. If getVisita returns null for the stored id, setUIElements
        /// returns without filling anything.
        /// </summary>
        private VisitaEnfermeria visitaEnfermeria;
        private ZalvoTra.AL.VariablesSesionController vs;
        /// <summary>
        /// Null when no visit was found or getAlumno returned no pupil; in the second case the
        /// pupil row is hidden.
        /// </summary>
        private Alumno alumno;

        /// <summary>
        /// Each value TextView pairs with a row layout below. A missing value hides the whole row,
        /// so a field's title and value disappear together.
        /// </summary>
        private TextView alumnoText;
        private TextView afeccionText;
        private TextView tratamientoText;
        private TextView fechaText;
        private TextView horaEntradaText;
        private TextView horaSalidaText;
        private TextView procedenciaText;
        private TextView destinoText;
        private TextView observacionText;

        private LinearLayout alumnoLayout;
        private LinearLayout afeccionLayout;
        private LinearLayout tratamientoLayout;
        private LinearLayout fechaLayout;
        private LinearLayout horaEntradaLayout;
        private LinearLayout horaSalidaLayout;
        private LinearLayout procedenciaLayout;
        private LinearLayout destinoLayout;
        private LinearLayout observacionLayout;

        private LinearLayout linearLayoutSaludVisitaDetalle;
        /// <summary>
        /// Found in Toolbar(); SetColores and SetCustomColors both use it, so neither may run
        /// earlier.
        /// </summary>
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is applied before base.OnCreate and SetContentView so that the inflated
            // views pick it up.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.layout_salud_visita_detalle);

            Utils.setContextCulture(this);
            vs = new ZalvoTra.AL.VariablesSesionController();

            // Runs before Toolbar(), because SetTitleFragment finds the toolbar by id itself.
            SetTitleFragment(Resources.GetString(Resource.String.title_visita));

            linearLayoutSaludVisitaDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutSaludVisitaDetalle);

            alumnoText = FindViewById<TextView>(Resource.Id.alumno);
            afeccionText = FindViewById<TextView>(Resource.Id.afeccion);
            tratamientoText = FindViewById<TextView>(Resource.Id.tratamiento);
            fechaText = FindViewById<TextView>(Resource.Id.fecha);
            horaEntradaText = FindViewById<TextView>(Resource.Id.horaEntrada);
            horaSalidaText = FindViewById<TextView>(Resource.Id.horaSalida);
            procedenciaText = FindViewById<TextView>(Resource.Id.procedencia);
            destinoText = FindViewById<TextView>(Resource.Id.destino);
            observacionText = FindViewById<TextView>(Resource.Id.observacion);

            alumnoLayout = FindViewById<LinearLayout>(Resource.Id.alumnoLayout);
            afeccionLayout = FindViewById<LinearLayout>(Resource.Id.afeccionLayout);
            tratamientoLayout = FindViewById<LinearLayout>(Resource.Id.tratamientoLayout);
            fechaLayout = FindViewById<LinearLayout>(Resource.Id.fechaLayout);
            horaEntradaLayout = FindViewById<LinearLayout>(Resource.Id.horaEntradaLayout);
            horaSalidaLayout = FindViewById<LinearLayout>(Resource.Id.horaSalidaLayout);
            procedenciaLayout = FindViewById<LinearLayout>(Resource.Id.procedenciaLayout);
            destinoLayout = FindViewById<LinearLayout>(Resource.Id.destinoLayout);
            observacionLayout = FindViewById<LinearLayout>(Resource.Id.observacionLayout);

            Toolbar();
            // SetColores reads mToolbar, so it must follow Toolbar().
            SetColores();

            SaludController controller = new SaludController();
            // -1 is passed when no visit id was stored; a null result from getVisita leaves the
            // screen unfilled.
            visitaEnfermeria = controller.getVisita(vs.GetInt(vs.SALUD_ID_VISITA, -1));
            ZalvoTra.AL.MenuController menu = new ZalvoTra.AL.MenuController();
            // The pupil is looked up from the visit's IdAlumno, and only when a visit was found.
            alumno = visitaEnfermeria != null ? menu.getAlumno(visitaEnfermeria.IdAlumno) : null;

            // Reads visitaEnfermeria and alumno, so it runs after both lookups.
            setUIElements();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarSaludVisitaDetalle);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_material);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Writes the custom title TextView inside the toolbar and blanks the activity title so the
        /// title is not shown a second time.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView titulo = (TextView)FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarSaludVisitaDetalle).FindViewById(Resource.Id.titleContenido);
            titulo.Text = title;
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            // Reports screenName on every resume, not only on first creation.
            base.OnResume();
            UtilesFirebase utiles = new UtilesFirebase();
            utiles.trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the back arrow enabled in Toolbar(); it closes this screen.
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
            // Without a visit no field is touched, and every row keeps its layout defaults.
            if(visitaEnfermeria == null) { return; }

            //alumno
            if(alumno != null && !String.IsNullOrEmpty(alumno.Nombres))
            {
                // Title labels are written only for rows that stay visible; a hidden row keeps
                // whatever its layout held.
                FindViewById<TextView>(Resource.Id.alumnoTitulo).Text = this.Resources.GetString(Resource.String.alumno);
                alumnoText.Text = alumno.Nombres;
            }
            else
            {
                // Hidden when the pupil lookup returned nothing or the pupil has no names.
                alumnoLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            //afeccion
            if (!String.IsNullOrEmpty(visitaEnfermeria.Afeccion))
            {
                FindViewById<TextView>(Resource.Id.afeccionTitulo).Text = this.Resources.GetString(Resource.String.enfermedad);
                afeccionText.Text = visitaEnfermeria.Afeccion;
            }
            else
            {
                // Afeccion, Tratamiento, HoraIngreso, HoraSalida, Procedencia, Destino and
                // Observaciones all follow this rule: null or empty sets the row to Gone, which
                // also frees its space.
                afeccionLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            //tratamiento
            if (!String.IsNullOrEmpty(visitaEnfermeria.Tratamiento))
            {
                FindViewById<TextView>(Resource.Id.tratamientoTitulo).Text = this.Resources.GetString(Resource.String.tratamiento);
                tratamientoText.Text = visitaEnfermeria.Tratamiento;
            }
            else
            {
                tratamientoLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            //fecha
            FindViewById<TextView>(Resource.Id.fechaTitulo).Text = this.Resources.GetString(Resource.String.fecha);
            // The date row has no visibility check, so its title and date text are always written;
            // the date is formatted through Utils with this activity as context.
            fechaText.Text = new Utils().obtenerFechaPorCultura_conAnio(this, visitaEnfermeria.Fecha, true);

            //hora ingreso
            if (!String.IsNullOrEmpty(visitaEnfermeria.HoraIngreso))
            {
                // HoraIngreso and HoraSalida are shown exactly as stored, with no time parsing or
                // formatting, unlike the date.
                FindViewById<TextView>(Resource.Id.horaEntradaTitulo).Text = this.Resources.GetString(Resource.String.horaIngreso);
                horaEntradaText.Text = visitaEnfermeria.HoraIngreso;
            }
            else
            {
                horaEntradaLayout.Visibility = Android.Views.ViewStates.Gone;
            }
            //hora salida
            if (!String.IsNullOrEmpty(visitaEnfermeria.HoraSalida))
            {
                FindViewById<TextView>(Resource.Id.horaSalidaTitulo).Text = this.Resources.GetString(Resource.String.horaSalida);
                horaSalidaText.Text = visitaEnfermeria.HoraSalida;
            }
            else
            {
                horaSalidaLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            //procedencia
            if (!String.IsNullOrEmpty(visitaEnfermeria.Procedencia))
            {
                FindViewById<TextView>(Resource.Id.procedenciaTitulo).Text = this.Resources.GetString(Resource.String.procedencia);
                procedenciaText.Text = visitaEnfermeria.Procedencia;
            }
            else
            {
                procedenciaLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            if (!String.IsNullOrEmpty(visitaEnfermeria.Destino))
            {
                FindViewById<TextView>(Resource.Id.destinoTitulo).Text = this.Resources.GetString(Resource.String.destino);
                destinoText.Text = visitaEnfermeria.Destino;
            }
            else
            {
                destinoLayout.Visibility = Android.Views.ViewStates.Gone;
            }

            //observacion
            if (!String.IsNullOrEmpty(visitaEnfermeria.Observaciones))
            {
                FindViewById<TextView>(Resource.Id.observacionTitulo).Text = this.Resources.GetString(Resource.String.observacion_detalle);
                observacionText.Text = visitaEnfermeria.Observaciones;
            }
            else
            {
                observacionLayout.Visibility = Android.Views.ViewStates.Gone;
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
            // Same split as SetTema. The ThemeColegios packages get the fixed toolbar colour,
            // which SetCustomColors replaces when LookAndFeelController.showCustoColors() is true.
            // The Theme_Fam packages get fixed toolbar and page colours and never custom ones.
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

                    linearLayoutSaludVisitaDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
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
            // A window draws a status bar colour only when this flag is set, so the flag is added
            // before SetStatusBarColor.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorPrimary);
            mToolbar.SetBackgroundColor(colorPrimary);
            // On this custom path only the status bar and toolbar take the generated colour; the
            // page keeps the fixed family background.
            linearLayoutSaludVisitaDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
        }
    }
}
