// Stand-in for the Android platform (AdapterView, ListView, ExpandableListView, Spinner): ask the adapter for every row view; raise item events when told.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget;

public abstract class AdapterView : ViewGroup
{
    internal readonly List<View> rows = new();
    protected AdapterView(Context context) : base(context) { }
    protected AdapterView(Context context, IAttributeSet attrs) : this(context) { }

    internal abstract IAdapter RawAdapter { get; }
    /// <summary>The row views last built from the adapter (for a Spinner: the drop-down rows).</summary>
    internal IReadOnlyList<View> Rows => rows;
    public int Count => RawAdapter?.Count ?? 0;
    /// <summary>Positions the adapter can give a view for: an ArrayAdapter whose Count hides its last item (a hint shown by SetSelection(Count)) still has it.</summary>
    internal int Filas => RawAdapter is ArrayAdapter a ? a.items.Count : Count;
    /// <summary>
    /// Android gives the last position actually on screen. This stub counts every row as visible.
    /// </summary>
    public int LastVisiblePosition => Count - 1;
    View emptyView;
    public View EmptyView { get => emptyView; set { emptyView = value; ShowEmpty(); } }
    public IOnItemClickListener OnItemClickListener { get; set; }
    public IOnItemSelectedListener OnItemSelectedListener { get; set; }
    public virtual int SelectedItemPosition { get; protected set; } = -1;
    public long SelectedItemId => SelectedItemPosition >= 0 && SelectedItemPosition < Filas ? RawAdapter.GetItemId(SelectedItemPosition) : long.MinValue;
    public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Filas ? RawAdapter.GetItem(SelectedItemPosition) : null;

    public event EventHandler<ItemClickEventArgs> ItemClick;
    public event EventHandler<ItemSelectedEventArgs> ItemSelected;

    public virtual bool PerformItemClick(View view, int position, long id)
    {
        bool handled = OnItemClickListener != null || ItemClick != null;
        OnItemClickListener?.OnItemClick(this, view, position, id);
        ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
        return handled;
    }
    internal void FireSelected(int position)
    {
        if (position < 0 || position >= Filas) { OnItemSelectedListener?.OnNothingSelected(this); return; }
        var v = position < rows.Count ? rows[position] : null;
        long id = RawAdapter.GetItemId(position);
        OnItemSelectedListener?.OnItemSelected(this, v, position, id);
        ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, v, position, id));
    }

    internal void Watch(object old, object now)
    {
        if (old is BaseAdapter a) a.changed -= Redraw; else if (old is BaseExpandableListAdapter e) e.changed -= Redraw;
        if (now is BaseAdapter b) b.changed += Redraw; else if (now is BaseExpandableListAdapter f) f.changed += Redraw;
        Redraw();
    }
    void Redraw() { Refresh(); ShowEmpty(); }
    /// <summary>As Android's updateEmptyStatus: with no rows the empty view shows and the list hides.</summary>
    void ShowEmpty()
    {
        if (emptyView == null) return;
        emptyView.Visibility = rows.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        Visibility = rows.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
    }
    internal virtual void Refresh()
    {
        rows.Clear();
        var a = RawAdapter;
        // Builds a view for every position, always with a null convertView. Android builds only
        // the rows on screen and recycles views.
        if (a != null) for (int i = 0; i < a.Count; i++) rows.Add(a.GetView(i, null, this));
    }

    public interface IOnItemClickListener : IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
    public interface IOnItemSelectedListener : IJavaObject { void OnItemSelected(AdapterView parent, View view, int position, long id); void OnNothingSelected(AdapterView parent); }
    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
        public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
    }
    public class ItemSelectedEventArgs : EventArgs
    {
        public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
        public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
    }
}

internal enum ChoiceMode { None = 0, Multiple = 2 }
public enum ScrollState { Idle = 0 }

public abstract class AbsListView : AdapterView
{
    readonly HashSet<int> checkedItems = new();
    IOnScrollListener scrollListener;
    protected AbsListView(Context context) : base(context) { }
    protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    internal ChoiceMode ChoiceMode { get; set; }
    public bool IsItemChecked(int position) => checkedItems.Contains(position);
    internal void SetItemChecked(int position, bool value)
    {
        if (value) checkedItems.Add(position); else checkedItems.Remove(position);
        if (position < rows.Count && rows[position] is CheckedTextView c) c.Checked = value;
    }
    public override bool PerformItemClick(View view, int position, long id)
    {
        // The stub's ChoiceMode has no single-choice value, unlike Android's CHOICE_MODE_SINGLE,
        // so only multiple choice toggles checks here.
        if (ChoiceMode != ChoiceMode.None) SetItemChecked(position, !IsItemChecked(position));
        return base.PerformItemClick(view, position, id);
    }
    /// <summary>
    /// The listener is stored but never called. Android calls OnScroll and OnScrollStateChanged
    /// during layout and scrolling.
    /// </summary>
    public void SetOnScrollListener(IOnScrollListener l) => scrollListener = l;
    public interface IOnScrollListener : IJavaObject
    {
        void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
        void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState);
    }
}

public class ListView : AbsListView
{
    IListAdapter adapter;
    public ListView(Context context) : base(context) { }
    public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    internal override IAdapter RawAdapter => adapter;
    public virtual IListAdapter Adapter { get => adapter; set { var old = adapter; adapter = value; Watch(old, value); } }
    /// <summary>
    /// Empty in this stub. Android's ListView.SetSelection selects the position and scrolls it into
    /// view.
    /// </summary>
    public void SetSelection(int position) { }
    /// <summary>
    /// Empty in this stub. Android scrolls the row to the given offset from the top.
    /// </summary>
    public void SetSelectionFromTop(int position, int y) { }
}


/// <summary>Rows are the group views plus the child views of expanded groups; a row pick raises GroupClick or ChildClick.</summary>
public class ExpandableListView : ListView
{
    IExpandableListAdapter expandable;
    readonly HashSet<int> expanded = new();
    readonly List<(int group, int child)> map = new();
    public ExpandableListView(Context context) : base(context) { }
    public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public void SetAdapter(IExpandableListAdapter adapter) { var old = expandable; expandable = adapter; rows.Clear(); map.Clear(); Watch(old, adapter); }
    public IExpandableListAdapter ExpandableListAdapter => expandable;
    public bool ExpandGroup(int groupPosition) => ExpandGroup(groupPosition, false);
    public bool ExpandGroup(int groupPosition, bool animate) { if (!expanded.Add(groupPosition)) return false; expandable?.OnGroupExpanded(groupPosition); Refresh(); return true; }
    /// <summary>
    /// Private here. Android's ExpandableListView.CollapseGroup is public, so code calling it
    /// directly does not compile against this stub.
    /// </summary>
    bool CollapseGroup(int groupPosition) { if (!expanded.Remove(groupPosition)) return false; expandable?.OnGroupCollapsed(groupPosition); Refresh(); return true; }
    /// <summary>As Android's recycler: a row built before for the same place is handed back as convertView.</summary>
    internal override void Refresh()
    {
        var old = new Dictionary<(int, int), View>();
        for (int i = 0; i < map.Count; i++) old[map[i]] = rows[i];
        rows.Clear(); map.Clear();
        if (expandable == null) return;
        for (int g = 0; g < expandable.GroupCount; g++)
        {
            bool open = expanded.Contains(g);
            rows.Add(expandable.GetGroupView(g, open, old.GetValueOrDefault((g, -1)), this)); map.Add((g, -1));
            if (!open) continue;
            int n = expandable.GetChildrenCount(g);
            for (int c = 0; c < n; c++) { rows.Add(expandable.GetChildView(g, c, c == n - 1, old.GetValueOrDefault((g, c)), this)); map.Add((g, c)); }
        }
    }
    public override bool PerformItemClick(View view, int position, long id)
    {
        if (expandable == null || position < 0 || position >= map.Count) return false;
        var (g, c) = map[position];
        if (c < 0)
        {
            var e = new GroupClickEventArgs(false, this, view, g, expandable.GetGroupId(g));
            GroupClick?.Invoke(this, e);
            if (e.Handled) return true;
            if (expanded.Contains(g)) CollapseGroup(g); else ExpandGroup(g);
            return true;
        }
        long cid = expandable.GetChildId(g, c);
        var ce = new ChildClickEventArgs(false, this, view, g, c, cid);
        ChildClick?.Invoke(this, ce);
        return ce.Handled || ChildClick != null;
    }
    public event EventHandler<ChildClickEventArgs> ChildClick;
    public event EventHandler<GroupClickEventArgs> GroupClick;
    public interface IOnChildClickListener : IJavaObject { bool OnChildClick(ExpandableListView parent, View v, int groupPosition, int childPosition, long id); }
    public class ChildClickEventArgs : EventArgs
    {
        public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id) { Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
        public bool Handled { get; set; } public ExpandableListView Parent { get; } public View ClickedView { get; } public int GroupPosition { get; } public int ChildPosition { get; } public long Id { get; }
    }
    public class GroupClickEventArgs : EventArgs
    {
        public GroupClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id) { Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; Id = id; }
        public bool Handled { get; set; } public ExpandableListView Parent { get; } public View ClickedView { get; } public int GroupPosition { get; } public long Id { get; }
    }
}

public abstract class AbsSpinner : AdapterView
{
    protected AbsSpinner(Context context) : base(context) { }
    protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
}

/// <summary>Shows the selected row (SelectedView); setting an adapter selects row 0 and, like Android's first layout, raises ItemSelected on the UI queue.</summary>
public class Spinner : AbsSpinner
{
    ISpinnerAdapter adapter;
    public Spinner(Context context) : base(context) { }
    public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    internal override IAdapter RawAdapter => adapter;
    public ISpinnerAdapter Adapter
    {
        get => adapter;
        set { var old = adapter; adapter = value; SelectedItemPosition = -1; Watch(old, value); if (Count > 0) SetSelection(0); }
    }
    internal View SelectedView { get; private set; }
    public void SetSelection(int position) => SetSelection(position, false);
    public void SetSelection(int position, bool animate)
    {
        if (position == SelectedItemPosition || position < 0 || position >= Filas) return;
        SelectedItemPosition = position;
        SelectedView = adapter.GetView(position, null, this);
        Platform.Post(() => { if (SelectedItemPosition == position) FireSelected(position); });
    }
    internal override void Refresh()
    {
        rows.Clear();
        if (adapter != null) for (int i = 0; i < adapter.Count; i++) rows.Add(adapter.GetDropDownView(i, null, this));
        SelectedView = SelectedItemPosition >= 0 && SelectedItemPosition < Filas ? adapter.GetView(SelectedItemPosition, null, this) : null;
    }
}
