/*
 * Edits one authorized person of a student in a dialog. The form is filled from the AutorizadoTodo
 * passed to the constructor, and the photo can be replaced from the gallery. Every text change
 * revalidates the fields, recoloring them and enabling the save button. Saving builds a JSON
 * object from the fields and the base64 foto and sends it through RetirosController. On success it
 * refreshes the list adapter and closes the dialog. The two-argument constructor is required:
 * without its values, OnViewCreated dismisses the dialog immediately.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using ZalvoTra.AndroidPlatform;
using AndroidX.AppCompat.App;
using Android.Text;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using System.IO;
using Java.Lang;
using Android.Graphics;
using Android.Provider;

namespace ZalvoTra.AndroidPlatform
{
    public class EditarPersonaDialogFragment :
        AppCompatDialogFragment,
        View.IOnClickListener,
        AdapterView.IOnItemSelectedListener,
        ITextWatcher
    {
        interface OnFragmentInteractionListener
        {
            void messageFromChildFragment(Android.Net.Uri uri);
        }

        /// <summary>
        /// Static, so it holds the activity of the most recently created instance.
        /// </summary>
        private static Activity _activity;
        private View _view;

        private TextView textView_editarPersonaTitulo;
        private ImageView imageView_editarPersonaFoto;
        private EditText editText_editarPersonaNombres;
        private EditText editText_editarPersonaPrimerApellido;
        private EditText editText_editarPersonaSegundoApellido;

        private EditText editText_editarRUT;
        private EditText editText_editarParentesco;
        private EditText editText_editarDireccion;
        private EditText editText_editarCorreoElectronico;
        private EditText editText_editarTelefono;

        private Button button_editarPersonaCancelar;
        private Button button_editarPersonaAgregar;

        /// <summary>
        /// Fields that must reach at least 4 characters for the save button to be enabled; second
        /// surname, RUT and relationship are not required.
        /// </summary>
        private int[] idEditTextArray = new[] { Resource.Id.editText_editarPersonaNombres, Resource.Id.editText_editarPersonaPrimerApellido, Resource.Id.editText_editarDireccion,
                Resource.Id.editText_editarCorreoElectronico, Resource.Id.editText_editarTelefono};

        private OnFragmentInteractionListener mListener;

        private RetirosController _retirosController;
        private RetiroAutorizadosAdapter _retiroAutorizadosAdapter;

        Android.Webkit.IValueCallback mUploadMessage;
        public static int REQUEST_SELECT_FILE = 100;
        public static int FILECHOOSER_RESULTCODE = 1;


        /// <summary>
        /// OnResume answers any pending callback here with an empty Uri array and clears it, so it
        /// is answered at most once.
        /// </summary>
        private static Android.Webkit.IValueCallback uploadMessage;
        private const int CAMERA_PHOTO = 111;

        string alumnoUUID;
        /// <summary>
        /// Base64 image payload sent as "foto", without any data-URI prefix. It stays null until an
        /// existing photo decodes or a new one is picked.
        /// </summary>
        string foto;

        private AutorizadoTodo _autorizado;

        public EditarPersonaDialogFragment(AutorizadoTodo autorizado, RetiroAutorizadosAdapter retiroAutorizadosAdapter)
        {
            _autorizado = autorizado;
            _retiroAutorizadosAdapter = retiroAutorizadosAdapter;
        }

        /// <summary>
        /// Used when the system recreates the fragment; both fields stay null, so OnViewCreated
        /// dismisses the dialog.
        /// </summary>
        public EditarPersonaDialogFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must be set before activeTakePhoto, which checks permissions against it.
            _activity = Activity;

            activeTakePhoto();
            return inflater.Inflate(Resource.Layout.dialogfragment_editar_persona, container);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Also covers recreation through the parameterless constructor, when nothing has been
            // passed in.
            if (_autorizado == null || _retiroAutorizadosAdapter == null)
            {
                DismissAllowingStateLoss();
                return;
            }

            _view = view;

            textView_editarPersonaTitulo = (TextView)view.FindViewById(Resource.Id.textView_editarPersonaTitulo);
            imageView_editarPersonaFoto = (ImageView)view.FindViewById(Resource.Id.imageView_editarPersonaFoto);
            editText_editarPersonaNombres = (EditText)view.FindViewById(Resource.Id.editText_editarPersonaNombres);
            editText_editarPersonaPrimerApellido = (EditText)view.FindViewById(Resource.Id.editText_editarPersonaPrimerApellido);
            editText_editarPersonaSegundoApellido = (EditText)view.FindViewById(Resource.Id.editText_editarPersonaSegundoApellido);

            editText_editarRUT = (EditText)view.FindViewById(Resource.Id.editText_editarRUT);
            editText_editarParentesco = (EditText)view.FindViewById(Resource.Id.editText_editarParentesco);
            editText_editarDireccion = (EditText)view.FindViewById(Resource.Id.editText_editarDireccion);
            editText_editarCorreoElectronico = (EditText)view.FindViewById(Resource.Id.editText_editarCorreoElectronico);
            editText_editarTelefono = (EditText)view.FindViewById(Resource.Id.editText_editarTelefono);

            button_editarPersonaCancelar = (Button)view.FindViewById(Resource.Id.button_editarPersonaCancelar);
            button_editarPersonaAgregar = (Button)view.FindViewById(Resource.Id.button_editarPersonaAgregar);

            imageView_editarPersonaFoto.SetOnClickListener(this);
            button_editarPersonaAgregar.SetOnClickListener(this);
            button_editarPersonaCancelar.SetOnClickListener(this);

            // Second surname and RUT get no watcher, so editing only those fields does not
            // revalidate.
            editText_editarPersonaNombres.AddTextChangedListener(this);
            editText_editarPersonaPrimerApellido.AddTextChangedListener(this);

            editText_editarParentesco.AddTextChangedListener(this);
            editText_editarDireccion.AddTextChangedListener(this);
            editText_editarCorreoElectronico.AddTextChangedListener(this);
            editText_editarTelefono.AddTextChangedListener(this);

            _retirosController = new RetirosController();

            Console.WriteLine("EditarPersonaDialogFragment:: " + JsonConvert.SerializeObject(_autorizado.Alumno));
            Console.WriteLine("EditarPersonaDialogFragment:: " + JsonConvert.SerializeObject(_autorizado.Foto));
            CapturarValoresAlumno();
        }

        /// <summary>
        /// Takes the segment after the first comma of Foto, so "data:image/jpeg;base64,QUJD" yields
        /// "QUJD". A value with no comma gives an empty string and the default image. foto is set
        /// only if decoding succeeds. The text fields are filled last; assigning Text fires the
        /// watchers, so ValidarCampos runs and the button state matches the loaded values.
        /// </summary>
        async void CapturarValoresAlumno()
        {
            string fotoData = _autorizado.Foto;
            string base64Image = fotoData
                  .Split(',').Count() > 1 ? fotoData
                  .Split(',')[1] : string.Empty;


            if (!string.IsNullOrEmpty(base64Image))
            {
                try
                {
                    Drawable drawable = await Utils.base64ToDrawableAsync(base64Image);
                    foto = base64Image;
                    imageView_editarPersonaFoto.SetImageDrawable(drawable);
                }
                catch (System.Exception)
                {
                    imageView_editarPersonaFoto.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.person_default, null));
                }

            }
            else
            {
                imageView_editarPersonaFoto.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.person_default, null));
            }

            editText_editarPersonaNombres.Text = _autorizado.NombresAutorizado;
            editText_editarPersonaPrimerApellido.Text = _autorizado.PrimerApellidoAutorizado;
            editText_editarPersonaSegundoApellido.Text = _autorizado.SegundoApellidoAutorizado;
            editText_editarRUT.Text = _autorizado.Rut;
            editText_editarParentesco.Text = _autorizado.RelacionFamiliar;
            editText_editarDireccion.Text = _autorizado.DireccionAutorizado;
            editText_editarCorreoElectronico.Text = _autorizado.CorreoAutorizado;
            editText_editarTelefono.Text = _autorizado.TelefonoAutorizado;
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog dialog = Dialog;
            if (dialog != null)
            {
                // Stretches the dialog to full width while its height follows the content.
                dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            if (uploadMessage != null)
            {
                uploadMessage.OnReceiveValue(new Android.Net.Uri[0]); //notifies an empty result
                uploadMessage = null;
            }
        }

        void activeTakePhoto()
        {
            // Requests camera and storage together when either is missing, with request code 110;
            // no result handler for that code appears here.
            if (ContextCompat.CheckSelfPermission(_activity, Android.Manifest.Permission.Camera) != Permission.Granted || ContextCompat.CheckSelfPermission(_activity, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(_activity, new[] { Android.Manifest.Permission.Camera, Android.Manifest.Permission.WriteExternalStorage }, 110);
            }
        }

        /// <summary>
        /// The request code is not checked, so any child result with resultCode -1 (RESULT_OK) is
        /// treated as a picked image from intent.Data. An IOException while reading the bitmap
        /// leaves the previous image and foto unchanged.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                if (resultCode == -1)
                {
                    Android.Net.Uri selectedImageUri = intent.Data;
                    try
                    {
                        Bitmap bitmap = MediaStore.Images.Media.GetBitmap(_activity.ContentResolver, selectedImageUri);
                        imageView_editarPersonaFoto.SetImageBitmap(bitmap);
                        BitmapToBase64(bitmap);
                        base.OnResume();
                    }
                    catch (Java.IO.IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Encodes as JPEG at quality 100 with Base64Flags.Default, which inserts line breaks into
        /// the output. Unlike the value read in CapturarValoresAlumno, no data-URI prefix is added.
        /// </summary>
        public void BitmapToBase64(Bitmap bitmap)
        {
            MemoryStream byteArrayOutputStream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, byteArrayOutputStream);
            byte[] byteArray = byteArrayOutputStream.ToArray();
            foto = Android.Util.Base64.EncodeToString(byteArray, Android.Util.Base64Flags.Default);
        }

        /// <summary>
        /// Colors are cosmetic and some overwrite earlier ones. The email color is finally set by
        /// IsValidEmail, and the phone color by a trimmed length of at least 9, so "12345" is red.
        /// The button depends only on ValidarEditText, which uses the untrimmed length of at least
        /// 4, so that phone number still enables saving.
        /// </summary>
        void ValidarCampos()
        {
            var _utils = new Utils();

            editText_editarPersonaNombres.SetTextColor(editText_editarPersonaNombres.Text.Trim().Length >= 4 ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);
            editText_editarPersonaPrimerApellido.SetTextColor(editText_editarPersonaPrimerApellido.Text.Trim().Length >= 4 ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);

            editText_editarDireccion.SetTextColor(editText_editarDireccion.Text.Trim().Length >= 4 ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);
            editText_editarCorreoElectronico.SetTextColor(editText_editarCorreoElectronico.Text.Trim().Length >= 4 ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);
            editText_editarTelefono.SetTextColor(editText_editarTelefono.Text.Trim().Length >= 4 ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);
            editText_editarCorreoElectronico.SetTextColor(_utils.IsValidEmail(editText_editarCorreoElectronico.Text) ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);
            editText_editarTelefono.SetTextColor(editText_editarTelefono.Text.Trim().Length >= 9 ? Resources.GetColor(Resource.Color.item_madreblue) : Color.Red);


            if (!ValidarEditText(idEditTextArray))
            {
                button_editarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.blue_button, null));
                button_editarPersonaAgregar.Enabled = true;
            }
            else
            {
                button_editarPersonaAgregar.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.solid_button, null));
                button_editarPersonaAgregar.Enabled = false;
            }
        }

        /// <summary>
        /// Returns true when any listed field is shorter than 4 characters, so true means invalid
        /// and the caller negates it. For example, a name of "Ana" (3) returns true and the button
        /// is disabled.
        /// </summary>
        public bool ValidarEditText(int[] ids)
        {
            bool veredicto = false;
            int i = 0;

            foreach (var idActual in ids)
            {


                if ((int)_view.FindViewById<EditText>(idActual).TextLength < 4)
                {
                    veredicto = true;
                }
                i++;

            }
            return veredicto;
        }

        /// <summary>
        /// Save shows a non-cancelable progress dialog, themed by package name. The queued work
        /// immediately hops back to the UI thread, so the fields are read and the awaited request
        /// runs there. The response must carry a boolean "success". On success the adapter is
        /// reloaded from the controller and both dialogs close; otherwise the response's "msg" is
        /// shown in a toast.
        /// </summary>
        public async void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.button_editarPersonaAgregar:
                    {

                        ProgressDialog progressDialog = new ProgressDialog(_activity, _activity.PackageName == "cl.fenbetor.pelrefenfamilia" || _activity.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Style.MyTheme_Dialog : Resource.Style.Base_ThemeOverlay_AppCompat_Dialog_Alert);
                        _activity.RunOnUiThread(async () =>
                        {
                            progressDialog.SetMessage(Resources.GetString(Resource.String.wait));
                            progressDialog.Indeterminate = true;
                            progressDialog.SetCancelable(false);
                            progressDialog.SetCanceledOnTouchOutside(false);
                            progressDialog.Show();
                        });

                        System.Threading.ThreadPool.QueueUserWorkItem(o =>
                        {
                            _activity.RunOnUiThread(async () =>
                            {
                                JObject persona = new JObject()
                                {
                                    {"correo_electronico", editText_editarCorreoElectronico.Text},
                                    {"direccion", editText_editarDireccion.Text},
                                    {"foto", foto},
                                    {"nombres", editText_editarPersonaNombres.Text},
                                    {"primer_apellido", editText_editarPersonaPrimerApellido.Text},
                                    {"segundo_apellido", editText_editarPersonaSegundoApellido.Text},
                                    {"telefono", editText_editarTelefono.Text},
                                    {"uuidPersona", _autorizado.UuidAutorizado},
                                };
                                Console.WriteLine("EditarPersonaDialogFragment:: 0");

                                JObject response = await _retirosController.ActualizarPersonaExterna(persona, _autorizado.Alumno, true);
                                Console.WriteLine("EditarPersonaDialogFragment:: 1");

                                if ((bool)response["success"])
                                {
                                    _retiroAutorizadosAdapter.Actualizar(_retirosController.GetRetiroAutorizadoTodo(_autorizado.Alumno));
                                    progressDialog.Dismiss();
                                    progressDialog.Cancel();
                                    Dialog.Dismiss();
                                    Console.WriteLine("EditarPersonaDialogFragment:: 4");


                                }
                                else
                                {
                                    progressDialog.Dismiss();
                                    progressDialog.Cancel();
                                    Toast.MakeText(_activity, (string)response["msg"], ToastLength.Long).Show();
                                }
                            });
                        });
                    }
                    break;
                case Resource.Id.button_editarPersonaCancelar:
                    Dismiss();
                    break;
                case Resource.Id.imageView_editarPersonaFoto:
                    {
                        // The wildcard type is narrowed to images through ExtraMimeTypes. Request
                        // code 1 goes back to OnActivityResult, which accepts any code.
                        Intent intent = new Intent(Intent.ActionGetContent);
                        intent.SetType("*/*");
                        string[] mimetypes = { "image/*" };
                        intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);
                        StartActivityForResult(intent, 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// Two specific package names get a fixed title background. Other builds use the
        /// look-and-feel colors only when showCustoColors allows them.
        /// </summary>
        void SetColores()
        {
            string packageName = Context.PackageName;
            if (packageName == "cl.fenbetor.pelrefenfamilia" || packageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                textView_editarPersonaTitulo.SetBackgroundColor(Resources.GetColor(Resource.Color.fenteza));
            }
            else
            {
                if (LookAndFeelController.showCustoColors())
                {
                    SetCustomColors();
                }
            }
        }

        /// <summary>
        /// Only the principal color is applied, to the title bar. Color.ParseColor throws on a
        /// malformed hex string.
        /// </summary>
        private void SetCustomColors()
        {
            var _lookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(Context);

            var colorPrincipal = Color.ParseColor(_lookAndFeel.PrincipalHexColor);
            var darkColor = Color.ParseColor(_lookAndFeel.DarkHexColor);
            var selectedColor = Color.ParseColor(_lookAndFeel.SelectedHexColor);

            textView_editarPersonaTitulo.SetBackgroundColor(colorPrincipal);
        }

        #region AdapterView.IOnItemSelectedListener implementation

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        #endregion

        #region ITextWatcher implementation

        public void AfterTextChanged(IEditable s)
        {
        }

        /// <summary>
        /// Runs before the edit is applied, so it sees the old text. OnTextChanged repeats the
        /// check with the new text, which decides the final state.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
            ValidarCampos();
        }

        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            ValidarCampos();
        }

        #endregion
    }
}
