/*
 * Feeds Prefijo items to a spinner; each row uses spinner_prefijo_item with a flag decoded from
 * base64 and a name and code label.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Lista de países para elegir el prefijo telefónico: bandera, nombre del país y "+código".
    /// </summary>
    public class SpinnerCustomAdapter : BaseAdapter<Prefijo>
    {
        private List<Prefijo> prefijos;
        private Activity context;

        public SpinnerCustomAdapter(Activity context, List<Prefijo> prefijos)
        {
            this.context = context;
            this.prefijos = prefijos;
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so they change whenever the list order changes.
            return position;
        }

        public override Prefijo this[int position]
        {
            get { return prefijos[position]; }
        }

        public override int Count
        {
            get { return prefijos.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.spinner_prefijo_item, (ViewGroup)null);
            }

            Prefijo prefijo = prefijos[position];
            // An empty BanderaBase64 sets a null image, so a recycled row drops the previous flag.
            view.FindViewById<ImageView>(Resource.Id.banderaPrefijo).SetImageDrawable(string.IsNullOrEmpty(prefijo.BanderaBase64) ? null : Utils.base64ToDrawable(prefijo.BanderaBase64));
            // Nombre "Chile" with Codigo 56 reads "Chile +56".
            view.FindViewById<TextView>(Resource.Id.nombrePrefijo).Text = prefijo.Nombre + " +" + prefijo.Codigo;

            return view;
        }
    }
}
