/*
 * Binds each Comunicacion in a caller-supplied list to one row of the comunicaciones_list_item
 * layout, and reuses a recycled row when the list view passes one in. The list is kept by
 * reference, never copied, so Count, the indexer and GetView always read the caller's current
 * contents.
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
    /// Lista de comunicaciones (edición pelrefen): remitente, marca de no leída (Estado distinto de
    /// 2), asunto, fecha de ingreso y cantidad de adjuntos.
    /// </summary>
    public class ComunicacionesEFListAdapter : BaseAdapter<Comunicacion>
    {
        /// <summary>
        /// Only this exact value hides the unread marker; any other Estado, including 0 or a
        /// negative value, shows it.
        /// </summary>
        private const int ESTADO_LEIDA = 2;

        private List<Comunicacion> comunicacionesList;
        private Activity context;

        public ComunicacionesEFListAdapter(Activity context, List<Comunicacion> comunicacionesList)
        {
            this.context = context;
            this.comunicacionesList = comunicacionesList;
        }

        public override long GetItemId(int position)
        {
            // Row ids are the positions themselves, so an item's id changes when items before it
            // are removed or reordered.
            return position;
        }

        public override Comunicacion this[int position]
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
            // A row is inflated only when no recycled view is offered. A recycled row still holds
            // another item's texts and visibilities, so every field below is set on every call.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.comunicaciones_list_item, (ViewGroup)null);
            }

            Comunicacion comunicacion = comunicacionesList[position];

            // Null name parts become empty strings and Trim removes the joining space. With only a
            // last name the result is that name alone; with both null it is "", which falls back
            // to the default user name on the next line.
            string remitente = ((comunicacion.NombreRemitente ?? "") + " " + (comunicacion.ApellidoRemitente ?? "")).Trim();
            view.FindViewById<TextView>(Resource.Id.remitenteComunicacion).Text = remitente != "" ? remitente : context.Resources.GetString(Resource.String.userDefault_nombre);
            view.FindViewById<TextView>(Resource.Id.noLeidaComunicacion).Visibility = comunicacion.Estado == ESTADO_LEIDA ? ViewStates.Gone : ViewStates.Visible;
            view.FindViewById<TextView>(Resource.Id.asuntoComunicacion).Text = comunicacion.Asunto;

            DateTime fecha;
            // Parsed with the invariant culture. On success the date is shortened by
            // Utils.tinyDate2; on failure the raw FechaIngreso text is shown unchanged.
            view.FindViewById<TextView>(Resource.Id.fechaComunicacion).Text = DateTime.TryParse(comunicacion.FechaIngreso, CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha)
                ? Utils.tinyDate2(context, fecha) : comunicacion.FechaIngreso;

            TextView adjuntos = view.FindViewById<TextView>(Resource.Id.adjuntosComunicacion);
            // The count is always formatted into the text, even when it is 0, but the next line
            // hides the view unless Adjunto is above 0.
            adjuntos.Text = context.Resources.GetString(Resource.String.comunicaciones_adjuntos, comunicacion.Adjunto);
            adjuntos.Visibility = comunicacion.Adjunto > 0 ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }
    }
}
