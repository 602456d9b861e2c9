/*
 * Shows one student observation, a subject goal, or a head-teacher (PJ) observation in a detail
 * card, reading every input from session values kept by VariablesSesionController. OnCreate sets
 * the theme, finds the views, builds the toolbar and colours, then reads the student, period and
 * observation type from the session. The type decides whether ObservacionesController supplies an
 * ObservacionPj, or an Observacion plus an optional Meta, and setUIElements routes to the matching
 * display. After that, a non-empty head-teacher text stored in the session replaces the
 * observation text and hides the average row, even when no student or observation could be loaded.
 */
using System;
using Android.App;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using ZalvoTra.AL;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

using Thread = System.Threading.Thread;
using QuickAction = Java.Lang.Object;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Detalle de una observacion y el promedio de la misma
    /// </summary>
    [Activity(Label = "@string/sidebar_observaciones", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ObservacionesDetalle : AndroidX.AppCompat.App.AppCompatActivity
    {
        const string SECCION = "observaciones";
        const string PANTALLA = "detalle";

        private Alumno alumnoSeleccionado;
        private ObservacionesController observacionesController;
        private Observacion observacion;
        private ObservacionPj observacionPj;
        private ProfJefe profJefe;
        /// <summary>
        /// Observation type read from the session; OnCreate and setUIElements both compare it with
        /// ObservacionesController.OBSERVACION_PJ, so it must be set before setUIElements runs.
        /// </summary>
        private int tipoObs;

        /// <summary>
        /// Goal for the observation's subject and period; when it is non-null it is shown instead
        /// of the observation.
        /// </summary>
        private Meta meta;

        // datos para el servicio de Firebase Analytics
        private string periodoNombre;
        /// <summary>
        /// Sent to Firebase Analytics on every OnResume.
        /// </summary>
        private string screenName = "Detalle_Modulo_Observaciones";

    // UI
    ConstraintLayout constraintLayout_observacionDetalle;

        ImageView imageViewFotoAlumno;

        TextView alumnoText;
        TextView asignaturaPromedioText;
        TextView profesorText;
        TextView fechaText;
        TextView observacionText;
        TextView periodoButton;

        LinearLayout containerLayout;

        LinearLayout observacionLayout;
        LinearLayout linearLayout_observacionPromedio;
        LinearLayout linearLayout_observacionObservacion;

        /// <summary>
        /// Session store behind every detail input; it is created in OnCreate before any value is
        /// read.
        /// </summary>
        VariablesSesionController vs;

        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
        // The theme is applied before base.OnCreate and SetContentView so the inflated layout and
        // toolbar pick up its styles; views inflated before a theme change keep the old styling.
        SetTema();
            base.OnCreate(bundle);
            
        SetContentView(Resource.Layout.ObservacionesDetalle);

            Utils.setContextCulture(this);
            vs = new VariablesSesionController();

            // resources
            constraintLayout_observacionDetalle = FindViewById<ConstraintLayout>(Resource.Id.constraintLayout_observacionDetalle);

            alumnoText = FindViewById<TextView>(Resource.Id.nombre_alumno_observacion);
            asignaturaPromedioText = FindViewById<TextView>(Resource.Id.asignatura_promedio_observacion);
            profesorText = FindViewById<TextView>(Resource.Id.profesor_observacion);
            fechaText = FindViewById<TextView>(Resource.Id.fecha_observacion);
            observacionText = FindViewById<TextView>(Resource.Id.texto_observacion);
            periodoButton = FindViewById<TextView>(Resource.Id.details_observaciones_periodo_button);

            imageViewFotoAlumno = FindViewById<ImageView>(Resource.Id.imageViewFotoAlumno);

            containerLayout = FindViewById<LinearLayout>(Resource.Id.observaciones_layout);

            observacionLayout = FindViewById<LinearLayout>(Resource.Id.LinearLayout_ObservacionObservacion);
            linearLayout_observacionPromedio = FindViewById<LinearLayout>(Resource.Id.linearLayout_observacionPromedio);
            linearLayout_observacionObservacion = FindViewById<LinearLayout>(Resource.Id.linearLayout_observacionObservacion);

            // Toolbar must run before SetColores, which paints mToolbar; SetCustomColors also
            // needs constraintLayout_observacionDetalle, found above.
            Toolbar();
            SetTitleFragment(GetString(Resource.String.sidebar_information_observaciones));
            SetColores();

            // se crean objetos necesarios
            observacionesController = new ObservacionesController();

            //crea controlador Menu
            MenuController menu = new MenuController();

            //obtiene los datos para el detalle
            int idAlumno = vs.GetInt(vs.ID_ALUMNO, -1);
            // -1 and -10000 are the values returned for absent keys; if either comes back, all
            // loading below is skipped.
            int idPeriodo = vs.GetInt(vs.OBSERVACION_PERIODO, -10000);

            //obtiene el periodo
            periodoNombre = vs.GetString(vs.OBSERVACION_PERIODO_NOMBRE, "");

            if (idAlumno != -1 && idPeriodo != -10000)
            {
                //carga el alumno
                alumnoSeleccionado = menu.getAlumno(idAlumno);

                // Any value other than OBSERVACION_PJ, including the -1 default, is handled as a
                // subject observation.
                tipoObs = vs.GetInt(vs.OBSERVACION_TIPO, -1);

                if (tipoObs == ObservacionesController.OBSERVACION_PJ)
                {
                    // Loaded by student and period only; the PJ branch needs no observation id.
                    observacionPj = observacionesController.getObservacionesPj(alumnoSeleccionado.Id, idPeriodo);
                    System.Console.WriteLine("observacionPj");
                    System.Console.WriteLine(JsonConvert.SerializeObject(observacionPj));

                    // The head teacher is found by the student's course; a null result only hides
                    // the teacher line in setUIElements.
                    profJefe = menu.getProfJefeByCurso(alumnoSeleccionado.Curso);

                    //setea los elementos de la vista
                    if (observacionPj != null)
                    {
                        // setUIElements reads observacionPj.Obs on this branch, so it runs only
                        // when the load returned an object.
                        setUIElements();
                    }
                }
                else {
                    // The subject path needs an observation id; with the -1 default nothing is
                    // loaded and the card keeps its inflated content.
                    int idObservacion = vs.GetInt(vs.OBSERVACION_ID, -1);

                    string nombreAsignatura = vs.GetString(vs.OBSERVACION_NOMBRE_ASIGNATURA, string.Empty);


                    // The goal is fetched only after an observation was found, keyed by that
                    // observation's internal subject name, the student and the period; otherwise
                    // meta stays null.
                    if (idObservacion != -1)
                    {
                        //carga la observación
                        observacion = observacionesController.getObservacion(alumnoSeleccionado.Id, idPeriodo, idObservacion, nombreAsignatura);
                        System.Console.WriteLine("observacion");
                        Console.WriteLine("0");
                        System.Console.WriteLine(JsonConvert.SerializeObject(observacion));
                        Console.WriteLine("1");


                        //carga la meta
                        meta = observacion != null ? observacionesController.getMeta(observacion.NombreInternoAsig, alumnoSeleccionado.Id, idPeriodo) : null;
                        Console.WriteLine("2");


                        //setea los elementos de la vista
                        if (observacion != null)
                        {
                            Console.WriteLine("3");

                            // This call comes after meta is assigned, because setUIElements picks
                            // between goal and observation by testing meta.
                            setUIElements();
                            Console.WriteLine("4");

                        }
                        Console.WriteLine("5");

                    }
                }
            }

            // Read whether or not anything loaded above; a non-empty value overwrites the
            // observation text left by setUIElements and also fills the card when loading was
            // skipped.
            string observacionProfJefe = vs.GetString(vs.OBSERVACION_PROFESOR_JEFE, string.Empty);
            System.Console.WriteLine("observacionProfJefe");
            System.Console.WriteLine(observacionProfJefe);

            if (observacionProfJefe != string.Empty)
            {
                // Same session key as periodoNombre, read again here because this block also runs
                // when the loading block above did not.
                string periodo = vs.GetString(vs.OBSERVACION_PERIODO_NOMBRE, string.Empty);

                //se esconde el layout del promedio
                linearLayout_observacionPromedio.Visibility = ViewStates.Gone;

                // texto de la observacion
                observacionText.Text = observacionProfJefe;

                //texto del nombre del alumno en la tarjeta
                if (alumnoSeleccionado != null) alumnoText.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;

                //texto del boton del periodo
                periodoButton.Text = periodo;

                // Name and photo need the student; when it could not be loaded, the observation
                // text and period are still shown and the method stops here.
                if (alumnoSeleccionado == null) return;

                //imagen del alumno
                if (alumnoSeleccionado.Foto != null && alumnoSeleccionado.Foto != string.Empty)
                {
                    imageViewFotoAlumno.SetImageDrawable(Utils.base64ToDrawable(alumnoSeleccionado.Foto));
                }
                else
                {
                    // Initials are the first letter of the given names plus the first letter of
                    // the paternal surname; names starting with A and R give "AR", drawn by
                    // GenerateImageFromText.
                    imageViewFotoAlumno.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApPaterno.Substring(0, 1)));
                }
            }
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_close_detalle);

            SetSupportActionBar(mToolbar);
            // The close icon replaces the default up arrow; tapping it raises
            // Android.Resource.Id.Home, which OnOptionsItemSelected turns into Finish.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_close_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        //Para modificar el titulo del toolbar 
        public void SetTitleFragment(string title)
        {
            FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_close_detalle)
                        .FindViewById<TextView>(Resource.Id.ToolbarTitle).Text = title;
            // Clearing the activity title keeps the action bar from drawing its own title next to
            // the custom ToolbarTitle text.
            this.Title = string.Empty;
        }

        #region handlers    
        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so coming back to this screen from another one logs it again.
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            //click en el boton regresar
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Finish closes only this detail screen, returning to the previous activity on the
                // back stack.
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region private
        /// <summary>
        /// setea todos los elementos de la vista
        /// </summary>
        private void setUIElements()
        {
            // datos comunes
            //nombre alumno
            alumnoText.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;

            //boton del periodo
            periodoButton.Text = periodoNombre;

            // datos del profesor jefe                    
            string observacionProfJefe = vs.GetString(vs.OBSERVACION_PROFESOR_JEFE, string.Empty);

            // Same check as at the end of OnCreate; the PJ branch below may still replace
            // observacionText when observacionPj.Obs is non-empty, and OnCreate then sets the
            // head-teacher text again.
            if (observacionProfJefe != string.Empty)
            {
                //se esconde el layout del promedio
                linearLayout_observacionPromedio.Visibility = ViewStates.Gone;

                // texto de la observacion
                observacionText.Text = observacionProfJefe;
            }

            // datos del profesor por asignatura
            // si la observacion es de tipo PJ
            if (tipoObs == ObservacionesController.OBSERVACION_PJ)
            {
                // imagen del alumno
                if (alumnoSeleccionado.Foto != null && alumnoSeleccionado.Foto != string.Empty)
                {
                    // A stored Base64 photo is decoded; a null or empty value falls back to an
                    // initials tile.
                    imageViewFotoAlumno.SetImageDrawable(Utils.base64ToDrawable(alumnoSeleccionado.Foto));
                }
                else
                {
                    imageViewFotoAlumno.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApPaterno.Substring(0, 1)));

                }

                // si el profjefe no es nulo, los datos serán los del PJ
                asignaturaPromedioText.Text = GetString(Resource.String.Profesor_Jefe);

                // Both a missing head teacher and one with an empty name collapse the teacher line
                // with Gone, so it takes no space.
                if (profJefe != null)
                {
                    if (!string.IsNullOrEmpty(profJefe.NombreCompleto))
                    {
                        profesorText.Text = profJefe.NombreCompleto;
                    }
                    else
                    {
                        profesorText.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    profesorText.Visibility = ViewStates.Gone;
                }

                // Invisible, unlike Gone, keeps the date row's space in the layout; none of the
                // three display paths shows a date.
                fechaText.Visibility = ViewStates.Invisible;

                // texto de la observacion
                if (!string.IsNullOrEmpty(observacionPj.Obs))
                {
                    // An empty PJ text leaves observacionText as it was: the layout default, or
                    // the head-teacher text set above.
                    observacionText.Text = observacionPj.Obs;
                }
            }
            else
            {
                // With a goal for the subject and period, the goal is shown.
                if (meta != null)
                {
                    _mostrarMeta();
                }
                else
                {
                    // Without a goal, the subject observation fills the card, including the photo.
                    _mostrarObservacion();
                }
            }
        }

        /// <summary>
        /// muestra la observacion en la vista
        /// </summary>
        private void _mostrarObservacion()
        {
            // en la tarjetita
            // se muestra la foto del alumno o en su defecto imagen textual for default
            if (alumnoSeleccionado.Foto != null && alumnoSeleccionado.Foto != string.Empty)

            {
                imageViewFotoAlumno.SetImageDrawable(Utils.base64ToDrawable(alumnoSeleccionado.Foto));
            }
            else
            {
                imageViewFotoAlumno.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApPaterno.Substring(0, 1)));
            }

            //si la observacion es por asignatura, se muestran los nombres de las asignaturas          
            if (!string.IsNullOrEmpty(observacion.NombreInternoAsig))
            {
                // When the subject name is empty the label keeps its layout text, and the average
                // is appended to that; subject "Historia" with Promedio "5.8" gives "Historia
                // (<Promedio string> 5.8)".
                asignaturaPromedioText.Text = observacion.NombreInternoAsig;
            }

            //si el promedio de la observacion es distinto de vacio
            if (!string.IsNullOrEmpty(observacion.Promedio))
            {
                //concatena el promedio a la asignatura
                asignaturaPromedioText.Text = asignaturaPromedioText.Text + " (" + GetString(Resource.String.Promedio) + " " + observacion.Promedio + ")";
            }

            // se muestra el nombre del profesor
            if (!string.IsNullOrEmpty(observacion.NombreCompletoProf))
            {
                // The Profesor label is followed by the name; an empty name hides the whole line.
                profesorText.Text = GetString(Resource.String.Profesor) + " " + observacion.NombreCompletoProf;
            }
            else
            {
                profesorText.Visibility = ViewStates.Gone;
            }

            fechaText.Visibility = ViewStates.Invisible;

            // texto de la observacion
            if (!string.IsNullOrEmpty(observacion.Obs))
            {
                observacionText.Text = observacion.Obs;
            }
            else
            {
                // The text is cleared explicitly, so an empty observation never shows the layout's
                // default text.
                observacionText.Text = "";
            }
        }

        /// <summary>
        /// muestra la meta en la vista
        /// </summary>
        private void _mostrarMeta()
        {
            //si la meta es por asignatura, se muestran los nombres de las asignaturas
            if (!string.IsNullOrEmpty(meta.NombreInternoAsig))
            {
                // The goal path sets no photo and no average; only subject, teacher and detail
                // text come from the goal.
                asignaturaPromedioText.Text = meta.NombreInternoAsig;
            }

            // se muestra el nombre del profesor
            if (!string.IsNullOrEmpty(meta.NombreCompletoProf))
            {
                profesorText.Text = GetString(Resource.String.Profesor) + " " + meta.NombreCompletoProf;
            }
            else
            {
                // Unlike _mostrarObservacion, an empty teacher name blanks the text but keeps the
                // line visible.
                profesorText.Text = "";
            }

            fechaText.Visibility = ViewStates.Invisible;

            // texto de la observacion
            if (!string.IsNullOrEmpty(meta.Detalle))
            {
                // An empty Detalle leaves observacionText unchanged.
                observacionText.Text = meta.Detalle;
            }
        }

        /// <summary>
        /// genera un cuadrado celeste con las iniciales del nombre del alumno
        /// para ser mostradas como foto de perfil
        /// </summary>
        public Bitmap GenerateImageFromText(string msg)
        {
            // Fixed 100x100 pixel tile filled with the light blue colour resource, with dark text
            // on top.
            Bitmap bitmap = Bitmap.CreateBitmap(100, 100, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            canvas.DrawColor(this.Resources.GetColor(Resource.Color.schoolnet_light_blue));

            Paint paint = new Paint();

            paint.TextAlign = Paint.Align.Left;
            paint.AntiAlias = true;
            paint.Color = this.Resources.GetColor(Resource.Color.schoolnet_dark_font);
            paint.TextSize = 40;

            // With left alignment, x is the text's left edge, so half the unused width centres it:
            // a measured width of 50 gives x = (100 - 50) / 2 = 25.
            float textWidth = paint.MeasureText(msg);
            // Ascent is negative, so the baseline is the box centre shifted by the glyph height:
            // say ascent -37 and descent 10 give y = (100 - 10 + 37) / 2 = 63.5.
            canvas.DrawText(msg, (100 - textWidth) / 2f, (100 - paint.Descent() - paint.Ascent()) / 2f, paint);

            canvas.Save();
            canvas.Restore();

            return bitmap;
        }
        #endregion

        private void SetTema()
        {
            // The theme is chosen by application package name; unknown packages get the SchoolNet
            // style, the same as the first case.
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.SchoolNet);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    SetTheme(Resource.Style.PelreFen);
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.PelreFen);
                    break;
                default:
                    SetTheme(Resource.Style.SchoolNet);
                    break;
            }
        }

        private void SetColores()
        {
            // Custom school colours are applied only for the SchoolNet package and the default
            // case, and only when LookAndFeelController allows them. The PelreFen packages always
            // keep dark gray.
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    // When custom colours apply, this white background is replaced by the
                    // principal colour.
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.SchoolNet_WhiteColor));
                    if (LookAndFeelController.showCustoColors()) SetCustomColors();
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.PelreFen_DarkGrayColor));
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.PelreFen_DarkGrayColor));
                    break;
                default:
                    // Unknown packages start dark gray like the PelreFen ones but, unlike them,
                    // can still switch to custom colours.
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.PelreFen_DarkGrayColor));
                    if (LookAndFeelController.showCustoColors()) SetCustomColors();
                    break;
            }
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors look = LookAndFeelUtils.GenerateLookAndFeel(this);
            // The principal colour comes as a hex string from the generated look-and-feel and is
            // used for both the status bar and the toolbar.
            Android.Graphics.Color principalHexColor = Android.Graphics.Color.ParseColor(look.PrincipalHexColor);
            Android.Views.Window window = Window;
            // The window must draw the system bar backgrounds for SetStatusBarColor to take
            // effect.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(principalHexColor);
            mToolbar.SetBackgroundColor(principalHexColor);

            // Custom colours also switch the page background to the gray base colour.
            constraintLayout_observacionDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.SchoolNet_GrayColorBase1));
        }
    }
}
