/*
 * Feeds a RecyclerView with the student's own attachments on the revision screen. Each row shows
 * the file name and a delete icon: tapping the name reports "descargar" and tapping the icon
 * reports "eliminar", together with the bound attachment. The listener is static and given to each
 * holder when it is created. SetAdjuntos swaps the list, and the caller must then call
 * NotifyDataSetChanged, as the revision activity does.
 */
using System;
using System.Collections.Generic;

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
    public class ActividadesEscolaresRevisionAdjuntoAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        private Context _context;
        private List<AdjuntosPropiosActividadEscolarDetalle> _adjuntos;

        /// <summary>
        /// Static and shared by every instance; only holders created after a SetOnItemClickListener
        /// call receive that listener.
        /// </summary>
        private static AdapterClickListener ClickListener;

        public ActividadesEscolaresRevisionAdjuntoAdapter(Context context, List<AdjuntosPropiosActividadEscolarDetalle> adjuntos)
        {
            _context = context;
            _adjuntos = adjuntos;
        }

        public override int ItemCount
        {
            // Reads the current list, so it reflects the last SetAdjuntos call.
            get { return _adjuntos.Count; }
        }




        public void SetOnItemClickListener(AdapterClickListener clickListener)
        {
            ActividadesEscolaresRevisionAdjuntoAdapter.ClickListener = clickListener;
        }

        /// <summary>
        /// Only replaces the reference; the rows do not change until NotifyDataSetChanged is
        /// called.
        /// </summary>
        public void SetAdjuntos(List<AdjuntosPropiosActividadEscolarDetalle> adjuntos)
        {
            _adjuntos = adjuntos;
        }


        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            ViewHolderRevisionAdjunto vhha = holder as ViewHolderRevisionAdjunto;
            vhha.bind(_adjuntos[position]);
        }

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The row is inflated with attachToRoot false; the RecyclerView adds it to the parent.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_adjunto, parent, false);
            _context = parent.Context;
            var vh = new ViewHolderRevisionAdjunto(itemView, _context, ClickListener);
            return vh;
        }


        /// <summary>
        /// Holds the last bound attachment in adjunto, which both tap handlers report.
        /// </summary>
        public class ViewHolderRevisionAdjunto : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, View.IOnClickListener
        {

            public AdapterClickListener ClickListener;

            public AdjuntosPropiosActividadEscolarDetalle adjunto;

            public TextView textView_nombreArchivo { get; private set; }
            public ImageView imageView_eliminarArchivo { get; private set; }

            public Context context { get; private set; }
            public ViewHolderRevisionAdjunto(View itemView, Context context, AdapterClickListener clickListener) : base(itemView)
            {

                textView_nombreArchivo = itemView.FindViewById<TextView>(Resource.Id.textView_nombreArchivo);
                imageView_eliminarArchivo = itemView.FindViewById<ImageView>(Resource.Id.imageView_eliminarArchivo);

                this.context = context;
                ClickListener = clickListener;
            }



            /// <summary>
            /// The name text reports "descargar" and the delete icon reports "eliminar", always
            /// with the item from the latest bind.
            /// </summary>
            public void OnClick(View v)
            {
                switch (v.Id)
                {
                    case Resource.Id.imageView_eliminarArchivo:
                        ClickListener.ItemClick(adjunto, "eliminar");
                        break;

                    case Resource.Id.textView_nombreArchivo:
                        ClickListener.ItemClick(adjunto, "descargar");
                        break;
                }
            }

            /// <summary>
            /// adjunto is stored before the listeners are set, so a tap on a recycled row reports
            /// the new item.
            /// </summary>
            public void bind(AdjuntosPropiosActividadEscolarDetalle result)
            {
                adjunto = result;
                textView_nombreArchivo.Text = result.Nombre;

                System.Console.WriteLine("result.Nombre " + result.Nombre);

                imageView_eliminarArchivo.SetOnClickListener(this);
                textView_nombreArchivo.SetOnClickListener(this);
            }
        }


        public interface AdapterClickListener
        {
            void ItemClick(AdjuntosPropiosActividadEscolarDetalle adjunto, string accion);
        }
    }
}
