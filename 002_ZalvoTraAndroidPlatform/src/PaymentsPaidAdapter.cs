/*
 * Lists Pago records: for each row the adapter creates a PaidHolder from item_paid and binds the
 * Pago at that position. PaidHolder keeps its context so it can format the payment date through
 * Utils. It fills a title line with date and amount and a detail line with the payment id.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    public class PaymentsPaidAdapter : RecyclerView.Adapter
    {
        List<Pago> items;

        public PaymentsPaidAdapter(List<Pago> items) {
            this.items = items;
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            Pago p = items[position];
            var phItem = holder as PaidHolder;
            phItem.bind(p);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new PaidHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_paid, parent, false));
        }

    }

    public class PaidHolder : RecyclerView.ViewHolder
    {
        TextView titleView;
        TextView detailView;
        Context context;
        public PaidHolder(View view) : base(view)
        {
            context = view.Context;
            titleView = view.FindViewById<TextView>(Resource.Id.payment_paid_item_paid_date_amount);
            detailView = view.FindViewById<TextView>(Resource.Id.payment_paid_item_id);
        }

        public void bind(Pago p)
        {
            string title = "";

            //payment_item_date_amount = fechaPago + monto
            title = Utils.obtenerFechaCompletaPorCultura2Digitos(context, p.FechaPago);
            // For example, an amount "250" gives "<formatted date> - $ 250"; the amount string is
            // shown unchanged.
            title = title + " - $ " + p.MontoPago;
            titleView.Text = title;

            //payment_paid_item_id
            string detailText = "Nº Pago: " + p.Id.ToString();
            // The "Nº Pago: " prefix above is a literal, not a localized resource like the labels
            // in AdvicesHolder.
            detailView.Text = detailText;
        }
    }
}
