/*
 * Binds a list of InasistenciaHoraAcumulada items to an Android list view, one row per item, with
 * each row showing only the item's NombreInternoAsig text. The constructor keeps the caller's list
 * itself rather than a copy, so Count, the indexer and GetView all read that same list by
 * position.
 */
using Android.App;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    public class AsistenciaInasistenciaHoraAcumuladaListAdapter : BaseAdapter<InasistenciaHoraAcumulada>
    {
        List<InasistenciaHoraAcumulada> ListaInasistenciaHoraAcumulada;
        /// <summary>
        /// Holds the item bound by the latest GetView call, and is overwritten on every call.
        /// </summary>
        InasistenciaHoraAcumulada inasistenciaHoraAcumulada;
        Activity context;

        public AsistenciaInasistenciaHoraAcumuladaListAdapter(Activity context, List<InasistenciaHoraAcumulada> listaDespliegue)
        {
            this.context = context;
            this.ListaInasistenciaHoraAcumulada = listaDespliegue;
        }

        /// <summary>
        /// The id is just the position, so the same item gets a different id if the list is
        /// reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override InasistenciaHoraAcumulada this[int position] => ListaInasistenciaHoraAcumulada[position];

        public override int Count => ListaInasistenciaHoraAcumulada.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            View view = convertView;
            // A recycled row keeps its layout and only its text is replaced. The layout is
            // inflated without a parent, so the root's layout params from the XML are not applied.
            if (view == null)
                view = context.LayoutInflater.Inflate(Resource.Layout.AsistenciaDetalle_Cell_Subject_Acumulado, null);

            inasistenciaHoraAcumulada = ListaInasistenciaHoraAcumulada[position];

            var txtInternoAsignatura = view.FindViewById<TextView>(Resource.Id.textView_NombreInternoAsig);
            txtInternoAsignatura.Text = inasistenciaHoraAcumulada.NombreInternoAsig;



            return view;

        }
    }
}
