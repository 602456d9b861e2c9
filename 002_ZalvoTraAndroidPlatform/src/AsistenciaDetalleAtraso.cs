/*
 * Shows the detail of one late arrival (Atraso) for a student. OnCreate picks a theme from the
 * package name, inflates the layout, rebuilds the student from the "alumnoObj" intent extra and
 * caches the view references. It then runs Toolbar, SetColores and muestraDetalle in that order,
 * since SetColores paints the mToolbar that Toolbar assigns. muestraDetalle takes the record id
 * from the INASISTENCIA_INDICE session variable and loads the Atraso and the per-level display
 * config through AsistenciaController. It then fills each row or hides it. OnResume reports the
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
using AndroidMaterial = Google.Android.Material;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Vista - Muestra Atraso, detalle de dia
    /// </summary>
    [Activity(Label="@string/sidebar_asistencia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AsistenciaDetalleAtraso : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// El nombre de la seccion
        /// </summary>
        string screenName = "Modulo_Asistencia_Detalle_Atraso";
        private const string SECCION = "asistencia";
        private const string PANTALLA = "detalle_atraso";
        /// <summary>
        /// Student rebuilt in OnCreate from the "alumnoObj" extra; muestraDetalle reads its Id,
        /// NivelNumero, Nombres, ApPaterno, Curso and Foto, so it must be set before that call.
        /// </summary>
        Alumno alumnoSeleccionado;
        ZalvoTra.AL.AsistenciaController asistenciaDataLayer;
        /// <summary>
        /// Per-level display flags read in muestraDetalle; a value of 1 in AtrasosIntersesiones or
        /// AtrasosObservaciones turns the matching row on, and any other value hides it.
        /// </summary>
        ConfigVisualizacionConducta configVisualizacionConducta;
        Atraso atraso;
        string alumnoSerializado;
        /// <summary>
        /// Session variable store; only its INASISTENCIA_INDICE entry is read on this screen.
        /// </summary>
        ZalvoTra.AL.VariablesSesionController vs;
        /// <summary>
        /// Id of the record to show, read from the session; it is -1 when no entry was stored.
        /// </summary>
        int idresultado;

        protected override void OnCreate(Bundle bundle)
        {
            // Select Activity Theme
            SetTema();

            // The theme is applied above, before this call and before SetContentView, because
            // views inflated under one theme keep its attributes when the theme is changed later.
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.asistenciadetalleatraso);

            Utils.setContextCulture(this);

            vs = new ZalvoTra.AL.VariablesSesionController();

            // The calling screen must put the serialized student under the "alumnoObj" key;
            // GetStringExtra returns null when the extra is absent.
            this.alumnoSerializado = this.Intent.GetStringExtra("alumnoObj");

            this.alumnoSeleccionado = UtilesString.deserializeAlumno(alumnoSerializado);

            this.asistenciaDataLayer = new ZalvoTra.AL.AsistenciaController();

            // SetTitleFragment looks up the toolbar by id on its own, so it only needs the layout
            // inflated above, not the Toolbar() call below.
            SetTitleFragment(Resources.GetString(Resource.String.inasistencias));


            // Create your application here
            imageView_foto_alumno = FindViewById<ImageView>(Resource.Id.imageView_foto_alumno);
            linearLayoutAsistenciaDetalleAtraso = FindViewById<LinearLayout>(Resource.Id.linearLayoutAsistenciaDetalleAtraso);
            detalle_atraso_muestraAlumnoLabel = FindViewById<TextView>(Resource.Id.detalle_atraso_muestraAlumnoLabel);
            detalle_atraso_encabezado_fecha_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_encabezado_fecha_Label);
            detalle_atraso_despliegue_fecha_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_despliegue_fecha_Label);
            detalle_atraso_intersesion_layout = FindViewById<LinearLayout>(Resource.Id.detalle_atraso_intersesion_layout);
            detalle_atraso_encabezado_intersesion_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_encabezado_intersesion_Label);
            detalle_atraso_despliegue_intersesion_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_despliegue_intersesion_Label);
            detalle_atraso_encabezado_observacion_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_encabezado_observacion_Label);
            detalle_atraso_despliegue_observacion_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_despliegue_observacion_Label);
            detalle_atraso_observacion_layout = FindViewById<LinearLayout>(Resource.Id.detalle_atraso_observacion_layout);
            detalle_atraso_despliegue_curso_Label = FindViewById<TextView>(Resource.Id.detalle_atraso_despliegue_curso_Label);
            detalle_inasistenciahoradetalle_alumno_layout = FindViewById<LinearLayout>(Resource.Id.detalle_inasistenciahoradetalle_alumno_layout);
            detalle_inasistenciahoradetalle_curso_layout = FindViewById<LinearLayout>(Resource.Id.detalle_inasistenciahoradetalle_curso_layout);
            detalle_inasistenciahoradetalle_fecha_layout = FindViewById<LinearLayout>(Resource.Id.detalle_inasistenciahoradetalle_fecha_layout);

            // Must run before SetColores, which sets the background of the mToolbar field assigned
            // here.
            Toolbar();

            SetColores();

            // Runs last; it only sets text, images and visibility, so the colors set above are
            // left as they are.
            muestraDetalle();
        }

        /// <summary>
        /// View references cached once in OnCreate; every method below assumes they were assigned
        /// there.
        /// </summary>
        LinearLayout linearLayoutAsistenciaDetalleAtraso;
        TextView detalle_atraso_muestraAlumnoLabel;
        TextView detalle_atraso_encabezado_fecha_Label;
        TextView detalle_atraso_despliegue_fecha_Label;
        ImageView imageView_foto_alumno;
        LinearLayout detalle_atraso_intersesion_layout;
        TextView detalle_atraso_encabezado_intersesion_Label;
        TextView detalle_atraso_despliegue_intersesion_Label;
        TextView detalle_atraso_encabezado_observacion_Label;
        TextView detalle_atraso_despliegue_observacion_Label;
        LinearLayout detalle_atraso_observacion_layout;
        TextView detalle_atraso_despliegue_curso_Label;

        /// <summary>
        /// Card containers for the student, course and date rows; only the alternate-logo branch of
        /// SetColores touches them, to give them the curved decoration drawable.
        /// </summary>
        LinearLayout detalle_inasistenciahoradetalle_alumno_layout;
        LinearLayout detalle_inasistenciahoradetalle_curso_layout;
        LinearLayout detalle_inasistenciahoradetalle_fecha_layout;

        V7Toolbar mToolbar;

        /// <summary>
        /// Toolbar para mostrar las notificaciones
        /// </summary>
        private void Toolbar()
        {
            // Makes the layout's toolbar the support action bar, so SupportActionBar is non-null
            // below and the up arrow appears; its taps arrive in OnOptionsItemSelected as the Home
            // id.
            mToolbar = FindViewById<V7Toolbar>(Resource.Id.toolbar);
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
            // Clearing the activity title keeps the action bar from drawing a second title beside
            // the custom toolbar_title text view.
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            // Tracking runs in OnResume, so the screen name is reported each time the activity
            // comes back to the foreground, not only when it is created.
            base.OnResume();
            //Add analytics
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Android.Resource.Id.Home is the id of the up arrow enabled in Toolbar(); finishing
            // returns to the calling activity, and every other item goes to the base class.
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
            // The config depends on the student's level, so students in different levels can see
            // different rows for the same kind of record.
            configVisualizacionConducta = asistenciaDataLayer.getConfigVisualizacionConductaXNivel(alumnoSeleccionado.NivelNumero);//Saca la configuracion de visualizacion de conducta por nivel.

            //Recupera la ID de la inasistencia para mostrar el detalle.
            idresultado = vs.GetInt(vs.INASISTENCIA_INDICE,-1);
            // The stored id, or -1 when nothing was stored, is passed straight to getAtrasoXid
            // below.
            System.Console.WriteLine("idresultado: "+idresultado.ToString());

            //Get the atraso con base al idresultado seleccionado
            atraso=asistenciaDataLayer.getAtrasoXid(idresultado);

            //variable que mostrara el nombre del alumno como titulo.
            detalle_atraso_muestraAlumnoLabel.Text = alumnoSeleccionado.Nombres;

            //muestra el curso
            detalle_atraso_despliegue_curso_Label.Text = alumnoSeleccionado.Curso;

            // A non-empty base64 Foto is decoded into a drawable; otherwise an initials avatar is
            // drawn, e.g. Nombres starting with M and ApPaterno starting with T give "MT". Both
            // names need at least one character for Substring(0, 1).
            if (alumnoSeleccionado.Foto != null && alumnoSeleccionado.Foto != string.Empty)
            {
                imageView_foto_alumno.SetImageDrawable(Utils.base64ToDrawable(alumnoSeleccionado.Foto));
            }
            else {
                imageView_foto_alumno.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApPaterno.Substring(0, 1)));

            }

            //muestra fecha
            if (atraso.Fecha.HasValue)
            {
                // The date is formatted for the current culture with the year included; a null
                // Fecha hides the label instead of leaving it empty.
                detalle_atraso_despliegue_fecha_Label.Text = new Utils().obtenerFechaPorCultura_conAnio(this, atraso.Fecha.Value,true);
            }
            else
            {
                detalle_atraso_despliegue_fecha_Label.Visibility = ViewStates.Gone;
            }

            //Muestra intersesión
            if (configVisualizacionConducta.AtrasosIntersesiones == 1)//Si es 1, debe mostrar el label.
            {
                // Reached only when the level config's AtrasosIntersesiones is 1: Intersesion 1
                // prints the Si string and any other value prints No. With any other config value
                // the whole intersesion layout is hidden.
                if (atraso.Intersesion == 1)//Pregunta si es inter sesion 
                {
                    detalle_atraso_despliegue_intersesion_Label.Text = Resources.GetString(Resource.String.Si);
                }
                else
                {
                    detalle_atraso_despliegue_intersesion_Label.Text = Resources.GetString(Resource.String.No);
                }
            }
            else
            {
                // Hiding the layout removes both header and value, and Gone also frees the space
                // the row took.
                detalle_atraso_intersesion_layout.Visibility = ViewStates.Gone;
            }

            //Muestra observación
            if (configVisualizacionConducta.AtrasosObservaciones == 1 && !String.IsNullOrEmpty(atraso.Observacion))		// Si no hay observacion o no se debe mostrar, se oculta el layout
            {
                // Reached only when the config allows observations and the text is non-empty;
                // config 1 with an empty or null Observacion still hides the layout.
                System.Console.WriteLine("atraso.Observacion:: " + atraso.Observacion);
                detalle_atraso_despliegue_observacion_Label.Text = atraso.Observacion;
            }
            else
            {
                detalle_atraso_observacion_layout.Visibility = ViewStates.Gone;
            }
        }

        //Bitmap Generator
        public Android.Graphics.Bitmap GenerateImageFromText(string msg)
        {
            // Draws msg on a 100 by 100 ARGB_8888 square filled with colorotros, with the text in
            // the background color at size 40.
            Bitmap bitmap = Bitmap.CreateBitmap(100, 100, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            canvas.DrawColor(Resources.GetColor(Resource.Color.colorotros));
            Paint paint = new Paint();
            paint.TextAlign = Paint.Align.Left;
            paint.AntiAlias = true;
            paint.Color = Resources.GetColor(Resource.Color.background);
            paint.TextSize = 40;

            float width = paint.MeasureText(msg);
            // x centers the measured width: a 50-pixel-wide string starts at 25. y is the baseline
            // that centers the glyph box; ascent is negative, so with ascent -37 and descent 10
            // the baseline is (100 - 10 + 37) / 2 = 63.5.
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
            // Matches the exact package name: the two alternate-logo packages get
            // AtsPelrefen_Theme, and every other package, the first case included, gets
            // AtsMd_Main.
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
            // Collects the two separator views by id and paints them with the separator color only
            // for the alternate-logo packages; other packages keep the colors from the layout.
            View[] views = new View[2];
            int[] resourceView = { Resource.Id.view_tarjeta_menu_left, Resource.Id.view_tarjeta_menu_left2 };
            for (int i = 0; i < views.Length; i++)
                views[i] = FindViewById<View>(resourceView[i]);

            switch (this.PackageName)
            {
                //Color para Logo Alternativo
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    for (int i = 0; i < views.Length; i++)
                        views[i].SetBackgroundColor(Resources.GetColor(Resource.Color.atspelrefenfamiliaseparator));
                    break;
            }
        }

        private void SetColores()
        {
            // Each branch sets the toolbar and header colors for its package. The first and
            // default branches then let SetCustomColors override the toolbar and status bar when
            // showCustoColors returns true. The alternate-logo branch never applies custom colors.
            switch (this.PackageName)
            {
                //Quemado Fenbetors SN
                case "cl.fenbetor.SchoolNet_Mobile":
                    ////Toolbar
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.atsmd_primary));

                    //// Change encabezados text color
                    detalle_atraso_encabezado_fecha_Label.SetTextColor(Resources.GetColor(Resource.Color.atsmd_text_white));
                    detalle_atraso_encabezado_intersesion_Label.SetTextColor(Resources.GetColor(Resource.Color.atsmd_text_white));
                    detalle_atraso_encabezado_observacion_Label.SetTextColor(Resources.GetColor(Resource.Color.atsmd_text_white));

                    // Runs after the fixed colors, so the custom primary color replaces the
                    // toolbar color just set.
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
                //Color para Logo Alternativo
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":

                    //linear
                    linearLayoutAsistenciaDetalleAtraso.SetBackgroundColor(Resources.GetColor(Resource.Color.backgroundcolor));

                    //Toolbar
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.atspelrefenfamiliaprimary));

                    //muestraAlumnoLabel
                    detalle_atraso_muestraAlumnoLabel.SetTextColor(Resources.GetColor(Resource.Color.atspelrefenfamilialabeltext));

                    // Change encabezados text color
                    detalle_atraso_encabezado_fecha_Label.SetTextColor(Resources.GetColor(Resource.Color.atspelrefenfamilialabeltext));
                    detalle_atraso_encabezado_intersesion_Label.SetTextColor(Resources.GetColor(Resource.Color.atspelrefenfamilialabeltext));
                    detalle_atraso_encabezado_observacion_Label.SetTextColor(Resources.GetColor(Resource.Color.atspelrefenfamilialabeltext));

                    // Gives every detail card the same curved decoration drawable in the
                    // alternate-logo packages.
                    detalle_atraso_intersesion_layout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    detalle_atraso_observacion_layout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    detalle_inasistenciahoradetalle_alumno_layout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    detalle_inasistenciahoradetalle_curso_layout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));
                    detalle_inasistenciahoradetalle_fecha_layout.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.atspelrefenfamiliacurvedecorationlayout));

                    break;
                default:
                    //Toolbar
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.atsmd_primary));

                    // Only this branch gives the student name label a primary-colored background.
                    detalle_atraso_muestraAlumnoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.atsmd_primary));

                    // Change encabezados text color
                    detalle_atraso_encabezado_fecha_Label.SetTextColor(Resources.GetColor(Resource.Color.atsmd_text_white));
                    detalle_atraso_encabezado_intersesion_Label.SetTextColor(Resources.GetColor(Resource.Color.atsmd_text_white));
                    detalle_atraso_encabezado_observacion_Label.SetTextColor(Resources.GetColor(Resource.Color.atsmd_text_white));

                    if (LookAndFeelController.showCustoColors())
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
            // ParseColor takes strings in the #RRGGBB or #AARRGGBB form; these come from the
            // look-and-feel model built above.
            var primaryDark = Android.Graphics.Color.ParseColor(model.SelectedHexColor);
            var primaryDarkText = Android.Graphics.Color.ParseColor(model.DarkHexColor);

            //Set personalizados en los componentes de android
            Android.Views.Window window = this.Window;
            // DrawsSystemBarBackgrounds must be set for SetStatusBarColor to take effect; the
            // status bar then matches the toolbar's custom primary color.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(primary);

            //toolbar
            mToolbar.SetBackgroundColor(primary);

            //layout
            linearLayoutAsistenciaDetalleAtraso.SetBackgroundColor(Resources.GetColor(Resource.Color.backgroundcolor));
        }
    }
}
