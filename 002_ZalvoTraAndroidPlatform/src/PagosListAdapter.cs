/*
 * Binds a list of Pago records to Android's built-in two-line list item. The first line shows the
 * payment date and amount, and the second shows the payment number. The adapter keeps the caller's
 * list reference and uses Pago.Id as the row id.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class PagosListAdapter : BaseAdapter<Pago>
    {
        List<Pago> pagosList;
        Activity context;

        public PagosListAdapter(Activity context, List<Pago> pagosList)
        {
            this.context = context;
            this.pagosList = pagosList;
        }

        public override long GetItemId(int position)
        {
            return pagosList[position].Id;
        }

        public override Pago this[int position]
        {
            get { return pagosList[position]; }
        }

        public override int Count
        {
            get { return pagosList.Count; }
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (view == null)
            {
                // The platform's SimpleListItem2 layout supplies the Text1 and Text2 views used
                // below. Recycled rows skip inflation, and both texts are overwritten on every
                // call.
                view = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, null);
            }

            Pago c = pagosList[position];

            string monto_pago = "";
            // Escaped slashes keep '/' as the separator regardless of culture. The amount string
            // is appended unformatted.
            monto_pago = c.FechaPago.ToString(@"dd\/MM\/yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("es-CL"));
            monto_pago = monto_pago + " - $ " + c.MontoPago;
            TextView textViewMontoPago = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            textViewMontoPago.Text = monto_pago;

            // This label is a fixed literal and is not read from string resources.
            string cobro_numero = "Nº Pago: " + c.Id.ToString();
            TextView textViewCobroNumero = view.FindViewById<TextView>(Android.Resource.Id.Text2);
            textViewCobroNumero.Text = cobro_numero;

            return view;
        }
    }
}
