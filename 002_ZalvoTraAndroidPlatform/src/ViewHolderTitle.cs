/*
 * Row holder for section titles: it finds the tv_dp_title TextView once, and bind replaces its
 * text. PaymentsSummaryAdapter uses it for every item type that has no holder of its own.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Button;
using Newtonsoft.Json;
using static Android.App.DownloadManager;
using static AndroidX.CardView.Widget.CardView;
using static Java.Util.TimeZone;

namespace ZalvoTra.AndroidPlatform
{
    public class ViewHolderTitle : RecyclerView.ViewHolder
    {
        TextView tv_dp_title;

        public ViewHolderTitle(View itemView) : base(itemView)
        {
            tv_dp_title = itemView.FindViewById<TextView>(Resource.Id.tv_dp_title);
        }

        public void bind(string title)
        {
            tv_dp_title.Text = title;
        }

    }
}
