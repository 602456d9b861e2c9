/*
 * Shows the detail of one daily absence (InasistenciaDiaria) for a student. OnCreate themes the
 * activity by package name, inflates the layout, rebuilds the student from the "alumnoObj" extra
 * and caches the views. It then runs Toolbar, Separator, SetColores and muestraDetalle in that
 * order, and SetColores relies on the mToolbar that Toolbar assigns. muestraDetalle reads the
 * record id from the INASISTENCIA_INDICE session variable, loads the record through
 * AsistenciaController and writes the date, justification and observation. OnResume reports the
 * screen name to analytics, and the Home item closes the activity.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Graphics;
using Android.Content.PM;
using V7Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using ZalvoTra.AL;
using Firebase.Analytics;
using ZalvoTra;
using ConstraintLayout = AndroidX.ConstraintLayout.Widget.ConstraintLayout;
using AndroidMaterial = Google.Android.Material;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Vista - Muestra Inasistencia, detalle de dia
    /// </summary>
    [Activity(Label="@string/sidebar_asistencia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AsistenciaDetalleInasistenciaDiaria : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// El nombre de la seccion
        /// </summary>
        string screenName = "Modulo_Asistencia_Detalle_Inasistencia_Diaria";
        private const string SECCION = "asistencia";
        private const string PANTALLA = "detalle_inasistencia_diaria";
        /// <summary>
        /// Student rebuilt in OnCreate from the "alumnoObj" extra; muestraDetalle reads its Id,
        /// Nombres, ApPaterno and Curso.
        /// </summary>
        Alumno alumnoSeleccionado;
        ZalvoTra.AL.AsistenciaController asistenciaDataLayer;
        InasistenciaDiaria inasistenciaDiaria;
        string alumnoSerializado;
        ZalvoTra.AL.VariablesSesionController vs;
        /// <summary>
        /// Id of the record to show, read from the session; it is -1 when no entry was stored.
        /// </summary>
        int idresultado;

        protected override void OnCreate(Bundle bundle)
        {
            // Select Activity Theme
            SetTema();

            // The theme is applied above, before this call and before SetContentView, so the
            // inflated views pick up the package's theme attributes.
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.asistenciadetalleinasistenciadiaria);

            Utils.setContextCulture(this);

            vs = new ZalvoTra.AL.VariablesSesionController();

            this.alumnoSerializado = this.Intent.GetStringExtra("alumnoObj");

            this.alumnoSeleccionado = UtilesString.deserializeAlumno(alumnoSerializado);

            this.asistenciaDataLayer = new ZalvoTra.AL.AsistenciaController();

            // SetTitleFragment finds the toolbar by id itself, so the inflated layout is all it
            // needs at this point.
            SetTitleFragment(Resources.GetString(Resource.String.inasistencias));


            // Create your application here
            detalle_inasistenciadiaria_imageView_Profesor = FindViewById<ImageView>(Resource.Id.imageView_foto_alumno);
            constraintLayoutAsistenciaDetalle = FindViewById<ConstraintLayout>(Resource.Id.asistenciadetalleinasistenciadiaria_layout);
            detalle_inasistenciadiaria_muestraAlumnoLabel = FindViewById<TextView>(Resource.Id.detalle_inasistenciadiaria_muestraAlumnoLabel);
            detalle_inasistenciadiaria_despliegue_fecha_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciadiaria_despliegue_fecha_Label);
            detalle_inasistenciadiaria_despliegue_justificacion_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciadiaria_despliegue_justificacion_Label);
            detalle_inasistenciadiaria_despliegue_observacion_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciadiaria_despliegue_observacion_Label);


            // linearLayout1 to linearLayout4 are the cards that get the curved background in the
            // alternate-logo branch of SetColores.
            linearLayout1 = FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            linearLayout2 = FindViewById<LinearLayout>(Resource.Id.linearLayout2);
            linearLayout3 = FindViewById<LinearLayout>(Resource.Id.linearLayout3);
            linearLayout4 = FindViewById<LinearLayout>(Resource.Id.linearLayout4);

            Toolbar();
            
            // Separator recolors the separator views only for the alternate-logo packages; its
            // lookups need nothing beyond the inflated layout.
            Separator();
            

            // Must follow Toolbar, which assigns the mToolbar this method colors.
            SetColores();

            muestraDetalle();
        }

        /// <summary>
        /// Bound to imageView_foto_alumno; muestraDetalle always draws the student's initials here,
        /// and the student's Foto is not read on this screen.
        /// </summary>
        ImageView detalle_inasistenciadiaria_imageView_Profesor;
        ConstraintLayout constraintLayoutAsistenciaDetalle;
        TextView detalle_inasistenciadiaria_muestraAlumnoLabel;
        TextView detalle_inasistenciadiaria_despliegue_fecha_Label;
        TextView detalle_inasistenciadiaria_despliegue_justificacion_Label;
        TextView detalle_inasistenciadiaria_despliegue_observacion_Label;

        LinearLayout linearLayout1;
        LinearLayout linearLayout2;
        LinearLayout linearLayout3;
        LinearLayout linearLayout4;

        V7Toolbar mToolbar;

        /// <summary>
        /// Toolbar para mostrar las notificaciones
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<V7Toolbar>(Resource.Id.toolbar);
            // Makes the layout's toolbar the support action bar with an up arrow, so
            // SupportActionBar is non-null below and OnOptionsItemSelected receives the Home id.
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_action_back_arrow_left);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Sets the title fragment.
        /// </summary>
        /// <param name="title">Title.</param>
        public void SetTitleFragment(string title)
        {
            var textView = FindViewById<V7Toolbar>(Resource.Id.toolbar).FindViewById(Resource.Id.toolbar_title) as TextView;
            textView.Text = title;
            // Clearing the activity title keeps the action bar from drawing a second title next to
            // toolbar_title.
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            // Reports the screen on every return to the foreground, not only on creation.
            base.OnResume();
            //Add analytics
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Home is the up arrow enabled in Toolbar(); finishing returns to the calling screen,
            // and other items go to the base class.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        private void muestraDetalle()
        {
            System.Console.WriteLine("alumnoSeleccionado.Id: "+alumnoSeleccionado.Id.ToString());

            //Recupera la ID de la inasistencia para mostrar el detalle.
            idresultado = vs.GetInt(vs.INASISTENCIA_INDICE,-1);
            System.Console.WriteLine("idresultado: "+idresultado.ToString());
            // The record is fetched by the stored id, which is -1 when nothing was stored in the
            // session.
            inasistenciaDiaria = asistenciaDataLayer.getInasistenciaDiariaXid(idresultado);

            //imagen 
            detalle_inasistenciadiaria_imageView_Profesor.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApPaterno.Substring(0, 1)));

            //variable que mostrara el nombre del alumno y el nivel como titulo.
            detalle_inasistenciadiaria_muestraAlumnoLabel.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;

            //muestra fecha
            if (inasistenciaDiaria.Fecha.HasValue)
            {
                // Culture-formatted date with the year; a null Fecha hides the label instead of
                // leaving it empty.
                detalle_inasistenciadiaria_despliegue_fecha_Label.Text = new Utils().obtenerFechaPorCultura_conAnio(this, inasistenciaDiaria.Fecha.Value,true);
            }
            else
            {
                detalle_inasistenciadiaria_despliegue_fecha_Label.Visibility = ViewStates.Gone;
            }

            //Muestra Justificacion; si es nullo, muestra un string vacio.
            if (inasistenciaDiaria.Justificacion != null)
            {
                // A null Justificacion or Observacion becomes an empty label rather than a
                // placeholder string, so the row stays visible with no value text.
                detalle_inasistenciadiaria_despliegue_justificacion_Label.Text = inasistenciaDiaria.Justificacion;
            }
            else
            {
                detalle_inasistenciadiaria_despliegue_justificacion_Label.Text = "";
            }

            //Muestra observación; si es nullo, muestra un string vacio.
            if (inasistenciaDiaria.Observacion != null)
            {
                detalle_inasistenciadiaria_despliegue_observacion_Label.Text = inasistenciaDiaria.Observacion;
            }
            else
            {
                detalle_inasistenciadiaria_despliegue_observacion_Label.Text = "";
            }
        }
         //Bitmap Generator
        public Android.Graphics.Bitmap GenerateImageFromText(string msg)
        {
            // Renders the initials centered on a 100 by 100 ARGB_8888 square filled with
            // colorotros, with the text in the background color at size 40.
            Bitmap bitmap = Bitmap.CreateBitmap(100, 100, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            canvas.DrawColor(Resources.GetColor(Resource.Color.colorotros));
            Paint paint = new Paint();
            paint.TextAlign = Paint.Align.Left;
            paint.AntiAlias = true;
            paint.Color = Resources.GetColor(Resource.Color.background);
            paint.TextSize = 40;

            float width = paint.MeasureText(msg);
            // x centers the measured width, e.g. a 50-pixel string starts at 25. y is the baseline
            // that centers the glyph box: with ascent -37 and descent 10 it is (100 - 10 + 37) / 2
            // = 63.5.
            canvas.DrawText(msg, (100 - width) / 2, (100 - paint.Descent() - paint.Ascent()) / 2, paint);
            canvas.Save();
            canvas.Restore();

            return bitmap;
        }

        /// <summary>
        /// Sets the tema.
        /// </summary>
        private void SetTema()
        {
            // Exact package-name match: the two alternate-logo packages get AtsPelrefen_Theme, and
            // every other package gets AtsMd_Main.
            switch (this.PackageName)
            {
                //Quemado Fenbetors SN
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.AtsMd_Main);
                    break;
                //Color para Logo Alternativo
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.AtsPelrefen_Theme);
                    break;

                default:
                    this.SetTheme(Resource.Style.AtsMd_Main);
                    break;
            }
        }

        /// <summary>
        /// Separators the specified view and layout
        /// </summary>
        private void Separator()
        {
            // Three separator ids. views and resourceView are walked by the same index, so both
            // arrays must keep the same length.
            View[] views = new View[3];
            int[] resourceView = { 
                                    Resource.Id.view_tarjeta_menu_left, 
                                    Resource.Id.view_tarjeta_menu_left2, 
                                    Resource.Id.view_tarjeta_menu_left3 };
            // A failed lookup is written to the console with its stack trace, and OnCreate carries
            // on.
            try
            {
                for (int i = 0; i < views.Length; i++)
                    views[i] = FindViewById<View>(resourceView[i]);
            }
            catch (Exception  e)
            {
                Console.WriteLine("AsistenciaDetalleInasistenciaDiaria::Separator Error: " + e.Message);
                Console.WriteLine("AsistenciaDetalleInasistenciaDiaria::Separator stack: " + e.StackTrace);
            }

            switch (this.PackageName)
            {
                //Color para Logo Alternativo
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    try
                    {
                        // Paints each separator only for the alternate-logo packages; an exception
                        // here is logged the same way and does not stop the activity.
                        for (int i = 0; i < views.Length; i++)
                            views[i].SetBackgroundColor(Resources.GetColor(Resource.Color.atspelrefenfamiliaseparator));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("AsistenciaDetalleInasistenciaDiaria::Separator(2) Error: " + e.Message);
                        Console.WriteLine("AsistenciaDetalleInasistenciaDiaria::Separator(2) stack: " + e.StackTrace);
                    }
                    break;
            }
        }

        private void SetColores()
        {
            // Each branch sets the toolbar color for its package. The first and default branches
            // then let SetCustomColors override it when showCustoColors returns true.
            switch (this.PackageName)
            {
                //Quemado Fenbetors SN
                case "cl.fenbetor.SchoolNet_Mobile":
                    //Toolbar
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.atsmd_primary));

                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
                //Color para Logo Alternativo
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    //layout
                    constraintLayoutAsistenciaDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.backgroundcolor));

                    //Toolbar
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.atspelrefenfamiliaprimary));

                    //linear
                    linearLayout1.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    linearLayout2.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    linearLayout3.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    linearLayout4.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                   
                    //muestraAlumnoLabel
                    detalle_inasistenciadiaria_muestraAlumnoLabel.SetTextColor(Resources.GetColor(Resource.Color.atspelrefenfamilialabeltext));
                    
                    break;
                default:
                    //Toolbar
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.atsmd_primary));

                    // Runs after the fixed toolbar color, so the custom primary color replaces it.
                    if(LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
        }

        /// <summary>
        /// Sets the color
        /// </summary>
        private void SetCustomColors()
        {
            //Obtenemos los colores customizados
            var model = LookAndFeelUtils.GenerateLookAndFeel(this);
            //Convertimos el hex de los permisos
            var primary = Android.Graphics.Color.ParseColor(model.PrincipalHexColor);
            var primaryDark = Android.Graphics.Color.ParseColor(model.SelectedHexColor);
            var primaryDarkText = Android.Graphics.Color.ParseColor(model.DarkHexColor);

            //Set personalizados en los componentes de android
            Android.Views.Window window = this.Window;
            // DrawsSystemBarBackgrounds must be set for SetStatusBarColor to take effect; the
            // status bar then matches the custom toolbar color.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(primary);

            //Toolbar
            mToolbar.SetBackgroundColor(primary);

            //layout
            constraintLayoutAsistenciaDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.backgroundcolor));
        }
    }
}
