// Stand-in for the Android platform (Android.Views.View, ViewGroup and their small companions): a plain view tree, no drawing or layout pass.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using StandIn;

namespace Android.Views
{
    /// <summary>
    /// A minimal view tree: each view keeps its parent, groups keep an ordered child list, and id
    /// lookup walks that list depth first, with no measuring, drawing or touch dispatch.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class View : Java.Lang.Object
    {
        readonly Context context;
        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        ViewTreeObserver observer;
        internal ViewGroup parent;

        public View(Context context) { this.context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Context Context => context ?? Android.App.Application.Context;
        public Resources Resources => Context.Resources;
        public virtual int Id { get; set; } = -1;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1f;
        public Drawable Background { get; set; }
        public ColorStateList BackgroundTintList { get; set; }
        public bool Selected { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; } = true;
        /// <summary>
        /// Always 0 in this stub, since there is no layout pass; Android gives the size from the
        /// last layout.
        /// </summary>
        public int Width => 0;
        public int Height => 0;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent => parent;
        /// <summary>
        /// Always a binder here, unlike Android, which gives null while the view is not attached to
        /// a window.
        /// </summary>
        public Android.OS.IBinder WindowToken { get; } = new Android.OS.Binder();
        public ViewTreeObserver ViewTreeObserver => observer ??= new ViewTreeObserver();
        /// <summary>Shown on screen: it and every parent are Visible.</summary>
        internal bool Shown => Visibility == ViewStates.Visible && (parent == null || parent.Shown);

        public event EventHandler Click;

        public void SetOnClickListener(IOnClickListener l) => clickListener = l;
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        public virtual bool PerformClick()
        {
            bool handled = clickListener != null || Click != null;
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return handled;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => id == -1 ? null : Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;

        public void SetBackgroundColor(Color color) => Background = new Drawable { source = color.ToString() };
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Drawable.FromResource(resid);
        /// <summary>
        /// Animation calls and Invalidate do nothing here; Android runs the animation and schedules
        /// a redraw.
        /// </summary>
        public void StartAnimation(Android.Views.Animations.Animation animation) { }
        public void ClearAnimation() { }
        /// <summary>
        /// Always succeeds and records the view as focused, where Android returns false for a view
        /// that cannot take focus.
        /// </summary>
        public bool RequestFocus() { Platform.Focus = this; return true; }
        public void ClearFocus() { if (Platform.Focus == this) Platform.Focus = null; }
        public void Invalidate() { }
        public virtual bool CanScrollVertically(int direction) => false;
        protected internal virtual void OnFinishInflate() { }
        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
    }

    public class ViewGroup : View, IViewParent
    {
        internal readonly List<View> children = new();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            if (child.parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.parent = this;
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
        }
        public void AddView(View child, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, -1); }
        public void AddView(View child, int index, LayoutParams @params) { child.LayoutParameters = @params; AddView(child, index); }
        public virtual void RemoveView(View view) { if (children.Remove(view)) view.parent = null; }
        public virtual void RemoveAllViews() { foreach (var c in children) c.parent = null; children.Clear(); }
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var c in children) { var v = c.Find(id); if (v != null) return v; }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// The margins are dropped in this stub; Android stores them on the params for layout.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom) { }
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> listeners = new();
        /// <summary>
        /// Calls the listener once, from a posted action, if it is still registered by then;
        /// Android calls it after every global layout.
        /// </summary>
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener l) { listeners.Add(l); Platform.Post(() => { if (listeners.Contains(l)) l.OnGlobalLayout(); }); }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener l) => listeners.Remove(l);
        public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }
    }

    [Flags] public enum GravityFlags { CenterHorizontal = 1, Left = 3, Bottom = 80, Start = 8388611 }
    public enum MotionEventActions { Up = 1, Move = 2, Cancel = 3 }
    public abstract class InputEvent : Java.Lang.Object { }
    public class KeyEvent : InputEvent { }
    public class MotionEvent : InputEvent { internal MotionEvent(MotionEventActions action) { Action = action; } public MotionEventActions Action { get; } }

    public class ContextThemeWrapper : ContextWrapper
    {
        internal int theme;
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context context, int themeResId) { theme = themeResId; }
        public virtual void SetTheme(int resid) => theme = resid;
    }

    [Flags] public enum WindowManagerFlags { DrawsSystemBarBackgrounds = unchecked((int)0x80000000) }
    [Flags] public enum SoftInput { StateUnchanged = 1, AdjustPan = 32 }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams { public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { } }

    /// <summary>Nothing is drawn: window calls do nothing.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window() { }
        public void AddFlags(WindowManagerFlags flags) { }
        public void SetStatusBarColor(Color color) { }
        public void SetLayout(int width, int height) { }
        public void SetBackgroundDrawable(Drawable drawable) { }
    }
}

namespace Android.OS
{
    public interface IBinder : IJavaObject { }
    public class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, NotAlways = 2 }
    public enum ImeAction { Unspecified = 0, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
    /// <summary>There is no keyboard: every call succeeds and does nothing.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
