/*
 * Lists Solicitud records as RecyclerView cards showing student, course, date, reason, exit and
 * return times, the first authorized person and the first attachment. Each card has a delete icon
 * and a tappable attachment link. Attachment taps go to an AdapterClickListener held in a static
 * field, so all adapter instances share one listener, and each holder copies it when it is
 * created. A delete goes through the holder's own RetirosController and shows the fragment's
 * loading indicator while it awaits. On success it reloads the student's requests into the
 * adapter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidX.RecyclerView.Widget;
using ZalvoTra.AndroidPlatform;
using static AndroidX.AppCompat.App.AlertDialog;
using Android.Widget;
using Java.Net;
using AndroidX.Core.Content;
using Android.Content;
using AndroidX.Core.App;
using Android.OS;
using static Android.Provider.Settings;
using Android.Net;
using ZalvoTra;
using Newtonsoft.Json;
using Android.Systems;
using DocumentFile = AndroidX.DocumentFile.Provider.DocumentFile;
using System.Text;
using Android.Text.Style;
using Android.Text;
using Java.Lang;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Holds the SalidaAlumnosFragment so that holders can toggle its loading indicator around a
    /// delete.
    /// </summary>
    public class RetiroSolicitudesAdapter : RecyclerView.Adapter
    {

        List<Solicitud> resultSolicitudes;
        AppCompatActivity activity;
        SalidaAlumnosFragment fragment;
        /// <summary>
        /// Static, so the last SetOnItemClickListener call on any instance applies to all of them.
        /// A holder only sees the value present when OnCreateViewHolder ran, so the listener must
        /// be set before rows are created.
        /// </summary>
        static AdapterClickListener ClickListener;

        public event EventHandler<int> ArchivoItemClick;

        public RetiroSolicitudesAdapter(List<Solicitud> resultSolicitudes, AppCompatActivity _activity, SalidaAlumnosFragment fragment)
        {
            this.resultSolicitudes = resultSolicitudes;
            this.activity = _activity;
            this.fragment = fragment;
        }

        // Total number of rows - 1 per item in the array
        public override int ItemCount
        {
            get { return resultSolicitudes.Count; }
        }

        /// <summary>
        /// bind is synchronous here, so the row is complete when this call returns. The as cast
        /// yields null for any other holder type, and the call then throws.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as ViewHolderRetiroSolicitudes).bind(resultSolicitudes, position);
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_solicitud, parent, false);
            return new ViewHolderRetiroSolicitudes(itemView, activity, RetiroSolicitudesAdapter.ClickListener, this);
        }

        public void SetOnItemClickListener(AdapterClickListener clickListener)
        {
            ClickListener = clickListener;
        }

        /// <summary>
        /// Replaces the list reference with the filtered one and redraws all rows. The previous
        /// list object is left unchanged.
        /// </summary>
        public void filterList(List<Solicitud> solicitudes)
        {
            // gets called back with the filtered list

            this.resultSolicitudes = solicitudes;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Empties the held list in place, which may be the list object the caller passed in, then
        /// redraws with no rows.
        /// </summary>
        public void Actualizar()
        {
            resultSolicitudes.Clear();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Clears the current list, adopts the new one and redraws. The confirm-delete path calls
        /// this with the reloaded list.
        /// </summary>
        public void Actualizar(List<Solicitud> solicitudes)
        {
            resultSolicitudes.Clear();
            this.resultSolicitudes = solicitudes;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Declared nested so it can reach the adapter's private fragment field to show and hide
        /// the loading indicator.
        /// </summary>
        public class ViewHolderRetiroSolicitudes : RecyclerView.ViewHolder, View.IOnClickListener
        {

            public View rootView { get; private set; }

            public Action<int> positionAction { get; private set; }

            public AlertDialog alertDialog;
            public Builder dialogBuilder;
            public AdapterClickListener ClickListener;
            /// <summary>
            /// Saved by bind and read only for the log line written when the attachment link is
            /// tapped.
            /// </summary>
            public int posicion;

            public AndroidX.ConstraintLayout.Widget.ConstraintLayout constraintLayout_alumnoEncabezado { get; private set; }
            public TextView textViewNombreAlumno { get; private set; }
            public TextView textViewCurso { get; private set; }
            public TextView textViewFechaSolicitud { get; private set; }
            public TextView textViewMotivo { get; private set; }
            public TextView textViewHoraSalida { get; private set; }
            public TextView textViewHoraRegreso { get; private set; }
            public TextView textViewNombreRetira { get; private set; }
            public TextView textViewParentesco { get; private set; }
            public TextView textViewLabelDocAdj { get; private set; }
            public TextView textViewDocAdj { get; private set; }
            public TextView textViewComentario { get; private set; }
            public TextView textViewEstado { get; private set; }
            public ImageView imageViewEliminar { get; private set; }

            public RetiroSolicitudesAdapter _retiroSolicitudesAdapter { get; private set; }
            public AppCompatActivity activity { get; private set; }
            /// <summary>
            /// First attachment of the bound row, or null when the row has none. It is what the
            /// click listener receives.
            /// </summary>
            Adjunto adjunto;
            public Solicitud solicitud;

            public RetirosController _retirosController;

            // Get references to the views defined in the CardView layout.
            public ViewHolderRetiroSolicitudes(View itemView, AppCompatActivity activity, AdapterClickListener clickListener, RetiroSolicitudesAdapter retiroSolicitudesAdapter) : base(itemView)
            {
                constraintLayout_alumnoEncabezado = itemView.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.constraintLayout_alumnoEncabezado);
                textViewNombreAlumno = itemView.FindViewById<TextView>(Resource.Id.textViewNombreAlumno);
                textViewCurso = itemView.FindViewById<TextView>(Resource.Id.textViewCurso);
                textViewFechaSolicitud = itemView.FindViewById<TextView>(Resource.Id.textViewFechaSolicitud);
                textViewMotivo = itemView.FindViewById<TextView>(Resource.Id.textViewMotivo);
                textViewHoraSalida = itemView.FindViewById<TextView>(Resource.Id.textViewHoraSalida);
                textViewHoraRegreso = itemView.FindViewById<TextView>(Resource.Id.textViewHoraRegreso);
                textViewNombreRetira = itemView.FindViewById<TextView>(Resource.Id.textViewNombreRetira);
                textViewParentesco = itemView.FindViewById<TextView>(Resource.Id.textViewParentesco);
                textViewLabelDocAdj = itemView.FindViewById<TextView>(Resource.Id.textViewLabelDocAdj);
                textViewDocAdj = itemView.FindViewById<TextView>(Resource.Id.textViewDocAdj);
                textViewComentario = itemView.FindViewById<TextView>(Resource.Id.textViewComentario);
                textViewEstado = itemView.FindViewById<TextView>(Resource.Id.textViewEstado);
                imageViewEliminar = itemView.FindViewById<ImageView>(Resource.Id.imageViewEliminar);
                this.activity = activity;
                rootView = itemView;
                _retirosController = new RetirosController();
                _retiroSolicitudesAdapter = retiroSolicitudesAdapter;
                // Copied once, at creation, so a later SetOnItemClickListener call does not reach
                // holders that already exist.
                ClickListener = clickListener;
                SetColores();
            }

            /// <summary>
            /// Fills the card from resultSolicitudes[position]. It also records the item, the
            /// position and the first attachment that later clicks act on.
            /// </summary>
            public void bind(List<Solicitud> resultSolicitudes, int position)
            {
                solicitud = resultSolicitudes[position];

                textViewNombreAlumno.Text = solicitud.NombreEstudiante;
                textViewCurso.Text = solicitud.Curso;
                textViewFechaSolicitud.Text = solicitud.Fecha;
                textViewMotivo.Text = solicitud.Motivo;
                textViewHoraSalida.Text = solicitud.HoraRetiro;
                // When there is no return, the localized "no return" text takes the place of the
                // return time.
                textViewHoraRegreso.Text = solicitud.Retorno
                    ? solicitud.HoraIngreso
                    : activity.Resources.GetString(Resource.String.salida_alumnos_hora_regreso_solicitud_sin_retorno);
                // Only the first authorized person and the first attachment are shown. An empty
                // list gives empty text rather than an index error.
                textViewNombreRetira.Text = solicitud.PersonasAutorizadas.Count > 0 ? solicitud.PersonasAutorizadas[0].Nombre : string.Empty;
                textViewParentesco.Text = solicitud.PersonasAutorizadas.Count > 0 ? solicitud.PersonasAutorizadas[0].Relacion : string.Empty;
                textViewDocAdj.Text = solicitud.Adjuntos.Count > 0 ? solicitud.Adjuntos[0].Nombre : string.Empty;

                // With no attachment, both the label and the link are hidden, so the link can't be
                // tapped while adjunto is null.
                if (solicitud.Adjuntos.Count > 0)
                {
                    textViewDocAdj.Visibility = ViewStates.Visible;
                    textViewLabelDocAdj.Visibility = ViewStates.Visible;

                }
                else
                {
                    textViewDocAdj.Visibility = ViewStates.Gone;
                    textViewLabelDocAdj.Visibility = ViewStates.Gone;
                }

                // The spans cover the whole name: a 10-character name gets underline and italic
                // over [0,10), and an empty name gets zero-length spans. Assigning TextFormatted
                // replaces the plain Text set above.
                var content = new SpannableString(textViewDocAdj.Text);
                content.SetSpan(new UnderlineSpan(), 0, content.Length(), 0);
                content.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Italic), 0, content.Length(), 0);
                textViewDocAdj.TextFormatted = content;

                textViewComentario.Text = solicitud.Descripcion;
                textViewEstado.Text = solicitud.Estado;
                imageViewEliminar.SetOnClickListener(this);
                textViewDocAdj.SetOnClickListener(this);

                posicion = position;
                adjunto = solicitud.Adjuntos.Count > 0 ? solicitud.Adjuntos[0] : null;
            }

            /// <summary>
            /// Shared handler for the delete icon, the attachment link and both buttons of the
            /// confirm dialog, dispatched by view id. It is async void, so the awaited delete runs
            /// inside the click and its exceptions are not returned to the caller.
            /// </summary>
            public async void OnClick(View view)
            {

                switch (view.Id)
                {
                    case Resource.Id.imageViewEliminar:
                        // Fecha is parsed with en-US rules, so a numeric date written with slashes
                        // is read month first. DateTime.Parse throws if the text can't be parsed.
                        var fechaSalida = DateTime.Parse(solicitud.Fecha, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                        // Requests dated before today can't be deleted. A request dated today
                        // still passes, because DateTime.Today is midnight and an equal value is
                        // not earlier.
                        if (fechaSalida < DateTime.Today)
                        {
                            Toast.MakeText(activity, Resource.String.salida_alumnos_eliminar_atrasada_exception, ToastLength.Long).Show();

                            return;
                        }
                        // Each tap builds a new dialog and stores it in alertDialog, so the
                        // confirm and cancel buttons, routed back to this handler, can close it.
                        dialogBuilder = new Builder(this.activity);
                        var viewDialog = this.activity.LayoutInflater.Inflate(Resource.Layout.view_dialog_legal, null);

                        var btnEliminarSiDialogLegal = (Button)viewDialog.FindViewById(Resource.Id.btnEliminarSiDialogLegal);
                        var btnEliminarNoDialogLegal = (Button)viewDialog.FindViewById(Resource.Id.btnEliminarNoDialogLegal);
                        var textViewTextoDialogLegal = (TextView)viewDialog.FindViewById(Resource.Id.textViewTextoDialogLegal);
                        textViewTextoDialogLegal.Text = "¿" + this.activity.GetString(Resource.String.salida_alumnos_mensaje_confirmar_eliminar_solicitud) + "?";

                        btnEliminarSiDialogLegal.SetOnClickListener(this);
                        btnEliminarNoDialogLegal.SetOnClickListener(this);


                        alertDialog = dialogBuilder.Create();
                        alertDialog.SetView(viewDialog);
                        alertDialog.Show();
                        break;
                    case Resource.Id.textViewDocAdj:
                        System.Console.WriteLine("ClickListener.itemClick(posicion)" + posicion.ToString());
                        // adjunto is the first attachment captured by bind. ClickListener must
                        // already have been set on the adapter when this holder was created.
                        ClickListener.itemClick(adjunto);
                        break;

                    case Resource.Id.btnEliminarSiDialogLegal:
                        // The dialog closes before the await, and the loading indicator covers the
                        // time the delete takes.
                        alertDialog.Dismiss();
                        _retiroSolicitudesAdapter.fragment.ShowLoading(true);

                        // Deletes using the request and its student's uuid. The returned flag
                        // decides whether the list is reloaded.
                        var eliminado = await _retirosController.EliminarSolicitudAsync(solicitud, solicitud.UuidEstudiante, true);

                        if (eliminado)
                        {

                            // On success, the student's requests are reloaded into the adapter,
                            // loading ends and a success toast is shown.
                            _retiroSolicitudesAdapter.Actualizar(_retirosController.GetRetiroSolicitudes(solicitud.UuidEstudiante, true));
                            _retiroSolicitudesAdapter.NotifyDataSetChanged();
                            _retiroSolicitudesAdapter.fragment.ShowLoading(false);
                            Toast.MakeText(activity, Resource.String.salida_alumnos_eliminar_solicitud_exito, ToastLength.Long).Show();
                        }
                        else
                        {
                            // On failure, only the loading indicator is hidden. No message is
                            // shown and the list stays as it is.
                            _retiroSolicitudesAdapter.fragment.ShowLoading(false);
                        }



                        break;
                    case Resource.Id.btnEliminarNoDialogLegal:
                        alertDialog.Dismiss();
                        break;
                }

            }

            /// <summary>
            /// Two hard-coded package names get a fixed dark header colour. Other packages use
            /// look-and-feel colours only when the controller enables them; otherwise the layout's
            /// own background stays.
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

            /// <summary>
            /// Parses the generated hex colours. A malformed value makes ParseColor throw while the
            /// holder is being constructed.
            /// </summary>
            private void SetCustomColors()
            {
                var colours = LookAndFeelUtils.GenerateLookAndFeel(rootView.Context);

                Color principalHexColor = Color.ParseColor(colours.PrincipalHexColor);
                Color selectedHexColor = Color.ParseColor(colours.SelectedHexColor);
                Color darkHexColor = Color.ParseColor(colours.DarkHexColor);

                constraintLayout_alumnoEncabezado.SetBackgroundColor(principalHexColor);
            }



        }

        /// <summary>
        /// Receives the first Adjunto of the row whose attachment link was tapped. It is registered
        /// through SetOnItemClickListener.
        /// </summary>
        public interface AdapterClickListener
        {
            void itemClick(Adjunto adjunto);
        }

    }
}
