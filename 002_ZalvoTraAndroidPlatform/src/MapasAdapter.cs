/*
 * Feeds an expandable list with a two-level tree of MapaMPA items. The header list gives the
 * groups in order, and each group's children are looked up in the dictionary by the group's Id as
 * text. Counts, items, ids and rows all go through that same lookup, so a group with no entry, or
 * a null entry, shows no children. Rows at both levels come from one layout and show only
 * Enunciado.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Mapas de aprendizaje: cada grupo es un mapa de primer nivel y sus hijos son los mapas cuyo
    /// Padre es ese mapa (guardados bajo su Id como texto). Grupos e hijos muestran el enunciado en
    /// item_text del layout dado.
    /// </summary>
    public class MapasAdapter : BaseExpandableListAdapter
    {
        List<MapaMPA> _listDataHeader;
        Dictionary<string, List<MapaMPA>> _listDataChild;
        int _layout;
        Activity _context;

        public MapasAdapter(List<MapaMPA> listDataHeader, Dictionary<string, List<MapaMPA>> listDataChild, int layout, Activity context)
        {
            _listDataHeader = listDataHeader;
            _listDataChild = listDataChild;
            _layout = layout;
            _context = context;
        }

        /// <summary>
        /// Looks up a group's children under its Id as text, so Id 12 reads key "12". A missing key
        /// or a null list gives a new empty list, so callers can count and index without null
        /// checks.
        /// </summary>
        List<MapaMPA> Hijos(int groupPosition)
        {
            List<MapaMPA> hijos;
            return _listDataChild.TryGetValue(_listDataHeader[groupPosition].Id.ToString(), out hijos) && hijos != null ? hijos : new List<MapaMPA>();
        }

        public override int GroupCount
        {
            get { return _listDataHeader.Count; }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return Hijos(groupPosition).Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return _listDataHeader[groupPosition].Enunciado;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return Hijos(groupPosition)[childPosition].Enunciado;
        }

        /// <summary>
        /// HasStableIds returns true, so the ids given here and by GetChildId are the maps' Ids,
        /// not their positions.
        /// </summary>
        public override long GetGroupId(int groupPosition)
        {
            return _listDataHeader[groupPosition].Id;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return Hijos(groupPosition)[childPosition].Id;
        }

        public override bool HasStableIds
        {
            get { return true; }
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            return Fila(_listDataHeader[groupPosition], convertView);
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            return Fila(Hijos(groupPosition)[childPosition], convertView);
        }

        View Fila(MapaMPA mapa, View convertView)
        {
            // Reuses the recycled row when one is passed in; otherwise it inflates the layout with
            // no parent. The layout must contain item_text.
            View view = convertView ?? _context.LayoutInflater.Inflate(_layout, null);
            view.FindViewById<TextView>(Resource.Id.item_text).Text = mapa.Enunciado;
            return view;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
    }
}
