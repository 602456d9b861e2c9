/*
 * Shows one student's accumulated absence hours for a single subject and period on a portrait-only
 * screen. OnCreate applies a theme chosen from the package name, inflates the layout and decodes
 * the student passed in the intent. It then binds the views, sets up the toolbar, separators and
 * colors, and finally fills the labels. The record is fetched through AsistenciaController using
 * the student id plus subject and period ids read from session variables. Styling depends on
 * shared fields: Toolbar must assign mToolbar before SetColores or SetCustomColors paint it.
 */
using Android.App;
using Android.OS;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using System;
using ZalvoTra.AL;
using Android.Content.PM;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.AppCompat.Widget;
using static Android.Views.ViewGroup;
using Button = Android.Widget.Button;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Android.Content;
using Android.Runtime;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/sidebar_asistencia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AsistenciaDetalleInasistenciaHoraAcumulada : AppCompatActivity
    {

        private const string SECCION = "asistencia";
        private const string PANTALLA = "detalle_inasistencia_hora_acumulada";

        /// <summary>
        /// Sent to analytics on every OnResume, so each return to this screen is counted again.
        /// </summary>
        string screenName = "Modulo_Asistencia_Detalle_Inasistencia_Hora_Acumulada";

        /// <summary>
        /// Decoded from the "alumnoObj" intent extra; its Id keys the lookup, and its names feed
        /// the avatar initials and the header label.
        /// </summary>
        private Alumno alumnoSeleccionado;
        private AsistenciaController asistenciaDataLayer;
        /// <summary>
        /// Loaded once in muestraDetalle; only its fields are read, and each is shown as text.
        /// </summary>
        private InasistenciaHoraAcumulada inasistenciaHoraAcumulada;
        private string alumnoSerializado;
        VariablesSesionController vs;
        int idresultado;

        private ImageView detalle_inasistenciahoraacumulada_imageView_Profesor;
        private ConstraintLayout constraintLayoutAsistenciaDetalleHoraAcumulada;//color de fondo
        private TextView detalle_inasistenciahoraacumulada_muestraAlumnoLabel;
        private TextView detalle_inasistenciahoraacumulada_despliegue_asignatura_Label;
        private TextView detalle_inasistenciahoraacumulada_encabezado_horassemanales_Label;
        private TextView detalle_inasistenciahoraacumulada_despliegue_horassemanales_Label;
        private TextView detalle_inasistenciahoraacumulada_encabezado_horasefectuadas_Label;
        private TextView detalle_inasistenciahoraacumulada_despliegue_horasefectuadas_Label;
        private TextView detalle_inasistenciahoraacumulada_encabezado_periodo_Label;
        private TextView detalle_inasistenciahoraacumulada_despliegue_periodo_Label;
        private TextView detalle_inasistenciahoraacumulada_encabezado_horas_Label;
        private TextView detalle_inasistenciahoraacumulada_despliegue_horas_Label;
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is applied before base.OnCreate and SetContentView so the inflated views
            // use the chosen style.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.asistenciadetalleinasistenciahoraacumulada);
            Utils.setContextCulture(this);
           
            vs = new VariablesSesionController();
          
            // The caller must put the serialized student under "alumnoObj"; every later step reads
            // alumnoSeleccionado without checking it.
            alumnoSerializado = Intent.GetStringExtra("alumnoObj");
            alumnoSeleccionado = UtilesString.deserializeAlumno(alumnoSerializado);

            asistenciaDataLayer = new AsistenciaController();

            // The title goes into the toolbar's own TextView rather than the activity title.
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_asistencia));

            detalle_inasistenciahoraacumulada_imageView_Profesor = FindViewById<ImageView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_imageView_profesor);
            constraintLayoutAsistenciaDetalleHoraAcumulada = FindViewById<ConstraintLayout>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_constraintLayout);
            detalle_inasistenciahoraacumulada_muestraAlumnoLabel = FindViewById<TextView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_muestraAlumnoLabel);
            detalle_inasistenciahoraacumulada_despliegue_asignatura_Label = FindViewById<TextView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_despliegue_asignatura_Label);
            detalle_inasistenciahoraacumulada_despliegue_horassemanales_Label = FindViewById<TextView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_despliegue_horassemanales_Label);
            detalle_inasistenciahoraacumulada_despliegue_horasefectuadas_Label = FindViewById<TextView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_despliegue_horasefectuadas_Label);
            detalle_inasistenciahoraacumulada_despliegue_periodo_Label = FindViewById<TextView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_despliegue_periodo_Label);
            detalle_inasistenciahoraacumulada_despliegue_horas_Label = FindViewById<TextView>(Resource.Id.asistenciadetalleinasistenciahoraacumulada_despliegue_horas_Label);

            // The view fields above must already be bound, because Separator and SetColores paint
            // them, and SetColores needs mToolbar from Toolbar.
            Toolbar();
            Separator();
            SetColores();

            // Data is filled in last, after all styling is done.
            muestraDetalle();

        }

        /// <summary>
        /// Installs the layout toolbar as the action bar with a back arrow; pressing it arrives in
        /// OnOptionsItemSelected as Home.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Writes into the custom TextView inside the toolbar and blanks the activity Title, so the
        /// action bar's own title shows nothing next to it.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView titleFragment = (TextView)FindViewById<Toolbar>(Resource.Id.toolbar).FindViewById(Resource.Id.txtTitleFragment);
            titleFragment.Text = title;
            Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);

        }

        /// <summary>
        /// Home is the back arrow enabled in Toolbar; it closes this activity and returns to the
        /// previous screen, while every other item goes to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        private void muestraDetalle()
        {
            System.Console.WriteLine("alumnoSeleccionado.Id: " + alumnoSeleccionado.Id);
            idresultado = vs.GetInt(vs.INASISTENCIA_INDICE, -1);
            System.Console.WriteLine("idresultado: " + idresultado);


            // The lookup key is the student id plus the subject and period ids stored in session;
            // a key that was never stored arrives as -1.
            inasistenciaHoraAcumulada = asistenciaDataLayer.getInasistenciaHoraAcumuladaXpk(alumnoSeleccionado.Id, vs.GetInt(vs.ID_ASIGNATURA, -1), vs.GetInt(vs.PERIODO, -1));
            // Avatar text is the first letter of Nombres and of ApPaterno, e.g. "Ana" and "Rojas"
            // give "AR".
            detalle_inasistenciahoraacumulada_imageView_Profesor.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApPaterno.Substring(0, 1)));
            detalle_inasistenciahoraacumulada_muestraAlumnoLabel.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
            // A subject without a name shows an empty label instead of null.
            if (inasistenciaHoraAcumulada.NombreInternoAsig != null)
            {
                detalle_inasistenciahoraacumulada_despliegue_asignatura_Label.Text = inasistenciaHoraAcumulada.NombreInternoAsig;
            }
            else
            {
                detalle_inasistenciahoraacumulada_despliegue_asignatura_Label.Text = "";
            }
            detalle_inasistenciahoraacumulada_despliegue_horassemanales_Label.Text = inasistenciaHoraAcumulada.HorasSemanales.ToString();
            // HorasEfectivas fills the "horasefectuadas" label, and Numero fills the "horas"
            // label.
            detalle_inasistenciahoraacumulada_despliegue_horasefectuadas_Label.Text = inasistenciaHoraAcumulada.HorasEfectivas.ToString();
            detalle_inasistenciahoraacumulada_despliegue_periodo_Label.Text = inasistenciaHoraAcumulada.Periodo.ToString();
            detalle_inasistenciahoraacumulada_despliegue_horas_Label.Text = inasistenciaHoraAcumulada.Numero.ToString();
        }

        /// <summary>
        /// Draws msg in white 40px text centered on a transparent 100x100 bitmap and returns it.
        /// </summary>
        public Bitmap GenerateImageFromText(string msg)
        {
            Bitmap img = Bitmap.CreateBitmap(100, 100, Bitmap.Config.Argb8888);
            Canvas graphic = new Canvas(img);
            graphic.DrawColor(Resources.GetColor(Resource.Color.transparent));
            Android.Graphics.Paint font = new Android.Graphics.Paint();
            font.TextAlign = Android.Graphics.Paint.Align.Left;
            font.AntiAlias = true;
            font.Color = Resources.GetColor(Resource.Color.white);
            font.TextSize = 40;
            // Horizontal centering: x = (100 - width) / 2, so text 50px wide starts at x = 25.
            float stringwidth = font.MeasureText(msg);
            // Ascent is negative and descent positive, so this baseline centers the glyph box
            // vertically; with ascent -37 and descent 10 it is (100 - 10 + 37) / 2 = 63.5.
            graphic.DrawText(msg, (100 - stringwidth) / 2, (100 - font.Descent() - font.Ascent()) / 2, font);
            graphic.Save();
            graphic.Restore();

            return img;
        }
        /// <summary>
        /// The two family package names get AppTheme_FacilFamily; the first package and any other
        /// fall back to AppTheme.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName) // se ejecuta código según el PackageName
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.AppTheme);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppTheme_FacilFamily);
                    break;
                default:
                    SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        /// <summary>
        /// Binds the five separator views; only the two family packages recolor them, and every
        /// other build keeps the layout's color.
        /// </summary>
        private void Separator()
        {
            View[] views = new View[5];

            // The ids must stay in step with the array size of 5, since both loops walk
            // views.Length and index viewId with it.
            int[] viewId = { Resource.Id.viewSeparator1, Resource.Id.viewSeparator2, Resource.Id.viewSeparator3, Resource.Id.viewSeparator4, Resource.Id.viewSeparator5 };

            for (int i = 0; i < views.Length; i++)
            {
                views[i] = FindViewById<View>(viewId[i]);
            }

            switch (PackageName) // se ejecuta código según el PackageName
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    for (int i = 0; i < views.Length; i++)
                    {
                        views[i].SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrincipalFacilFamily));
                    }
                    break;
            }
        }

        /// <summary>
        /// There are three branches. The first package gets a dark toolbar plus optional custom
        /// colors. The family packages get a fixed family palette and never custom colors. Any
        /// other package also gets a background on the student label before the optional custom
        /// colors.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName) // se ejecuta código según el PackageName
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.ColorPrimaryDark));
                    // When enabled, SetCustomColors runs after the toolbar color is set and
                    // repaints the toolbar with the generated primary color.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    constraintLayoutAsistenciaDetalleHoraAcumulada.SetBackgroundColor(Resources.GetColor(Resource.Color.fondoPantallaInicioFacilFamily));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrincipalFacilFamily));
                    detalle_inasistenciahoraacumulada_muestraAlumnoLabel.SetTextColor(Resources.GetColor(Resource.Color.letrasInicioFacilFamily));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.ColorPrimaryDark));
                    detalle_inasistenciahoraacumulada_muestraAlumnoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.letraDescription));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Generates the look-and-feel colors and applies the primary one to the status bar and
        /// toolbar, plus the family text and background colors to the label and layout.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            // Color.ParseColor throws on a string that is not a valid color, so all three hex
            // values must parse before anything is painted.
            Android.Graphics.Color primary = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            Android.Graphics.Color selected = Android.Graphics.Color.ParseColor(colors.SelectedHexColor);
            Android.Graphics.Color dark = Android.Graphics.Color.ParseColor(colors.DarkHexColor);
            // Establecer el color de la barra de notificaciones
            Android.Views.Window window = Window;
            // Without this flag the window does not draw the system bar backgrounds, and
            // SetStatusBarColor would have no effect.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(primary);
            mToolbar.SetBackgroundColor(primary);
            detalle_inasistenciahoraacumulada_muestraAlumnoLabel.SetTextColor(Resources.GetColor(Resource.Color.letrasInicioFacilFamily));
            constraintLayoutAsistenciaDetalleHoraAcumulada.SetBackgroundColor(Resources.GetColor(Resource.Color.fondoPantallaInicioFacilFamily));
        }
    }
}
