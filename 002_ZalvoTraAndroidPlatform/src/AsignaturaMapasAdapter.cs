/*
 * Fills a dropdown with one plain text row per AsignaturaMPA in the list given to the constructor,
 * showing each item's ToString() result. The list is held by reference, so Count and GetView read
 * its contents at the time of each call.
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
using ZalvoTra.AndroidPlatform;

namespace ZalvoTra.AndroidPlatform
{
    public class AsignaturaMapasAdapter : BaseAdapter<AsignaturaMPA>
    {
        private readonly LayoutInflater inflater;
        List<AsignaturaMPA> itemList;
        public AsignaturaMapasAdapter(Context context, List<AsignaturaMPA> items)
        {
            inflater = LayoutInflater.FromContext(context);
            itemList = items;
        }

        public override AsignaturaMPA this[int position] => null;
        public override int Count => itemList.Count;

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            System.Console.WriteLine("AsignaturaMapasAdapter::GetView::1");
            // A recycled convertView is reused as is, and a row is inflated only when none is
            // given. attachToRoot is false, so the parent's layout params apply but the adapter
            // view adds the row itself. The layout must contain a TextView with id text1.
            var view = convertView ?? inflater.Inflate(Resource.Layout.support_simple_spinner_dropdown_item, parent, false);
            System.Console.WriteLine("AsignaturaMapasAdapter::GetView::2");
            var currentItem = itemList[position];
            System.Console.WriteLine("AsignaturaMapasAdapter::GetView::3");
            view.FindViewById<TextView>(Resource.Id.text1).Text = currentItem.ToString();
            System.Console.WriteLine("AsignaturaMapasAdapter::GetView::4");
            return view;
        }
    }
}
