/*
 * Shows the contact details of one parent of a classmate of the selected student. It reads the
 * classmate id, the father or mother choice and the student id from session values. A per-level
 * visibility config decides which of mobile, email and address appear, and hidden rows are set
 * Gone. That visibility is reused by saveContact to choose which fields go into a new phone
 * contact. Buttons pass the mobile number, email or address to dialer, messaging, mail or map apps
 * through intents. Theme and colours follow the package name, optionally overridden by custom
 * look-and-feel colours.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics.Drawables;
using Android.Graphics;
using ZalvoTra.AL;
using Android;
using Android.Text;
using Android.Text.Style;
using AndroidX.AppCompat.Widget;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/sidebar_companeros", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PadresDetalle : AppCompatActivity
    {
        private const string SECCION = "companeros";
        private const string PANTALLA = "detalle_padres";
        LinearLayout linearLayoutCompanerosPadresDetalle;
        TextView nombre;
        TextView numeroCelular;
        TextView numeroTelefono;
        TextView email;
        TextView direccion;
        Button agregar_contacto_button;
        ZalvoTra.Companeros companero;
        /// <summary>
        /// Request code passed with the WriteContacts permission request.
        /// </summary>
        private static int WRITE_PERMISSION_REQUEST_CODE = 1;
        string tipo;
        TextView nombreHijoView;
        ConfigVisualizacionCompaneros configCompaneros;
        LinearLayout celularLayout;
        LinearLayout telefonoLayout;
        LinearLayout emailLayout;
        LinearLayout direccionLayout;

        ZalvoTra.AL.VariablesSesionController vs;
        Alumno alumnoSeleccionado;

        private string screenName = "Detalle_Padres";
        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // Set before base.OnCreate and SetContentView so the layout inflates with the chosen
            // theme.
            SetTema();
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.padresDetalle);

            Utils.setContextCulture(this);

            vs = new VariablesSesionController();
            CompanerosController companerosController = new CompanerosController();
            // -1 is the fallback when no classmate id is stored in the session.
            companero = companerosController.getCompaneroById(vs.GetInt(vs.COMPANERO_ID, -1));
            // Defaults to an empty string, which takes the mother branch below.
            tipo = vs.GetString(vs.COMPANERO_SELECCION_PADRES, "");
            MenuController menuController = new MenuController();
            alumnoSeleccionado = menuController.getAlumno(vs.GetInt(vs.ID_ALUMNO, -1));
            // The visibility flags depend on the student's level number, so the same classmate can
            // show different fields for students at different levels.
            configCompaneros = companerosController.GetConfig(alumnoSeleccionado.NivelNumero);
            SetTitleFragment(Resources.GetString(Resource.String.padresDetalle));

            // Sets mToolbar, which SetColores later colours.
            Toolbar();

            linearLayoutCompanerosPadresDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutCompanerosPadresDetalle);
            nombre = FindViewById<TextView>(Resource.Id.nombre);
            var profilePicture = FindViewById<ImageView>(Resource.Id.profilePicture);
            numeroCelular = FindViewById<TextView>(Resource.Id.numeroCelular);
            numeroTelefono = FindViewById<TextView>(Resource.Id.numeroTelefono);
            email = FindViewById<TextView>(Resource.Id.email);
            direccion = FindViewById<TextView>(Resource.Id.direccion);
            var callButton = FindViewById<ImageView>(Resource.Id.phone_call_button);
            var smsButton = FindViewById<ImageView>(Resource.Id.phone_sms_button);
            var phoneFixButton = FindViewById<ImageView>(Resource.Id.phone_phonefix_button);
            var emailButton = FindViewById<ImageView>(Resource.Id.email_email_button);
            agregar_contacto_button = FindViewById<Button>(Resource.Id.agregar_contacto_button);
            celularLayout = FindViewById<LinearLayout>(Resource.Id.celularLayout);
            telefonoLayout = FindViewById<LinearLayout>(Resource.Id.telefonoLayout);
            emailLayout = FindViewById<LinearLayout>(Resource.Id.emailLayout);
            direccionLayout = FindViewById<LinearLayout>(Resource.Id.direccionLayout);
            nombreHijoView = FindViewById<TextView>(Resource.Id.nombreHijo);
            // Called only after every view above is found, since it colours the toolbar, banner,
            // button and page.
            SetColores();
            // Banner text is "Nombres - Curso", e.g. a student named Ana in course 3B reads "Ana -
            // 3B".
            nombreHijoView.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
            var direccionCompleta = "";
            // Exactly "padre" picks the father's fields; any other value, including the empty
            // default, picks the mother's.
            if (tipo.CompareTo("padre") == 0) {
                nombre.Text = companero.PadreNombreCompleto;
                // The initials take the first letter of first name and paternal surname; an empty
                // or missing name adds no letter.
                profilePicture.SetImageBitmap(GenerateImageFromText(Inicial(companero.PadreNombres) + Inicial(companero.PadreApPaterno)));
                // A field shows only when the value is non-null and its config flag is 1;
                // otherwise its row is hidden, which also keeps it out of a saved contact.
                if (companero.PadreCelular != null && configCompaneros.CelularPadre == 1) {
                    numeroCelular.Text = companero.PadreCelular;
                } else {
                    celularLayout.Visibility = ViewStates.Gone;
                }
                // The landline row is hidden in both branches, so saveContact never adds a
                // secondary phone.
                telefonoLayout.Visibility = ViewStates.Gone;
                if (companero.PadreEmail != null && configCompaneros.EmailPadre == 1) {
                    email.Text = companero.PadreEmail;
                } else {
                    emailLayout.Visibility = ViewStates.Gone;
                }
                // The Direccion flag is shared by father and mother. When a comuna is present it
                // is appended after a comma, e.g. "Los Olmos 123" and "Maipú" become "Los Olmos
                // 123, Maipú".
                if (companero.PadreDireccion != null && configCompaneros.Direccion == 1) {
                    direccionCompleta = companero.PadreDireccion;

                    if (companero.PadreComuna != null) {
                        direccionCompleta = direccionCompleta + ", " + companero.PadreComuna;
                    }

                } else {
                    direccionLayout.Visibility = ViewStates.Gone;
                }
                
            } else {
                nombre.Text = companero.MadreNombreCompleto;
                profilePicture.SetImageBitmap(GenerateImageFromText(Inicial(companero.MadreNombres) + Inicial(companero.MadreApPaterno)));
                if (companero.MadreCelular != null && configCompaneros.CelularMadre == 1) {
                    numeroCelular.Text = companero.MadreCelular;
                } else {
                    celularLayout.Visibility = ViewStates.Gone;
                }
                telefonoLayout.Visibility = ViewStates.Gone;
                if (companero.MadreEmail != null && configCompaneros.EmailMadre == 1) {
                    email.Text = companero.MadreEmail;
                } else {
                    emailLayout.Visibility = ViewStates.Gone;
                }
                if (companero.MadreDireccion != null && configCompaneros.Direccion == 1) {
                    direccionCompleta = companero.MadreDireccion;

                    if (companero.MadreComuna != null) {
                        direccionCompleta = direccionCompleta + ", " + companero.MadreComuna;
                    }
                    
                } else {
                    direccionLayout.Visibility = ViewStates.Gone;
                }
            }

            // The underline spans the whole address; when the address row is hidden the text is
            // empty and the span has zero length.
            SpannableString content = new SpannableString(direccionCompleta);
            content.SetSpan(new UnderlineSpan(), 0, direccionCompleta.Length, SpanTypes.ExclusiveExclusive);
            direccion.TextFormatted = content;
            
            callButton.Click += (sender, e) =>
            {
                // ActionView with a tel: URI opens the dialer with the mobile number filled in,
                // without placing the call.
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + numeroCelular.Text);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            smsButton.Click += (sender, e) =>
            {
                // smsto: opens the messaging app addressed to the same mobile number.
                Android.Net.Uri uri = Android.Net.Uri.Parse("smsto:" + numeroCelular.Text);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            phoneFixButton.Click += (sender, e) =>
            {
                // Uses the landline field, whose row is hidden on this screen.
                Android.Net.Uri uri = Android.Net.Uri.Parse("tel:" + numeroTelefono.Text);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };

            emailButton.Click += (sender, e) =>
            {
                // ACTION_SEND with type message/rfc822 offers mail apps, with the shown address as
                // recipient.
                Intent emailIntent = new Intent(Intent.ActionSend);
                emailIntent.PutExtra(Intent.ExtraEmail, new string[] { email.Text });
                emailIntent.SetType("message/rfc822");
                StartActivity(emailIntent);
            };

            agregar_contacto_button.Click += (sender, e) =>
            {

                // Checks the contacts permission first; saveContact runs only when it is already
                // granted.
                addAsContactConfirmed();

            };

            direccion.Click += (sender, e) =>
            {
                var direccion = this.direccion.Text;


                // The address is put into the query encoded; geo:0,0 lets the map app search by
                // the text alone.
                Android.Net.Uri uri = Android.Net.Uri.Parse("geo:0,0?q=" + Android.Net.Uri.Encode(direccion));
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
        }
        protected override void OnResume()
        {
            base.OnResume();
            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(this, this, screenName);
        }
        //***************************************************************************************************
        // TOOLBAR
        //***************************************************************************************************
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.ToolBar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_menu);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            TextView tvTitle = (TextView)FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.ToolBar).FindViewById(Resource.Id.toolbar_title);
            tvTitle.Text = title;
            this.Title = string.Empty;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Without WriteContacts, it shows a toast, then asks for the permission with
        /// WRITE_PERMISSION_REQUEST_CODE; with it, it opens the contact insert screen at once.
        /// </summary>
        public void addAsContactConfirmed()
        {
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteContacts) != Android.Content.PM.Permission.Granted)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, Resource.String.contact_permisos_agregar_contacto, ToastLength.Long).Show();
                });
                // Blocks the calling thread for one second before the request; from the button
                // click that thread is the UI thread.
                System.Threading.Thread.Sleep(1000);
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.WriteContacts }, WRITE_PERMISSION_REQUEST_CODE);
            }
            else
            {
                saveContact();
            }
        }

        /// <summary>
        /// Opens the system insert-contact screen prefilled with this parent's data; nothing is
        /// written until the user saves it there.
        /// </summary>
        public void saveContact()
        {
            Intent contactIntent = new Intent(Android.Provider.ContactsContract.Intents.Insert.Action);
            contactIntent.SetType("vnd.android.cursor.dir/contact");
            // Each field is added only if its row is visible, so the config rules from OnCreate
            // also decide what the contact gets.
            if (nombre.Visibility != ViewStates.Gone)
            {
                contactIntent.PutExtra("name", nombre.Text);
            }
            if (celularLayout.Visibility != ViewStates.Gone)
            {
                contactIntent.PutExtra("phone", numeroCelular.Text);
            }
            if (telefonoLayout.Visibility != ViewStates.Gone)
            {
                contactIntent.PutExtra("secondary_phone", numeroTelefono.Text);
            }
            if (emailLayout.Visibility != ViewStates.Gone)
            {
                contactIntent.PutExtra("email", email.Text);
            }
            if (direccionLayout.Visibility != ViewStates.Gone)
            {
                contactIntent.PutExtra("postal", direccion.Text);
            }
            StartActivity(contactIntent);
        }

        /// <summary>
        /// Returns only the first character, e.g. "Ana" gives "A".
        /// </summary>
        private static string Inicial(string texto)
        {
            return string.IsNullOrEmpty(texto) ? "" : texto.Substring(0, 1);
        }

        /// <summary>
        /// Draws the text centred on a 100 by 100 pixel square filled with azulDegradeCian, in
        /// colorOnPrimary at size 40, for use as the profile picture.
        /// </summary>
        public Bitmap GenerateImageFromText(string msg)
        {
            Bitmap bitmap = Bitmap.CreateBitmap(100, 100, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(bitmap);

            canvas.DrawColor(Resources.GetColor(Resource.Color.azulDegradeCian));

            Paint p = new Paint();
            p.TextAlign = Paint.Align.Left;
            p.AntiAlias = true;
            p.Color = Resources.GetColor(Resource.Color.colorOnPrimary);
            p.TextSize = 40;
            var width = p.MeasureText(msg);
            // The x start is half the space left beside the measured text, e.g. a width of 56
            // gives x = 22. Ascent is negative, so with ascent -37 and descent 10 the baseline is
            // (100 - 10 + 37) / 2 = 63.5, which puts the glyphs' middle at y = 50.
            canvas.DrawText(msg, (100 - width) / 2, (100 - p.Descent() - p.Ascent()) / 2, p);
            canvas.Save();
            canvas.Restore();
            return bitmap;
        }

        //***************************************************************************************************
        // ANDROID LOOK AND FEEL
        //***************************************************************************************************
        private void SetTema()
        {
            string appIdentifier = PackageName;
            // Both pelrefen package names share one theme; every other name gets
            // calendarView_test.
            switch (appIdentifier)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.calendarView_test);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    SetTheme(Resource.Style.calendarView_pelrefen);
                    break;
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.calendarView_pelrefen);
                    break;
                default:
                    SetTheme(Resource.Style.calendarView_test);
                    break;
            }
        }

        /// <summary>
        /// Colours the toolbar, the student banner, the contact button and the page background by
        /// package name. The two gray cases also restyle the button and page. The first listed name
        /// and any unlisted name get the blue palette, which SetCustomColors may then override.
        /// </summary>
        private void SetColores()
        {
            string appIdentifier = PackageName;
            switch (appIdentifier)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.AzulMonse));
                    nombreHijoView?.SetBackgroundColor(Resources.GetColor(Resource.Color.azulDegradeCian));


                    // Applied after the blue defaults, so custom colours win when
                    // showCustoColors() is true.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                    linearLayoutCompanerosPadresDetalle?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisMenu));
                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisLightVariant));
                    nombreHijoView?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisDark3));
                    agregar_contacto_button?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisDark3));
                    agregar_contacto_button?.SetTextColor(Resources.GetColor(Resource.Color.grisLightVariant2));
                    break;

                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayoutCompanerosPadresDetalle?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisMenu)); // gris
                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisLightVariant)); // gris
                    nombreHijoView?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisDark3));
                    agregar_contacto_button?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisDark3));
                    agregar_contacto_button?.SetTextColor(Resources.GetColor(Resource.Color.grisLightVariant2));
                    break;

                default:

                    mToolbar?.SetBackgroundColor(Resources.GetColor(Resource.Color.AzulMonse));
                    nombreHijoView?.SetBackgroundColor(Resources.GetColor(Resource.Color.azulDegradeCian));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
            }
        }

        /// <summary>
        /// Uses the primary custom colour for the status bar, toolbar, banner and contact button,
        /// and keeps the page background gray.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors ltf = LookAndFeelUtils.GenerateLookAndFeel(this);
            Android.Graphics.Color prim_col = Android.Graphics.Color.ParseColor(ltf.PrincipalHexColor);
            Android.Graphics.Color sec_col = Android.Graphics.Color.ParseColor(ltf.SelectedHexColor);
            Android.Graphics.Color dark_col = Android.Graphics.Color.ParseColor(ltf.DarkHexColor);
            Android.Views.Window window = this.Window;
            // Needed for the window to draw the status bar colour set next.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(prim_col);

            mToolbar?.SetBackgroundColor(prim_col);
            nombreHijoView?.SetBackgroundColor(prim_col);
            agregar_contacto_button?.SetBackgroundColor(prim_col);

            linearLayoutCompanerosPadresDetalle?.SetBackgroundColor(Resources.GetColor(Resource.Color.grisMenu));
        }
    }
}
