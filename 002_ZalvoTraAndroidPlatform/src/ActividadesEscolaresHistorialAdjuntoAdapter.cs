/*
 * Feeds a RecyclerView with the attachments of an activity's history iterations. Each row shows
 * the file name, a download button and a correction button that is enabled only when the
 * attachment has a Correccion. Taps go to a listener kept in a static field and handed to each
 * holder when it is created, so SetOnItemClickListener has to be called before rows are built.
 * Holders report the bound attachment with "correccion" or "descargar". The list is fixed when the
 * adapter is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Net;
using Android.OS;

using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace ZalvoTra.AndroidPlatform
{
    public class ActividadesEscolaresHistorialAdjuntoAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        private Context _context;
        private List<AdjuntosIteracionesActividadEscolarDetalle> _adjuntos;

        /// <summary>
        /// Static, so it is shared by every instance; a later SetOnItemClickListener call reaches
        /// only holders created after it, and existing holders keep the listener they were given.
        /// </summary>
        private static AdapterClickListener ClickListener;

        public ActividadesEscolaresHistorialAdjuntoAdapter(Context context, List<AdjuntosIteracionesActividadEscolarDetalle> adjuntos)
        {
            _context = context;
            // A null list is not stored, which leaves _adjuntos at its default.
            if (adjuntos != null)
            {
                _adjuntos = adjuntos;
            }


        }

        public override int ItemCount
        {
            get { return _adjuntos.Count; }
        }




        public void SetOnItemClickListener(AdapterClickListener clickListener)
        {
            ActividadesEscolaresHistorialAdjuntoAdapter.ClickListener = clickListener;
        }


        /// <summary>
        /// The holder is cast back to this adapter's type and bound to the item at position; the
        /// logging serializes that item to JSON.
        /// </summary>
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            System.Console.WriteLine("OnBindViewHolder1");
            ViewHolderHistorialAdjunto vhha = holder as ViewHolderHistorialAdjunto;
            System.Console.WriteLine("OnBindViewHolder2");

            System.Console.WriteLine("OnBindViewHolder2.count " + _adjuntos.Count);
            System.Console.WriteLine("OnBindViewHolder2.1 " + position);

            System.Console.WriteLine(JsonConvert.SerializeObject(_adjuntos[position]));
            System.Console.WriteLine("OnBindViewHolder2.2 " + position);

            vhha.bind(_adjuntos[position]);
            System.Console.WriteLine("OnBindViewHolder3");
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            System.Console.WriteLine("OnCreateViewHolder1");
            // Inflated with attachToRoot false because the RecyclerView attaches the row itself;
            // _context is then replaced by the parent's context.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_historial_adjunto, parent, false);
            System.Console.WriteLine("OnCreateViewHolder2");
            _context = parent.Context;
            System.Console.WriteLine("OnCreateViewHolder3");
            var vh = new ViewHolderHistorialAdjunto(itemView, _context, ClickListener);
            System.Console.WriteLine("OnCreateViewHolder4");
            return vh;
        }



        /// <summary>
        /// Keeps the attachment it was last bound to, so a tap can report which item was clicked.
        /// </summary>
        public class ViewHolderHistorialAdjunto : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, View.IOnClickListener
        {
            public AdapterClickListener ClickListener;
            private AdjuntosIteracionesActividadEscolarDetalle adjunto;
            public TextView textView_nombreArchivo { get; private set; }
            public ImageButton imageView_descargar { get; private set; }
            public ImageButton imageView_correccion { get; private set; }
            public Context context { get; private set; }
            public ViewHolderHistorialAdjunto(View itemView, Context context, AdapterClickListener clickListener) : base(itemView)
            {
                textView_nombreArchivo = itemView.FindViewById<TextView>(Resource.Id.textView_nombreArchivo);
                imageView_descargar = itemView.FindViewById<ImageButton>(Resource.Id.imageView_descargar);
                imageView_correccion = itemView.FindViewById<ImageButton>(Resource.Id.imageView_correccion);

                this.context = context;
                ClickListener = clickListener;
            }

            /// <summary>
            /// Holders are recycled, so both branches set Enabled and the icon; otherwise a reused
            /// row would keep the previous item's correction state. The listeners are set again on
            /// every bind, and the item is stored last.
            /// </summary>
            public void bind(AdjuntosIteracionesActividadEscolarDetalle result)
            {
                System.Console.WriteLine("bind 1");
                textView_nombreArchivo.Text = result.Nombre;
                System.Console.WriteLine("bind 2");

                System.Console.WriteLine("result.Nombre " + result.Nombre);
                if (result.Correccion == null)
                {
                    System.Console.WriteLine("bind 3");
                    imageView_correccion.Enabled = false;
                    System.Console.WriteLine("bind 4");
                    imageView_correccion.SetImageResource(Resource.Drawable.icono_correccion_desabilitado);
                    System.Console.WriteLine("bind 5");
                }
                else
                {
                    System.Console.WriteLine("bind 6");
                    imageView_correccion.Enabled = true;
                    System.Console.WriteLine("bind 7");
                    imageView_correccion.SetImageResource(Resource.Drawable.icono_correccion_habilitado);
                    System.Console.WriteLine("bind 8");
                }

                System.Console.WriteLine("bind 9");
                imageView_descargar.SetOnClickListener(this);
                System.Console.WriteLine("bind 10");
                imageView_correccion.SetOnClickListener(this);

                System.Console.WriteLine("bind 11");

                adjunto = result;
                System.Console.WriteLine("bind 12");

            }

            /// <summary>
            /// A disabled correction button does not deliver clicks, so "correccion" is only
            /// reported for attachments with a Correccion.
            /// </summary>
            public void OnClick(View v)
            {

                switch (v.Id)
                {
                    case Resource.Id.imageView_correccion:
                        ClickListener.itemClick(adjunto, "correccion");
                        System.Console.WriteLine("ActividadesEscolaresHistorialAdjuntoAdapter::OnClick::imageView_correccion ");
                        break;
                    case Resource.Id.imageView_descargar:
                        System.Console.WriteLine("ActividadesEscolaresHistorialAdjuntoAdapter::OnClick::imageView_descargar ");
                        System.Console.WriteLine("ActividadesEscolaresHistorialAdjuntoAdapter::OnClick::adjunto " + JsonConvert.SerializeObject(adjunto));
                        ClickListener.itemClick(adjunto, "descargar");
                        break;
                }
            }
        }



        /// <summary>
        /// Implemented by the screen that shows the history; accion is "correccion" or "descargar".
        /// </summary>
        public interface AdapterClickListener
        {
            void itemClick(AdjuntosIteracionesActividadEscolarDetalle adjunto, string accion);
        }

    }
}
