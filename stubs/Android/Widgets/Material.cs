// Stand-in for the Android platform (Google Material components, Lottie): tabs keep their list and selection; animations end at once.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Google.Android.Material.Button
{
    /// <summary>
    /// Material widgets as state holders: buttons keep an icon, the extended button a flag, tabs an
    /// ordered list with a selection and its listeners, and the animation view only the asset name
    /// it was given.
    /// </summary>
    public class MaterialButton : AndroidX.AppCompat.Widget.AppCompatButton
    {
        public const int IconGravityTextEnd = 4;
        public MaterialButton(Context context) : base(context) { }
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Icon { get; set; }
        public int IconGravity { get; set; }
        public void SetIconResource(int iconResourceId) => Icon = iconResourceId == 0 ? null : Drawable.FromResource(iconResourceId);
        /// <summary>
        /// Ignored here; Android tints the icon from the resource.
        /// </summary>
        public void SetIconTintResource(int iconTintResourceId) { }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class ExtendedFloatingActionButton : Google.Android.Material.Button.MaterialButton
    {
        public ExtendedFloatingActionButton(Context context) : base(context) { }
        public ExtendedFloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Extended { get; private set; } = true;
        public void Extend() => Extended = true;
        /// <summary>
        /// Extend and Shrink switch the flag at once; the library animates the change.
        /// </summary>
        public void Shrink() => Extended = false;
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Hint { get; set; }
    }
}

namespace Google.Android.Material.AppBar
{
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Snackbar
{
    public sealed class Snackbar : Java.Lang.Object { Snackbar() { } }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>A &lt;TabItem&gt; in layout XML becomes a tab of its TabLayout.</summary>
    public class TabItem : View
    {
        public TabItem(Context context) : base(context) { }
        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal string Text { get; set; }
    }

    public class TabLayout : HorizontalScrollView
    {
        public const int ModeScrollable = 0, ModeFixed = 1, ModeAuto = 2;
        readonly List<Tab> tabs = new();
        readonly List<IOnTabSelectedListener> listeners = new();
        Tab selected;
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int TabMode { get; set; }
        public Tab NewTab() => new(this);
        public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected) { tabs.Add(tab); if (setSelected) Select(tab); }
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void RemoveAllTabs() { tabs.Clear(); selected = null; }
        public void AddOnTabSelectedListener(IOnTabSelectedListener listener) => listeners.Add(listener);
        /// <summary>
        /// Both colour setters do nothing in this stub.
        /// </summary>
        public void SetSelectedTabIndicatorColor(int color) { }
        public void SetTabTextColors(int normalColor, int selectedColor) { }
        public override void AddView(View child, int index) { if (child is TabItem ti) AddTab(NewTab().SetText(ti.Text)); else base.AddView(child, index); }
        public event EventHandler<TabSelectedEventArgs> TabSelected;

        internal void Select(Tab tab)
        {
            if (tab == selected)
            {
                foreach (var l in listeners.ToArray()) l.OnTabReselected(tab);
                return;
            }
            var old = selected;
            selected = tab;
            if (old != null) foreach (var l in listeners.ToArray()) l.OnTabUnselected(old);
            foreach (var l in listeners.ToArray()) l.OnTabSelected(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }
        internal int IndexOf(Tab t) => tabs.IndexOf(t);
        internal bool IsSelectedTab(Tab t) => selected == t;

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            internal Tab(TabLayout p) { parent = p; }
            public string Text { get; private set; }
            public View CustomView { get; private set; }
            public int Position => parent.IndexOf(this);
            public bool IsSelected => parent.IsSelectedTab(this);
            public void Select() => parent.Select(this);
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetCustomView(View view) { CustomView = view; return this; }
            public Java.Lang.Object Tag { get; private set; }
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
        }
        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabReselected(Tab tab);
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
        }
        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
    }
}

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object { }
    public class ValueAnimator : Animator { public const int Infinite = -1; }
}

namespace Com.Airbnb.Lottie
{
    /// <summary>Never animating: an animation has ended before anyone looks.</summary>
    public class LottieAnimationView : AndroidX.AppCompat.Widget.AppCompatImageView
    {
        public LottieAnimationView(Context context) : base(context) { }
        public LottieAnimationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsAnimating => false;
        internal string AnimationName { get; private set; }
        public int RepeatCount { get; set; }
        /// <summary>
        /// Only the name is stored; the library loads and parses the asset.
        /// </summary>
        public void SetAnimation(string assetName) => AnimationName = assetName;
        public void Loop(bool loop) => RepeatCount = loop ? -1 : 0;
    }

    public class LottieDrawable : Drawable { public const int Infinite = -1, Infinity = -1; }
}
