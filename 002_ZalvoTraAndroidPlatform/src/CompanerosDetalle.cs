#pragma warning disable CS0618
using System;
using System.Globalization;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Com.Airbnb.Lottie;
using Android.Graphics;
using AndroidX.Core.Content;
using Android.Net;
using Microsoft.CSharp;
using Android.Net.Http;
using PhoneNumbers;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Takes its title from the sidebar string resource and is locked to portrait orientation.
    /// </summary>
    [Activity(Label = "@string/sidebar_companeros", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CompanerosDetalle : AppCompatActivity
    {
        private const string SECCION = "companeros";
        private const string PANTALLA = "detalle_companero";

        /// <summary>
        /// Read from the session in cargaDatos, defaulting to -1; only the value 1 keeps the
        /// parents section visible.
        /// </summary>
        int tipoDeUsuario;
        /// <summary>
        /// Per-level visibility flags; each flag is compared against 1 to decide whether a section
        /// is shown.
        /// </summary>
        ConfigVisualizacionCompaneros configCompaneros;
        /// <summary>
        /// Its Publicar flag must be 1 before any stored base64 photo is shown instead of an
        /// initials avatar.
        /// </summary>
        ConfigVisualizacionFotografias configFotos;

        /// <summary>
        /// Stays null until cargaDatos assigns it on the worker thread; the address dialog's map
        /// option reads it when tapped.
        /// </summary>
        ZalvoTra.Companeros companero;
        /// <summary>
        /// Replaced with a new connection each time the Uber option is chosen.
        /// </summary>
        ZalvoTra.NL.Connection2 conn;

        //Layout container de los detalles
        LinearLayout linearLayoutCompanerosDetalle;

        //Linear layouts
        TextView cumpleanosLabel;
        TextView cursoLabel;
        TextView telefonoLabel;
        TextView padresLabel;

        //Controles
        TextView nombres;
        TextView apellidos;
        ImageView foto;

        ImageView fotoAlumno;

        TextView direccion;
        TextView cumpleanos;
        TextView curso;
        TextView telefono;
        TextView nombrePadre;
        TextView nombreMadre;
        ImageView imagenPadre;
        ImageView imagenMadre;

        LinearLayout padreLayout;
        LinearLayout madreLayout;
        LinearLayout cumpleanosLayout;
        LinearLayout direccionLayout;
        LinearLayout cursoLayout;
        LinearLayout telefonoLayout;
        LinearLayout padresLayout;

        LinearLayout contentContainer;

        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator;
        TextView nombreHijoView;

        /// <summary>
        /// Session store shared with other screens: COMPANERO_ID, ID_ALUMNO and TIPO_USUARIO are
        /// read here, and COMPANERO_SELECCION_PADRES is written before PadresDetalle opens.
        /// </summary>
        VariablesSesionController vs;
        Alumno alumnoSeleccionado;
        /// <summary>
        /// Created in the first UI block of cargaDatos and dismissed in the second.
        /// </summary>
        ProgressDialog loadingDialog;


        Toolbar mToolbar;

        /// <summary>
        /// Sent to analytics in OnResume each time the screen comes to the foreground.
        /// </summary>
        private string screenName = "Detalle_Modulo_Companeros";

        protected override void OnCreate(Bundle bundle)
        {
            // The theme must be set before base.OnCreate and SetContentView so the inflated views
            // pick up its attributes.
            this.SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.CompanerosDetalle);

            Utils.setContextCulture(this);
            vs = new VariablesSesionController();
            // Looks up the toolbar's inner text view, so it has to come after SetContentView.
            SetTitleFragment(this.Resources.GetString( Resource.String.sidebar_companeros));
            loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            linearLayoutCompanerosDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutCompanerosDetalle);
            nombres = FindViewById<TextView>(Resource.Id.nombres);
            foto = FindViewById<ImageView>(Resource.Id.foto);
            direccion = FindViewById<TextView>(Resource.Id.direccion);
            cumpleanos = FindViewById<TextView>(Resource.Id.cumpleanos);
            curso = FindViewById<TextView>(Resource.Id.curso);
            telefono = FindViewById<TextView>(Resource.Id.telefono);
            nombrePadre = FindViewById<TextView>(Resource.Id.nombrePadre);
            nombreMadre = FindViewById<TextView>(Resource.Id.nombreMadre);
            fotoAlumno = FindViewById<ImageView>(Resource.Id.fotoAlumno);
            imagenPadre = FindViewById<ImageView>(Resource.Id.imagenPadre);
            imagenMadre = FindViewById<ImageView>(Resource.Id.imagenMadre);
            padreLayout = FindViewById<LinearLayout>(Resource.Id.padreLayout);
            madreLayout = FindViewById<LinearLayout>(Resource.Id.madreLayout);
            padresLayout = FindViewById<LinearLayout>(Resource.Id.padresLayout);
            cumpleanosLayout = FindViewById<LinearLayout>(Resource.Id.cumpleanosLayout);
            direccionLayout = FindViewById<LinearLayout>(Resource.Id.direccionLayout);
            cursoLayout = FindViewById<LinearLayout>(Resource.Id.cursoLayout);
            telefonoLayout = FindViewById<LinearLayout>(Resource.Id.telefonoLayout);

            nombreHijoView = FindViewById<TextView>(Resource.Id.nombreHijo);
            cumpleanosLabel = FindViewById<TextView>(Resource.Id.cumpleanosLabel);
            cursoLabel = FindViewById<TextView>(Resource.Id.cursoLabel);
            telefonoLabel = FindViewById<TextView>(Resource.Id.telefonoLabel);
            padresLabel = FindViewById<TextView>(Resource.Id.padresLabel);

            Toolbar();
            this.Separator();

            // Uses mToolbar and the bound label and layout views, so it must follow Toolbar() and
            // the FindViewById calls above.
            this.SetColores();

            // Loading runs on a worker thread; cargaDatos hands every view change back to the UI
            // thread itself.
            ThreadPool.QueueUserWorkItem(o => { cargaDatos(); });

            //set Event
            padreLayout.Click += (sender, e) =>
            {
                Android.Content.Intent padresDetalle = new Android.Content.Intent(this, typeof(PadresDetalle));
                // Writing "padre" or "madre" to the session before StartActivity tells
                // PadresDetalle which parent to show.
                vs.PutString(vs.COMPANERO_SELECCION_PADRES, "padre");
                this.StartActivity(padresDetalle);
            };

            madreLayout.Click += (sender, e) =>
            {
                Android.Content.Intent padresDetalle = new Android.Content.Intent(this, typeof(PadresDetalle));
                vs.PutString(vs.COMPANERO_SELECCION_PADRES, "madre");
                this.StartActivity(padresDetalle);
            };

            // Offers a two-item chooser; the tapped entry is matched by its text, so the case
            // labels must equal the items exactly.
            direccion.Click += (sender, e) =>
            {
                string[] items = new string[] { "Google Maps", "Uber" };
                new AndroidX.AppCompat.App.AlertDialog.Builder(this)
                       .SetTitle(Resources.GetString(Resource.String.dialog_mapa_abrir))
                       .SetItems(items, new EventHandler<DialogClickEventArgs>((IntentSender, args) =>
                       {
                           System.Console.WriteLine(items[args.Which]);
                           switch (items[args.Which])
                           {
                               case "Google Maps":

                                   // Joins the address, comuna and city with spaces, skipping null
                                   // parts; e.g. "Calle 1", "Centro" and a null city give "Calle 1
                                   // Centro". The geo:0,0?q= form asks a map app to search for
                                   // that text.
                                   string direccionStr = companero.AlumDireccion;

                                   if (companero.AlumComuna != null)
                                   {
                                       direccionStr = direccionStr + " " + companero.AlumComuna;
                                   }
                                   if (companero.AlumCiudad != null)
                                   {
                                       direccionStr =  direccionStr + " " + companero.AlumCiudad;
                                   }
                                   System.Console.WriteLine("direccion:" + direccionStr);

                                   Android.Net.Uri localizacion_colegio = Android.Net.Uri.Parse("geo:0,0?q=" + direccionStr);
                                   Intent intentMapa = new Intent(Intent.ActionView, localizacion_colegio);
                                   StartActivity(intentMapa);

                                   break;
                               case "Uber":

                                   // Uses the on-screen address text, which setUIElements built as
                                   // address plus ", comuna" with no city. Spaces become %20
                                   // before the places query, and ObtencionCoordenada2 returns the
                                   // coordinates for the drop-off.
                                   conn = new ZalvoTra.NL.Connection2();
                                   string DESTINO = direccion.Text;
                                   DESTINO = DESTINO.Replace(" ", "%20");
                                   string urlApi = GetString(Resource.String.url_google_places) + "?query=" + DESTINO + "&key=" + "YOUR_GOOGLE_API_KEY";
                                   Coordenadas coordenadasD = conn.ObtencionCoordenada2(urlApi);

                                   try
                                   {
                                       Android.Net.Uri uri = Android.Net.Uri.Parse("uber://?action=setPickup&pickup=my_location" + "&dropoff[latitude]=" + coordenadasD.Latitud + "&dropoff[longitude]=" + coordenadasD.Longitud + "&dropoff[formatted_address]=" + DESTINO);
                                       Intent intent = new Intent(Intent.ActionView);
                                       intent.SetData(uri);
                                       StartActivity(intent);
                                   }
                                   catch (Exception ex)  // Si no tiene uber, lo lleva a la página de la app
                                   {
                                       Android.Net.Uri uri = Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=com.ubercab");
                                       Intent intent = new Intent(Intent.ActionView);
                                       intent.SetData(uri);
                                       StartActivity(intent);
                                       System.Console.WriteLine("ERROR EN ABRIR APP UBER: " + ex);
                                   }
                                   break;
                           }
                       }))
                       .Show();
            };

            telefonoLayout.Click += (sender, e) =>
            {
                // ActionView on a tel: URI opens the dialer with the number filled in rather than
                // placing the call.
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + telefono.Text);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
        }

        /// <summary>
        /// Makes the layout toolbar the support action bar and shows a back arrow as the home-up
        /// indicator.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolBar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_mtrl_am_alpha);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            // Writes the title into the custom text view inside the toolbar. It also blanks the
            // activity Title so only that custom text appears.
            var t = this.FindViewById<Toolbar>(Resource.Id.toolBar).FindViewById(Resource.Id.textToolbar);
            ((Android.Widget.TextView)t).Text = title;
            this.Title = string.Empty;
        }

        /// <summary>
        /// Runs on the worker thread. It posts the loading UI, loads the data synchronously, then
        /// posts the fill. Both posts go to the UI thread queue in order, so loadingDialog is
        /// created before the second block dismisses it.
        /// </summary>
        private void cargaDatos()
        {
            RunOnUiThread(() =>
            {
                // The two listed package names get LoadingIndicatorDialogStyle; every other
                // package gets the VIVOS style.
                if (this.PackageName != "cl.fenbetor.pelrefenfamilia" && this.PackageName != "com.fenbetor.pelrefenfamilia.huawei")
                    loadingDialog = new ProgressDialog(this, Resource.Style.VIVOS_LoadingIndicatorDialogStyle);
                else
                    loadingDialog = new ProgressDialog(this, Resource.Style.LoadingIndicatorDialogStyle);
                loadingDialog.SetMessage(this.Resources.GetString(Resource.String.dialogEditar_cargaInformacion));
                loadingDialog.Indeterminate = true;
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;

            });
            

            var menuController = new MenuController();
            var comapnerosController = new CompanerosController();
            // -1 is the fallback when no classmate id is stored; that value is still passed to
            // updateAndGetCompanero.
            int idCompanero = vs.GetInt(vs.COMPANERO_ID, -1);
            companero = comapnerosController.updateAndGetCompanero(idCompanero);

            System.Console.WriteLine("companero.AlumNombreCompleto: " + companero.AlumNombreCompleto);

            tipoDeUsuario = vs.GetInt(vs.TIPO_USUARIO, -1);

            alumnoSeleccionado = menuController.getAlumno(vs.GetInt(vs.ID_ALUMNO, -1));

            // Both configs are keyed by the viewing student's level number, so the classmate's
            // visible fields follow that level.
            configCompaneros = comapnerosController.GetConfig(alumnoSeleccionado.NivelNumero);
            configFotos = menuController.getConfigFotos(alumnoSeleccionado.NivelNumero);



            RunOnUiThread(() =>
            {
                setUIElements();
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                loadingDialog.Dismiss();
                loadingDialog.Cancel();
            });
        }

        /// <summary>
        /// Tracks a screen view with the screenName field on every resume, not only on first
        /// creation.
        /// </summary>
        protected override void OnResume()
		{
			base.OnResume ();
                UtilesFirebase firebaseAnalytics = new UtilesFirebase();
                firebaseAnalytics.trackFirebaseAnalytics(this, this, this.screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The selected item's id is compared with a fixed constant. A match finishes the
            // activity and reports the event as handled; anything else goes to the base class.
            if (item.ItemId == 16908332)
            {
                this.Finish();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Parses with en-US rules, so "03/15/2010" reads as March 15. The date is then formatted
        /// for display by Utils. A FormatException returns "", which leaves the birthday row
        /// visible but blank.
        /// </summary>
        private string getBirthdayFormat(string bdate)
        {
            try
            {

                DateTime temp_date = DateTime.Parse(bdate, CultureInfo.CreateSpecificCulture("en-US"));
                return new Utils().obtenerFechaPorCultura_conAnio(this, temp_date, false);
            }
            catch (FormatException fe)
            {
                Console.WriteLine("Formato de la fecha no valido:" + fe);
                return "";
            }
        }

        /// <summary>
        /// Same as getBirthdayFormat but parses with the device's current culture, so "03/04/2010"
        /// reads as March 4 or April 3 depending on locale.
        /// </summary>
        private string getBirthdayFormat2(string bdate)
        {
            try
            {
                DateTime temp_date = DateTime.Parse(bdate, CultureInfo.CurrentCulture);
                Console.WriteLine("CultureInfo.CurrentCulture: " + CultureInfo.CurrentCulture);
                return new Utils().obtenerFechaPorCultura_conAnio(this, temp_date, false);
            }
            catch (FormatException fe)
            {
                Console.WriteLine("Formato de la fecha no valido2:" + fe);
                return "";
            }
        }

        /// <summary>
        /// Must run on the UI thread after cargaDatos has loaded every field. Each section is
        /// filled when its data is present and its config flag is 1, and hidden otherwise; several
        /// sections also hide themselves if anything inside their try block throws.
        /// </summary>
        private void setUIElements()
        {

            // The header shows the viewing student as "Nombres - Curso".
            nombreHijoView.Text  = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
            nombres.Text = companero.AlumNombres + " " + companero.AlumApPaterno + " " + companero.AlumApMaterno;
            // set AlumFoto
            if (!String.IsNullOrEmpty(alumnoSeleccionado.Foto) && configFotos.Publicar == 1)
            {
                fotoAlumno.SetImageDrawable(Utils.base64ToDrawable(alumnoSeleccionado.Foto));
            }
            else if(!String.IsNullOrEmpty(alumnoSeleccionado.Nombres))
            {
                if (!String.IsNullOrEmpty(alumnoSeleccionado.ApMaterno))
                {
                    fotoAlumno.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) + alumnoSeleccionado.ApMaterno.Substring(0, 1)));
                }
                else
                {
                    fotoAlumno.SetImageBitmap(GenerateImageFromText(alumnoSeleccionado.Nombres.Substring(0, 1) ?? ""));
                }
            }


            // The classmate's initials use the paternal surname; if either the name or that
            // surname is empty, no image is set.
            if (!String.IsNullOrEmpty(companero.AlumFoto) && configFotos.Publicar == 1)
            {
                foto.SetImageDrawable(Utils.base64ToDrawable(companero.AlumFoto));
            }else if (!String.IsNullOrEmpty(companero.AlumNombres) && !String.IsNullOrEmpty(companero.AlumApPaterno))
            {
                foto.SetImageBitmap(GenerateImageFromText(companero.AlumNombres.Substring(0, 1) + companero.AlumApPaterno.Substring(0, 1)));
            }
            // set AlumDireccion
            try
            {
                // Appends the comuna after a comma and underlines the whole string so the row
                // reads as tappable. The resulting text is what the Uber option later reads from
                // the view.
                if (companero.AlumDireccion != null && configCompaneros.Direccion==1)
                {
                    string direccionStr = companero.AlumDireccion;

                    if(companero.AlumComuna != null)
                    {
                        direccionStr +=", " + companero.AlumComuna;
                    }
                    // Creamos el texto con estilo
                    SpannableString text = new SpannableString(direccionStr);
                    text.SetSpan(new UnderlineSpan(), 0, direccionStr.Length, SpanTypes.ExclusiveExclusive);
                    direccion.TextFormatted = text;

                }
                else
                {
                    // Both the row layout and the text view are hidden, since the text view is the
                    // click target.
                    direccionLayout.Visibility = ViewStates.Gone;
                    direccion.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                direccionLayout.Visibility = ViewStates.Gone;
                direccion.Visibility = ViewStates.Gone;
                System.Console.WriteLine("Error al mostrar direccion: " + ex.Message);
            }
            // set AlumFechaNacimiento
            if (companero.AlumFechaNacimiento != null && configCompaneros.Cumpleanos == 1)
            {
                cumpleanos.Text = getBirthdayFormat(companero.AlumFechaNacimiento);
            }
            else
            {
                cumpleanosLayout.Visibility = ViewStates.Gone;
            }

            // set AlumCurso
            try
            {
                // The course is shown when either the level flag or the school flag is 1.
                if (companero.AlumCurso != null && (configCompaneros.PublicarNivel == 1 || configCompaneros.PublicarColegio == 1))
                {
                    curso.Text = companero.AlumCurso;
                }
                else
                {
                    cursoLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                cursoLayout.Visibility = ViewStates.Gone;
                System.Console.WriteLine("Error al mostrar curso: " + ex.Message);
            }
            // set AlumTelefono
            try
            {
                if (companero.AlumTelefono != null && configCompaneros.Telefono == 1)
                {
                    telefono.Text = companero.AlumTelefono;
                }
                else
                {
                    telefonoLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                telefonoLayout.Visibility = ViewStates.Gone;
                System.Console.WriteLine("Error al mostrar telefono: " + ex.Message);
            }

            // set datos padre
            if (this.tipoDeUsuario == 1)
            {
                try
                {
                    if (!String.IsNullOrEmpty(companero.PadreNombres) && !String.IsNullOrEmpty(companero.PadreApPaterno) && companero.PadreInactivo != 1)
                    {
                        nombrePadre.Text = companero.PadreNombreCompleto;
                        imagenPadre.SetImageBitmap(GenerateImageFromText(companero.PadreNombres.Substring(0, 1) + companero.PadreApPaterno.Substring(0, 1)));
                    } else
                    {
                        padreLayout.Visibility = ViewStates.Gone;
                    }
                }
                catch(Exception ex)
                {
                    padreLayout.Visibility = ViewStates.Gone;
                    System.Console.WriteLine("Error al mostrar padre: " + ex.Message);
                }
                // set datos madre
                try
                {
                    if (!String.IsNullOrEmpty(companero.MadreNombres) && !String.IsNullOrEmpty(companero.MadreApPaterno) && companero.MadreInactivo != 1)
                    {
                        nombreMadre.Text = companero.MadreNombreCompleto;
                        imagenMadre.SetImageBitmap(GenerateImageFromText(companero.MadreNombres.Substring(0, 1) + companero.MadreApPaterno.Substring(0, 1)));
                    }
                    else
                    {
                        madreLayout.Visibility = ViewStates.Gone;
                    }
                }catch(Exception ex)
                {
                    madreLayout.Visibility = ViewStates.Gone;
                    System.Console.WriteLine("Error al mostrar madre: " + ex.Message);
                }
            }
            else
            {
                padresLayout.Visibility = ViewStates.Gone;
            }
            
        }

        /// <summary>
        /// Draws text onto a 100x100 ARGB bitmap over a light gray fill, at size 40 in the primary
        /// dark color. x is (100 - width) / 2, so a 50-pixel-wide text starts at 25. y is (100 -
        /// descent - ascent) / 2; ascent is negative, so with ascent -37 and descent 10 the
        /// baseline sits at 63.5, centering the glyphs vertically.
        /// </summary>
        public Bitmap GenerateImageFromText(string msg)
        {
            Bitmap bitmap = Bitmap.CreateBitmap(100, 100, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            canvas.DrawColor(this.Resources.GetColor(Resource.Color.color_pelrefen_gris_claro));
            Paint paint = new Paint();
            paint.TextAlign = Paint.Align.Left;
            paint.AntiAlias = true;
            paint.Color = this.Resources.GetColor(Resource.Color.colorPrimaryDark);
            paint.TextSize = 40;
            float widthwe = paint.MeasureText(msg);
            canvas.DrawText(msg, (100 - widthwe) / 2, (100 - paint.Descent() - paint.Ascent()) / 2, paint);
            canvas.Save();
            canvas.Restore();
            return bitmap;
        }

        private void SetTema()
        {
            // The two listed package names get AppTheme_Fac; every other package, including the
            // first case, gets AppTheme.
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.AppTheme_Fac);
                    break;
                default:
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        private void Separator()
        {
            // The array size and the six ids must stay the same length, since one loop indexes
            // both.
            View[] view = new View[6];
            int[] ids = new int[] { Resource.Id.separador1, Resource.Id.separador2, Resource.Id.separador3, Resource.Id.separador4, Resource.Id.separador5,Resource.Id.separador6 };
            int i;
            for (i = 0; i < view.Length; i++)
            {
                view[i] = FindViewById<View>(ids[i]);
            }

            // Only the two listed packages recolor the separators; every other package keeps the
            // layout's colors.
            switch (this.PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    for (i = 0; i < view.Length; i++)
                    {
                        view[i].SetBackgroundColor(this.Resources.GetColor(Resource.Color.facmobile_azulclaro2));
                    }
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Colors the toolbar and loading panel per package. The first case and the default are
        /// identical, and both let SetCustomColors override them when custom colors are enabled.
        /// </summary>
        private void SetColores()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimaryDark));
                    this.linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorPrimaryDark)));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.linearLayoutCompanerosDetalle.SetBackgroundColor(this.Resources.GetColor(Resource.Color.facmobile_fondo_companeros));
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.facmobile_azul3));

                    //TextView Colores
                    this.nombreHijoView.SetTextColor(this.Resources.GetColor(Resource.Color.facmobile_azul1));
                    this.cumpleanosLabel.SetTextColor(this.Resources.GetColor(Resource.Color.facmobile_azul1));
                    this.cursoLabel.SetTextColor(this.Resources.GetColor(Resource.Color.facmobile_azul1));
                    this.telefonoLabel.SetTextColor(this.Resources.GetColor(Resource.Color.facmobile_azul1));
                    this.padresLabel.SetTextColor(this.Resources.GetColor(Resource.Color.facmobile_azul1));

                    this.linearLayoutLoadingIndicator.SetBackgroundColor(new  Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.facmobile_azul3)));
                    break;
                default:
                    this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.colorPrimaryDark));
                    this.linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorPrimaryDark)));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        private void SetCustomColors()
        {
            // Parses the generated hex colors with Color.ParseColor and applies the principal one.
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);
            var color = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);
            var selectedcolor = Android.Graphics.Color.ParseColor(colors.SelectedHexColor);
            var darkcolor = Android.Graphics.Color.ParseColor(colors.DarkHexColor);

            Android.Views.Window window = this.Window;
            // The DrawsSystemBarBackgrounds flag must be set before SetStatusBarColor has any
            // effect.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(color);

            // The principal color is shared by the status bar, toolbar and loading panel. The page
            // background uses the same resource as the two-package branch of SetColores.
            this.mToolbar.SetBackgroundColor(color);
            this.linearLayoutLoadingIndicator.SetBackgroundColor(color);
            this.linearLayoutCompanerosDetalle.SetBackgroundColor(this.Resources.GetColor(Resource.Color.facmobile_fondo_companeros));
        }
    }
}
