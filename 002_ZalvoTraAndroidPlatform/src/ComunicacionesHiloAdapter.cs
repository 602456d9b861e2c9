/*
 * Binds each entry of a communication thread to a row showing the sender, body, date, an unread
 * marker and an attachment icon. Rows are recycled through a holder kept in the view's Tag, and
 * the attachment icon raises AttachmentItemClick with the entry currently bound to that row.
 * Entries whose sender appears in nombreUsuario get the highlighted bubble, and a touch listener
 * lets long bodies scroll inside the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Text;

namespace ZalvoTra.AndroidPlatform
{
    public class ComunicacionesHiloAdapter : BaseAdapter<ComunicacionCloudHilo>
    {
        private List<ComunicacionCloudHilo> hiloslist;
        private Activity _context;

        private string nombreUsuario;

        /// <summary>
        /// The handler is invoked without a null check, so a subscriber must be attached before any
        /// attachment icon is tapped.
        /// </summary>
        public event EventHandler<ComunicacionCloudHilo> AttachmentItemClick;

        public ComunicacionesHiloAdapter(Activity context, List<ComunicacionCloudHilo> hiloslist, string nombreUsuario)
        {
            _context = context;
            this.hiloslist = hiloslist;
            this.nombreUsuario = nombreUsuario;
        }


        public override Java.Lang.Object GetItem(int position)
        {
            return base.GetItem(position);
        }

        /// <summary>
        /// The position serves as the id, so ids are not stable when the list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override ComunicacionCloudHilo this[int position]
        {
            get { return hiloslist[position]; }
        }

        public override int Count
        {
            get { return hiloslist.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ComunicacionCloudHilo comunicacion = hiloslist[position];
            MyViewHolder holder = null;
            // Views are looked up and the click handler is wired only when a row is first
            // inflated; recycled rows reuse them through Tag.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(_context).Inflate(Resource.Layout.comunicaciones_hilo_item, parent, false);
                holder = new MyViewHolder();
                holder.asunto = convertView.FindViewById<TextView>(Resource.Id.asuntoComHilo);
                holder.detalleHilo = convertView.FindViewById<TextView>(Resource.Id.detalleHiloComH);
                holder.fecha = convertView.FindViewById<TextView>(Resource.Id.fechaComHilo);
                holder.notificador = convertView.FindViewById<ImageView>(Resource.Id.notificador_nuevo);
                holder.fondoHilo = convertView.FindViewById<LinearLayout>(Resource.Id.fondoHilo);
                holder.adjunto = convertView.FindViewById<ImageView>(Resource.Id.imgAttachment);
                // The handler reads newHolder.comunicacion at click time, so a recycled row
                // reports the entry it currently shows; that property is set below only for
                // entries with attachments.
                MyViewHolder newHolder = holder;
                holder.adjunto.Click += delegate
                {
                    AttachmentItemClick(this, newHolder.comunicacion);
                };
                convertView.Tag = holder;

            }
            holder = (MyViewHolder)convertView.Tag;


            string fecha = "";

            if (comunicacion.fecha_ingreso != null)
            {
                // fecha_ingreso must match "yyyy-MM-dd HH:mm" exactly or ParseExact throws; when
                // it is null, the date text is not changed.
                DateTime dateTime = DateTime.ParseExact(comunicacion.fecha_ingreso, "yyyy-MM-dd HH:mm", null);
                fecha = Utils.tinyDate2(_context, dateTime);
                holder.fecha.Text = fecha;
            }

            if (comunicacion.leido == true)
            {
                holder.notificador.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.notificador.Visibility = ViewStates.Visible;
            }

            if (comunicacion.adjunto > 0)
            {
                holder.adjunto.Visibility = ViewStates.Visible;
                holder.comunicacion = comunicacion;
            }
            else
            {
                holder.adjunto.Visibility = ViewStates.Gone;
            }

            holder.asunto.Text = comunicacion.emisor;
            holder.detalleHilo.Text = comunicacion.cuerpo;
            holder.detalleHilo.VerticalScrollBarEnabled = true;
            holder.detalleHilo.MovementMethod = new Android.Text.Method.ScrollingMovementMethod();
            holder.detalleHilo.SetOnTouchListener(new MyOnTouchListener());

            // Case-insensitive substring test: a sender "b" matches a user name "Ab" and gets the
            // primary-colored bubble with white text, while every other sender gets a white bubble
            // with black text.
            if (nombreUsuario.ToLower().Contains(comunicacion.emisor.ToLower()))
            {
                holder.fondoHilo.Background = _context.GetDrawable(Resource.Drawable.rounded_corner_color_primary);
                holder.asunto.SetTextColor(Android.Graphics.Color.White);
                holder.detalleHilo.SetTextColor(Android.Graphics.Color.White);
            }
            else
            {
                holder.fondoHilo.Background = _context.GetDrawable(Resource.Drawable.rounded_corner_white);
                holder.asunto.SetTextColor(Android.Graphics.Color.Black);
                holder.detalleHilo.SetTextColor(Android.Graphics.Color.Black);
            }

            return convertView;
        }

        /// <summary>
        /// Lets a body taller than its view scroll by itself by telling the parent list not to
        /// intercept while the finger moves. For example, 12 lines of 40 px make 480, more than a
        /// 300 px view, so a move scrolls the text; returning false leaves the event to the
        /// TextView's scrolling movement method.
        /// </summary>
        public class MyOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
            public bool OnTouch(View v, MotionEvent e)
            {
                bool isLargeText = ((TextView)v).LineCount * ((TextView)v).LineHeight > v.Height;


                if ((e.Action == MotionEventActions.Move) & isLargeText)
                    v.Parent.RequestDisallowInterceptTouchEvent(true);
                else
                    v.Parent.RequestDisallowInterceptTouchEvent(false);


                return false;
            }
        }

        /// <summary>
        /// Caches a row's views and the entry bound to it; it derives from Java.Lang.Object so it
        /// can be stored in View.Tag.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView asunto { get; set; }
            public TextView detalleHilo { get; set; }
            public TextView fecha { get; set; }
            public ImageView notificador { get; set; }
            public ImageView adjunto { get; set; }
            public LinearLayout fondoHilo { get; set; }
            public ComunicacionCloudHilo comunicacion { get; set; }
        }

    }
}
