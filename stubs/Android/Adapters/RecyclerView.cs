// Stand-in for the Android platform (AndroidX.RecyclerView): every position gets a holder from OnCreateViewHolder and is bound with OnBindViewHolder.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget;

public class RecyclerView : ViewGroup
{
    Adapter adapter;
    internal readonly List<ViewHolder> holders = new();
    public RecyclerView(Context context) : base(context) { }
    public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
    public const int Horizontal = 0, Vertical = 1;
    public bool HasFixedSize { get; set; }
    public void SetLayoutManager(LayoutManager layout) { }
    public void SetAdapter(Adapter adapter)
    {
        this.adapter?.views.Remove(this);
        this.adapter = adapter;
        adapter?.views.Add(this);
        Refresh();
    }
    public void AddItemDecoration(ItemDecoration decor) { }
    /// <summary>The bound holders, one per position.</summary>
    internal IReadOnlyList<ViewHolder> Holders => holders;
    bool pending;
    /// <summary>As Android's layout pass: rows are built after the UI work that asked for them, so what is set right after SetAdapter reaches them.</summary>
    internal void Refresh()
    {
        if (pending) return;
        pending = true;
        StandIn.Platform.Post(() =>
        {
            pending = false;
            holders.Clear();
            // Every position gets a fresh holder, created and bound on each refresh, whether or
            // not a layout manager is set; Android creates holders only for rows in view, reuses
            // them when scrolling, and shows nothing without a layout manager.
            if (adapter != null) for (int i = 0; i < adapter.ItemCount; i++) holders.Add(adapter.Row(this, i));
        });
    }

    public abstract class Adapter : Java.Lang.Object
    {
        internal readonly List<RecyclerView> views = new();
        public abstract int ItemCount { get; }
        public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
        public abstract void OnBindViewHolder(ViewHolder holder, int position);
        public virtual int GetItemViewType(int position) => 0;
        public virtual long GetItemId(int position) => -1;
        public void NotifyDataSetChanged() => Changed();
        /// <summary>
        /// Each item notification rebuilds every row, as NotifyDataSetChanged does; Android rebinds
        /// or animates only the positions named.
        /// </summary>
        public void NotifyItemChanged(int position) => Changed();
        public void NotifyItemInserted(int position) => Changed();
        public void NotifyItemRemoved(int position) => Changed();
        void Changed() { foreach (var v in views.ToArray()) v.Refresh(); }
        internal ViewHolder Row(ViewGroup parent, int position)
        {
            int type = GetItemViewType(position);
            var h = OnCreateViewHolder(parent, type);
            h.position = position;
            OnBindViewHolder(h, position);
            return h;
        }
    }

    public abstract class ViewHolder : Java.Lang.Object
    {
        internal int position = -1;
        protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView)); }
        public View ItemView { get; }
        public int AdapterPosition => position;
        public int BindingAdapterPosition => position;
        public int LayoutPosition => position;
    }

    public abstract class LayoutManager : Java.Lang.Object { }
    public abstract class ItemDecoration : Java.Lang.Object { }
}

public class LinearLayoutManager : RecyclerView.LayoutManager
{
    public const int Horizontal = 0, Vertical = 1;
    public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
    public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
    public int Orientation { get; set; }
}


public class DividerItemDecoration : RecyclerView.ItemDecoration
{
    public const int Horizontal = 0, Vertical = 1;
    public DividerItemDecoration(Context context, int orientation) { }
}
