/*
 * Backs a spinner from a list of strings. Each row is inflated from the spinner item layout (or
 * reused) and shows the string at its position.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    public class CalificacionesSpinnerAdapter : BaseAdapter<string>
    {
        private readonly LayoutInflater inflater;
        private List<string> itemList;
        /// <summary>
        /// Keeps the caller's list as given, so Count and GetView follow any later change to it.
        /// </summary>
        public CalificacionesSpinnerAdapter(Context context, List<string> items)
        {
            inflater = LayoutInflater.FromContext(context);
            itemList = items;
        }
        public override string this[int position] => null;

        public override int Count => this.itemList.Count;

        public override long GetItemId(int position)
        {
            return 0;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Console.WriteLine("CalificacionesSpinnerAdapter::GetView::1");
            // Inflates with parent but without attaching, so the layout's parameters apply while
            // the spinner stays in charge of adding the view.
            var view = convertView ?? inflater.Inflate(Resource.Layout.spinner_item_pelreFen, parent, false);
            Console.WriteLine("CalificacionesSpinnerAdapter::GetView::2");
            var currentItem = itemList[position];
            Console.WriteLine("CalificacionesSpinnerAdapter::GetView::3");
            var textView = view.FindViewById<TextView>(Resource.Id.item_text);
            textView.Text = currentItem;
            Console.WriteLine("CalificacionesSpinnerAdapter::GetView::4");
            return view;
        }
    }
}
