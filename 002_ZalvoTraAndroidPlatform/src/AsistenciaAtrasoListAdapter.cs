/*
 * Feeds a ListView with late arrivals, one row per entry of the list passed to the constructor.
 * The list is kept by reference, not copied, so later changes to it show on the next redraw. Each
 * row inflates item_calendario_inasistencias, or reuses a recycled row, and shows only the entry's
 * date, formatted for the current culture with the year. An entry without a date gets an empty
 * label.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using ZalvoTra.AL;
using Android.Text;

namespace ZalvoTra.AndroidPlatform
{
    public class AsistenciaAtrasoListAdapter : BaseAdapter<Atraso>
    {

        List<Atraso> listaAtrasos;
        Atraso atraso;
        private Activity context;

        public AsistenciaAtrasoListAdapter(Activity context, List<Atraso> listaDespliegue) : base()
        {
            this.context = context;
            listaAtrasos = listaDespliegue;
        }

        /// <summary>
        /// Ids are plain row positions, so an item's id changes if the list is reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Atraso this[int position]
        {
            get { return listaAtrasos[position]; }
        }

        public override int Count
        {
            get { return listaAtrasos.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // re-used an existing view?
                view = context.LayoutInflater.Inflate(Resource.Layout.item_calendario_inasistencias, null);
            // The atraso field is overwritten for every row drawn, so it holds only the item of
            // the latest GetView call.
            atraso = listaAtrasos[position];

            TextView textView = view.FindViewById<TextView>(Resource.Id.Fecha);
            textView.Text = atraso.Fecha.HasValue ? new Utils().obtenerFechaPorCultura_conAnio(context, atraso.Fecha.Value, true) : string.Empty;

            return view;
        }
    }
}
