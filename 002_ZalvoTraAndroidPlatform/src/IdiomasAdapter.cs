/*
 * Backs a dropdown with one text row per string in the list given to the constructor, writing each
 * string unchanged into text1. The list is held by reference, so Count and GetView read its
 * current contents.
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
    public class IdiomasAdapter : BaseAdapter<string>
    {
        private readonly LayoutInflater inflater;
        List<string> itemList;
        public IdiomasAdapter(Context context, List<string> items)
        {
            inflater = LayoutInflater.FromContext(context);
            itemList = items;
        }

        public override string this[int position] => null;
        public override int Count => itemList.Count;

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            System.Console.WriteLine("IdiomasAdapter::GetView::1");
            // A recycled convertView already has the layout, so inflation happens only for new
            // rows. attachToRoot is false because the adapter view adds the row itself.
            var view = convertView ?? inflater.Inflate(Resource.Layout.support_simple_spinner_dropdown_item, parent, false);
            System.Console.WriteLine("IdiomasAdapter::GetView::2");
            var currentItem = itemList[position];
            System.Console.WriteLine("IdiomasAdapter::GetView::3");
            view.FindViewById<TextView>(Resource.Id.text1).Text = currentItem;
            System.Console.WriteLine("IdiomasAdapter::GetView::4");
            return view;
        }
    }
}
