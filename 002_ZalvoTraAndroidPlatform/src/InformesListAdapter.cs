/*
 * Binds report entries to list rows, each showing the report name and a localized availability
 * date. It keeps the caller's list by reference, so Count and the rows follow changes to that
 * list.
 */
using Android.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics;
using ZalvoTra.AL;
using Android.Text.Style;

namespace ZalvoTra.AndroidPlatform
{
    public class InformesListAdapter : BaseAdapter<Informe>
    {
        private List<Informe> informesList;
        private Activity context;

        public InformesListAdapter(Activity context, List<Informe> informesList) : base()
        {
            this.context = context;
            this.informesList = informesList;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            // The row id is the report's IdEvento, not its position in the list.
            return informesList[position].IdEvento;
        }

        public override Informe this[int position] {
            get { return informesList[position]; }
        }

        public override int Count {
            get { return informesList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Reuses the recycled row view. Because of that, the date text view is cleared
            // when DisponibleDesde is missing, so a recycled row keeps no older date.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(ZalvoTra.AndroidPlatform.Resource.Layout.informes_list_row, null);
            }
            Informe informe = informesList[position];
            view.FindViewById<TextView>(ZalvoTra.AndroidPlatform.Resource.Id.textView7).Text = informe.Nombre;
            if (informe.DisponibleDesde != null) {
                // Parses with en-US culture, so a numeric date is read month first, whatever the
                // device locale.
                var date = System.DateTime.Parse(informe.DisponibleDesde, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                // The date is then formatted through Utils for the context's culture, including
                // the year.
                view.FindViewById<TextView>(ZalvoTra.AndroidPlatform.Resource.Id.textView8).Text = new Utils().obtenerFechaPorCultura_conAnio(context, date, true);
            } else {
                view.FindViewById<TextView>(ZalvoTra.AndroidPlatform.Resource.Id.textView8).Text = "";
            }

            return view;
        }
    }
}
