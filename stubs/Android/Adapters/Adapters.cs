// Stand-in for the Android platform (Android.Widget adapters): BaseAdapter, ArrayAdapter, BaseExpandableListAdapter with change notification to their views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget;

public interface IAdapter : IJavaObject
{
    int Count { get; }
    Java.Lang.Object GetItem(int position);
    long GetItemId(int position);
    View GetView(int position, View convertView, ViewGroup parent);
}
public interface IListAdapter : IAdapter { bool IsEnabled(int position); }
public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }

public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
{
    internal event Action changed;
    public abstract int Count { get; }
    public abstract Java.Lang.Object GetItem(int position);
    public abstract long GetItemId(int position);
    public abstract View GetView(int position, View convertView, ViewGroup parent);
    public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
    public virtual int ViewTypeCount => 1;
    public virtual int GetItemViewType(int position) => 0;
    public virtual bool HasStableIds => false;
    public virtual bool AreAllItemsEnabled() => true;
    public virtual bool IsEnabled(int position) => true;
    public virtual void NotifyDataSetChanged() => changed?.Invoke();
}

public abstract class BaseAdapter<T> : BaseAdapter
{
    public abstract T this[int position] { get; }
    public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Box(this[position]);
}

/// <summary>Item views come from the given layout: its TextView (android.R.id.text1 or the root) shows item.ToString().</summary>
public class ArrayAdapter : BaseAdapter
{
    internal readonly List<object> items = new();
    readonly Context context;
    readonly int resource, textViewId;
    int dropDownResource;
    public ArrayAdapter(Context context, int resource) : this(context, resource, 0, (IList)null) { }
    public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects) { }
    public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
    {
        this.context = context; this.resource = dropDownResource = resource; this.textViewId = textViewResourceId;
        // Copies the items. Android's ArrayAdapter keeps the passed list itself, so later changes
        // to that list show after NotifyDataSetChanged, which they don't here.
        if (objects != null) foreach (var o in objects) items.Add(o);
    }
    public Context Context => context;
    public override int Count => items.Count;
    public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Box(items[position]);
    public override long GetItemId(int position) => position;
    public void SetDropDownViewResource(int resource) => dropDownResource = resource;
    public void Add(Java.Lang.Object @object) { items.Add(Java.Lang.Object.Unbox(@object)); NotifyDataSetChanged(); }
    public void Clear() { items.Clear(); NotifyDataSetChanged(); }
    public override View GetView(int position, View convertView, ViewGroup parent) => Bind(resource, position, convertView, parent);
    public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(dropDownResource, position, convertView, parent);
    View Bind(int layout, int position, View convertView, ViewGroup parent)
    {
        var view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
        // Android requires the root view to be a TextView when no text view id is given, and
        // throws when the TextView is missing. This stub also looks for text1 under the root, and
        // leaves the view unbound when none is found.
        var text = textViewId != 0 ? view.FindViewById<TextView>(textViewId) : view as TextView ?? view.FindViewById(Android.Resource.Id.Text1) as TextView;
        if (text != null) text.Text = Java.Lang.Object.Box(items[position])?.ToString();
        return view;
    }
}

public class ArrayAdapter<T> : ArrayAdapter
{
    public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId) { }
    /// <summary>
    /// ToList copies the list here, whereas Android's ArrayAdapter keeps a reference to the
    /// caller's list.
    /// </summary>
    public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (IList)objects.ToList()) { }
    public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, (IList)objects) { }
    public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, (IList)objects.ToList()) { }
    public new T GetItem(int position) => (T)items[position];
    public void Add(T @object) { items.Add(@object); NotifyDataSetChanged(); }
}

public interface IExpandableListAdapter : IJavaObject
{
    int GroupCount { get; }
    int GetChildrenCount(int groupPosition);
    Java.Lang.Object GetGroup(int groupPosition);
    Java.Lang.Object GetChild(int groupPosition, int childPosition);
    long GetGroupId(int groupPosition);
    long GetChildId(int groupPosition, int childPosition);
    View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
    View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    bool IsChildSelectable(int groupPosition, int childPosition);
    void OnGroupCollapsed(int groupPosition);
    void OnGroupExpanded(int groupPosition);
}

public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
{
    internal event Action changed;
    public abstract int GroupCount { get; }
    public abstract int GetChildrenCount(int groupPosition);
    public abstract Java.Lang.Object GetGroup(int groupPosition);
    public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
    public abstract long GetGroupId(int groupPosition);
    public abstract long GetChildId(int groupPosition, int childPosition);
    public abstract bool HasStableIds { get; }
    public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
    public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
    public abstract bool IsChildSelectable(int groupPosition, int childPosition);
    public virtual void OnGroupCollapsed(int groupPosition) { }
    public virtual void OnGroupExpanded(int groupPosition) { }
    public virtual void NotifyDataSetChanged() => changed?.Invoke();
}
