/*
 * Lets the user pick a family member of the student selected in the parent SalidaAlumnosFragment
 * and register that person as a new authorized person through the shared RetirosController. When
 * the view is created, it asks the controller to load family members and fills a spinner from the
 * controller's list. It then starts with the submit button disabled and colours the title by
 * package name. Choosing a spinner entry stores that person's UUID, copies their details into the
 * text views and turns the button on or off. Submitting shows a progress dialog and reloads
 * configuration before sending the request; on success it asks the parent to refresh its list,
 * otherwise it shows a toast.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Newtonsoft.Json.Linq;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The buttons are wired through their Click events in OnViewCreated, and only the spinner uses
    /// this instance as a listener.
    /// </summary>
    public class AgregarPersonaDialogFragment : AppCompatDialogFragment, View.IOnClickListener, AdapterView.IOnItemSelectedListener
    {
        private View _view;
        private TextView textView_agregarPersonaTitulo;
        private Button button_agregarPersonaAgregar;
        private Button button_agregarPersonaCancelar;
        private AppCompatSpinner spinner_retiroFamiliar;
        private TextView textView_agregarPersonaNombre;
        private TextView textView_agregarPersonaPrimerApellido;
        private TextView textView_agregarPersonaSegundoApellido;
        private TextView textView_agregarPersonaRut;
        private TextView textView_agregarPersonaParentesco;
        private TextView textView_agregarPersonaDireccion;
        private TextView textView_agregarPersonaCorreo;
        private TextView textView_agregarPersonaTelefono;
        private TextView textView_agregarPersonaFechaNacimiento;

        /// <summary>
        /// Built from the controller's list in OnViewCreated. Positions in this adapter are the
        /// indexes that OnItemSelected uses on GetFamiliares.
        /// </summary>
        private HintAdapter arrayAdapterRetira;
        /// <summary>
        /// Filled by CapturarValoresAlumno from the parent's selected student and sent as the
        /// student argument of IngresarNuevoAutorizadoAsync.
        /// </summary>
        private string uuid_estudiante;
        /// <summary>
        /// Set to true in CapturarValoresAlumno and passed unchanged to
        /// IngresarNuevoAutorizadoAsync.
        /// </summary>
        private bool familiar;
        /// <summary>
        /// Written by OnItemSelected from the chosen entry and may be null. It is the person sent
        /// when the dialog is submitted.
        /// </summary>
        private string uuid_persona;
        /// <summary>
        /// Holds the host only while attached and only if it implements the private listener
        /// interface; OnDetach clears it.
        /// </summary>
        private OnFragmentInteractionListener mListener;
        private RetirosController _retiroController;

        private SalidaAlumnosFragment _saf;
        /// <summary>
        /// Copied once in the constructor, so a later change of student in the parent is not seen
        /// by this dialog.
        /// </summary>
        private string alumnoUUID;
        /// <summary>
        /// Prompt text read from resources and passed to every GetFamiliares call, so the same list
        /// shape is requested each time.
        /// </summary>
        private string stringSelect;
        /// <summary>
        /// The parent must already have alumnoUUID set, because it is read here rather than when
        /// the view is created.
        /// </summary>
        public AgregarPersonaDialogFragment(SalidaAlumnosFragment salidaAlumnosFragment, RetirosController retiroController)
        {
            _retiroController = retiroController;
            _saf = salidaAlumnosFragment;
            alumnoUUID = _saf.alumnoUUID;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_crearnuevo_autorizado, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Asks the controller for the student's family members using a fixed second
            // identifier. The return value is not used here; the spinner is filled from
            // GetFamiliares below.
            _retiroController.GetObtenerFamiliares(alumnoUUID, "3892625f-a87c-4dba-8ea4-8efdf89993d4");

            textView_agregarPersonaTitulo = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaTitulo);
            spinner_retiroFamiliar = view.FindViewById<AppCompatSpinner>(Resource.Id.spinner_retiroFamiliar);
            textView_agregarPersonaNombre = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaNombre);
            textView_agregarPersonaPrimerApellido = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaPrimerApellido);
            textView_agregarPersonaSegundoApellido = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaSegundoApellido);
            textView_agregarPersonaRut = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaRut);
            textView_agregarPersonaParentesco = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaParentesco);
            textView_agregarPersonaDireccion = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaDireccion);
            textView_agregarPersonaCorreo = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaCorreo);
            textView_agregarPersonaTelefono = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaTelefono);
            textView_agregarPersonaFechaNacimiento = view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaFechaNacimiento);

            button_agregarPersonaAgregar = view.FindViewById<Button>(Resource.Id.button_agregarPersonaAgregar);// DIALOG
            button_agregarPersonaCancelar = view.FindViewById<Button>(Resource.Id.button_agregarPersonaCancelar);// DIALOG

            stringSelect = Resources.GetString(Resource.String.agregarfamiliar_select);
            // The adapter takes a snapshot array of the controller's list at this moment. Later
            // calls to GetFamiliares may therefore differ from what the spinner shows.
            arrayAdapterRetira = new HintAdapter(Context, Resource.Layout.item_spinner_white, _retiroController.GetFamiliares(stringSelect).ToArray());
            arrayAdapterRetira.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

            spinner_retiroFamiliar.Adapter = arrayAdapterRetira;
            spinner_retiroFamiliar.OnItemSelectedListener = this;
            // Moves the spinner to position Count of the adapter. The rest of the class treats the
            // last index of GetFamiliares as no choice, so the button stays off until another
            // entry is picked.
            spinner_retiroFamiliar.SetSelection(arrayAdapterRetira.Count);

            // Removing the handler before adding it keeps exactly one subscription if this runs
            // again for the same button.
            button_agregarPersonaAgregar.Click -= Button_agregarPersonaAgregar_Click;
            button_agregarPersonaAgregar.Click += Button_agregarPersonaAgregar_Click;

            button_agregarPersonaCancelar.Click -= Button_agregarPersonaCancelar_Click;
            button_agregarPersonaCancelar.Click += Button_agregarPersonaCancelar_Click;

            System.Console.WriteLine(spinner_retiroFamiliar.SelectedItem);
            System.Console.WriteLine(spinner_retiroFamiliar.SelectedItemId);
            System.Console.WriteLine(spinner_retiroFamiliar.SelectedItemPosition);
            

            // CapturarValoresAlumno must run before any submit so uuid_estudiante is set. _view is
            // stored last, and ValidarEditText needs it.
            CapturarValoresAlumno();
            ValidarValores();
            SetColores();
            _view = view;
        }

        /// <summary>
        /// Logs the spinner state and always disables the submit button with the grey background.
        /// Only OnItemSelected turns it back on.
        /// </summary>
        private void ValidarValores()
        {
            Console.WriteLine("spinner_retiroFamiliar.SelectedItem");
            Console.WriteLine(spinner_retiroFamiliar.SelectedItem);
            Console.WriteLine(spinner_retiroFamiliar.SelectedItemId);
            Console.WriteLine(spinner_retiroFamiliar.SelectedItemPosition);
            Console.WriteLine(_retiroController.GetFamiliares(stringSelect).ToArray().Length);
            
            button_agregarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.btn_gris));
            button_agregarPersonaAgregar.Enabled = false;
        }

        /// <summary>
        /// Reads the parent's selected student at view creation, so _alumnoSeleccionado must not be
        /// null by then.
        /// </summary>
        private void CapturarValoresAlumno()
        {
            uuid_estudiante = _saf._alumnoSeleccionado.IDCloudUUIDAlumno;
            familiar = true;
        }

        /// <summary>
        /// Returns false only when the spinner sits on the last index of a fresh GetFamiliares
        /// call. With four entries, position 3 gives false and positions 0–2 give true.
        /// </summary>
        private bool ValidarCampos()
        {
            if( spinner_retiroFamiliar.SelectedItemPosition == _retiroController.GetFamiliares(stringSelect).ToArray().Length - 1)
            {
                return false;
            }

            return true;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Makes the dialog as wide as the screen and as tall as its content.
            Dialog?.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
        }
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is OnFragmentInteractionListener)
            {
                mListener = (OnFragmentInteractionListener)context;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            mListener = null;
        }

        /// <summary>
        /// The progress dialog theme depends on which of two package names the host activity has;
        /// every other package gets the custom-colour theme.
        /// </summary>
        private async void Button_agregarPersonaAgregar_Click(object sender, EventArgs e)
        {
            ProgressDialog _progres;

            if(_saf.Activity.PackageName == "cl.fenbetor.pelrefenfamilia" || 
                _saf.Activity.PackageName == "com.fenbetor.pelrefenfamilia.huawei" )
            { 

                _progres = new ProgressDialog(_saf.Activity, Resource.Style.CustomAlertDialogTheme);
            }
            else
            {
                _progres = new ProgressDialog(_saf.Activity, Resource.Style.CustomAlertDialogThemeCustomColor);
            }

            // The progress dialog cannot be cancelled by back or by touching outside, so it stays
            // until a result branch dismisses it.
            _saf.Activity.RunOnUiThread(new Action(async () =>
            {
                
                _progres.SetMessage(Resources.GetString(Resource.String.progresDialog_Message));
                _progres.Indeterminate = true;
                _progres.SetCancelable(false);
                _progres.SetCanceledOnTouchOutside(false);
                _progres.Show();
            }));

                // The work item only posts a lambda back to the UI thread. The controller calls,
                // toasts and dialog changes below all start on the UI thread.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    _saf.Activity.RunOnUiThread(new Action(async () =>
                    {
                        // Configuration is reloaded before the spinner check, so it runs even when
                        // nothing valid is chosen.
                        await _retiroController.GetCargaInicialConfig();
                        System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 2");
                        if (ValidarCampos())
                        {
                            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 3");
                            // The dialog is closed before the request, so by the later Dismiss the
                            // fragment has no Dialog; errors are reported through the parent
                            // fragment's context, which outlives this dialog.
                            Dialog.Dismiss();
                            // The result is a JSON object; "success" selects the branch, and "msg"
                            // carries an optional error text.
                            var resultado = await _retiroController.IngresarNuevoAutorizadoAsync(uuid_estudiante, familiar, uuid_persona);
                            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 4");
                            if ((bool)resultado["success"]) // evalua si no hay errores, para creatar la tarjeta de familiar
                            {
                                System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 5");
                                _saf.ActualizarListaAutorizados();//clic en alumno seleccionado para actualizar lista.
                                System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 6");
                                System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 7");
                                // Both Dismiss and Cancel are called on the progress dialog in
                                // each branch.
                                _progres.Dismiss();
                                _progres.Cancel();
                                Dialog?.Dismiss();
                            }
                            else
                            {
                                _progres.Dismiss();
                                _progres.Cancel();
                                // A message from the response is preferred; without one, the
                                // generic resource error is shown.
                                if (resultado["msg"] != null)
                                {
                                    Toast.MakeText(_saf.Context, (string)resultado["msg"], ToastLength.Long).Show();
                                }
                                else
                                {
                                    Toast.MakeText(_saf.Context, Resource.String.retiroalumno_crearautorizado_error, ToastLength.Long).Show();
                                }
                            }
                            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 8");

                        }
                        System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 9");
                    }));
                });
        }

        /// <summary>
        /// The two known package names get the fixed primary colour on the title. Other packages
        /// change the title only when LookAndFeelController allows custom colours; otherwise the
        /// layout's colour stays.
        /// </summary>
        private void SetColores()
        {
            var appName = this.Context.PackageName;

            if (appName == "cl.fenbetor.pelrefenfamilia" ||
                appName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                var idColorAccent = Resources.GetColor(Resource.Color.color_primary);

                textView_agregarPersonaTitulo.SetBackgroundColor(idColorAccent);

            }
            else
            {//basicColors, others
                if (LookAndFeelController.showCustoColors())
                {

                    SetCustomColors();

                }
            }
        }

        /// <summary>
        /// Colours come from hex strings produced by LookAndFeelUtils, and Color.ParseColor throws
        /// on a string it cannot parse. Only the title background is changed, using
        /// PrincipalHexColor.
        /// </summary>
        private void SetCustomColors()
        {

            var hmColors = LookAndFeelUtils.GenerateLookAndFeel(this.Context);

            var colorPrimaryDark = Color.ParseColor(hmColors.PrincipalHexColor);
            var colorSelected = Color.ParseColor(hmColors.SelectedHexColor);
            var colorPrimary = Color.ParseColor(hmColors.DarkHexColor);

            //VIEW COLORES
            textView_agregarPersonaTitulo.SetBackgroundColor(colorPrimaryDark);


        }

        /// <summary>
        /// Makes the dialog cancelable again before dismissing it.
        /// </summary>
        private void Button_agregarPersonaCancelar_Click(object sender, EventArgs e)
        {
            Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 10");
            Dialog.SetCancelable(true);
            Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 11");
            Dialog.SetCanceledOnTouchOutside(true);
            Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 12");
            Dialog.Dismiss();
            Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 13");
        }

        /// <summary>
        /// Returns true if any listed view's text is too short: under 3 characters for the
        /// relationship field, under 4 for any other. For ids {name, relationship} holding "Ana"
        /// and "Tio", the name has 3 &lt; 4, so the result is true. It needs _view, so call it only
        /// after OnViewCreated.
        /// </summary>
        public bool ValidarEditText(int[] ids)
        {
            bool success = false;
            foreach (var id in ids)
            {
                    TextView txt = _view.FindViewById<TextView>(id);
                    if (Resource.Id.textView_agregarPersonaParentesco == id)
                    {
                        if (txt.Text.Length < 3)
                        {
                            success = true;
                        }
                    }
                    else
                    {
                        if (txt.Text.Length < 4)
                        {
                            success = true;
                        }
                    }
            }
            return success;
        }

        /// <summary>
        /// The host activity may implement this; OnAttach keeps a reference only when it does.
        /// </summary>
        private interface OnFragmentInteractionListener
        {
            void messageFromChildFragment(Android.Net.Uri uri);
        }

        /// <summary>
        /// Switches on the clicked view's id. The add branch follows the same request flow as
        /// Button_agregarPersonaAgregar_Click, but with no progress dialog and no configuration
        /// reload. The cancel branch matches Button_agregarPersonaCancelar_Click.
        /// </summary>
        public async void OnClick(View v)
        {
            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 1");
            switch (v.Id)
            {
                case Resource.Id.button_agregarPersonaAgregar:
                    System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 2");
                    if(ValidarCampos())
                    {
                        System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 3");
                        Dialog.Dismiss();
                        var resultado = await _retiroController.IngresarNuevoAutorizadoAsync(uuid_estudiante, familiar, uuid_persona);
                        System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 4");
                        if ((bool)resultado["success"]) // evalua si no hay errores, para creatar la tarjeta de familiar
                        {
                            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 5");
                            _saf.ActualizarListaAutorizados();//clic en alumno seleccionado para actualizar lista.
                            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 6");
                            System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 7");
                        }
                        else
                        {
                            if (resultado["msg"] != null)
                            {
                                Toast.MakeText(_saf.Context, (string)resultado["msg"], ToastLength.Long).Show();
                            }
                            else
                            {
                                Toast.MakeText(_saf.Context, Resource.String.retiroalumno_crearautorizado_error, ToastLength.Long).Show();
                            }
                        }
                        System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 8");

                    }
                    System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 9");
                    break;
                case Resource.Id.button_agregarPersonaCancelar:
                    System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 10");
                    Dialog.SetCancelable(true);
                    System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 11");
                    Dialog.SetCanceledOnTouchOutside(true);
                    System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 12");
                    Dialog.Dismiss();
                    System.Console.WriteLine("AgregarPersonaDialogFragment:OnClick: 13");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Indexes a fresh GetFamiliares list by spinner position; the local familiar here hides
        /// the bool field of the same name. For entries [A, B, prompt], position 1 stores B's UUID
        /// and turns the button orange and on. Position 2 turns it grey and off.
        /// </summary>
        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            var familiar = _retiroController.GetFamiliares(stringSelect)[position];
            Console.WriteLine("OnItemSelected::position : " + position.ToString());
            Console.WriteLine("OnItemSelected::seleccion : " + familiar);
            this.uuid_persona = familiar.UuidPersona;
            Console.WriteLine("OnItemSelected::uuid_persona == null : " + ((uuid_persona == null) ? "es nulo" : "no es nulo"));
            Console.WriteLine("OnItemSelected::uuid_persona == string.Empty : " + ((uuid_persona == string.Empty) ? "es vacio" : "no es vacio"));
            if (position == _retiroController.GetFamiliares(stringSelect).ToArray().Length - 1) // si entra a esta seccion es por que no selecciono
            {
                button_agregarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.btn_gris));
                button_agregarPersonaAgregar.Enabled = false;
            }
            else
            {
                button_agregarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.btn_orange));
                button_agregarPersonaAgregar.Enabled = true;
            }
            // Fields are only overwritten when the entry has a UUID. An entry without one leaves
            // the previous person's details on screen.
            if (uuid_persona != null)
            {
                this.textView_agregarPersonaNombre.Text = familiar.Nombres;
                this.textView_agregarPersonaPrimerApellido.Text = familiar.Apellido1;
                this.textView_agregarPersonaSegundoApellido.Text = familiar.Apellido2;
                this.textView_agregarPersonaRut.Text = familiar.Id;
                this.textView_agregarPersonaParentesco.Text = familiar.TipoRelacion;
                this.textView_agregarPersonaDireccion.Text = familiar.Direccion;
                this.textView_agregarPersonaCorreo.Text = familiar.CorreoElectronico;
                this.textView_agregarPersonaTelefono.Text = familiar.Telefono;
                this.textView_agregarPersonaFechaNacimiento.Text = familiar.FechaNacimiento;
            }
        }

        /// <summary>
        /// Leaves the stored UUID and button state as they were.
        /// </summary>
        public void OnNothingSelected(AdapterView parent)
        {
            
        }
    }
}
