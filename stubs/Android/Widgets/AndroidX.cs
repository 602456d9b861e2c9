// Stand-in for the Android platform (AndroidX widgets: Toolbar, DrawerLayout, SwipeRefreshLayout, CardView, ConstraintLayout, ViewPager, ViewPager2 …): state holders.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.Widget
{
    /// <summary>
    /// Layout containers reduced to state holders over the plain view tree; the drawer, refresh and
    /// pager classes keep open drawers, a refresh flag and the current page, and the pagers show
    /// only the current page's view as a child.
    /// </summary>
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public string Title { get; set; }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetCardBackgroundColor(Color color) => Background = new Drawable { source = color.ToString() };
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public static class CompoundButtonCompat
    {
        public static void SetButtonTintList(CompoundButton button, Android.Content.Res.ColorStateList tint) { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>Child 0 is the content; the others are drawers, shown only while open.</summary>
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> open = new();
        readonly List<IDrawerListener> listeners = new();
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Gives the third child for right or end gravity when there are three children, else the
        /// second; Android looks the drawer up by its layout gravity and throws when none matches,
        /// while a null here makes the calls below do nothing.
        /// </summary>
        View Drawer(int gravity) => children.Count > 1 ? children[(gravity & 7) == 5 && children.Count > 2 ? 2 : 1] : null;
        public bool IsDrawerOpen(View drawerView) => open.Contains(drawerView);
        public bool IsDrawerOpen(int drawerGravity) => Drawer(drawerGravity) is View v && open.Contains(v);
        /// <summary>
        /// Opening and closing take effect at once and only OnDrawerOpened or OnDrawerClosed is
        /// called; Android animates and also reports slide offsets and state changes.
        /// </summary>
        public void OpenDrawer(View drawerView) { if (drawerView != null && open.Add(drawerView)) foreach (var l in listeners.ToArray()) l.OnDrawerOpened(drawerView); }
        public void OpenDrawer(int gravity) => OpenDrawer(Drawer(gravity));
        public void CloseDrawer(View drawerView) { if (drawerView != null && open.Remove(drawerView)) foreach (var l in listeners.ToArray()) l.OnDrawerClosed(drawerView); }
        public void CloseDrawer(int gravity) => CloseDrawer(Drawer(gravity));
        public void SetDrawerListener(IDrawerListener listener) { listeners.Clear(); if (listener != null) listeners.Add(listener); }
        internal bool IsShownChild(View child) => children.IndexOf(child) == 0 || open.Contains(child);
        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    /// <summary>Refresh is raised when the host pulls it (StandIn.Platform.Refresh).</summary>
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool Refreshing { get; set; }
        /// <summary>
        /// Always false unless overridden, so a pull always refreshes; Android checks whether the
        /// child can scroll up.
        /// </summary>
        public virtual bool CanChildScrollUp() => false;
        public void SetColorScheme(params int[] colors) { }
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public event EventHandler Refresh;
        internal void Pull() { if (CanChildScrollUp()) return; Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public virtual IParcelable SaveState() => null;
        public virtual void RestoreState(IParcelable state, Java.Lang.ClassLoader loader) { }
        internal virtual View Page(ViewPager pager, int position) => null;
    }

    /// <summary>Shows the page at CurrentItem (a fragment of a FragmentStatePagerAdapter) as its only child.</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public PagerAdapter Adapter
        {
            get => adapter;
            set { adapter = value; current = 0; Show(); }
        }
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // Out-of-range items are ignored here; Android clamps them to the first or last page.
            if (adapter == null || item < 0 || item >= adapter.Count || item == current) return;
            current = item; Show();
        }
        void Show() { var page = adapter != null && current < adapter.Count ? adapter.Page(this, current) : null; foreach (var c in new List<View>(children)) if (c != page) RemoveView(c); if (page != null && page.parent == null) AddView(page); }
    }
}

namespace AndroidX.Fragment.App
{
    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> shown = new();
        protected FragmentStatePagerAdapter(FragmentManager fm) { manager = fm; }
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) { manager = fm; }
        public abstract Fragment GetItem(int position);
        internal override View Page(AndroidX.ViewPager.Widget.ViewPager pager, int position)
        {
            foreach (var kv in new List<KeyValuePair<int, Fragment>>(shown)) if (kv.Key != position) { manager.Remove(kv.Value, false); shown.Remove(kv.Key); }
            if (!shown.TryGetValue(position, out var f)) { f = shown[position] = GetItem(position); manager.Add(f, pager.Id, null); }
            return f.View;
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    /// <summary>Shows the page at CurrentItem; a FragmentStateAdapter's page is its fragment's view.</summary>
    public class ViewPager2 : ViewGroup
    {
        AndroidX.RecyclerView.Widget.RecyclerView.Adapter adapter;
        int current;
        public ViewPager2(Context context) : base(context) { }
        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter { get => adapter; set { adapter = value; current = 0; Show(); } }
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // As in ViewPager here, an out-of-range item is ignored, where Android clamps it.
            if (adapter == null || item < 0 || item >= adapter.ItemCount || item == current) return;
            current = item; Show();
        }
        void Show()
        {
            RemoveAllViews();
            if (adapter == null || current >= adapter.ItemCount) return;
            var page = adapter is AndroidX.ViewPager2.Adapter.FragmentStateAdapter fsa ? fsa.Page(current, Id) : adapter.Row(this, current).ItemView;
            if (page != null) { (page.parent as ViewGroup)?.RemoveView(page); AddView(page); }
        }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    using AndroidX.Fragment.App;

    public abstract class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        readonly FragmentManager manager;
        readonly Dictionary<int, Fragment> shown = new();
        protected FragmentStateAdapter(Fragment fragment) { manager = fragment.ChildFragmentManager; }
        protected FragmentStateAdapter(FragmentActivity activity) { manager = activity.SupportFragmentManager; }
        public abstract Fragment CreateFragment(int position);
        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new Holder(new FrameLayout(parent.Context));
        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) { }
        /// <summary>The page's fragment goes into the pager (by its id), so a view made later, once the host fragment has its view, lands there.</summary>
        internal View Page(int position, int pager)
        {
            foreach (var kv in new List<KeyValuePair<int, Fragment>>(shown)) if (kv.Key != position) { manager.Remove(kv.Value, false); shown.Remove(kv.Key); }
            if (!shown.TryGetValue(position, out var f)) { f = shown[position] = CreateFragment(position); manager.Add(f, pager, null); }
            return f.View;
        }
        sealed class Holder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder { public Holder(View v) : base(v) { } }
    }
}
