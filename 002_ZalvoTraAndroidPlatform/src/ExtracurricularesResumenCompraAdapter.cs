/*
 * Binds a list of cart activities to rows that show the activity name, formatted cost and child
 * picture. Taps on each row's delete button are reported through ItemClick with the row position.
 * The list is kept by reference, so callers that change it must notify the adapter themselves.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using lib_carousel_android;
using System;
using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    public class ExtracurricularesResumenCompraAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The list is indexed directly by position in OnBindViewHolder and counted by ItemCount,
        /// so it must not be null.
        /// </summary>
        private List<ExtracurricularCartActivity> cartActivities;
        public ExtracurricularesResumenCompraAdapter(List<ExtracurricularCartActivity> actividades)
        {
            this.cartActivities = actividades;
        }

        
        /// <summary>
        /// Only a row's delete button raises this event, passing the row position; subscribers
        /// receive this adapter as sender.
        /// </summary>
        public event EventHandler<int> ItemClick;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ec_resumen_pago_item, parent, false);
            return new ViewHolder(itemView, OnClick);
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = (ViewHolder)holder;
            ExtracurricularCartActivity actividad = cartActivities[position];

            viewHolder.tv_ec_rp_item_name.Text = actividad.ActivityName;
            viewHolder.tv_ec_rp_item_cost_txt.Text = actividad.FormatedCost;

            Drawable d = CarouselUtil.GetChildPicture(actividad.ChildPicture, actividad.ChildName, "");
            // When no Drawable comes back for the child, the row shows the cargarfoto placeholder
            // instead.
            if (d == null)
            {
                viewHolder.iv_ec_rp_item_picture.SetImageResource(Resource.Drawable.cargarfoto);
            }
            else 
            { 
                viewHolder.iv_ec_rp_item_picture.SetImageDrawable(d);
            }
        }
        public override int ItemCount => cartActivities.Count;
        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
        public class ViewHolder : RecyclerView.ViewHolder
        {
            public TextView tv_ec_rp_item_name;
            public TextView tv_ec_rp_item_cost_txt;
            public ImageButton btn_ec_rp_item_delete;
            public ImageView iv_ec_rp_item_picture;
            public ViewHolder(View itemView, Action<int> listener) : base(itemView)
            {
                tv_ec_rp_item_name = (TextView)itemView.FindViewById(Resource.Id.tv_ec_rp_item_name);
                tv_ec_rp_item_cost_txt = itemView.FindViewById<TextView>(Resource.Id.tv_ec_rp_item_cost_txt);
                btn_ec_rp_item_delete = (ImageButton)itemView.FindViewById(Resource.Id.btn_ec_rp_item_delete);
                // LayoutPosition is read when the click happens, not when the row is bound, so the
                // index follows the row's current place after inserts or removals. It can be -1
                // (NO_POSITION) while the row is not laid out.
                btn_ec_rp_item_delete.Click += (sender, e) => listener(base.LayoutPosition);
                iv_ec_rp_item_picture = (ImageView)itemView.FindViewById(Resource.Id.iv_ec_rp_item_picture);
            }
        }
    }
}
