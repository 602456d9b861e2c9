/*
 * Fills one comunicaciones_list_item row per ComunicacionCloud with the sender, unread marker,
 * subject, date and attachment count, reusing the same layout and view ids as the Comunicacion
 * adapter. A recycled row is reused when given, and every field is rewritten on each call so no
 * value from a previous item stays visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Lista de comunicaciones: remitente, marca de no leída, asunto, fecha y cantidad de adjuntos.
    /// La lista se mantiene por referencia; el fragmento la cambia, llama a NotifyDataSetChanged y
    /// atiende los toques (ItemClick del ListView).
    /// </summary>
    public class ComunicacionesListAdapter : BaseAdapter<ComunicacionCloud>
    {
        private List<ComunicacionCloud> comunicacionesList;
        private Activity context;

        public ComunicacionesListAdapter(Activity context, List<ComunicacionCloud> comunicacionesList, ComunicacionesFragment fragment)
        {
            this.context = context;
            this.comunicacionesList = comunicacionesList;
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row id, so ids shift when the list changes.
            return position;
        }

        public override ComunicacionCloud this[int position]
        {
            get { return comunicacionesList[position]; }
        }

        public override int Count
        {
            get { return comunicacionesList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // A view is inflated only when there is none to recycle.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.comunicaciones_list_item, (ViewGroup)null);
            }

            ComunicacionCloud comunicacion = comunicacionesList[position];

            // Only a null remitente falls back to the default name. An empty or blank string is
            // shown as it is, while the Comunicacion adapter also treats a blank name as missing.
            view.FindViewById<TextView>(Resource.Id.remitenteComunicacion).Text = comunicacion.remitente ?? context.Resources.GetString(Resource.String.userDefault_nombre);
            // leido true hides the unread marker and false shows it.
            view.FindViewById<TextView>(Resource.Id.noLeidaComunicacion).Visibility = comunicacion.leido ? ViewStates.Gone : ViewStates.Visible;
            view.FindViewById<TextView>(Resource.Id.asuntoComunicacion).Text = comunicacion.asunto;

            DateTime fecha;
            // When fecha does not parse with the invariant culture, the raw string is shown as it
            // stands.
            view.FindViewById<TextView>(Resource.Id.fechaComunicacion).Text = DateTime.TryParse(comunicacion.fecha, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)
                ? Utils.tinyDate2(context, fecha) : comunicacion.fecha;

            TextView adjuntos = view.FindViewById<TextView>(Resource.Id.adjuntosComunicacion);
            // The text is set even for 0 attachments; the visibility on the next line hides it in
            // that case.
            adjuntos.Text = context.Resources.GetString(Resource.String.comunicaciones_adjuntos, comunicacion.adjuntos);
            adjuntos.Visibility = comunicacion.adjuntos > 0 ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }
    }
}
