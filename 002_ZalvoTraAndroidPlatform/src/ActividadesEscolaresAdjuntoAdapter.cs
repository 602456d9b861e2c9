/*
 * Shows a list of AdjuntosActividadEscolarDetalle items, one row per item with its Nombre, and
 * passes taps on a row's card to a single AdapterClickListener. OnCreateViewHolder inflates each
 * row and hands the adapter's current listener to a new ViewHolderAdjunto. bind fills the row and
 * stores the item in the holder, so a later tap reports whichever item that recycled holder is
 * showing at the time. SetOnItemClickListener must run before rows are created, because each
 * holder keeps the listener it was given at creation.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class ActividadesEscolaresAdjuntoAdapter : RecyclerView.Adapter
    {
        Context _context;
        /// <summary>
        /// The list is held by reference, not copied, and ItemCount reads its Count on each call,
        /// so the adapter sees changes the caller makes to the same list once it is notified.
        /// </summary>
        List<AdjuntosActividadEscolarDetalle> _adjuntosActividadEscolarDetalles;
        /// <summary>
        /// Held per instance, so each adapter keeps its own listener.
        /// </summary>
        private AdapterClickListener ClickListener;
        // Event handler.
        public event EventHandler<int> ArchivoItemClick;
        public ActividadesEscolaresAdjuntoAdapter(Context context, List<AdjuntosActividadEscolarDetalle> adjuntosActividadEscolarDetalles)
        {
            _context = context;
            _adjuntosActividadEscolarDetalles = adjuntosActividadEscolarDetalles;
        }

        /// <summary>
        /// The row count is the size of the list passed to the constructor.
        /// </summary>
        public override int ItemCount { get { return _adjuntosActividadEscolarDetalles.Count; } }

        /// <summary>
        /// The listener is only read when a holder is created, so holders that already exist keep
        /// whatever listener they were given.
        /// </summary>
        public void SetOnItemClickListener(AdapterClickListener clickListener)
        {
            ClickListener = clickListener;
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Every holder comes from OnCreateViewHolder, so the 'as' cast always yields a
            // ViewHolderAdjunto.
            var item = holder as ViewHolderAdjunto;
            var res = _adjuntosActividadEscolarDetalles[position];
            item.bind(res);

        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.fragment_actividades_escolares_adjunto_item, parent, false);
            // The stored context is replaced with the parent's context each time a row is created.
            _context = parent.Context;
            // The listener is passed by value here, so this holder keeps this instance even if
            // SetOnItemClickListener is called again later.
            return new ViewHolderAdjunto(itemView, _context, ClickListener);
        }


        public class ViewHolderAdjunto : RecyclerView.ViewHolder, View.IOnClickListener
        {
            public TextView textViewNombreAdjunto { get; private set; }
            public Context context { get; private set; }
            ConstraintLayout cv_btn_adjunto;

            AdjuntosActividadEscolarDetalle adjunto;

            /// <summary>
            /// This is the holder's own copy of the listener, taken from the adapter at creation
            /// time.
            /// </summary>
            public AdapterClickListener ClickListener;
            public ViewHolderAdjunto(View itemView, Context context, AdapterClickListener clickListener) : base(itemView)
            {
                // Locate and cache view references: 
                textViewNombreAdjunto = itemView.FindViewById<TextView>(Resource.Id.textView_fragment_actividades_escolares_historial_nombreAdjunto);

                cv_btn_adjunto = itemView.FindViewById<ConstraintLayout>(Resource.Id.cardve_fragment_actividades_escolares_adjunto);
                this.context = context;
                ClickListener = clickListener;
            }

            /// <summary>
            /// The holder is registered again as the card's click listener on every bind, and the
            /// item is stored so that OnClick reports the item currently shown by this recycled
            /// holder.
            /// </summary>
            public void bind(AdjuntosActividadEscolarDetalle result)
            {
                textViewNombreAdjunto.Text = result.Nombre;
                cv_btn_adjunto.SetOnClickListener(this);
                adjunto = result;
            }

            /// <summary>
            /// Only clicks whose view id matches the card are forwarded, and they carry the adjunto
            /// stored by the last bind. A listener must have been set before this holder was
            /// created.
            /// </summary>
            public void OnClick(View view)
            {
                Console.WriteLine("OnClick:1");
                if (view.Id == Resource.Id.cardve_fragment_actividades_escolares_adjunto){
                    Console.WriteLine("OnClick:2");
                    ClickListener.itemClick(adjunto);
                }
            }
        }

        /// <summary>
        /// Callers implement this interface to receive the tapped item itself rather than its
        /// position.
        /// </summary>
        public interface AdapterClickListener
        {
            void itemClick(AdjuntosActividadEscolarDetalle adjunto);
        }
    }
}
