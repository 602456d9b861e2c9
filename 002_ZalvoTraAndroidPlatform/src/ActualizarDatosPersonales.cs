/*
 * Lets the user view and edit a contact email and a phone number with a selectable country dialing
 * prefix. OnCreate binds the views, keeps the send button and country selector disabled, and
 * queues CargaDatos on a thread-pool thread. CargaDatos picks the starting prefix, then fills and
 * enables the views on the UI thread. The send button opens a progress dialog and queues
 * EnviarInformacion in the background. Each parameterless RunOnUiThread helper closes that dialog,
 * so they depend on it having been created first.
 */
using System;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using PhoneNumbers;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "Datos de Contacto")]
    public partial class ActualizarDatosPersonales : Activity
    {
        private ControladorDatosPersonales DatosPersonaleslayer;
        private ZalvoTra.AL.MenuController menuDataLayer;
        private PhoneNumberUtil phoneNumberUtil;
        private ProgressDialog loadingDialog;
        private List<Prefijo> listaDePrefijos;
        /// <summary>
        /// Prefix currently shown. It is set in CargaDatos and replaced when the user taps a row of
        /// the country dialog, and it stays null if the prefix list is empty.
        /// </summary>
        private Prefijo prefijoSelected;
        private EditText correo_electronico;
        private EditText telefono;
        private Button enviar;
        private Button cancelar;
        private ImageView fotoBandera;
        private TextView codigpaistexto;
        private LinearLayout selector;
        private SpinnerCustomAdapter paisesAdapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activityActualizarDatosPersonales);

            Utils.setContextCulture(this);
            DatosPersonaleslayer = new ControladorDatosPersonales();
            menuDataLayer = new ZalvoTra.AL.MenuController();

            correo_electronico = FindViewById<EditText>(Resource.Id.persdatempemail);
            telefono = FindViewById<EditText>(Resource.Id.persdattellab);
            enviar = FindViewById<Button>(Resource.Id.perdatbtnenviar);
            cancelar = FindViewById<Button>(Resource.Id.perdatbtncancelar);
            fotoBandera = FindViewById<ImageView>(Resource.Id.perdatbanderasel);
            codigpaistexto = FindViewById<TextView>(Resource.Id.TextCodPaisselector);
            selector = FindViewById<LinearLayout>(Resource.Id.imagenBandera);

            // Both controls stay disabled until CargaDatos has filled the prefix list and adapter,
            // so neither the country dialog nor sending can start before the data is loaded.
            enviar.Enabled = false;
            selector.Enabled = false;

            // Loading runs off the UI thread, and CargaDatos posts its view updates back through
            // RunOnUiThread.
            ThreadPool.QueueUserWorkItem(o => CargaDatos());

            selector.Click += delegate
            {
                mostrarSelectorDePais();
            };

            enviar.Click += delegate
            {
                // The dialog is kept in a field so the helper methods below can dismiss it once
                // sending finishes.
                loadingDialog = ProgressDialog.Show(this, "", GetString(Resource.String.dialogoEnviando), true);
                loadingDialog.Show();

                ThreadPool.QueueUserWorkItem(o => EnviarInformacion());
            };

            cancelar.Click += delegate
            {
                Finish();
            };
        }

        void CargaDatos()
        {
            phoneNumberUtil = PhoneNumberUtil.GetInstance();
            PrefijoDao prefijoLayer = new PrefijoDao();
            listaDePrefijos = prefijoLayer.Get();
            menuDataLayer = new ZalvoTra.AL.MenuController();

            var obtenermail = DatosPersonaleslayer.GetEmail();

            String cellphone = "";
            PhoneNumber phoneNumberParsed = null;
            // With no prefixes, the stored phone is never read, prefijoSelected stays null, and
            // the flag and code views get no prefix.
            if (listaDePrefijos.Count > 0)
            {
                cellphone = DatosPersonaleslayer.GetCelular();

                // Only numbers in international form are parsed, because the "ZZ" unknown region
                // makes libphonenumber rely on the leading '+'. For example, "+56912345678" yields
                // country code 56, which is matched against Codigo "56", and national number
                // 912345678 later fills the phone field.
                if (!string.IsNullOrEmpty(cellphone) && cellphone.ElementAt(0) == '+')
                {
                    try
                    {
                        phoneNumberParsed = phoneNumberUtil.Parse(cellphone, "ZZ");
                        if (phoneNumberParsed != null)
                        {
                            prefijoSelected = listaDePrefijos.FirstOrDefault(p => p.Codigo == phoneNumberParsed.CountryCode.ToString());
                        }
                    }
                    catch (NumberParseException e)
                    {
                        Console.WriteLine("No fue posible parsear el numero celular del usuario: " + e);
                    }
                }
                else
                {
                    // Without a stored international number, the prefix whose CodigoPais matches
                    // the school's country, ignoring case, is preselected.
                    Colegio currentSchool = menuDataLayer.getColegio();
                    var paiscolegio = currentSchool.Pais;
                    prefijoSelected = listaDePrefijos.FirstOrDefault(p => p.CodigoPais.ToLower() == paiscolegio.ToLower());
                }

                // Fallback when parsing failed or nothing matched: the first prefix in the list is
                // used.
                if (prefijoSelected == null)
                {
                    prefijoSelected = listaDePrefijos[0];
                }
            }
            // The flag is decoded and the adapter is built here, off the UI thread. Only view
            // assignments happen inside the RunOnUiThread callback.
            Drawable flake = prefijoSelected != null ? Utils.base64ToDrawable(prefijoSelected.BanderaBase64) : null;

            paisesAdapter = new SpinnerCustomAdapter(this, listaDePrefijos);
            RunOnUiThread(() =>
            {

                if (obtenermail != null)
                {
                    correo_electronico.Text = obtenermail;

                }

                fotoBandera.SetImageDrawable(flake);
                if (prefijoSelected != null)
                    codigpaistexto.Text = " +" + prefijoSelected.Codigo;

                // If parsing failed or was skipped, the phone field is cleared instead of showing
                // a number that does not fit the prefix.
                if (phoneNumberParsed != null && phoneNumberParsed.HasNationalNumber)
                    telefono.Text = phoneNumberParsed.NationalNumber.ToString();
                else
                    telefono.Text = string.Empty;

                selector.Enabled = true;
                enviar.Enabled = true;
            });
        }

        void mostrarSelectorDePais()
        {
            Android.App.AlertDialog dialog;

            // The selector is disabled while the dialog is built and re-enabled afterwards. If the
            // adapter is still null, no dialog opens.
            selector.Enabled = false;
            if (paisesAdapter != null)
            {

                var customizeDialog = new Android.App.AlertDialog.Builder(this);
                customizeDialog.SetTitle(Resource.String.dialogoSeleccionarPais);


                ListView listViewPais = new ListView(this);
                listViewPais.Adapter = paisesAdapter;

                customizeDialog.SetView(listViewPais);
                dialog = customizeDialog.Create();
                dialog.SetCancelable(true);


                listViewPais.ItemClick += (_sender, _event) =>
                {
                    // The row position indexes listaDePrefijos directly, which lines up because
                    // the adapter was built from the same list.
                    prefijoSelected = listaDePrefijos[_event.Position];

                    System.Console.WriteLine("Pais seleccionado: " + prefijoSelected.Nombre);

                    Drawable flake = Utils.base64ToDrawable(prefijoSelected.BanderaBase64);

                    codigpaistexto.Text = "   +" + prefijoSelected.Codigo;
                    fotoBandera.SetImageDrawable(flake);
                    // The dialog closes only after the new prefix's code and flag have been
                    // applied.
                    dialog.Cancel();
                };
                dialog.Show();
            }
            selector.Enabled = true;
        }


        /// <summary>
        /// Marks the phone field as required, moves focus to it and closes the sending dialog.
        /// </summary>
        private void RunOnUiThread1()
        {
            telefono.Error = this.Resources.GetString(Resource.String.validacionCampoRequerido);
            telefono.RequestFocus();
            loadingDialog.Dismiss();
            loadingDialog.Cancel();
        }

        /// <summary>
        /// Reports that nothing changed and closes the sending dialog.
        /// </summary>
        private void RunOnUiThread()
        {
            Toast.MakeText(this, Resource.String.mensajeDatosNoHanCambiado, ToastLength.Long).Show();
            loadingDialog.Dismiss();
            loadingDialog.Cancel();
        }

        /// <summary>
        /// Reports a successful save and closes the sending dialog.
        /// </summary>
        private void RunOnUiThread2()
        {
            Toast.MakeText(this, Resource.String.mensajeGuardadoExitoso, ToastLength.Long).Show();
            loadingDialog.Dismiss();
            loadingDialog.Cancel();

        }

        /// <summary>
        /// Marks the email field as required, focuses it and closes the sending dialog.
        /// </summary>
        private void RunOnUiThread3()
        {
            correo_electronico.Error = this.Resources.GetString(Resource.String.validacionCampoRequerido);
            correo_electronico.RequestFocus();
            loadingDialog.Dismiss();
            loadingDialog.Cancel();
        }

        /// <summary>
        /// Closes the dialog before showing the not-updated message.
        /// </summary>
        private void RunOnUiThread5()
        {
            loadingDialog.Dismiss();
            loadingDialog.Cancel();

            Toast.MakeText(this, Resource.String.datosNoActualizadosPrimerIntento, ToastLength.Long).Show();
        }

        /// <summary>
        /// Reports an internal error with the data left unmodified, then closes the sending dialog.
        /// </summary>
        private void RunOnUiThread6()
        {
            Toast.MakeText(this, Resource.String.mensajeErrorInternoDatosNoModificados, ToastLength.Long).Show();

            loadingDialog.Dismiss();
            loadingDialog.Cancel();
        }
    }
}
