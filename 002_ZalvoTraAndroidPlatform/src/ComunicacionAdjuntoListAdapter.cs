/*
 * Binds a list of ComunicacionCloudAdjunto items to rows of an Android list view and shows each
 * item's nombre_adjunto in one TextView. The list passed in is kept by reference, not copied, so
 * Count and the indexer follow later changes to it.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


namespace ZalvoTra.AndroidPlatform
{
    public class ComunicacionAdjuntoListAdapter : BaseAdapter<ComunicacionCloudAdjunto>
    {
        List<ComunicacionCloudAdjunto> listaModulosAdjuntos;
        Activity context;
        public ComunicacionAdjuntoListAdapter(Activity context, List<ComunicacionCloudAdjunto> comunicacionesList) : base()
        {
            this.context = context;
            this.listaModulosAdjuntos = comunicacionesList;
        }
        /// <summary>
        /// The row id is just the position, so an id does not stay with an item if the list is
        /// reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override ComunicacionCloudAdjunto this[int position]
        {
            get { return listaModulosAdjuntos[position]; }
        }
        public override int Count
        {
            get { return listaModulosAdjuntos.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView; // re-use an existing view, if one is available
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.TutorialComunicacionAdjuntoListItem, null);
            }
            // A recycled view still shows the earlier item's text, so the name is always
            // overwritten here.
            var fichaAdjunto = listaModulosAdjuntos[position];

            view.FindViewById<TextView>(Resource.Id.nombreComunicacionAdjuntoTextView).Text = fichaAdjunto.nombre_adjunto;

            return view;
        }
    }
}
