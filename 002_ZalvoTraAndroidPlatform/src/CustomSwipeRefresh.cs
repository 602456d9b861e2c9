/*
 * Pull-to-refresh container that decides whether a pull may start by asking the ListView given to
 * it through SetListView.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Java.Lang;
using System;

namespace ZalvoTra.AndroidPlatform
{
    public class CustomSwipeRefresh : AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout
    {
        ListView mListView;

        public CustomSwipeRefresh(Context context) : base(context)
        {
        }

        public CustomSwipeRefresh(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomSwipeRefresh(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public void SetListView(ListView listView)
        {
            this.mListView = listView;
        }

        /// <summary>
        /// The refresh gesture starts only when this returns false. With no list set it always
        /// returns true, which blocks refresh. Otherwise it blocks while the list can still scroll
        /// up, since -1 means toward the top.
        /// </summary>
        public override bool CanChildScrollUp()
        {
            if (mListView == null)
                return true;

            return mListView.CanScrollVertically(-1);
        }
    }
}
