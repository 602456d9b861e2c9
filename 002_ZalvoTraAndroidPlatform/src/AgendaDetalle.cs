/*
 * Shows one agenda event for a student on a portrait screen and lets the user pass it to the
 * device calendar. OnCreate applies a theme chosen by package name, inflates the layout and binds
 * the views, builds the toolbar and colours the screen. It then loads the event, the student and
 * the configuration from ids held in session storage, and setUIElements fills the rows. The add
 * button goes through addEventToCalendar, which calls saveContact only when the calendar write
 * permission is already granted. saveContact turns the event's date and times into epoch
 * milliseconds with GetDateTimeMS and opens the calendar app's event editor.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Android.Widget;
using Android.Views;
using ZalvoTra.AL;
using Android.Graphics;
using Android.Content;
using Java.Util;
using Newtonsoft.Json;
using Android;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The screen stays in portrait, and the label resource is not what the user sees as title,
    /// because OnCreate empties Title and writes the section name into a TextView inside the
    /// toolbar.
    /// </summary>
    [Activity(Label = "@string/sidebar_agenda", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AgendaDetalle : AppCompatActivity
    {
        private const string SECCION = "agenda";
        private const string PANTALLA = "detalle";
        /// <summary>
        /// Request code passed with the calendar write permission request in addEventToCalendar.
        /// </summary>
        static int WRITE_PERMISSION_REQUEST_CODE=1;
        /// <summary>
        /// Screen name sent to Firebase Analytics each time OnResume runs.
        /// </summary>
        private string screenName = "Detalle_Modulo_Agenda";

        /// <summary>
        /// Set once in OnCreate and read later by setUIElements and saveContact, so both depend on
        /// that load having happened.
        /// </summary>
        EventoAgenda eventoAgenda;
        ConfigVisualizacionAgenda configAgenda;
        VariablesSesionController vs;
        Alumno alumno;

        /// <summary>
        /// Each value TextView sits in its own LinearLayout row, and setUIElements hides the whole
        /// row when the value is missing.
        /// </summary>
        TextView alumnoText, asignaturaText, tipoText, eventoText, fechaText, descText;
        /// <summary>
        /// Caption TextViews whose text colour is set per package by SetColores and, when branding
        /// applies, by SetCustomColors.
        /// </summary>
        TextView alumnoLabel, asignaturaLabel, tipoLabel, eventoLabel, fechaLabel, observacionLabel;
        LinearLayout alumnoLayout, asignaturaLayout, tipoLayout, eventoLayout, fechaLayout, descLayout, agregarEventoLayout,linearLayoutAgendaDetalle;
        Button agregarEventoButton;
        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme must be applied before base.OnCreate and SetContentView, so that the
            // inflated views take its styles.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.Agenda_Detalle);
            Utils.setContextCulture(this);
            vs = new VariablesSesionController();

            System.Console.WriteLine("----- AgendaDetalle:: 1 -----");
            // All views are bound before Toolbar and SetColores, which use mToolbar, the labels,
            // the button and this root layout.
            linearLayoutAgendaDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutAgendaDetalle);
            alumnoText = FindViewById<TextView>(Resource.Id.alumnoText);
            asignaturaText = FindViewById<TextView>(Resource.Id.asignaturaText);
            tipoText = FindViewById<TextView>(Resource.Id.tipoText);
            eventoText = FindViewById<TextView>(Resource.Id.eventoText);
            fechaText = FindViewById<TextView>(Resource.Id.fechaText);
            descText = FindViewById<TextView>(Resource.Id.descText);

            alumnoLayout = FindViewById<LinearLayout>(Resource.Id.alumnoLayout);
            asignaturaLayout = FindViewById<LinearLayout>(Resource.Id.asignaturaLayout);
            tipoLayout = FindViewById<LinearLayout>(Resource.Id.tipoLayout);
            eventoLayout = FindViewById<LinearLayout>(Resource.Id.eventoLayout);
            fechaLayout = FindViewById<LinearLayout>(Resource.Id.fechaLayout);
            descLayout = FindViewById<LinearLayout>(Resource.Id.descLayout);
            agregarEventoLayout = FindViewById<LinearLayout>(Resource.Id.agregarEventoLayout);
            agregarEventoButton = FindViewById<Button>(Resource.Id.agregarEventoButton);

            alumnoLabel= FindViewById<TextView>(Resource.Id.alumnoLabel);
            asignaturaLabel = FindViewById<TextView>(Resource.Id.asignaturaLabel);
            tipoLabel = FindViewById<TextView>(Resource.Id.tipoLabel);
            eventoLabel = FindViewById<TextView>(Resource.Id.eventoLabel);
            fechaLabel = FindViewById<TextView>(Resource.Id.fechaLabel);
            observacionLabel = FindViewById<TextView>(Resource.Id.observacionLabel);
            System.Console.WriteLine("----- AgendaDetalle:: 4 -----");
            Toolbar();
            System.Console.WriteLine("----- AgendaDetalle:: 5 -----");
            // Clears the default activity title so that only the custom toolbar TextView shows the
            // section name.
            Title = string.Empty;
            SetTitleFragment(Resources.GetString(Resource.String.sidebar_agenda));
            // Must follow Toolbar(), because every branch colours mToolbar.
            SetColores();
            System.Console.WriteLine("----- AgendaDetalle:: 6 -----");
            AgendaController ac = new AgendaController();
            // Both ids are read from session storage, and -1 is used when a key is absent.
            eventoAgenda = ac.getEvento(vs.GetInt(vs.AGENDA_ID_EVENTO, -1), vs.GetInt(vs.ID_ALUMNO, -1));
            System.Console.WriteLine("----- AgendaDetalle:: 7 -----");
            MenuController mc = new MenuController();
            System.Console.WriteLine("----- AgendaDetalle:: 8 -----");
            // Logs the loaded event as JSON, and a null event is written as null.
            System.Console.WriteLine(JsonConvert.SerializeObject(eventoAgenda));
            // A missing event leaves alumno and configAgenda null, and setUIElements then returns
            // early through its null guard.
            alumno = eventoAgenda != null ? mc.getAlumno(eventoAgenda.IdAlumno) : null;
            System.Console.WriteLine("----- AgendaDetalle:: 9 -----");
            configAgenda = eventoAgenda != null ? ac.getConfig(eventoAgenda.IdAlumno) : null;
            System.Console.WriteLine("----- AgendaDetalle:: 10 -----");
            // The permission is checked again on every tap, so a tap after the user grants it goes
            // on to the calendar.
            agregarEventoButton.Click += (sender, e) => {
                addEventToCalendar();
            };
            // Runs last because it reads eventoAgenda and alumno, which are only set above.
            setUIElements();
        }
        private void Toolbar()
        {
            mToolbar
                = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar);
            SetSupportActionBar(mToolbar);
            // The Up button shows the menu drawable, but OnOptionsItemSelected handles it as a
            // back action that finishes this screen.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
        public void SetTitleFragment(string title)
        {
            // Looks for the title view inside the toolbar rather than in the activity layout.
            TextView text = (TextView)mToolbar.FindViewById(Resource.Id.tool_bar_titulo);
            text.Text = title;
            Title = string.Empty;
        }
        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume, so coming back to this screen logs another screen view.
            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(this, this, screenName);

        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // This is called when the Home (Up) button is pressed
            // in the Action Bar.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Ends this activity and returns true, so the base class does not handle Home as
                // well.
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        
        /// <summary>
        /// Fills the detail rows from eventoAgenda and alumno and decides whether the calendar
        /// button is offered.
        /// </summary>
        private void setUIElements()
        {
            // Without an event, every row and the button keep the state they have in the layout.
            if (eventoAgenda == null)
                return;

            // Each optional row follows the same rule: a null or empty value hides the whole row,
            // caption included, so no label is left without a value.
            if (alumno!=null&&!string.IsNullOrEmpty(alumno.Nombres))
            {
                alumnoText.Text = alumno.Nombres;
                
            }
            else
            {
                alumnoLayout.Visibility = ViewStates.Gone;
            }
            if (!string.IsNullOrEmpty(eventoAgenda.AsignaturaNombreOficial))
            {
                asignaturaText.Text = eventoAgenda.AsignaturaNombreOficial;
            }
            else
            {
                asignaturaLayout.Visibility = ViewStates.Gone;
            }
            if (!string.IsNullOrEmpty(eventoAgenda.Tipo))
            {
                tipoText.Text = eventoAgenda.Tipo;
            }
            else
            {
                tipoLayout.Visibility = ViewStates.Gone;
            }
            if (!string.IsNullOrEmpty(eventoAgenda.Evento))
            {
                eventoText.Text = eventoAgenda.Evento;
            }
            else
            {
                eventoLayout.Visibility = ViewStates.Gone;
            }
            // The date row has no empty check and is always shown, formatted through Utils with
            // this activity as context.
            fechaText.Text = new Utils().obtenerFechaPorCultura_conAnio(this, eventoAgenda.Fecha,true);
            if (!string.IsNullOrEmpty(eventoAgenda.Descripcion))
            {
                descText.Text = eventoAgenda.Descripcion;
            }
            else
            {
                descLayout.Visibility = ViewStates.Gone;
            }
            System.Console.WriteLine(JsonConvert.SerializeObject(eventoAgenda));
            // Only null counts as a missing time, the same test saveContact repeats, and either
            // time alone is enough to show the button.
            if (eventoAgenda.HoraInicio != null || eventoAgenda.HoraTermino != null)
            {
                agregarEventoButton.Visibility = ViewStates.Visible;
            }
            else
            {
                agregarEventoButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Runtime permission check for the button. saveContact runs only if calendar write access
        /// is already granted when the tap happens.
        /// </summary>
        private void addEventToCalendar()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteCalendar) == Android.Content.PM.Permission.Granted)
            {
                saveContact();
            }
            else
            {
                // The click handler already runs on the UI thread, so RunOnUiThread runs this
                // toast at once.
                RunOnUiThread(() => { Toast.MakeText(this, Resource.String.permisos_calendar, ToastLength.Long).Show(); });
                // Waits one second on the calling thread before the system permission dialog is
                // requested.
                System.Threading.Thread.Sleep(1000);
                // The grant does not call saveContact here, and the next tap passes the check
                // above.
                ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.WriteCalendar },
                WRITE_PERMISSION_REQUEST_CODE);
            }
        }
        /// <summary>
        /// Builds a calendar insert intent from the loaded event. It reads eventoAgenda without a
        /// null check, so OnCreate must have loaded one.
        /// </summary>
        public void saveContact()
        {
            // The button is shown when either time is present. A missing time takes the value of
            // the other one. A malformed one makes ParseExact throw before the try block, which
            // catches only StartActivity.
            if (eventoAgenda.HoraInicio != null || eventoAgenda.HoraTermino != null)
            {
                // Only Hour and Minute of the parsed values are used, and the date part that
                // ParseExact fills in is ignored. Example: HoraInicio "08:15:00" with HoraTermino
                // null parses both to 08:15, so the event starts and ends at the same minute.
                DateTime horaInicio = DateTime.ParseExact(eventoAgenda.HoraInicio ?? eventoAgenda.HoraTermino, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                DateTime horaTermino = DateTime.ParseExact(eventoAgenda.HoraTermino ?? eventoAgenda.HoraInicio, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                // ActionEdit with the calendar event MIME type opens the calendar app's new-event
                // editor, filled in from the title, beginTime, endTime, allDay and description
                // extras that the Android calendar provider reads.
                Intent calIntent = new Intent(Intent.ActionEdit);
                calIntent.SetType("vnd.android.cursor.item/event");
                calIntent.PutExtra("title", eventoAgenda.Evento+" - "+eventoAgenda.AsignaturaNombreOficial);

                // Fecha.Month runs from 1 to 12 while java.util.Calendar months run from 0 to 11,
                // hence the minus one, so a March Fecha passes 2.
                calIntent.PutExtra("beginTime", GetDateTimeMS(eventoAgenda.Fecha.Year, eventoAgenda.Fecha.Month - 1, eventoAgenda.Fecha.Day, horaInicio.Hour, horaInicio.Minute));
                calIntent.PutExtra("endTime", GetDateTimeMS(eventoAgenda.Fecha.Year, eventoAgenda.Fecha.Month - 1, eventoAgenda.Fecha.Day, horaTermino.Hour, horaTermino.Minute));
                // With allDay false, the editor keeps the exact begin and end minutes given above.
                calIntent.PutExtra("allDay", false);
                // If alumno is null, the name part is left empty, as setUIElements hides its row.
                calIntent.PutExtra("description", alumno?.Nombres +" - "+ eventoAgenda.Descripcion);
                try
                {
                    // StartActivity throws when no installed app handles the intent, and the catch
                    // turns that into the error toast.
                    StartActivity(calIntent);
                }
                catch (Exception) {
                    Toast.MakeText(this, Resource.String.error_al_agendar, ToastLength.Long).Show();
                }
            }
            else
            {
                // Reached when both times are null, so there is nothing to schedule and only the
                // error toast shows.
                Toast.MakeText(this, Resource.String.error_al_agendar, ToastLength.Long).Show();
            }
        }
        /// <summary>
        /// Converts a local date and time into epoch milliseconds for the calendar extras.
        /// </summary>
        private long GetDateTimeMS(int yr, int month, int day,int hr, int min)
        {
            // Starts from the current moment in the device's default time zone, so the fields
            // below are read as local time. Second and Millisecond are not set and keep the values
            // of the current moment.
            Calendar c = Calendar.GetInstance(Java.Util.TimeZone.Default);

            // Set only records each field, and the time is computed when TimeInMillis is read, so
            // the order of these calls does not change the result. Example: (year, 2, 15, 9, 30)
            // gives day 15 of the third month at 09:30 local time.
            c.Set(CalendarField.DayOfMonth, day);
            c.Set(CalendarField.HourOfDay, hr);
            c.Set(CalendarField.Minute, min);
            c.Set(CalendarField.Month, month);
            c.Set(CalendarField.Year, yr);

            return c.TimeInMillis;
        }
        /// <summary>
        /// The theme follows the installed package. The two pelrefenfamilia packages share the
        /// general theme, and every other package, including SchoolNet_Mobile, uses the
        /// PelreFenFamilia theme.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    SetTheme(Resource.Style.AppThemePelreFenFamilia);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppThemeGeneral);
                    break;
                default:
                    SetTheme(Resource.Style.AppThemePelreFenFamilia);
                    break;
            }
        }
        /// <summary>
        /// The colours are chosen per package in the same way as SetTema. School branding can
        /// override them only in the SchoolNet and default branches. The pelrefenfamilia packages
        /// always keep their fixed palette.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    // The SchoolNet branch and the default branch differ only in the button
                    // drawable. Both give the labels the darker grey text colour.
                    mToolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_primary)));
                    agregarEventoButton.SetBackgroundResource(Resource.Drawable.card_border_rounded_dark_blue);
                    alumnoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    asignaturaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    tipoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    eventoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    fechaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    observacionLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));

                    // Custom colours are applied after the fixed palette, so they replace the
                    // toolbar, button, label and background colours just set.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":

                    // Apart from SetCustomColors, only this branch paints the root layout's
                    // background.
                    linearLayoutAgendaDetalle.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.tiposanguineo_gray_background)));
                    mToolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.pelrefen_primary)));
                    agregarEventoButton.SetBackgroundResource(Resource.Drawable.card_border_rounded_dark_purple);
                    alumnoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
                    asignaturaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
                    tipoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
                    eventoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
                    fechaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
                    observacionLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
                    break;
                default:

                    mToolbar.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_primary)));
                    agregarEventoButton.SetBackgroundResource(Resource.Drawable.card_border_rounded_mediun_gray);
                    alumnoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    asignaturaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    tipoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    eventoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    fechaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));
                    observacionLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.schoolnet_darkergray_text)));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Lays the school's branding colours over the package palette. SetColores calls it only
        /// when LookAndFeelController allows it.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors look = LookAndFeelUtils.GenerateLookAndFeel(this);

            // Color.ParseColor throws on a string it cannot parse, and it accepts forms such as
            // #RRGGBB and #AARRGGBB.
            Color principalColor = Color.ParseColor(look.PrincipalHexColor);
            Color darkColor = Color.ParseColor(look.DarkHexColor);
            Color selectedColor = Color.ParseColor(look.SelectedHexColor);

            linearLayoutAgendaDetalle.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.tiposanguineo_gray_background)));
            mToolbar.SetBackgroundColor(principalColor);
            // A flat colour replaces the rounded drawable that SetColores gave the button, so the
            // button loses that shape.
            agregarEventoButton.SetBackgroundColor(principalColor);
            // The labels switch to the plain dark grey that the pelrefenfamilia branch uses,
            // replacing the darker grey set just before.
            alumnoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
            asignaturaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
            tipoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
            eventoLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
            fechaLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
            observacionLabel.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.darkgray_text)));
        }
    }
}
