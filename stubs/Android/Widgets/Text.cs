// Stand-in for the Android platform (TextView, EditText, Button, CompoundButton family): keep text and checked state; text watchers and check listeners run.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget;

public class TextView : View
{
    string text = "";
    ICharSequence formatted;
    readonly List<ITextWatcher> watchers = new();
    IOnEditorActionListener editorListener;

    public TextView(Context context) : base(context) { }
    public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public string Text { get => text; set => SetTextWatched(value, null); }
    public ICharSequence TextFormatted { get => formatted ?? new Java.Lang.String(text); set => SetTextWatched(value?.ToString(), value); }
    public string Hint { get; set; }
    public int TextLength => text.Length;
    public float TextSize { get; set; } = 14;
    public GravityFlags Gravity { get; set; }
    public InputTypes InputType { get; set; }
    internal ImeAction ImeOptions { get; set; }
    public TextUtils.TruncateAt Ellipsize { get; set; }
    public string Error { get; set; }
    /// <summary>
    /// Counts the lines split by line breaks in the text, so a long line that wraps is still one
    /// line; Android counts the laid-out lines after wrapping.
    /// </summary>
    public int LineCount => text.Split('\n').Length;
    /// <summary>
    /// This is a fixed multiple of TextSize in this stub, while Android takes the line height from
    /// the font's metrics.
    /// </summary>
    public int LineHeight => (int)(TextSize * 1.2f);
    public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
    public PaintFlags PaintFlags { get; set; }

    internal void SetTextQuiet(string value) { text = value ?? ""; formatted = null; }
    void SetTextWatched(string value, ICharSequence f)
    {
        var old = text; value ??= "";
        var now = new Java.Lang.String(value);
        foreach (var w in watchers.ToArray()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, value.Length);
        text = value; formatted = f;
        foreach (var w in watchers.ToArray()) w.OnTextChanged(now, 0, old.Length, value.Length);
        var ed = new Editable(value);
        foreach (var w in watchers.ToArray()) w.AfterTextChanged(ed);
        AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(ed));
    }
    public void SetText(int resid) => Text = Context.GetString(resid);
    public void Append(string value) => Text = text + value;
    /// <summary>
    /// Colours and line counts are dropped in this stub, while Android applies them to the text it
    /// draws.
    /// </summary>
    public void SetTextColor(Color color) { }
    public void SetTextColor(ColorStateList colors) { }
    public void SetHintTextColor(Color color) { }
    public void SetHintTextColor(ColorStateList colors) { }
    public void SetLines(int lines) { }
    public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
    public void SetOnEditorActionListener(IOnEditorActionListener l) => editorListener = l;
    /// <summary>What the IME's action key does (the host's "enter").</summary>
    public void OnEditorAction(ImeAction actionCode)
    {
        if (editorListener?.OnEditorAction(this, actionCode, null) == true) return;
        EditorAction?.Invoke(this, new EditorActionEventArgs(false, this, actionCode, null));
    }

    public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
    public event EventHandler<EditorActionEventArgs> EditorAction;

    public interface IOnEditorActionListener : IJavaObject { bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e); }
    public class EditorActionEventArgs : EventArgs
    {
        public EditorActionEventArgs(bool handled, TextView v, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
        public bool Handled { get; set; }
        public ImeAction ActionId { get; }
        public KeyEvent Event { get; }
    }
}

public class EditText : TextView
{
    public EditText(Context context) : base(context) { }
    public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    /// <summary>
    /// The cursor is not moved in this stub, and an index past the text is not rejected, unlike
    /// Android, which throws.
    /// </summary>
    public void SetSelection(int index) { }
}

public class Button : TextView
{
    public Button(Context context) : base(context) { }
    public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
}


public abstract class CompoundButton : Button
{
    bool isChecked;
    IOnCheckedChangeListener listener;
    protected CompoundButton(Context context) : base(context) { }
    protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public virtual bool Checked
    {
        get => isChecked;
        set
        {
            if (isChecked == value) return;
            isChecked = value;
            listener?.OnCheckedChanged(this, value);
            (Parent as RadioGroup)?.ChildChecked(this);
        }
    }
    internal virtual void Toggle() => Checked = !Checked;
    public override bool PerformClick() { Toggle(); return base.PerformClick(); }
    public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) => listener = l;
    public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
}

public class CheckBox : CompoundButton
{
    public CheckBox(Context context) : base(context) { }
    public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

public class RadioButton : CompoundButton
{
    public RadioButton(Context context) : base(context) { }
    public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    internal override void Toggle() { if (!Checked) Checked = true; }
}



public class CheckedTextView : TextView
{
    public CheckedTextView(Context context) : base(context) { }
    public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    internal bool Checked { get; set; }
}
