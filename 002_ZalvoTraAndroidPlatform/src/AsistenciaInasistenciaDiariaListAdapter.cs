/*
 * Feeds a ListView with daily absences, one row per entry of the list given to the constructor.
 * The list is held by reference, so edits to it appear once the view redraws. Rows use the same
 * item_calendario_inasistencias layout as the late-arrival list and reuse recycled views when
 * Android offers one. Each row shows just the date, formatted for the current culture including
 * the year, or nothing when the entry has no date.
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
    public class AsistenciaInasistenciaDiariaListAdapter : BaseAdapter<InasistenciaDiaria>
    {

        List<InasistenciaDiaria> listaInasistenciaDiaria;
        InasistenciaDiaria inasistenciaDiaria;
        private Activity context;

        public AsistenciaInasistenciaDiariaListAdapter(Activity context, List<InasistenciaDiaria> listaDespliegue) : base()
        {
            this.context = context;
            listaInasistenciaDiaria = listaDespliegue;
        }

        /// <summary>
        /// The position doubles as the id, so ids are not stable across reordering.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override InasistenciaDiaria this[int position]
        {
            get { return listaInasistenciaDiaria[position]; }
        }

        public override int Count
        {
            get { return listaInasistenciaDiaria.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // re-used an existing view?
                view = context.LayoutInflater.Inflate(Resource.Layout.item_calendario_inasistencias, null);
            // The field is replaced on every call, so outside GetView it only reflects the row
            // drawn last.
            inasistenciaDiaria = listaInasistenciaDiaria[position];

            TextView textView = view.FindViewById<TextView>(Resource.Id.Fecha);
            textView.Text = inasistenciaDiaria.Fecha.HasValue ? new Utils().obtenerFechaPorCultura_conAnio(context, inasistenciaDiaria.Fecha.Value, true) : string.Empty;

            return view;
        }
    }
}
