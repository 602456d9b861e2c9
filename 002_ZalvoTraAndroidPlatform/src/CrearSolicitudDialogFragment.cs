/*
 * Dialog that collects a date, a departure time, an optional return time, a reason, an event name
 * and a description for a pupil's pickup request, validates them and sends them through
 * RetirosController.CrearSolicitud. The date and time pickers call back into OnDateSet and
 * OnTimeSet on this same fragment. The field campoHora, set by whichever click handler opened the
 * time picker, decides which time the callback fills. The pupil and the list refresh come from the
 * owning SalidaAlumnosFragment. On success the owner's list is redrawn and the dialog closes; on
 * failure the dialog stays open and shows a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Formulario de una solicitud de retiro para el alumno seleccionado en SalidaAlumnosFragment.
    /// </summary>
    public class CrearSolicitudDialogFragment : AppCompatDialogFragment, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener, CompoundButton.IOnCheckedChangeListener
    {
        private TextView textView_crearSolicitudTitulo;
        private TextView textView_crearSolicitudAlumno;
        private TextView textView_crearSolicitudFecha;
        private TextView textView_crearSolicitudHoraSalida;
        private TextView textView_crearSolicitudHoraRegreso;
        private CheckBox checkBox_crearSolicitudRetorno;
        private AppCompatSpinner spinner_crearSolicitudMotivo;
        private EditText editText_crearSolicitudNombreEvento;
        private EditText editText_crearSolicitudDescripcion;
        private Button button_crearSolicitudCrear;
        private Button button_crearSolicitudCancelar;

        private RetirosController _retiroController;
        private SalidaAlumnosFragment _saf;
        private List<MotivoSolicitud> motivos;
        /// <summary>
        /// Each stays null until the user picks a value. ValidarCampos requires fecha and
        /// horaSalida, and horaRegreso only when the return checkbox is checked.
        /// </summary>
        private DateTime? fecha;
        private DateTime? horaSalida;
        private DateTime? horaRegreso;
        // Indica qué campo recibe la hora que devuelve el selector.
        private string campoHora;

        /// <summary>
        /// Both references are kept for the dialog's whole life: the owner supplies the selected
        /// pupil, the Context for toasts and the list refresh.
        /// </summary>
        public CrearSolicitudDialogFragment(SalidaAlumnosFragment salidaAlumnosFragment, RetirosController retiroController)
        {
            _retiroController = retiroController;
            _saf = salidaAlumnosFragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_crear_solicitud, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            textView_crearSolicitudTitulo = view.FindViewById<TextView>(Resource.Id.textView_crearSolicitudTitulo);
            textView_crearSolicitudAlumno = view.FindViewById<TextView>(Resource.Id.textView_crearSolicitudAlumno);
            textView_crearSolicitudFecha = view.FindViewById<TextView>(Resource.Id.textView_crearSolicitudFecha);
            textView_crearSolicitudHoraSalida = view.FindViewById<TextView>(Resource.Id.textView_crearSolicitudHoraSalida);
            textView_crearSolicitudHoraRegreso = view.FindViewById<TextView>(Resource.Id.textView_crearSolicitudHoraRegreso);
            checkBox_crearSolicitudRetorno = view.FindViewById<CheckBox>(Resource.Id.checkBox_crearSolicitudRetorno);
            spinner_crearSolicitudMotivo = view.FindViewById<AppCompatSpinner>(Resource.Id.spinner_crearSolicitudMotivo);
            editText_crearSolicitudNombreEvento = view.FindViewById<EditText>(Resource.Id.editText_crearSolicitudNombreEvento);
            editText_crearSolicitudDescripcion = view.FindViewById<EditText>(Resource.Id.editText_crearSolicitudDescripcion);
            button_crearSolicitudCrear = view.FindViewById<Button>(Resource.Id.button_crearSolicitudCrear);
            button_crearSolicitudCancelar = view.FindViewById<Button>(Resource.Id.button_crearSolicitudCancelar);

            // Requires the owner to have a selected pupil by the time the view is created.
            textView_crearSolicitudAlumno.Text = _saf._alumnoSeleccionado.Nombres + " - " + _saf._alumnoSeleccionado.Curso;

            // Los motivos se acumulan en la base con cada carga, por eso se deja uno por uuid. El
            // último elemento es el texto de selección, que HintAdapter no cuenta.
            motivos = _retiroController.GetMotivosSolicitud(Resources.GetString(Resource.String.Seleccionar))
                .GroupBy(m => m.Uuid).Select(g => g.First()).ToList();
            // HintAdapter receives every element, including the trailing hint text.
            var motivosAdapter = new HintAdapter(Context, Resource.Layout.item_spinner_white, motivos.ToArray());
            motivosAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            spinner_crearSolicitudMotivo.Adapter = motivosAdapter;
            // Count leaves out the last element, so it equals the hint's index. With four reasons
            // plus the hint, Count is 4 and position 4, the hint, is preselected.
            spinner_crearSolicitudMotivo.SetSelection(motivosAdapter.Count);

            // The return time stays hidden until the checkbox is checked; OnCheckedChanged shows
            // or hides it.
            textView_crearSolicitudHoraRegreso.Visibility = ViewStates.Gone;
            checkBox_crearSolicitudRetorno.SetOnCheckedChangeListener(this);

            textView_crearSolicitudFecha.Click += (sender, e) =>
            {
                // The date picker leaves campoHora alone because OnDateSet has only one field to
                // fill.
                DatePickerDialogFragment.NewInstance(this, "fechaHoy", DateTime.Today).Show(Activity.SupportFragmentManager, "datePicker");
            };
            textView_crearSolicitudHoraSalida.Click += (sender, e) =>
            {
                // campoHora must be set before the picker opens, because OnTimeSet reads it only
                // when the user confirms.
                campoHora = "horaSalida";
                TimePickerDialogFragment.NewInstance(this, campoHora, DateTime.Now).Show(Activity.SupportFragmentManager, "timePicker");
            };
            textView_crearSolicitudHoraRegreso.Click += (sender, e) =>
            {
                campoHora = "horaRegreso";
                // The picker opens at the chosen departure time when there is one, otherwise at
                // the current time.
                TimePickerDialogFragment.NewInstance(this, campoHora, horaSalida ?? DateTime.Now).Show(Activity.SupportFragmentManager, "timePicker");
            };

            // Removing each handler before adding it keeps a single subscription if OnViewCreated
            // runs again, so one tap cannot send the request twice.
            button_crearSolicitudCrear.Click -= Button_crearSolicitudCrear_Click;
            button_crearSolicitudCrear.Click += Button_crearSolicitudCrear_Click;
            button_crearSolicitudCancelar.Click -= Button_crearSolicitudCancelar_Click;
            button_crearSolicitudCancelar.Click += Button_crearSolicitudCancelar_Click;

            SetColores();
        }

        public override void OnStart()
        {
            base.OnStart();
            // Widens the shown dialog to the full screen width. Dialog is null when the fragment
            // is not shown as a dialog, and the call is then skipped.
            Dialog?.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
        }

        public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
        {
            // El mes del selector parte en 0.
            fecha = new DateTime(year, month + 1, dayOfMonth);
            // Shown in the same yyyy-MM-dd form that is later sent to CrearSolicitud.
            textView_crearSolicitudFecha.Text = fecha.Value.ToString("yyyy-MM-dd");
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // Only hour and minute matter; the date part is today's and is dropped by the HH:mm
            // format. For example, 14 and 5 display as "14:05".
            DateTime hora = DateTime.Today.AddHours(hourOfDay).AddMinutes(minute);
            // Any other value of campoHora, including null, fills the departure time.
            if (campoHora == "horaRegreso")
            {
                horaRegreso = hora;
                textView_crearSolicitudHoraRegreso.Text = hora.ToString("HH:mm");
            }
            else
            {
                horaSalida = hora;
                textView_crearSolicitudHoraSalida.Text = hora.ToString("HH:mm");
            }
        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            // Unchecking only hides the field. A picked horaRegreso is kept, but it is not sent
            // while retorno is false.
            textView_crearSolicitudHoraRegreso.Visibility = isChecked ? ViewStates.Visible : ViewStates.Gone;
        }

        private bool ValidarCampos()
        {
            // The reason check rejects the hint, which is the last element of motivos. With 5
            // elements the hint is at index 4, so only positions 0 to 3 pass.
            return fecha != null && horaSalida != null
                && spinner_crearSolicitudMotivo.SelectedItemPosition < motivos.Count - 1
                && (!checkBox_crearSolicitudRetorno.Checked || horaRegreso != null);
        }

        /// <summary>
        /// Validates first, then shows a progress dialog the user cannot cancel while the
        /// controller call is awaited, and closes it before acting on the result.
        /// </summary>
        private async void Button_crearSolicitudCrear_Click(object sender, EventArgs e)
        {
            if (!ValidarCampos())
            {
                Toast.MakeText(_saf.Context, Resource.String.validacionCampoRequerido, ToastLength.Long).Show();
                return;
            }

            ProgressDialog _progres;
            // The progress style depends on the package name: the two listed packages get
            // CustomAlertDialogTheme, and any other package gets the custom-color theme.
            if (_saf.Activity.PackageName == "cl.fenbetor.pelrefenfamilia" ||
                _saf.Activity.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
                _progres = new ProgressDialog(_saf.Activity, Resource.Style.CustomAlertDialogTheme);
            else
                _progres = new ProgressDialog(_saf.Activity, Resource.Style.CustomAlertDialogThemeCustomColor);
            _progres.SetMessage(Resources.GetString(Resource.String.progresDialog_Message));
            _progres.Indeterminate = true;
            _progres.SetCancelable(false);
            _progres.SetCanceledOnTouchOutside(false);
            _progres.Show();

            Alumno alumno = _saf._alumnoSeleccionado;
            // ValidarCampos has ensured this position is a real reason and not the hint, so the
            // index stays within motivos.
            MotivoSolicitud motivo = motivos[spinner_crearSolicitudMotivo.SelectedItemPosition];
            bool retorno = checkBox_crearSolicitudRetorno.Checked;
            // Date and times go out as yyyy-MM-dd and HH:mm strings. Without a return, the return
            // time is sent as an empty string and the flag as "false".
            bool resultado = await _retiroController.CrearSolicitud(alumno.IDCloudUUIDAlumno, alumno.IDCloudUUIDCurso,
                fecha.Value.ToString("yyyy-MM-dd"), horaSalida.Value.ToString("HH:mm"), retorno ? horaRegreso.Value.ToString("HH:mm") : "",
                motivo.Uuid, editText_crearSolicitudDescripcion.Text, editText_crearSolicitudNombreEvento.Text,
                retorno ? "true" : "false", ZalvoTra.AL.LoginController.Instance.getSession().Uuid);

            // The progress dialog closes on both outcomes, so after a failure the form stays
            // usable for another try.
            _progres.Dismiss();
            if (resultado)
            {
                // CrearSolicitud ya recargó las solicitudes del alumno; la lista solo se redibuja.
                _saf.ActualizarListaSolicitudes();
                Dialog.Dismiss();
            }
            else
            {
                Toast.MakeText(_saf.Context, Resource.String.retiroalumno_crearsolicitud_error, ToastLength.Long).Show();
            }
        }

        private void Button_crearSolicitudCancelar_Click(object sender, EventArgs e)
        {
            Dialog.Dismiss();
        }

        /// <summary>
        /// The two listed packages color the title with color_primary. Other packages use the
        /// look-and-feel main color only when custom colors are enabled, and otherwise keep the
        /// layout's own background.
        /// </summary>
        private void SetColores()
        {
            var appName = Context.PackageName;
            if (appName == "cl.fenbetor.pelrefenfamilia" ||
                appName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                textView_crearSolicitudTitulo.SetBackgroundColor(Resources.GetColor(Resource.Color.color_primary));
            }
            else if (LookAndFeelController.showCustoColors())
            {
                var hmColors = LookAndFeelUtils.GenerateLookAndFeel(Context);
                textView_crearSolicitudTitulo.SetBackgroundColor(Color.ParseColor(hmColors.PrincipalHexColor));
            }
        }
    }
}
