/*
 * Shows IteracionesActividadEscolarDetalle entries, using ViewHolderHistorial for each row. In
 * hide mode, which is the default, only the last entry of the given list is kept and at most one
 * row is shown. Otherwise the whole list is shown. The constructor and updateList apply the same
 * rule. updateList only swaps the data, so the caller must notify the adapter afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using View = Android.Views.View;
using Newtonsoft.Json;

namespace ZalvoTra.AndroidPlatform
{
    public class ActividadesEscolaresHistorialAdapter : RecyclerView.Adapter
    {
        private bool _hide;
        Context _context;
        List<IteracionesActividadEscolarDetalle> _iteracionesActividadEscolarDetalles;
        /// <summary>
        /// When hide is true, LastOrDefault turns an empty list into a one-element list holding
        /// null, and ItemCount treats that case as zero rows. When hide is false, the caller's list
        /// is stored by reference.
        /// </summary>
        public ActividadesEscolaresHistorialAdapter(Context context, List<IteracionesActividadEscolarDetalle> iteracionesActividadEscolarDetalles, bool hide = true)
        {
            _hide = hide;
            _context = context;
            if (_hide) _iteracionesActividadEscolarDetalles = new List<IteracionesActividadEscolarDetalle>() { iteracionesActividadEscolarDetalles.LastOrDefault() };
            else _iteracionesActividadEscolarDetalles = iteracionesActividadEscolarDetalles;
        }
        /// <summary>
        /// Example: with hide true, [a, b, c] is stored as [c] and the count is 1, while [] is
        /// stored as [null] and the count is 0. With hide false, [a, b, c] gives a count of 3.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_hide)
                {
                    // These checks cover a missing list, an empty list, and the null element that
                    // LastOrDefault produces for empty input.
                    if (_iteracionesActividadEscolarDetalles == null || _iteracionesActividadEscolarDetalles.Count <= 0 || _iteracionesActividadEscolarDetalles[0] == null) return 0;
                    else return 1;
                }
                else
                {
                    return _iteracionesActividadEscolarDetalles.Count;
                }
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            Console.WriteLine("OnBindViewHolder1");
            var item = holder as ViewHolderHistorial;
            Console.WriteLine("OnBindViewHolder2");
            Console.WriteLine("OnBindViewHolder2.1 " + position);
            Console.WriteLine(JsonConvert.SerializeObject(_iteracionesActividadEscolarDetalles[position]));
            // The position is always below ItemCount, so in hide mode it is 0 and points at the
            // single kept entry.
            item.bind(_iteracionesActividadEscolarDetalles[position]);
            Console.WriteLine("OnBindViewHolder3");
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            Console.WriteLine("OnCreateViewHolder1");
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.fragment_actividades_escolares_historial_item, parent, false);
            Console.WriteLine("OnCreateViewHolder2");
            // The stored context is replaced with the parent's context, which is then handed to
            // the holder for its resource lookups and nested list.
            _context = parent.Context;
            Console.WriteLine("OnCreateViewHolder3");
            var viewHolderHistorial = new ViewHolderHistorial(itemView, _context);
            Console.WriteLine("OnCreateViewHolder4");
            return viewHolderHistorial;
        }

        /// <summary>
        /// Applies the same last-entry rule as the constructor. It does not call
        /// NotifyDataSetChanged, so the visible rows only change once the caller notifies the
        /// adapter.
        /// </summary>
        public void updateList(List<IteracionesActividadEscolarDetalle> iteracionesActividadEscolarDetalles, bool hide = true)
        {
            _hide = hide;
            if (_hide) _iteracionesActividadEscolarDetalles = new List<IteracionesActividadEscolarDetalle>() { iteracionesActividadEscolarDetalles.LastOrDefault() };
            else _iteracionesActividadEscolarDetalles = iteracionesActividadEscolarDetalles;
        }

    }
}
