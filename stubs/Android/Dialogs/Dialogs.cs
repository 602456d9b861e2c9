// Stand-in for the Android platform (Android.App.Dialog, AlertDialog and builders, ProgressDialog, date/time picker dialogs): Show() registers them with StandIn.Platform.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Content
{
    public interface IDialogInterface : IJavaObject { void Cancel(); void Dismiss(); }
    public interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }
    public interface IDialogInterfaceOnMultiChoiceClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which, bool isChecked); }
    public interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }
    public interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
    /// <summary>
    /// This stub has no Neutral value; Android's DialogButtonType also has Neutral = -3, which
    /// SetNeutralButton here uses only as a raw key.
    /// </summary>
    public enum DialogButtonType { Positive = -1, Negative = -2 }
    public class DialogClickEventArgs : EventArgs { public DialogClickEventArgs(int which) { Which = which; } public int Which { get; } }
    public class DialogMultiChoiceClickEventArgs : EventArgs { public DialogMultiChoiceClickEventArgs(int which, bool isChecked) { Which = which; IsChecked = isChecked; } public int Which { get; } public bool IsChecked { get; } }
}

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly Context context;
        internal AndroidX.Fragment.App.DialogFragment owner;
        internal readonly DialogInfo info;
        internal AlertParams p = new();
        internal View view;
        bool created, showing;
        ListView list;

        public Dialog(Context context) : this(context, 0) { }
        /// <summary>
        /// The theme id is ignored here, as is the builder's theme handed through Make; Android
        /// applies it to the dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) { this.context = context; info = new DialogInfo(this); }
        public Context Context => context;
        public Window Window { get; } = new();
        public virtual void SetTitle(string title) => p.title = title;
        public virtual void SetTitle(int titleId) => p.title = context.GetString(titleId);
        public void SetCancelable(bool flag) => p.cancelable = flag;
        /// <summary>
        /// Empty in this stub, so a touch outside never cancels; Android cancels the dialog on an
        /// outside touch when this is set true.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetContentView(int layoutResID) => view = LayoutInflater.From(context).Inflate(layoutResID, null);
        public void SetContentView(View view) => this.view = view;
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public View FindViewById(int id) => view?.FindViewById(id);
        public void Create() { if (!created) { created = true; OnCreate(null); } }
        public virtual void Show() { if (showing) return; Create(); showing = true; OnStart(); Platform.Opened(info); OnAttachedToWindow(); }
        internal void Hide() { showing = false; Platform.Closed(info); }
        public void Dismiss() { if (!showing) return; Hide(); OnStop(); owner?.OnDismiss(this); }
        public void Cancel() { owner?.OnCancel(this); Dismiss(); }
        public virtual void OnBackPressed() { if (p.cancelable) Cancel(); }
        public virtual void OnAttachedToWindow() { }
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        internal ListView List => list ??= p.MakeList(context);
        internal void Press(int which)
        {
            if (!p.buttons.TryGetValue(which, out var b)) return;
            b.handler?.Invoke(this, new DialogClickEventArgs(which));
            b.listener?.OnClick(this, which);
            Dismiss();
        }
        /// <summary>A plain or adapter item runs the handler and closes; a multi-choice item toggles.</summary>
        internal void Pick(int i)
        {
            if (p.checkedItems != null)
            {
                // An app that set the list's own click listener replaced the dialog's: the tap toggles the row and goes to it.
                if (List.OnItemClickListener != null)
                {
                    List.PerformItemClick(null, i, i);
                    for (int k = 0; k < p.checkedItems.Length; k++) p.checkedItems[k] = List.IsItemChecked(k);
                    return;
                }
                bool now = !List.IsItemChecked(i);
                List.SetItemChecked(i, now); p.checkedItems[i] = now;
                p.multiHandler?.Invoke(this, new DialogMultiChoiceClickEventArgs(i, now));
                p.multiListener?.OnClick(this, i, now);
                return;
            }
            p.itemHandler?.Invoke(this, new DialogClickEventArgs(i));
            Dismiss();
        }
    }

    /// <summary>What a builder or the dialog's setters collected.</summary>
    internal sealed class AlertParams
    {
        internal string title, message;
        internal bool cancelable = true;
        internal string[] items;
        internal bool[] checkedItems;
        internal IListAdapter adapter;
        internal EventHandler<DialogClickEventArgs> itemHandler;
        internal EventHandler<DialogMultiChoiceClickEventArgs> multiHandler;
        internal IDialogInterfaceOnMultiChoiceClickListener multiListener;
        internal readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener)> buttons = new();
        internal ListView MakeList(Context c)
        {
            if (items == null && adapter == null) return null;
            var lv = new ListView(c) { ChoiceMode = checkedItems != null ? ChoiceMode.Multiple : ChoiceMode.None };
            lv.Adapter = adapter ?? new ArrayAdapter(c, checkedItems == null ? Android.Resource.Layout.SimpleListItem1 : Android.Resource.Layout.SelectDialogSingleChoice, items);
            if (checkedItems != null) for (int i = 0; i < checkedItems.Length; i++) lv.SetItemChecked(i, checkedItems[i]);
            return lv;
        }
    }

    public class AlertDialog : Dialog
    {
        protected internal AlertDialog(Context context) : base(context) { }
        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        public ListView ListView => List;
        public void SetMessage(string message) => p.message = message;
        public class Builder : AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, 0) { }
            public Builder(Context context, int themeResId) : base(context, themeResId) { }
            internal override AlertDialog Make() => new(context, theme);
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
        /// <summary>
        /// Indeterminate is only stored; there is no progress view in this stub, while Android's
        /// ProgressDialog shows a spinner or a bar.
        /// </summary>
        public bool Indeterminate { get; set; }
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var d = new ProgressDialog(context) { Indeterminate = indeterminate };
            d.SetTitle(title); d.SetMessage(message); d.Show();
            return d;
        }
    }

    /// <summary>The positive button reports the picker's date to the listener; the host may set the date through DatePicker.UpdateDate first.</summary>
    public class DatePickerDialog : AlertDialog, IDialogInterfaceOnClickListener
    {
        readonly IOnDateSetListener listener;
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            view = DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, month, dayOfMonth);
            p.buttons[-1] = ("OK", null, this); p.buttons[-2] = ("Cancel", null, null);
        }
        public DatePicker DatePicker { get; }
        public void OnClick(IDialogInterface dialog, int which) { if (which == -1) listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth); }
        public interface IOnDateSetListener : IJavaObject { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
    }

    public class TimePickerDialog : AlertDialog, IDialogInterfaceOnClickListener, TimePicker.IOnTimeChangedListener
    {
        readonly IOnTimeSetListener listener;
        readonly TimePicker picker;
        /// <summary>
        /// is24HourView is ignored here; Android's dialog shows the picker in 24-hour or AM/PM mode
        /// by it.
        /// </summary>
        public TimePickerDialog(Context context, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            this.listener = listener;
            view = picker = new TimePicker(context) { Hour = hourOfDay, Minute = minute };
            p.buttons[-1] = ("OK", null, this); p.buttons[-2] = ("Cancel", null, null);
        }
        public virtual void UpdateTime(int hourOfDay, int minuteOfHour) { picker.Hour = hourOfDay; picker.Minute = minuteOfHour; }
        public virtual void OnTimeChanged(TimePicker view, int hourOfDay, int minute) { }
        public void OnClick(IDialogInterface dialog, int which) { if (which == -1) listener?.OnTimeSet(picker, picker.Hour, picker.Minute); }
        public interface IOnTimeSetListener : IJavaObject { void OnTimeSet(TimePicker view, int hourOfDay, int minute); }
    }
}

namespace AndroidX.Activity
{
    public class ComponentDialog : Android.App.Dialog { public ComponentDialog(Context context) : base(context) { } public ComponentDialog(Context context, int themeResId) : base(context, themeResId) { } }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatDialog : AndroidX.Activity.ComponentDialog { public AppCompatDialog(Context context) : base(context) { } public AppCompatDialog(Context context, int theme) : base(context, theme) { } }

    public class AlertDialog : AppCompatDialog
    {
        protected internal AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        public ListView ListView => List;
        public void SetMessage(string message) => p.message = message;
        public void SetView(Android.Views.View view) => this.view = view;
        /// <summary>
        /// Empty in this stub: no icon is kept, while Android shows the resource's icon beside the
        /// title.
        /// </summary>
        public void SetIcon(int resId) { }
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => p.buttons[whichButton] = (text, handler, null);
        public class Builder : AlertBuilder<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context, 0) { }
            public Builder(Context context, int themeResId) : base(context, themeResId) { }
            internal override AlertDialog Make() => new(context, theme);
        }
    }
}

namespace StandIn
{
    /// <summary>The body shared by Android.App.AlertDialog.Builder and AndroidX.AppCompat.App.AlertDialog.Builder.</summary>
    public abstract class AlertBuilder<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertBuilder<TBuilder, TDialog> where TDialog : Android.App.Dialog
    {
        internal readonly Context context;
        internal readonly int theme;
        readonly Android.App.AlertParams p = new();
        View view;
        internal AlertBuilder(Context context, int theme) { this.context = context; this.theme = theme; }
        internal abstract TDialog Make();
        TBuilder Set(Action a) { a(); return (TBuilder)this; }
        public TBuilder SetTitle(string title) => Set(() => p.title = title);
        public TBuilder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
        public TBuilder SetMessage(string message) => Set(() => p.message = message);
        public TBuilder SetMessage(int messageId) => SetMessage(context.GetString(messageId));
        public TBuilder SetView(View view) => Set(() => this.view = view);
        public TBuilder SetCancelable(bool cancelable) => Set(() => p.cancelable = cancelable);
        TBuilder Button(int which, string text, EventHandler<DialogClickEventArgs> h, IDialogInterfaceOnClickListener l) => Set(() => p.buttons[which] = (text, h, l));
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler, null);
        public TBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-1, context.GetString(textId), handler, null);
        public TBuilder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(-1, text, null, listener);
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler, null);
        public TBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(-2, context.GetString(textId), handler, null);
        public TBuilder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Button(-2, text, null, listener);
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler, null);
        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => Set(() => { p.items = items; p.itemHandler = handler; });
        public TBuilder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) => Set(() => { p.adapter = adapter; p.itemHandler = handler; });
        public TBuilder SetMultiChoiceItems(string[] items, bool[] checkedItems, EventHandler<DialogMultiChoiceClickEventArgs> handler) => Set(() => { p.items = items; p.checkedItems = checkedItems ?? new bool[items.Length]; p.multiHandler = handler; });
        public TBuilder SetMultiChoiceItems(string[] items, bool[] checkedItems, IDialogInterfaceOnMultiChoiceClickListener listener) => Set(() => { p.items = items; p.checkedItems = checkedItems ?? new bool[items.Length]; p.multiListener = listener; });
        public TDialog Create() { var d = Make(); d.p = p; d.view = view; return d; }
        public TDialog Show() { var d = Create(); d.Show(); return d; }
    }
}
