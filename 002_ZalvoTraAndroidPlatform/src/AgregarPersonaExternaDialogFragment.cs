/*
 * Collects an external person's details for the student selected in the parent
 * SalidaAlumnosFragment and submits them through RetirosController as a new authorized person.
 * OnViewCreated binds the views, fills the gender spinner and registers this fragment as the text
 * watcher of every field, so each keystroke re-runs validation, recolors fields and enables the
 * add button only when all rules pass. The photo comes from a content chooser through
 * OnActivityResult, which stores it as Base64 in foto, and the birth date comes from
 * DatePickerDialogFragment through OnDateSet. The add click reads the form, sends it
 * asynchronously and, on success, refreshes the parent's list and closes the dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Util;
using Java.Text;
using Java.Util;
using Newtonsoft.Json.Linq;
using System.IO;
using Android.Content.Res;

using static Android.Webkit.WebChromeClient;
using static Android.Webkit.WebView;

namespace ZalvoTra.AndroidPlatform
{
	/// <summary>
	/// The fragment implements the click, spinner, date-set and text-watcher interfaces itself, so
	/// the same instance is the listener registered on its views and the one passed to the date
	/// picker.
	/// </summary>
	public class AgregarPersonaExternaDialogFragment : AppCompatDialogFragment, View.IOnClickListener, AdapterView.IOnItemSelectedListener, DatePickerDialog.IOnDateSetListener, Android.Text.ITextWatcher
	{
		public static int REQUEST_SELECT_FILE = 100;
		public static int FILECHOOSER_RESULTCODE = 1;

		private interface OnFragmentInteractionListener
		{
			void messageFromChildFragment(Android.Net.Uri uri);
		}

		//-------------------- METODOS ------------------------------
		public AgregarPersonaExternaDialogFragment(SalidaAlumnosFragment salidaAlumnosFragment, RetirosController retiroController)
		{            
            // Both references are needed before OnViewCreated runs: the controller builds the
            // gender list, and the parent supplies the selected student and later refreshes its
            // list.
            _retiroController = retiroController;
            _saf = salidaAlumnosFragment;
            alumnoUUID = _saf.alumnoUUID;
		}
     

        /// <summary>
        /// Static, so it is shared by every instance; OnCreateView overwrites it with the current
        /// host activity just before activeTakePhoto uses it.
        /// </summary>
        private static Activity			_activity;

        private View					_view;
		private TextView				textView_agregarPersonaTitulo;
		private ImageView				imageView_agregarPersonaFoto;
		private EditText				editText_agregarPersonaNombres;
		private EditText				editText_agregarPersonaPrimerApellido;
		private EditText				editText_agregarPersonaSegundoApellido;
		private EditText				editText_agregarRUT;
		private Spinner					spinner_retiroFamiliar;
		private TextView				textview_agregarFechaNacimiento;
		private EditText				editText_agregarParentesco;
		private EditText				editText_agregarDireccion;
		private EditText				editText_agregarCorreoElectronico;
		private EditText				editText_agregarTelefono;

		private Button					button_agregarPersonaCancelar;
		private Button					button_agregarPersonaAgregar;
		private HintAdapter				arrayAdapterGenero;
		private OnFragmentInteractionListener mListener;
		private RetirosController		_retiroController;
		private SalidaAlumnosFragment	_saf;
        private IValueCallback			mUploadMessage;
		/// <summary>
		/// Static callback that OnResume completes with an empty Uri array and then clears, so a
		/// pending file request does not stay open across resumes.
		/// </summary>
		private static IValueCallback	uploadMessage;

        private string					alumnoUUID;
        private string					uuid_estudiante;
        private bool					familiar;
        private string					pr;
        private string					primerApellido;
        private string					segundoApellido;
        private string					correo;
        private string					direccion;
        private string					fecha_nacimiento;
        private string					foto;
        private string					id; 
        private string					nombres;
        private string					relacion;
        private string					telefono;
		/// <summary>
		/// Hint text read from resources and passed to ListaGenero when the spinner items are
		/// built.
		/// </summary>
		private string					stringSelect;
		/// <summary>
		/// Set by ValidarCampos; true only when the email field has at least four trimmed
		/// characters and passes IsValidEmail. The add click checks only this flag.
		/// </summary>
		private bool					_status;

        /// <summary>
        /// Fields ValidarEditText requires: each needs at least four characters, except the
        /// relationship field, which needs three. Second surname, email and phone are not in the
        /// list; OnTextChanged checks email and phone separately.
        /// </summary>
        private int[] idEditTextArray = new int[]
        {
			Resource.Id.editText_agregarPersonaNombres,
			Resource.Id.editText_agregarPersonaPrimerApellido,
			Resource.Id.editText_agregarRUT,
			Resource.Id.textview_agregarFechaNacimiento,
			Resource.Id.editText_agregarParentesco,
			Resource.Id.editText_agregarDireccion
        };

		//---------------------------CAMERA CAPTURA --------------------
        private const int CAMERA_PHOTO = 111;
		Android.Net.Uri			imageToUploadUri;

		/// <summary>
		/// FRAGMENT VIEWCELL OnCreateView
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_activity = this.Activity;

			// Runs before inflating; if either the camera or the storage permission is missing,
			// both are requested together.
			activeTakePhoto();

			return inflater.Inflate(Resource.Layout.dialog_agregar_personas, container);
		}

		/// <summary>
		/// OnViewCreated
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			textView_agregarPersonaTitulo			= view.FindViewById<TextView>(Resource.Id.textView_agregarPersonaTitulo);
			imageView_agregarPersonaFoto			= view.FindViewById<ImageView>(Resource.Id.imageView_agregarPersonaFoto);
			editText_agregarPersonaNombres			= view.FindViewById<EditText>(Resource.Id.editText_agregarPersonaNombres);
			editText_agregarPersonaPrimerApellido	= view.FindViewById<EditText>(Resource.Id.editText_agregarPersonaPrimerApellido);
			editText_agregarPersonaSegundoApellido	= view.FindViewById<EditText>(Resource.Id.editText_agregarPersonaSegundoApellido);
			editText_agregarRUT						= view.FindViewById<EditText>(Resource.Id.editText_agregarRUT);
			spinner_retiroFamiliar					= view.FindViewById<Spinner>(Resource.Id.spinner_retiroFamiliar);
			textview_agregarFechaNacimiento			= view.FindViewById<TextView>(Resource.Id.textview_agregarFechaNacimiento);
			editText_agregarParentesco				= view.FindViewById<EditText>(Resource.Id.editText_agregarParentesco);
			editText_agregarDireccion				= view.FindViewById<EditText>(Resource.Id.editText_agregarDireccion);
            editText_agregarCorreoElectronico       = view.FindViewById<EditText>(Resource.Id.editText_agregarCorreoElectronico);
			editText_agregarTelefono				= view.FindViewById<EditText>(Resource.Id.editText_agregarTelefono);

			button_agregarPersonaCancelar			= view.FindViewById<Button>(Resource.Id.button_agregarPersonaCancelar);
			button_agregarPersonaAgregar			= view.FindViewById<Button>(Resource.Id.button_agregarPersonaAgregar);

			stringSelect							= Resources.GetString(Resource.String.Seleccionar);
			arrayAdapterGenero						= new HintAdapter(this.Context, Resource.Layout.spinner_autorizado_item, _retiroController.ListaGenero(stringSelect).ToArray());
			arrayAdapterGenero.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

			spinner_retiroFamiliar.Adapter			= arrayAdapterGenero;
			spinner_retiroFamiliar.OnItemSelectedListener = this;

			Console.WriteLine("OnViewCreated::spinner_retiroFamiliar:: " + arrayAdapterGenero.Count.ToString());
			// HintAdapter reports one item fewer than it holds, so selecting index Count picks the
			// last stored item, which the dropdown does not list. With four stored items, Count is
			// 3 and SetSelection(3) selects the fourth.
			spinner_retiroFamiliar.SetSelection(arrayAdapterGenero.Count);

			imageView_agregarPersonaFoto.SetOnClickListener(this);
            textview_agregarFechaNacimiento.SetOnClickListener(this);

			try
			{
				button_agregarPersonaAgregar.Click								+= Button_agregarPersonaAgregar_Click;
				button_agregarPersonaCancelar.Click								+= Button_agregarPersonaCancelar_Click;
			}catch(System.Exception){}

			editText_agregarPersonaNombres.AddTextChangedListener(this);
			editText_agregarPersonaPrimerApellido.AddTextChangedListener(this);
			editText_agregarRUT.AddTextChangedListener(this);
			textview_agregarFechaNacimiento.AddTextChangedListener(this);
			editText_agregarParentesco.AddTextChangedListener(this);
			editText_agregarDireccion.AddTextChangedListener(this);
			editText_agregarCorreoElectronico.AddTextChangedListener(this);
			editText_agregarTelefono.AddTextChangedListener(this);

			// The add button starts disabled with the disabled drawable; only OnTextChanged turns
			// it on.
			button_agregarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.buttondisable));
			button_agregarPersonaAgregar.Enabled = false;

			// Reads the student UUID from the parent's selected student and marks the person as
			// non-family; both values are sent with the request.
			CapturarValoresAlumno();
			SetColores();

			_view = view;
		}

		private void CapturarValoresAlumno()
		{
			uuid_estudiante	    = _saf._alumnoSeleccionado.IDCloudUUIDAlumno;
            familiar            = false;
		}

		/// <summary>
		/// ValidarCampos
		/// </summary>
		private void ValidarCampos()
		{
			Utils util = new Utils();
			// Colors each field red while it is too short: four trimmed characters for most
			// fields, three for the relationship field.
			editText_agregarPersonaNombres.SetTextColor(editText_agregarPersonaNombres.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			editText_agregarPersonaPrimerApellido.SetTextColor(editText_agregarPersonaPrimerApellido.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			editText_agregarRUT.SetTextColor(editText_agregarRUT.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			textview_agregarFechaNacimiento.SetTextColor(textview_agregarFechaNacimiento.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			editText_agregarParentesco.SetTextColor(editText_agregarParentesco.Text.Trim().Length < 3 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			editText_agregarDireccion.SetTextColor(editText_agregarDireccion.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			editText_agregarCorreoElectronico.SetTextColor(editText_agregarCorreoElectronico.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			editText_agregarTelefono.SetTextColor(editText_agregarTelefono.Text.Trim().Length < 4 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			// Email and phone are colored twice, and the later calls win: email is red whenever
			// IsValidEmail fails, and phone is red below nine trimmed characters.
			editText_agregarCorreoElectronico.SetTextColor(util.IsValidEmail(editText_agregarCorreoElectronico.Text) ? Resources.GetColor(Resource.Color.letraFormulario) : Android.Graphics.Color.Red);
			editText_agregarTelefono.SetTextColor(editText_agregarTelefono.Text.Trim().Length < 9 ? Android.Graphics.Color.Red : Resources.GetColor(Resource.Color.letraFormulario));
			_status = editText_agregarCorreoElectronico.Text.Trim().Length < 4 || !util.IsValidEmail(editText_agregarCorreoElectronico.Text) ? false : true;
		}

		/// <summary>
		/// ValidarEditText
		/// </summary>
		public bool ValidarEditText(int[] ids)
		{
			// Returns true when any listed field is too short, so false means every field passes.
			// Unlike ValidarCampos it counts untrimmed text, so spaces count toward the length.
			// Example: a relationship of "tio" (3) passes, but a name of "Ana" (3) makes it return
			// true.
			bool resp = false;

			foreach (int id in ids)
			{
				// Every id is looked up as TextView, which covers both the EditTexts and the date
				// TextView in the list.
				TextView et = _view.FindViewById<TextView>(id);

				 if (id == Resource.Id.editText_agregarParentesco)
				 {
					 if (et.Text.Length < 3) { resp = true; }
				 }
				 else
				 {
					 if (et.Text.Length < 4) { resp = true; }
				 }
			}

			return resp;
		}

        /// <summary>
        /// OnStart
        /// </summary>
		public override void OnStart()
        {
			base.OnStart();

            Dialog dialog = this.Dialog;

            if (dialog != null)
            {
                // Stretches the dialog to the full screen width while keeping its height fitted to
                // its content.
                dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
            }
        }

		public override void OnResume()
		{
			base.OnResume();

			if (uploadMessage != null)
			{
				uploadMessage.OnReceiveValue(new Android.Net.Uri[0]);
				uploadMessage = null;
			}
		}

		/// <summary>
		/// SetColores
		/// </summary>
		void SetColores()
		{
			string	package	= this.Context.PackageName;
				// Two specific package names get a fixed dark title color; other packages get
				// look-and-feel colors only when LookAndFeelController enables them.
				if (package == "cl.fenbetor.pelrefenfamilia" || package == "com.fenbetor.pelrefenfamilia.huawei")
				{
					textView_agregarPersonaTitulo.SetBackgroundColor(Resources.GetColor(Resource.Color.fenbetorDarck));
				}
				else if (LookAndFeelController.showCustoColors())
				{
					SetCustomColors();
				}
		}

		/// <summary>
		/// SetCustomColors
		/// </summary>
		void SetCustomColors()
		{
			// Of the parsed colors, only the principal one is applied, to the title background.
			LookAndFeelUtils.LookAndFeelColors laFColors = LookAndFeelUtils.GenerateLookAndFeel(this.Context);

			Android.Graphics.Color PHC = Android.Graphics.Color.ParseColor(laFColors.PrincipalHexColor);
			Android.Graphics.Color SHC = Android.Graphics.Color.ParseColor(laFColors.SelectedHexColor);
			Android.Graphics.Color DHC = Android.Graphics.Color.ParseColor(laFColors.DarkHexColor);

			textView_agregarPersonaTitulo.SetBackgroundColor(PHC);
		}

        /// <summary>
        /// activeTakePhoto
        /// </summary>
        private void activeTakePhoto()
        {
            if (ContextCompat.CheckSelfPermission(_activity, Android.Manifest.Permission.Camera) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(_activity, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(_activity, new String[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.WriteExternalStorage }, 110);
            }
        }

		/// <summary>
		/// OnActivityResult
		/// </summary>
		public override void OnActivityResult(int requestCode, int resultCode, Intent intent)
		{
            base.OnActivityResult(requestCode, resultCode, intent);
			// The result is handled only on API 21 and above and only when the picker returned OK.
			// requestCode is not checked, so any result reaching this fragment is treated as an
			// image; a cancel leaves the photo unchanged.
			if ((int)Build.VERSION.SdkInt >= 21)
            {
                if (resultCode == (int)Result.Ok)
				{
					Android.Net.Uri current_uri = intent.Data;

					try
					{
						// Decodes the chosen image and shows it. The BitmapToBase64 call inside
						// the log line is what stores the photo in foto for the request, so
						// removing that line would also drop the photo. An IOException keeps the
						// previous image and foto.
						Bitmap bitmap = MediaStore.Images.Media.GetBitmap(_activity.ContentResolver, current_uri);
						this.imageView_agregarPersonaFoto.SetImageBitmap(bitmap);
      					System.Console.WriteLine(BitmapToBase64(bitmap));
						base.OnResume();
                    }
					catch (Java.IO.IOException e)
					{
						
					}
				}
			}
		}

        public string BitmapToBase64(Bitmap bitmap)
        {
            // Compresses to JPEG at quality 100 and encodes with Base64 Default flags, which
            // insert line breaks. The result is stored in foto as a side effect as well as
            // returned.
            MemoryStream stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            byte[] bytes = stream.ToArray();

            foto = Android.Util.Base64.EncodeToString(bytes, Android.Util.Base64Flags.Default);
            return foto;
        }

		private async void Button_agregarPersonaAgregar_Click(object sender, System.EventArgs e)
		{
			ProgressDialog progressDialog;

            try
            {
				// Only email validity is rechecked here; the other rules are enforced by keeping
				// the button disabled.
				if (_status)
				{
					// The progress dialog style depends on the same two package names as
					// SetColores.
					progressDialog = new ProgressDialog(_saf.Activity, _saf.Activity.PackageName == "cl.fenbetor.pelrefenfamilia" || _saf.Activity.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Style.AlertDialogSalidaCustom : Resource.Style.AlertDialogCustom);

					this._saf.Activity.RunOnUiThread(async () =>
					{
						progressDialog.SetMessage(Resources.GetString(Resource.String.enviando));
						progressDialog.Indeterminate = true;
						progressDialog.SetCancelable(false);
						progressDialog.SetCanceledOnTouchOutside(false);
						progressDialog.Show();
					});

					// The queued work immediately posts back to the UI thread, because it reads
					// view text and the spinner selection and resumes there after the awaited
					// call.
					System.Threading.ThreadPool.QueueUserWorkItem(o => this._saf.Activity.RunOnUiThread(async () =>
					{
                        PersonaRequest jobject      = new PersonaRequest();

						jobject["apellido1"]        = editText_agregarPersonaPrimerApellido.Text;
						jobject["apellido2"]        = editText_agregarPersonaSegundoApellido.Text;
						jobject["correo"]           = editText_agregarCorreoElectronico.Text;
						jobject["direccion"]        = editText_agregarDireccion.Text;
						// The birth date sent is the displayed day-month-year text, not the
						// year-month-day value that OnDateSet stores in fecha_nacimiento.
						jobject["fecha_nacimiento"] = textview_agregarFechaNacimiento.Text;
						// If no photo was chosen, foto is null and an empty string is sent.
						jobject["foto"]             = foto == null ? string.Empty : foto;
                        // The selected spinner item is cast to Genero, and its name and UUID go
                        // into a nested object.
                        Genero genero               = (Genero)arrayAdapterGenero.GetItem(spinner_retiroFamiliar.SelectedItemPosition);
                        jobject["genero"]           = new JObject() {{"genero", genero.NombreGenero}, {"uuid", genero.UuidGenero}};
						// The RUT field is sent as the id.
						jobject["id"]               = editText_agregarRUT.Text;
						jobject["nombres"]          = editText_agregarPersonaNombres.Text;
						jobject["relacion"]         = editText_agregarParentesco.Text;
						jobject["telefono"]         = editText_agregarTelefono.Text;

						Console.WriteLine("IngresarNuevoAutorizado::respuesta: 0");
						try
						{
							// Passes the student UUID, the family flag (false from
							// CapturarValoresAlumno), an empty string and the request object.
							var respuesta = await this._retiroController.IngresarNuevoAutorizadoAsync(uuid_estudiante, familiar, string.Empty, jobject, true);
							Console.WriteLine("IngresarNuevoAutorizado::respuesta: 1");

							// Expects a boolean success key. A missing key throws into the catch below,
							// which closes the progress dialog.
							if ((bool)respuesta["success"])
							{
								// Success refreshes the parent's authorized list before closing
								// both the progress dialog and this dialog.
								_saf.ActualizarListaAutorizados();
								progressDialog.Dismiss();
								progressDialog.Cancel();
								this.Dialog.Dismiss();
							}
							else
							{
								progressDialog.Dismiss();
								progressDialog.Cancel();

								// On failure, the server's msg is shown if present, otherwise a
								// generic resource message; this dialog stays open so the data can
								// be corrected.
								if (respuesta["msg"] != null)
								{
									Android.Widget.Toast.MakeText(this.Context, (string)respuesta["msg"], ToastLength.Long).Show();
								}
								else
								{
									Android.Widget.Toast.MakeText(this.Context, Resource.String.registrar_datos_incorrectos, ToastLength.Long).Show();
								}
							}
						}
						catch (System.Exception)
						{
							// Any exception from the call or from reading the response only closes
							// the progress dialog, with no message to the user.
							progressDialog.Dismiss();
						}
					}));
				}
				else
				{
					// Shown when the email is missing or invalid; nothing is sent.
					Toast.MakeText(_activity, "Completar campos faltantes", ToastLength.Long).Show();
				}
            }
			catch (System.Exception)
			{
				
			}
		}

		/// <summary>
		/// Button_agregarPersonaCancelar_Click
		/// </summary>
		private void Button_agregarPersonaCancelar_Click(object sender, System.EventArgs e)
		{
			// The dialog is made cancelable again before it is dismissed.
			this.Dialog.SetCancelable(true);
			this.Dialog.SetCanceledOnTouchOutside(true);
			this.Dialog.Dismiss();
		}

		/// <summary>
		/// OnClick
		/// </summary>
		public void OnClick(View v)
		{
			switch (v.Id)
			{
				// The buttons use Click handlers, so their ids do nothing here; only the photo and
				// date views register this listener.
				case Resource.Id.button_agregarPersonaCancelar:
					break;

				case Resource.Id.button_agregarPersonaAgregar:
					break;
					
				case Resource.Id.imageView_agregarPersonaFoto:
					Intent intent = new Intent(Intent.ActionGetContent);
					intent.SetType("*/*");
					String[] mimeTypes = { "image/*" };
					intent.PutExtra(Intent.ExtraMimeTypes, mimeTypes);
					StartActivityForResult(intent, 1);
					break;

				case Resource.Id.textview_agregarFechaNacimiento:
					// Opens the birth date picker with a minimum of 1900-01-01 and this fragment
					// as listener; the "fechaNacimiento" tag makes the picker also cap the date at
					// 18 years ago.
					DatePickerDialogFragment.NewInstance(this, "fechaNacimiento", new System.DateTime(1900, 1, 1)).Show(base.Activity.SupportFragmentManager, "datePicker");
					break;
			}
		}

		/// <summary>
		/// OnItemSelected
		/// </summary>
		public void OnItemSelected(AdapterView parent, View view, int position, long id)
		{
		}

		/// <summary>
		/// OnNothingSelected
		/// </summary>
		public void OnNothingSelected(AdapterView parent)
		{
			
		}

		/// <summary>
		/// OnDateSet
		/// </summary>
		public void OnDateSet(DatePicker view, int year, int month, int dayOfMonth)
		{
			// DatePicker months are zero-based, so one is added. Example: 1985, 0, 7 stores
			// "1985-01-07" in fecha_nacimiento and displays "07-01-1985".
			month++;

			string	_dayOfMonth	= dayOfMonth.ToString().Length == 1 ? string.Format("0{0}",dayOfMonth)	: dayOfMonth.ToString();
			string	_month		= month.ToString().Length == 1		? string.Format("0{0}",month)		: month.ToString();

			fecha_nacimiento	= string.Format("{0}-{1}-{2}", year, _month, _dayOfMonth);

			// Setting the text fires the text watcher, so validation runs again after a date is
			// picked.
			textview_agregarFechaNacimiento.Text = string.Format("{0}-{1}-{2}", _dayOfMonth, _month , year);
		}

        /// <summary>
        /// AfterTextChanged
        /// </summary>
		public void AfterTextChanged(Android.Text.IEditable s)
		{

		}

        /// <summary>
        /// BeforeTextChanged
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
		{
			// Runs before the change is applied, so the colors briefly reflect the old text;
			// OnTextChanged runs it again with the new text.
			ValidarCampos();
		}

        /// <summary>
        /// OnTextChanged
        /// </summary>
		public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
		{
			ValidarCampos();

			Utils util = new Utils();
			Console.WriteLine("ValidarEditText(idEditTextArray) " + ValidarEditText(idEditTextArray).ToString());
			Console.WriteLine("editText_agregarTelefono.Text.Length " + editText_agregarTelefono.Text.Length.ToString());
			Console.WriteLine("util.IsValidEmail(editText_agregarCorreoElectronico.Text) " + util.IsValidEmail(editText_agregarCorreoElectronico.Text).ToString());
			Console.WriteLine("-------------------------------------------------------------------------");
			// Enables add only when ValidarEditText reports no short field, the phone has exactly
			// nine untrimmed characters and the email is valid. Example: "912345678" qualifies,
			// and typing a tenth digit disables the button again.
			if (!ValidarEditText(idEditTextArray) && editText_agregarTelefono.Text.Length == 9 && util.IsValidEmail(editText_agregarCorreoElectronico.Text))
			{
				button_agregarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.button_style));
				button_agregarPersonaAgregar.Enabled = true;
			}
			else
			{
				button_agregarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.buttondisable));
				button_agregarPersonaAgregar.Enabled = false;
			}
		}
    }
}
