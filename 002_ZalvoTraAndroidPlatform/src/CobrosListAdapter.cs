/*
 * Binds a list of Cobro records to an Android list view. Each row shows the issue month and
 * amount, the due date, the issue date and the number. All four texts turn red when the due date
 * has passed and the amount is not zero. An eye icon appears when Publica is 1. The adapter keeps
 * the caller's list reference and reads it on every call, so Count and rows follow whatever that
 * list currently holds.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{
    public class CobrosListAdapter : BaseAdapter<Cobro>
    {
        List<Cobro> cobrosList;
        Activity context;

        public CobrosListAdapter(Activity context, System.Collections.Generic.List<Cobro> cobrosList)
        {
            this.context = context;
            this.cobrosList = cobrosList;
        }

        /// <summary>
        /// Row ids are the Cobro's own Id rather than its position, so ids stay tied to the record.
        /// </summary>
        public override long GetItemId(int position)
        {
            return cobrosList[position].Id;
        }

        public override Cobro this[int position]
        {
            get { return cobrosList[position]; }
        }

        public override int Count
        {
            get { return cobrosList.Count; }
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            View view = convertView;

            // Inflation happens only when there is no recycled row to reuse. A reused row still
            // carries the previous item's text, colors and icon state, which is why every field
            // below is set on every call.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.CobrosListItem, null);
            }

            Cobro c = cobrosList[position];

            string monto_cobro = "";
            // Five M's render the full month name in Chilean Spanish, followed by the four-digit
            // year.
            monto_cobro = c.FechaEmision.ToString("MMMMM yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("es-CL"));
            // MontoAPagar is a string and is appended exactly as stored, with no number
            // formatting.
            monto_cobro = monto_cobro + " - $ " + c.MontoAPagar;
            if (!String.IsNullOrEmpty(c.Moneda))
            {
                monto_cobro = monto_cobro + " (" + c.Moneda + ")";
            }
            TextView textViewMontoCobro = view.FindViewById<TextView>(Resource.Id.cobroMontoLabelTextView);
            textViewMontoCobro.Text = monto_cobro;

            string fecha_vencimiento = context.Resources.GetString(Resource.String.fecha_vencimiento_cobro) + " ";
            if(c.FechaVencimiento != null)
            {
                // The escaped slashes force a literal '/' separator, whatever separator the
                // culture defines.
                fecha_vencimiento += c.FechaVencimiento.Value.ToString(@"dd\/MM\/yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("es-CL"));
            } else {
                fecha_vencimiento += "-";
            }
            TextView textViewFechaVencimiento = view.FindViewById<TextView>(Resource.Id.cobro_fecha_vencimiento_TextView);
            textViewFechaVencimiento.Text = fecha_vencimiento;

            string fechacobro = context.Resources.GetString(Resource.String.fecha_cobro) + " ";
            fechacobro+=c.FechaEmision.ToString(@"dd\/MM\/yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("es-CL"));
            TextView textViewFechaCobro = view.FindViewById<TextView>(Resource.Id.cobroFechaLabelTextView);
            textViewFechaCobro.Text = fechacobro;

            string cobro_numero = context.Resources.GetString(Resource.String.nro_cobro_label) + " " + c.Id.ToString();
            TextView textViewCobroNumero = view.FindViewById<TextView>(Resource.Id.cobroNroLabelTextView);
            textViewCobroNumero.Text = cobro_numero;
            // Matches amounts made only of zeros, optionally with a zero decimal part after '.' or
            // ','. For example, "0", "00" and "0,00" match, while "0,50" does not. MontoAPagar
            // must be non-null here, since Regex.Match throws on null.
            Regex rx = new Regex(@"^0+((\.|,)0+)?$");
            Match match = rx.Match(c.MontoAPagar);
            // Overdue means the due date is strictly before the current local time. A null due
            // date never turns the row red, and neither does a zero amount.
            if ((c.FechaVencimiento != null && c.FechaVencimiento.Value < DateTime.Now) && !match.Success)
            {
                textViewMontoCobro.SetTextColor(Color.Red);
                textViewFechaVencimiento.SetTextColor(Color.Red);
                textViewFechaCobro.SetTextColor(Color.Red);
                textViewCobroNumero.SetTextColor(Color.Red);
            } else {
                textViewMontoCobro.SetTextColor(Color.Black);
                textViewFechaVencimiento.SetTextColor(Color.Black);
                textViewFechaCobro.SetTextColor(Color.Black);
                textViewCobroNumero.SetTextColor(Color.Black);
            }
            //Visibilizar ojo en lista cobros
            ImageView imgViewPublica = view.FindViewById<ImageView>(Resource.Id.eyeImageView);
            // Only a Publica value of exactly 1 shows the eye. Gone also removes the icon's layout
            // space.
            if(c.Publica == 1)
            {
                imgViewPublica.Visibility = ViewStates.Visible;
            } else {
                imgViewPublica.Visibility = ViewStates.Gone;
            }

            return view;
        }
    }
}
