/*
 * Turns one Cobro into a row of a RecyclerView list. AdvicesHolder looks up its child views once,
 * when the row is created. Each time the row is reused, bind runs again: it rewrites every text
 * and visibility and installs a fresh AdviceOnClick. That listener keeps the Cobro and the handler
 * passed to bind. On a tap it calls the handler with the tapped view as sender and the Cobro as
 * the event argument.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using ZalvoTra.AndroidPlatform;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZalvoTra.AndroidPlatform
{
    public class AdviceOnClick : Java.Lang.Object, View.IOnClickListener
    {
        EventHandler<Cobro> OnAdviceClick;
        Cobro c;

        public AdviceOnClick(Cobro c, EventHandler<Cobro> OnAdviceClick)
        {
            this.OnAdviceClick = OnAdviceClick;
            this.c = c;
        }

        public void OnClick(View v)
        {
            OnAdviceClick(v, c);
        }
    }

    public class AdvicesHolder : RecyclerView.ViewHolder
    {
        TextView fechaMontoView;
        TextView fechaVencimientoView;
        TextView fechaEmisionView;
        TextView noAvisoView;
        View view, statusFechaVencimientoView, indicatorView;
        Context context;

        public AdvicesHolder(View view) : base(view)
        {
            this.view = view;
            this.context = view.Context;
            fechaMontoView = view.FindViewById<TextView>(Resource.Id.payment_advice_item_date_amount);
            statusFechaVencimientoView = view.FindViewById<View>(Resource.Id.payment_advice_item_status);
            fechaVencimientoView = view.FindViewById<TextView>(Resource.Id.payment_advice_item_date_paid);
            fechaEmisionView = view.FindViewById<TextView>(Resource.Id.payment_advice_item_date_shop);
            noAvisoView = view.FindViewById<TextView>(Resource.Id.payment_advice_item_advice_paid);
            indicatorView = view.FindViewById<View>(Resource.Id.payment_advice_item_indicator);
        }
        public void bind(Cobro c, EventHandler<Cobro> OnAdviceClick)
        {
            // A new listener replaces the previous one, so a recycled row never reports the Cobro
            // it showed before.
            view.SetOnClickListener(new AdviceOnClick(c, OnAdviceClick));

            string detailedContent = "";
            string detailedContentFechaVencimientoView = "";

            //fechaMontoView = fechaEmision + monto
            detailedContent = c.FechaEmision.ToString("MMMMM yyyy", CultureInfo.CurrentCulture) + " - $ " + c.MontoAPagar;
            if (!String.IsNullOrEmpty(c.Moneda))
            {
                detailedContent = detailedContent + " (" + c.Moneda + ")";
            }

            fechaMontoView.Text = detailedContent;

            //fechaVencimientoView
            detailedContentFechaVencimientoView = context.Resources.GetString(Resource.String.api_advice_fecha_vencimiento) + " ";
            // A missing due date shows "-" after the label instead of a date.
            if (c.FechaVencimiento != null)
            {
                DateTime fechaVencimiento = (DateTime)c.FechaVencimiento;
                detailedContentFechaVencimientoView += Utils.obtenerFechaCompletaPorCultura2Digitos(context, fechaVencimiento);
            }
            else
            {
                detailedContentFechaVencimientoView += "-";
            }

            fechaVencimientoView.Text = detailedContentFechaVencimientoView;
            //fechaEmisionView
            string detailedContentFechaEmision = context.Resources.GetString(Resource.String.api_advice_fecha_emision) + " ";
            detailedContentFechaEmision += Utils.obtenerFechaCompletaPorCultura2Digitos(context, c.FechaEmision);
            fechaEmisionView.Text = detailedContentFechaEmision;

            string detailedContentNoAvisoView = context.Resources.GetString(Resource.String.api_advice_no_aviso) + " " + c.Id.ToString();
            noAvisoView.Text = detailedContentNoAvisoView;
            
            // Matches amounts made only of zeros, with an optional "." or "," part that is also
            // zeros. "0", "00", "0.00" and "0,0" match; "0.50" and an empty string do not.
            // MontoAPagar must not be null here, since Regex.Match throws on null input.
            Regex regexCero = new Regex("^0+((\\.|,)0+)?$"); // Si es cero. No mostrar badge vencido.
            Match matchCero = regexCero.Match(c.MontoAPagar);

            // The overdue badge appears only when all three conditions hold: a due date exists, it
            // is earlier than the device's local current time, and the amount is not zero. For
            // example, a past due date with amount "0.00" keeps the badge hidden.
            statusFechaVencimientoView.Visibility = c.FechaVencimiento != null && c.FechaVencimiento < DateTime.Now && (!matchCero.Success) ? ViewStates.Visible : ViewStates.Gone;
            // The indicator shows only when Publica equals 1; any other value hides it.
            indicatorView.Visibility = c.Publica == 1 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
