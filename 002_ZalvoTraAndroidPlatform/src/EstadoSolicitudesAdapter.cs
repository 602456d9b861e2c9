/*
 * Feeds a dropdown with text rows from one of two sources chosen by the constructor: a list of
 * EstadoFiltro, showing each Estado, or a list of plain strings. Each constructor sets only one
 * list field, and Count and GetView both branch on which one is non-null. The chosen list is held
 * by reference and read on every call.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;
using ZalvoTra.AndroidPlatform;

namespace ZalvoTra.AndroidPlatform
{
    public class EstadoSolicitudesAdapter : BaseAdapter<EstadoFiltro>
    {
        private readonly LayoutInflater inflater;
        List<EstadoFiltro> itemList;
        List<string> itemListString;
        /// <summary>
        /// Leaves itemListString null, so Count and GetView take the EstadoFiltro branch.
        /// </summary>
        public EstadoSolicitudesAdapter(Context context, List<EstadoFiltro> items)
        {
            inflater = LayoutInflater.FromContext(context);
            itemList = items;
        }

        /// <summary>
        /// Leaves itemList null, so Count and GetView take the string branch.
        /// </summary>
        public EstadoSolicitudesAdapter(Context context, List<string> items)
        {
            inflater = LayoutInflater.FromContext(context);
            itemListString = items;
        }

        public override EstadoFiltro this[int position] => null;
        public override int Count
        {
            get
            {
                // Each Count call logs both lists as JSON, and the unset one serializes as null.
                System.Console.WriteLine("EstadoSolicitudesAdapter::Count::1" + JsonConvert.SerializeObject(itemList));
                System.Console.WriteLine("EstadoSolicitudesAdapter::Count::2" + JsonConvert.SerializeObject(itemListString));
                // itemList wins when it is set. For example, an adapter built from three strings
                // has a null itemList, so Count returns 3.
                return itemList == null ? itemListString.Count : itemList.Count;
            }
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::1");
            // A freshly inflated row takes the parent's layout params without being attached to
            // it. The layout must hold a TextView with id text1.
            var view = convertView ?? inflater.Inflate(Resource.Layout.support_simple_spinner_dropdown_item, parent, false);
            // The two checks are independent, but a constructor sets only one list, so at most one
            // branch writes text1.
            if (itemList != null)
            {
                System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::2");
                var currentItem = itemList[position];
                System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::3");
                view.FindViewById<TextView>(Resource.Id.text1).Text = (currentItem).Estado;
                System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::4");
            }

            if (itemListString != null)
            {
                System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::2");
                var currentItem = itemListString[position];
                System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::3");
                view.FindViewById<TextView>(Resource.Id.text1).Text = (currentItem);
                System.Console.WriteLine("EstadoSolicitudesAdapter::GetView::4");
            }



            return view;
        }
    }
}
