/*
 * Shows the detail of one conduct record, either an annotation, a suspension or a punishment, for
 * the student kept in session. OnCreate sets the package-based theme before base.OnCreate, reads
 * the record type, record id and student id from session variables, and loads the student and that
 * level's conduct configuration before looking up every view. Toolbar must run before
 * SetTitleFragment and SetColores because both use mToolbar. setUIElements then fills the three
 * optional rows, the teacher row and the observation row, or hides them, by record type and
 * configuration flags. A missing photo is replaced with a grey bitmap of initials.
 */
using System;
using System.Text;
using Firebase.Iid;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Autofac;
using Java.Lang;
using Java.Util;
using Newtonsoft.Json;
using Android.Locations;
using ZalvoTra.AL;
using Firebase;
using Android.Graphics;
using Android.Util;
using AndroidX.AppCompat.App;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/sidebar_conducta", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ConductaDetalle : AppCompatActivity
    {
        Alumno hijoSeleccionado;
        int tipoDeUsuario;
        const string SECCION = "conducta";
        const string PANTALLA = "detalle";

        int tipoConductaSel; // si es: anotacion, suspension, castigo
        int idConductaSel; // id de anotacion, suspension etc

        ConfigVisualizacionConducta configConducta;
        Anotaciones anotacion;
        Suspensiones suspension;
        Castigos castigo;
        ConductaController conductaDataLayer;

        TextView profesorText;
        TextView op1Text;
        TextView op2Text;
        TextView op3Text;
        TextView motivoText;
        TextView observacionText;
        TextView op1Label;
        TextView op2Label;
        TextView op3Label;
        LinearLayout profesorLayout;
        LinearLayout op1Layout;
        LinearLayout op2Layout;
        LinearLayout op3Layout;
        LinearLayout motivoLayout;
        LinearLayout observacionLayout;
        LinearLayout linearLayoutConductaDetalle;
        TextView nombreHijoView;
        ImageView fotoHijo;
        ImageView fotoProfesor;

        ZalvoTra.AL.VariablesSesionController vs;
        
        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        /// <summary>
        /// The screen name sent to Firebase Analytics each time the activity resumes.
        /// </summary>
        private string screenName = "Detalle_Modulo_Conducta";
        

        protected override void OnCreate(Bundle bundle)
        {
            // The theme has to be applied before base.OnCreate and SetContentView so that the
            // inflated layout picks it up.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.conducta_detalle);
            Utils.setContextCulture(this);

            vs = new VariablesSesionController();
            conductaDataLayer = new ConductaController();

            // -1 is the fallback when the session holds no type or id; setUIElements treats any
            // type outside the annotation and suspension constants as a punishment.
            tipoConductaSel = vs.GetInt(vs.CONDUCTA_TIPO, -1);
            idConductaSel = vs.GetInt(vs.CONDUCTA_ID_CONDUCTA, -1);

            tipoDeUsuario = vs.GetInt(vs.TIPO_USUARIO, -1);

            // obtener el hijo
            MenuController md = new MenuController();
            // The student is looked up by the id kept in session; its NivelNumero selects the
            // conduct configuration on the next step and it must not be null.
            hijoSeleccionado = md.getAlumno(vs.GetInt(vs.ID_ALUMNO, -1));

            //config
            configConducta = conductaDataLayer.GetConfig(hijoSeleccionado.NivelNumero);

            //Controles
            linearLayoutConductaDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutConductaDetalle);
            profesorText = FindViewById<TextView>(Resource.Id.conductaDetalleProfesor);
            op1Text = FindViewById<TextView>(Resource.Id.conductaDetalleOp1);
            op2Text = FindViewById<TextView>(Resource.Id.conductaDetalleOp2);
            op3Text = FindViewById<TextView>(Resource.Id.conductaDetalleOp3);
            motivoText = FindViewById<TextView>(Resource.Id.conductaDetalleMotivo);
            observacionText = FindViewById<TextView>(Resource.Id.conductaDetalleObservacion);
            op1Label = FindViewById<TextView>(Resource.Id.conductaDetalleOp1Label);
            op2Label = FindViewById<TextView>(Resource.Id.conductaDetalleOp2Label);
            op3Label = FindViewById<TextView>(Resource.Id.conductaDetalleOp3Label);
            profesorLayout = FindViewById<LinearLayout>(Resource.Id.conductaDetalleProfesorLayout);
            op1Layout = FindViewById<LinearLayout>(Resource.Id.conductaDetalleOp1layout);
            op2Layout = FindViewById<LinearLayout>(Resource.Id.conductaDetalleOp2Layout);
            op3Layout = FindViewById<LinearLayout>(Resource.Id.conductaDetalleOp3Layout);
            motivoLayout = FindViewById<LinearLayout>(Resource.Id.conductaDetalleMotivoLayout);
            observacionLayout = FindViewById<LinearLayout>(Resource.Id.conductaDetalleObservacionLayout);
            nombreHijoView = FindViewById<TextView>(Resource.Id.nombreHijo);
            fotoHijo = FindViewById<ImageView>(Resource.Id.foto_hijo_menu);
            fotoProfesor = FindViewById<ImageView>(Resource.Id.fotoProfesor);

            // Order matters: Toolbar assigns mToolbar, which SetTitleFragment, SetColores and
            // SetCustomColors all use. setUIElements only fills content, so it runs last.
            Toolbar();
            SetTitleFragment(this.Resources.GetString(Resource.String.gestionDePersonas));
            Separator();
            SetColores();
            setUIElements();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Registers the toolbar as the action bar and shows the custom back arrow; tapping
            // that arrow raises Android.Resource.Id.Home, which OnOptionsItemSelected handles.
            SetSupportActionBar (mToolbar);
			SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.arrow_back_check);
			SupportActionBar.SetHomeButtonEnabled (true);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
        }

        public void SetTitleFragment(string title)
        {
            // Writes the title into the toolbar's own TextView and clears the activity Title so
            // the action bar does not show a second title.
            TextView titleToolbar = mToolbar.FindViewById<TextView>(Resource.Id.title_toolbar) as TextView;
            titleToolbar.Text = title;
            Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Tracking runs on every resume, not only on creation, so coming back to this screen
            // is recorded again.
            UtilesFirebase fb = new UtilesFirebase();
            fb.trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The up arrow just finishes this activity, returning to whatever screen started
                // it.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /**
         * Method to set UI elements.
         */
        private void setUIElements()
        {
            

            // The header shows the student's names and course joined by " - ".
            nombreHijoView.Text = hijoSeleccionado.Nombres + " - " + hijoSeleccionado.Curso;
            // A non-blank base64 photo is decoded into a drawable. Otherwise the first letter of
            // ApPaterno and of Nombres are drawn, so both must be non-empty; for example, "Xy" and
            // "Zw" give "XZ".
            if (hijoSeleccionado.Foto != null && hijoSeleccionado.Foto.Trim() != string.Empty)
            {
                fotoHijo.SetImageDrawable(Utils.base64ToDrawable(hijoSeleccionado.Foto));
            }
            else
            {
                Bitmap hijoIniciales = GenerateImageFromText(hijoSeleccionado.ApPaterno.Substring(0, 1) + hijoSeleccionado.Nombres.Substring(0, 1));
                fotoHijo.SetImageBitmap(hijoIniciales);
            }


            // The three annotation menu types share one layout. The date goes in the first
            // optional row, and the second and third rows are always hidden.
            if (tipoConductaSel == Conducta.MENU_NEGATIVAS || tipoConductaSel == Conducta.MENU_POSITIVAS ||
                tipoConductaSel == Conducta.MENU_NEUTRAS)
            {

                anotacion = conductaDataLayer.getAnotacionById(idConductaSel);
                // Annotations always show the teacher row; suspensions and punishments gate it
                // behind a configuration flag.
                profesorText.Text = anotacion.NombreComunProf;

                if (anotacion.FotoProf != null && anotacion.FotoProf.Trim() != string.Empty)
                {
                    fotoProfesor.SetImageDrawable(Utils.base64ToDrawable(anotacion.FotoProf));
                }
                else
                {
                    // Initials are the first two characters of the teacher's common name, or the
                    // whole name when it has two or fewer characters; a null name becomes "". For
                    // example, "Prof. X" gives "Pr" and "Al" stays "Al".
                    string nombreProf = anotacion.NombreComunProf ?? "";
                    Bitmap profesorIniciales = GenerateImageFromText(nombreProf.Length > 2 ? nombreProf.Substring(0, 2) : nombreProf);
                    fotoProfesor.SetImageBitmap(profesorIniciales);
                }

                // Dates are stored as text, parsed with en-US rules, and shown with the year in
                // the device culture; a null or empty date hides the first row.
                if (anotacion.Fecha != null && anotacion.Fecha.Length > 0)
                {
                    op1Label.Text = this.Resources.GetString(Resource.String.fecha);
                    var date = DateTime.Parse(anotacion.Fecha, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    op1Text.Text = new Utils().obtenerFechaPorCultura_conAnio(this, date, true);
                }
                else
                {
                    op1Layout.Visibility = ViewStates.Gone;
                }
                op2Layout.Visibility = ViewStates.Gone;
                op3Layout.Visibility = ViewStates.Gone;
                motivoText.Text = anotacion.Motivo;
                // Observations are shown only when the configuration flag equals 1; any other
                // value hides the whole observation row.
                if (configConducta.AnotacionesObservaciones == 1)
                {
                    observacionText.Text = anotacion.Observacion;
                } else
                {
                    observacionLayout.Visibility = ViewStates.Gone;
                }
              
            }
            else if (tipoConductaSel == Conducta.MENU_SUSPENSIONES)
            {
                // Suspensions use the first row for the start date and the second for the end
                // date; the third row is always hidden.
                suspension = conductaDataLayer.getSuspensionById(idConductaSel);
                // The teacher row appears only when SuspensionesProfesor equals 1. The teacher
                // photo below is set either way.
                if (configConducta.SuspensionesProfesor == 1)
                {
                    profesorText.Text = suspension.NombreComunProf;
                }
                else
                {
                    profesorLayout.Visibility = ViewStates.Gone;
                }

                if (suspension.FotoProf != null && suspension.FotoProf.Trim() != string.Empty)
                {
                    fotoProfesor.SetImageDrawable(Utils.base64ToDrawable(suspension.FotoProf));
                }
                else
                {
                    // This takes exactly two characters of the teacher's name, so NombreComunProf
                    // must be non-null and at least two characters long here.
                    Bitmap profesorIniciales = GenerateImageFromText(suspension.NombreComunProf.Substring(0, 2) ?? "");
                    fotoProfesor.SetImageBitmap(profesorIniciales);
                }


                // FechaDesde and FechaHasta must be non-null; only an empty string hides their
                // rows, and non-empty text must parse as an en-US date.
                if (suspension.FechaDesde.Length > 0)
                {
                    op1Label.Text = this.Resources.GetString(Resource.String.fechaDesde);
                    var date = DateTime.Parse(suspension.FechaDesde, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    op1Text.Text = new Utils().obtenerFechaPorCultura_conAnio(this, date, true);
                }
                else
                {
                    op1Layout.Visibility = ViewStates.Gone;
                }
                if (suspension.FechaHasta.Length > 0)
                {
                    op2Label.Text = this.Resources.GetString(Resource.String.fechaHasta);
                    var date = DateTime.Parse(suspension.FechaHasta, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    op2Text.Text = new Utils().obtenerFechaPorCultura_conAnio(this, date, true);
                }
                else
                {
                    op2Layout.Visibility = ViewStates.Gone;
                }
                op3Layout.Visibility = ViewStates.Gone;
                motivoText.Text = suspension.Motivo;
                if (configConducta.SuspensionesObservaciones == 1)
                {
                    observacionText.Text = suspension.Observacion;
                }
                else
                {
                    observacionLayout.Visibility = ViewStates.Gone;
                }
               
            }
            else // tramo castigo
            {
                // Any type that is not an annotation or a suspension is loaded as a punishment
                // with the selected id.
                castigo = conductaDataLayer.getCastigoById(idConductaSel);
                // The teacher row depends on CastigosProfesor equal to 1.
                if (configConducta.CastigosProfesor == 1)
                {
                    profesorText.Text = castigo.NombreComunProf;
                }
                else
                {
                    profesorLayout.Visibility = ViewStates.Gone;
                }

                if (castigo.FotoProf != null && castigo.FotoProf.Trim() != string.Empty)
                {
                    fotoProfesor.SetImageDrawable(Utils.base64ToDrawable(castigo.FotoProf));
                }
                else
                {
                    // As with suspensions, the name must have at least two characters for
                    // Substring(0, 2).
                    Bitmap profesorIniciales = GenerateImageFromText(castigo.NombreComunProf.Substring(0, 2) ?? "");
                    fotoProfesor.SetImageBitmap(profesorIniciales);
                }


                // Fecha must be non-null here; an empty string hides the date row.
                if (castigo.Fecha.Length > 0)
                {
                    op1Label.Text = this.Resources.GetString(Resource.String.fecha);
                    var date = DateTime.Parse(castigo.Fecha, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                    op1Text.Text = new Utils().obtenerFechaPorCultura_conAnio(this, date, true);
                }
                else
                {
                    op1Layout.Visibility = ViewStates.Gone;
                }

                // Punishments use all three optional rows: date, hours and the fulfilled value,
                // the last two shown as their ToString text.
                op2Label.Text = this.Resources.GetString(Resource.String.horas);
                op2Text.Text = castigo.Horas.ToString() ;

                op3Label.Text = this.Resources.GetString(Resource.String.cumplido);
                op3Text.Text = castigo.Cumplido.ToString() ;

                motivoText.Text = castigo.Motivo;
                // As in the other branches, the observation row depends on a flag equal to 1.
                if (configConducta.CastigosObservaciones == 1)
                {
                    observacionText.Text = castigo.Observacion;
                }
                else
                {
                    observacionLayout.Visibility = ViewStates.Gone;
                }

                
            }
            
        }

        /**
         * Create Bitmap to set Miniatura Foto
         */
        public Bitmap GenerateImageFromText(string msg)
        {
            // Draws the text in white at 40 px on a 100x100 light grey ARGB bitmap. The x offset
            // (100 - width) / 2 centres it horizontally. Because ascent is negative, the baseline
            // (100 - descent - ascent) / 2 centres it vertically; for example, ascent -37 and
            // descent 10 give (100 - 10 + 37) / 2 = 63.5.
            int dim = 100;
            Bitmap mBitmap = Bitmap.CreateBitmap(dim, dim, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(mBitmap);

            // draw a grey background
            canvas.DrawColor(this.Resources.GetColor(Resource.Color.ligth_grey));

            Paint paint = new Paint();
            paint.TextAlign = Paint.Align.Left;
            paint.AntiAlias = true;

            // set font color to white
            paint.Color = this.Resources.GetColor(Resource.Color.white);

            // set font size
            paint.TextSize = 40.0f;
            float fontWidth = paint.MeasureText(msg);

            // draw the text
            canvas.DrawText(msg, (dim - fontWidth) / 2.0f, (dim - paint.Descent() - paint.Ascent()) / 2.0f, paint);

            canvas.Save();
            canvas.Restore();

            return mBitmap;
        }

        /// <summary>
        /// The two family package ids get AppTheme; every other package name, including the first
        /// one checked, gets LoginTheme.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName)
            {
                case ("cl.fenbetor.SchoolNet_Mobile"):
                    SetTheme(Resource.Style.LoginTheme);
                    break;

                case ("cl.fenbetor.pelrefenfamilia"):
                case ("com.fenbetor.pelrefenfamilia.huawei"):
                    SetTheme(Resource.Style.AppTheme);
                    break;

                default:
                    SetTheme(Resource.Style.LoginTheme);
                    break;
            }
        }
        private void Separator()
        {
            // The two arrays must stay the same length, because the loop indexes idSeparadores by
            // separadores.Length.
            View[] separadores = new View[7];
            int[] idSeparadores = {Resource.Id.separator1, Resource.Id.separator2, Resource.Id.separator3, Resource.Id.separator4, Resource.Id.separator5,
                Resource.Id.separator6, Resource.Id.separator8};
            for (int i = 0; i < separadores.Length; i++)
                separadores[i] = FindViewById<View>(idSeparadores[i]);

            // Only the two family package ids recolor the separators with colorActionBar; other
            // packages keep the layout's colors.
            switch (PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    for (int i = 0; i < separadores.Length; i++)
                        separadores[i].SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorActionBar));
                    break;
            }
        }

        private void SetColores()
        {
            // For the two family package ids, fixed background and action-bar colors are set.
            // Every other package gets the blue toolbar first, and SetCustomColors may then
            // repaint it when showCustoColors returns true.
            switch (PackageName)
            {
                case ("cl.fenbetor.SchoolNet_Mobile"):
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.fenbetorBlue));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors(); ;
                    }
                    break;

                case ("cl.fenbetor.pelrefenfamilia"):
                case ("com.fenbetor.pelrefenfamilia.huawei"):
                    linearLayoutConductaDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.fondoPelrefen));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.colorActionBar));
                    break;

                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.fenbetorBlue));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors(); ;
                    }
                    break;
            }



        }

        private void SetCustomColors()
        {

            

            // The look-and-feel colors arrive as hex strings; Color.ParseColor throws when one
            // cannot be parsed.
            LookAndFeelUtils.LookAndFeelColors customLook = LookAndFeelUtils.GenerateLookAndFeel(this);

            //Establecer colores de fondo
            Color darkColor = Color.ParseColor(customLook.PrincipalHexColor);
            Color selectedColor = Color.ParseColor(customLook.SelectedHexColor);
            Color layoutColor = Color.ParseColor(customLook.DarkHexColor);

            Window window = this.Window;
            // The window must draw system bar backgrounds for the status bar color set next to
            // take effect. The same principal color then paints the toolbar.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);

            // finally change the color
            window.SetStatusBarColor(darkColor);

            mToolbar.SetBackgroundColor(darkColor);
            linearLayoutConductaDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.fondoPelrefen));

        }
    }
}
