/*
 * Lists AutorizadoTodo records as RecyclerView cards showing name, Rut, relationship, type,
 * address, email, phone and state, with edit and delete icons. The adapter holds the current list
 * and creates one ViewHolderRetiroAutorizados per card. Each holder keeps a back reference to the
 * adapter, its own RetirosController and the item it was last bound to. Binding decodes the item's
 * photo asynchronously before it fills the text fields. After a successful delete, the holder
 * fetches a fresh list from its controller and hands it to the adapter's Actualizar, which redraws
 * every row.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using ZalvoTra.AndroidPlatform;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using static AndroidX.AppCompat.App.AlertDialog;
using System.Threading.Tasks;
using static Android.Provider.DocumentsContract;
using static Android.Provider.Settings;
using Android.Graphics;
using Android.OS;
using static Android.Graphics.Bitmap;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Keeps whatever list it is handed by reference, and ItemCount and every bind read the list
    /// assigned last.
    /// </summary>
    public class RetiroAutorizadosAdapter : RecyclerView.Adapter
    {
        List<AutorizadoTodo> resultAutorizados;
        AppCompatActivity activity;
        Context context;

        public event EventHandler<int> PeriodoItemClick;

        public RetiroAutorizadosAdapter(List<AutorizadoTodo> resultAutorizados, AppCompatActivity _activity)
        {
            this.resultAutorizados = resultAutorizados;
            this.activity = _activity;
        }

        // Total number of rows - 1 per item in the array
        public override int ItemCount
        {
            get { return resultAutorizados.Count; }
        }

        /// <summary>
        /// async void, so a failing bind is not seen by RecyclerView. The await finishes after
        /// binding returns; bind drops a late image when the row was bound again meanwhile.
        /// </summary>
        public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // The as cast yields null for any other holder type, and the call then throws.
                // That exception lands in the catch below and is logged, like any other bind
                // failure such as an empty Estados list.
                await ((holder as ViewHolderRetiroAutorizados).bind(resultAutorizados, position));
            }
            catch (Exception e)
            {
                Console.WriteLine("RetiroAutorizadosAdapter::OnBindViewHolder: " + e.Message);
            }
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView attaches the card itself. Every holder
            // shares this adapter's activity for resources, dialogs and the fragment manager.
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_autorizado, parent, false);
            context = parent.Context;
            return new ViewHolderRetiroAutorizados(itemView, activity, this);
        }

        /// <summary>
        /// Swaps in the filtered list without copying it and redraws all rows. The previous list
        /// object is left unchanged.
        /// </summary>
        public void filterList(List<AutorizadoTodo> autorizados)
        {
            // gets called back with the filtered list

            this.resultAutorizados = autorizados;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Empties the held list in place, which may be the very list object the caller passed in,
        /// then redraws with zero rows.
        /// </summary>
        public void Actualizar()
        {
            resultAutorizados.Clear();
            NotifyDataSetChanged();

        }

        /// <summary>
        /// Clears the list held so far, adopts the new one and redraws every row. The holder's
        /// confirm-delete path calls this with the controller's reloaded list.
        /// </summary>
        public void Actualizar(List<AutorizadoTodo> autorizados)
        {
            resultAutorizados.Clear();
            this.resultAutorizados = autorizados;
            NotifyDataSetChanged();
        }
    }

    // Implement the ViewHolder pattern: http://developer.android.com/training/material/lists-cards.html#ViewHolder.
    public class ViewHolderRetiroAutorizados : RecyclerView.ViewHolder, View.IOnClickListener
    {
        /// <summary>
        /// Kept on the holder so that a later tap on a dialog button, which is routed back into
        /// OnClick, can dismiss the dialog the delete icon opened.
        /// </summary>
        public AlertDialog alertDialog;
        public Builder dialogBuilder;

        public AndroidX.ConstraintLayout.Widget.ConstraintLayout constraintLayout_alumnoEncabezado { get; private set; }
        public ImageView imageViewParentesco { get; private set; }
        public ImageView imageViewEditar { get; private set; }
        public ImageView imageViewEliminar { get; private set; }
        public TextView textViewNombreParentesco { get; private set; }
        public TextView textViewRut { get; private set; }
        public TextView textViewParentesco { get; private set; }
        public TextView textViewTipo { get; private set; }
        public TextView textViewDireccion { get; private set; }
        public TextView textViewComuna { get; private set; }
        public TextView textViewCorreo { get; private set; }
        public TextView textViewTelefono { get; private set; }
        public TextView textViewEstado { get; private set; }
        public RetiroAutorizadosAdapter _retiroAutorizadosAdapter { get; private set; }
        public AppCompatActivity activity { get; private set; }

        public View rootView { get; private set; }

        public Action<int> positionAction { get; private set; }


        /// <summary>
        /// The item this holder shows now. bind reassigns it at its start and OnClick acts on it,
        /// so edit and delete target the last bound item.
        /// </summary>
        public AutorizadoTodo autorizado;
        /// <summary>
        /// Each holder creates its own controller, which it uses to delete and to reload authorized
        /// people.
        /// </summary>
        public RetirosController _retirosController;


        // Get references to the views defined in the CardView layout.
        public ViewHolderRetiroAutorizados(View itemView, AppCompatActivity activity, RetiroAutorizadosAdapter retiroAutorizadosAdapter) : base(itemView)
        {
            constraintLayout_alumnoEncabezado = itemView.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.constraintLayout_alumnoEncabezado);
            imageViewParentesco = itemView.FindViewById<ImageView>(Resource.Id.imageViewParentesco);
            textViewNombreParentesco = itemView.FindViewById<TextView>(Resource.Id.textViewNombreParentesco);
            textViewRut = itemView.FindViewById<TextView>(Resource.Id.textViewRut);
            textViewParentesco = itemView.FindViewById<TextView>(Resource.Id.textViewParentesco);
            textViewTipo = itemView.FindViewById<TextView>(Resource.Id.textViewTipo);
            textViewDireccion = itemView.FindViewById<TextView>(Resource.Id.textViewDireccion);
            textViewComuna = itemView.FindViewById<TextView>(Resource.Id.textViewComuna);
            textViewCorreo = itemView.FindViewById<TextView>(Resource.Id.textViewCorreo);
            textViewTelefono = itemView.FindViewById<TextView>(Resource.Id.textViewTelefono);
            textViewEstado = itemView.FindViewById<TextView>(Resource.Id.textViewEstado);
            imageViewEditar = itemView.FindViewById<ImageView>(Resource.Id.imageViewEditar);
            imageViewEliminar = itemView.FindViewById<ImageView>(Resource.Id.imageViewEliminar);
            _retiroAutorizadosAdapter = retiroAutorizadosAdapter;
            this.activity = activity;
            rootView = itemView;
            _retirosController = new RetirosController();
            // Colours are applied once, when the holder is created, because they depend on the
            // package name and look-and-feel settings, not on any row's data.
            SetColores();
        }

        /// <summary>
        /// Fills the card for resultAutorizados[position]. Only the photo decode awaits. The text
        /// fields are filled after that await, or straight away when there is no photo.
        /// </summary>
        public async Task bind(List<AutorizadoTodo> resultAutorizados, int position)
        {
            autorizado = resultAutorizados[position];
            // Snapshot of the item this call started with. If the holder is rebound while the
            // decode awaits, autorizado points to another item and the comparison with this
            // snapshot tells them apart.
            var actual = autorizado;

            var textoski = autorizado.Foto;
            // Foto is split on commas and only the second piece is decoded, so "x,AB" gives "AB"
            // and "x,AB,C" also gives "AB". A Foto with no comma yields an empty payload, which
            // clears the image instead.
            var imageString = textoski.Split(",").Count() > 1 ? textoski.Split(",")[1] : string.Empty;

            if (!string.IsNullOrEmpty(imageString))
            {
                try
                {
                    var drawable = await Utils.base64ToDrawableAsync(imageString);
                    // A newer bind has taken over this holder. Returning here keeps the stale
                    // image and stale text from overwriting what that newer bind sets.
                    if (!ReferenceEquals(autorizado, actual))
                    {
                        return;
                    }
                    imageViewParentesco.SetImageDrawable(drawable);

                }
                catch (Exception e)
                {
                    Console.WriteLine("ViewHolderRetiroAutorizados::bind: 4");
                    // A decode failure hides the image view, then execution falls through to fill
                    // the text fields as usual.
                    imageViewParentesco.Visibility = ViewStates.Gone;
                    Console.WriteLine("ViewHolderRetiroAutorizados::bind: 5");
                }
            }
            else
            {
                // With no photo, any image left over from the item this recycled holder showed
                // before is cleared.
                imageViewParentesco.SetImageDrawable(null);
            }



            textViewNombreParentesco.Text = autorizado.NombreCompletoAutorizado;
            textViewRut.Text = autorizado.Rut;
            textViewParentesco.Text = autorizado.RelacionFamiliar;
            // Familiar chooses between the two localized type labels.
            textViewTipo.Text = autorizado.Familiar ? activity.Resources.GetString(Resource.String.salida_alumno_autorizado_tipo_familiar) : activity.Resources.GetString(Resource.String.salida_alumno_autorizado_tipo_otro);
            textViewDireccion.Text = autorizado.DireccionAutorizado;
            textViewComuna.Text = string.Empty;
            textViewCorreo.Text = autorizado.CorreoAutorizado;
            textViewTelefono.Text = autorizado.TelefonoAutorizado;
            // Only the first state is shown. An empty Estados list throws here, after the other
            // fields are already set, and OnBindViewHolder catches and logs the exception.
            textViewEstado.Text = autorizado.Estados[0].Estado;


            // Both icons route to this holder's OnClick, which tells them apart by view id.
            imageViewEditar.SetOnClickListener(this);
            imageViewEliminar.SetOnClickListener(this);
        }



        /// <summary>
        /// One handler serves the two row icons and the two buttons of the delete dialog, which
        /// also get this holder as their listener. It is async void, so the delete is awaited
        /// inside the click and a failure there is not returned to the caller.
        /// </summary>
        public async void OnClick(View v)
        {
            int id = v.Id;

            switch (id)
            {
                case Resource.Id.imageViewEditar:

                    // Family entries can't be edited here. The user sees a toast and no dialog
                    // opens.
                    if (autorizado.Familiar)
                    {
                        Toast.MakeText(activity, Resource.String.salida_alumnos_exception_modificar_familiar, ToastLength.Long).Show();
                        return;
                    }

                    Console.WriteLine("ViewHolderRetiroAutorizados::OnClick:: 1");
                    var fm = ((AndroidX.Fragment.App.FragmentActivity)activity).SupportFragmentManager;
                    Console.WriteLine("ViewHolderRetiroAutorizados::OnClick:: 2");
                    // The edit dialog receives the bound item and this adapter. The cast above
                    // requires the activity to be a FragmentActivity.
                    var crear = new EditarPersonaDialogFragment(autorizado, _retiroAutorizadosAdapter);
                    Console.WriteLine("ViewHolderRetiroAutorizados::OnClick:: 3");
                    crear.Show(fm, "crearSolicitud");

                    Console.WriteLine("ViewHolderRetiroAutorizados::OnClick:: 4");
                    break;

                case Resource.Id.imageViewEliminar:



                    // A new builder and dialog are made on each delete tap. The new dialog
                    // replaces the one kept in alertDialog, so the confirm and cancel buttons
                    // dismiss the latest one.
                    dialogBuilder = new Builder(this.activity);
                    var viewDialog = this.activity.LayoutInflater.Inflate(Resource.Layout.view_dialog_eliminar, null);

                    var btnEliminarDialogSi = (Button)viewDialog.FindViewById(Resource.Id.btnEliminarDialogSi);
                    var btnEliminarDialogNo = (Button)viewDialog.FindViewById(Resource.Id.btnEliminarDialogNo);


                    btnEliminarDialogSi.SetOnClickListener(this);
                    btnEliminarDialogNo.SetOnClickListener(this);


                    alertDialog = dialogBuilder.Create();
                    alertDialog.SetView(viewDialog);
                    alertDialog.Show();
                    break;

                case Resource.Id.btnEliminarDialogSi:


                    // Awaits the controller's delete of the bound item. Only when it returns true
                    // is the list reloaded for the same Alumno and the dialog closed; otherwise
                    // the dialog stays open.
                    var eliminado = await _retirosController.EliminarAutorizadoAsync(autorizado, true);

                    if (eliminado)
                    {
                        _retiroAutorizadosAdapter.Actualizar(_retirosController.GetRetiroAutorizadoTodo(autorizado.Alumno));
                        alertDialog.Dismiss();
                    }



                    break;
                case Resource.Id.btnEliminarDialogNo:
                    // Cancel only closes the dialog, and nothing is deleted.
                    alertDialog.Dismiss();
                    break;

            }



        }


        /// <summary>
        /// Writes raw bytes into a new temporary .png file whose name starts with fileName and
        /// returns that file. It returns null when an IOException is caught. The file is marked for
        /// deletion when the VM exits.
        /// </summary>
        public Java.IO.File BitmapToFile(byte[] bitmap, string fileName)
        {
            try
            {
                // CreateTempFile already creates a uniquely named file, so the exists check,
                // delete and CreateNewFile below end with an empty file at the same path.
                Java.IO.File file = Java.IO.File.CreateTempFile(fileName, ".png");
                if (file.Exists())
                {
                    file.Delete();
                }
                file.CreateNewFile();
                file.DeleteOnExit();

                Java.IO.FileOutputStream out1 = new Java.IO.FileOutputStream(file);
                out1.Write(bitmap);
                out1.Flush();
                out1.Close();


                return file;

            }
            catch (IOException e)
            {
                return null;
            }
        }


        /// <summary>
        /// Two hard-coded package names get a fixed dark header colour from resources. Any other
        /// package uses look-and-feel colours only when the controller enables them; otherwise the
        /// layout's own background stays.
        /// </summary>
        private void SetColores()
        {
            var packageId = rootView.Context.PackageName;

            if (packageId == "cl.fenbetor.pelrefenfamilia" || packageId == "com.fenbetor.pelrefenfamilia.huawei")
            {
                constraintLayout_alumnoEncabezado.SetBackgroundColor(rootView.Context.Resources.GetColor(Resource.Color.color_pelreFen_dark));
            }
            else
            {
                if (LookAndFeelController.showCustoColors())
                {
                    SetCustomColors();
                }
            }
        }

        private void SetCustomColors()
        {
            var colours = LookAndFeelUtils.GenerateLookAndFeel(rootView.Context);

            // ParseColor accepts strings such as #RRGGBB or #AARRGGBB and throws on anything else,
            // so a malformed setting makes the holder's construction fail.
            Color principalHexColor = Color.ParseColor(colours.PrincipalHexColor);
            Color selectedHexColor = Color.ParseColor(colours.SelectedHexColor);
            Color darkHexColor = Color.ParseColor(colours.DarkHexColor);

            constraintLayout_alumnoEncabezado.SetBackgroundColor(principalHexColor);
        }
    }
}
