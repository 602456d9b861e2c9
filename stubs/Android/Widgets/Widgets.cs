// Stand-in for the Android platform (Android.Widget layouts, ImageView, ProgressBar, pickers, Toast): state holders in the view tree.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget;

public enum Orientation { Horizontal = 0, Vertical = 1 }

public class FrameLayout : ViewGroup
{
    public FrameLayout(Context context) : base(context) { }
    public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
}

public class LinearLayout : ViewGroup
{
    public LinearLayout(Context context) : base(context) { }
    public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    public Orientation Orientation { get; set; }
    public new class LayoutParams : MarginLayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
        public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
        public float Weight { get; set; }
        public GravityFlags Gravity { get; set; }
    }
}

public class RelativeLayout : ViewGroup
{
    public RelativeLayout(Context context) : base(context) { }
    public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class AbsoluteLayout : ViewGroup
{
    public AbsoluteLayout(Context context) : base(context) { }
    public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
}


public class ScrollView : FrameLayout
{
    public ScrollView(Context context) : base(context) { }
    public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class HorizontalScrollView : FrameLayout
{
    public HorizontalScrollView(Context context) : base(context) { }
    public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class RadioGroup : LinearLayout
{
    IOnCheckedChangeListener listener;
    public RadioGroup(Context context) : base(context) { }
    public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public override void AddView(View child, int index) { child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); base.AddView(child, index); }
    public int CheckedRadioButtonId { get; private set; } = -1;
    /// <summary>
    /// Passing -1 does nothing in this stub, since no child has that id, while Android's RadioGroup
    /// clears the selection.
    /// </summary>
    public void Check(int id) { if (FindViewById(id) is RadioButton rb) rb.Checked = true; }
    public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
    internal void ChildChecked(CompoundButton b)
    {
        if (!b.Checked) return;
        foreach (var c in children) if (c != b && c is RadioButton rb) rb.Checked = false;
        CheckedRadioButtonId = b.Id;
        listener?.OnCheckedChanged(this, b.Id);
    }
    public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(RadioGroup group, int checkedId); }
    public new class LayoutParams : LinearLayout.LayoutParams
    {
        public LayoutParams(int width, int height) : base(width, height) { }
        public LayoutParams(int width, int height, float initWeight) : base(width, height, initWeight) { }
    }
}

public class ImageView : View
{
    public ImageView(Context context) : base(context) { }
    public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    public Drawable Drawable { get; private set; }
    public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Drawable.FromResource(resId);
    public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
    public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new Drawable { source = $"bitmap {bm.Width}x{bm.Height}" };
    /// <summary>
    /// Colour filters are ignored in this stub, while Android tints the drawn image.
    /// </summary>
    public void SetColorFilter(Color color) { }
    public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
}

public class ImageButton : ImageView
{
    public ImageButton(Context context) : base(context) { }
    public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class ProgressBar : View
{
    public ProgressBar(Context context) : base(context) { }
    public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    /// <summary>
    /// Any value is kept in this stub, while Android holds the progress within the bar's range.
    /// </summary>
    public int Progress { get; set; }
    public bool Indeterminate { get; set; }
}

public class DatePicker : FrameLayout
{
    DateTime date = DateTime.Today;
    public DatePicker(Context context) : base(context) { }
    public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public int Year => date.Year;
    public int Month => date.Month - 1;
    public int DayOfMonth => date.Day;
    long max, min;
    /// <summary>As Android's: setting a bound moves a date beyond it onto it.</summary>
    public long MaxDate { get => max; set { max = value; var m = DateTime.UnixEpoch.AddMilliseconds(value).Date; if (date > m) date = m; } }
    public long MinDate { get => min; set { min = value; var m = DateTime.UnixEpoch.AddMilliseconds(value).Date; if (date < m) date = m; } }
    /// <summary>Lenient as Android's Calendar: month 12 is January of the next year.</summary>
    public void UpdateDate(int year, int month, int dayOfMonth) => date = new DateTime(year, 1, 1).AddMonths(month).AddDays(dayOfMonth - 1);
}

public class TimePicker : FrameLayout
{
    IOnTimeChangedListener listener;
    public TimePicker(Context context) : base(context) { }
    public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
    int hour, minute;
    public int Hour { get => hour; set { hour = value; listener?.OnTimeChanged(this, hour, minute); } }
    public int Minute { get => minute; set { minute = value; listener?.OnTimeChanged(this, hour, minute); } }
    public void SetOnTimeChangedListener(IOnTimeChangedListener onTimeChangedListener) => listener = onTimeChangedListener;
    public interface IOnTimeChangedListener : IJavaObject { void OnTimeChanged(TimePicker view, int hourOfDay, int minute); }
}

public enum ToastLength { Short = 0, Long = 1 }

/// <summary>Show() records the text in StandIn.Platform.Toasts.</summary>
public class Toast : Java.Lang.Object
{
    string text;
    public static Toast MakeText(Context context, string text, ToastLength duration) => new() { text = text };
    public static Toast MakeText(Context context, int resId, ToastLength duration) => new() { text = context.GetString(resId) };
    public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new() { text = text?.ToString() };
    public void SetText(string s) => text = s;
    public void Show() { lock (Platform.Toasts) Platform.Toasts.Add(text); }
    /// <summary>
    /// Cancel does not take the text back out of Platform.Toasts.
    /// </summary>
    public void Cancel() { }
}
