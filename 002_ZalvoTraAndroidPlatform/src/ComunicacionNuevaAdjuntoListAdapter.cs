using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Adjuntos de una comunicación por enviar: nombre del archivo y el ícono para quitarlo. Un
    /// toque en el adjunto lanza AttachmentItemClick con su posición; quien lo recibe lo quita de
    /// la lista y llama a NotifyDataSetChanged.
    /// </summary>
    public class ComunicacionNuevaAdjuntoListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> AttachmentItemClick;

        private List<ComunicacionCloudAdjuntoEnviar> adjuntos;

        public ComunicacionNuevaAdjuntoListAdapter(List<ComunicacionCloudAdjuntoEnviar> adjuntos)
        {
            this.adjuntos = adjuntos;
        }

        public override int ItemCount
        {
            get { return adjuntos.Count; }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_adjunto, parent, false);
            AdjuntoViewHolder vh = new AdjuntoViewHolder(itemView);
            itemView.Click += (sender, e) =>
            {
                if (vh.AdapterPosition >= 0)
                {
                    AttachmentItemClick?.Invoke(this, vh.AdapterPosition);
                }
            };
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as AdjuntoViewHolder).textView_nombreArchivo.Text = adjuntos[position].name;
        }

        public class AdjuntoViewHolder : RecyclerView.ViewHolder
        {
            public TextView textView_nombreArchivo { get; private set; }

            public AdjuntoViewHolder(View itemView) : base(itemView)
            {
                textView_nombreArchivo = itemView.FindViewById<TextView>(Resource.Id.textView_nombreArchivo);
            }
        }
    }
}
