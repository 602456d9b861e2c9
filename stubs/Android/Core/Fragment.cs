// Stand-in for the Android platform (AndroidX.Fragment.App): fragments, their manager and transactions (run on the UI queue), dialog fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using StandIn;

namespace AndroidX.Fragment.App;

public class Fragment : Java.Lang.Object
{
    internal FragmentManager manager;
    FragmentManager child;
    internal int state, containerId;
    internal string tag;
    bool hasMenu;

    public FragmentActivity Activity => manager?.activity;
    public Context Context => manager?.activity;
    public Bundle Arguments { get; set; }
    public FragmentManager FragmentManager => manager;
    public FragmentManager ChildFragmentManager => child ??= new FragmentManager(Activity, this);
    public Fragment RequireParentFragment() => manager?.parent ?? throw new Java.Lang.IllegalStateException($"Fragment {this} is not a child Fragment.");
    internal FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");
    public Resources Resources => (Context ?? Android.App.Application.Context).Resources;
    public LayoutInflater LayoutInflater => LayoutInflater.From(RequireActivity());
    public View View { get; internal set; }
    public string Tag => tag;
    public int Id => containerId;
    public bool HasOptionsMenu { get => hasMenu; set { hasMenu = value; if (state == 4) Activity?.InvalidateOptionsMenu(); } }
    public string GetString(int resId) => Resources.GetString(resId);
    public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
    public void StartActivity(Intent intent) => Platform.StartActivity(RequireActivity(), intent, -1, null);
    public void StartActivityForResult(Intent intent, int requestCode) => Platform.StartActivity(RequireActivity(), intent, requestCode, this);

    public virtual void OnAttach(Context context) { }
    public virtual void OnCreate(Bundle savedInstanceState) { }
    public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
    public virtual void OnActivityCreated(Bundle savedInstanceState) { }
    public virtual void OnStart() { }
    public virtual void OnResume() { }
    public virtual void OnPause() { }
    public virtual void OnStop() { }
    public virtual void OnDestroy() { }
    public virtual void OnDetach() { }
    public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
    public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
    public virtual void OnPrepareOptionsMenu(IMenu menu) { }
    public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

    internal FragmentManager Children => child;
    /// <summary>The view created at step 1→2; DialogFragment puts it in its dialog instead of a container.</summary>
    internal virtual void CreateView(ViewGroup container)
    {
        // The saved state passed to OnCreateView, OnViewCreated and OnActivityCreated is always
        // null, as it is for OnCreate in Move, whereas Android passes the saved Bundle when it
        // restores a fragment.
        var v = OnCreateView(LayoutInflater, container, null);
        View = v;
        if (v != null) { container?.AddView(v); OnViewCreated(v, null); }
        OnActivityCreated(null);
    }
    internal virtual void DestroyView() { if (View?.parent is ViewGroup g) g.RemoveView(View); View = null; }
    public override string ToString() => GetType().Name + (tag != null ? " " + tag : "");
}

public class FragmentManager : Java.Lang.Object
{
    internal readonly FragmentActivity activity;
    internal readonly Fragment parent;
    internal readonly List<Fragment> added = new();

    internal FragmentManager(FragmentActivity activity, Fragment parent) { this.activity = activity; this.parent = parent; }
    public FragmentTransaction BeginTransaction() => new(this);
    public IList<Fragment> Fragments => added.ToList();

    internal int HostState => parent != null ? Math.Min(parent.state, activity?.FragmentState ?? 0) : activity?.FragmentState ?? 0;
    ViewGroup Container(int id) => id == 0 ? null : (parent?.View?.FindViewById(id) ?? activity?.FindViewById(id)) as ViewGroup;


    internal void Execute(List<(char op, Fragment f, int container, string tag)> ops)
    {
        foreach (var (op, f, container, tag) in ops)
        {
            if (op == 'r') foreach (var old in added.Where(x => x.containerId == container && x != f).ToList()) Remove(old, false);
            if (op != 'd') { if (!added.Contains(f)) Add(f, container, tag); }
            else if (added.Contains(f)) Remove(f, false);
        }
    }

    internal void Add(Fragment f, int container, string tag)
    {
        f.containerId = container; f.tag = tag ?? f.tag; f.manager = this;
        added.Add(f);
        Move(f, HostState);
        if (f.HasOptionsMenu) activity?.InvalidateOptionsMenu();
    }

    internal void Remove(Fragment f, bool keep)
    {
        added.Remove(f);
        Move(f, keep ? 1 : 0);
        if (f.HasOptionsMenu) activity?.InvalidateOptionsMenu();
    }

    internal void MoveAll(int target) { foreach (var f in added.ToList()) Move(f, target); }

    /// <summary>Steps a fragment through its lifecycle: 0 none, 1 created, 2 view + activity created, 3 started, 4 resumed.</summary>
    internal void Move(Fragment f, int target)
    {
        while (f.state < target)
        {
            switch (f.state)
            {
                case 0: f.manager = this; f.OnAttach(activity); f.OnCreate(null); break;
                case 1: f.CreateView(Container(f.containerId)); break;
                case 2: f.OnStart(); break;
                case 3: f.OnResume(); break;
            }
            f.state++;
            f.Children?.MoveAll(f.state);
        }
        while (f.state > target)
        {
            f.Children?.MoveAll(f.state - 1);
            switch (f.state)
            {
                case 4: f.OnPause(); break;
                case 3: f.OnStop(); break;
                case 2: f.DestroyView(); break;
                case 1: f.OnDestroy(); f.OnDetach(); break;
            }
            f.state--;
        }
        if (f.state == 0) f.manager = null;
    }

    internal void DispatchMenu(IMenu m, bool create, MenuInflater inflater)
    {
        foreach (var f in added.ToList().Where(f => f.state == 4 && f.HasOptionsMenu))
        {
            if (create) f.OnCreateOptionsMenu(m, inflater); else f.OnPrepareOptionsMenu(m);
            f.Children?.DispatchMenu(m, create, inflater);
        }
    }

    internal bool DispatchItem(IMenuItem item) => added.ToList().Any(f => f.state == 4 && f.HasOptionsMenu && (f.OnOptionsItemSelected(item) || (f.Children?.DispatchItem(item) ?? false)));
}

/// <summary>Commit runs the operations on the UI queue, as Android does after the current message.</summary>
public class FragmentTransaction : Java.Lang.Object
{
    readonly FragmentManager manager;
    readonly List<(char, Fragment, int, string)> ops = new();
    internal FragmentTransaction(FragmentManager m) { manager = m; }
    FragmentTransaction Op(char op, Fragment f, int container, string tag) { ops.Add((op, f, container, tag)); return this; }
    public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op('a', fragment, containerViewId, null);
    public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op('a', fragment, containerViewId, tag);
    public FragmentTransaction Add(Fragment fragment, string tag) => Op('a', fragment, 0, tag);
    public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op('r', fragment, containerViewId, null);
    public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op('r', fragment, containerViewId, tag);
    public FragmentTransaction Remove(Fragment fragment) => Op('d', fragment, 0, null);
    public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
    /// <summary>
    /// Returns 0, whereas Android returns a negative number for a transaction not added to the back
    /// stack; committing the same transaction twice is also allowed here, where Android throws.
    /// </summary>
    public int Commit() { Platform.Post(() => manager.Execute(ops)); return 0; }
    public int CommitAllowingStateLoss() => Commit();
    internal void CommitNow() => manager.Execute(ops);
}

/// <summary>Shown as a dialog: OnCreateDialog, the view from OnCreateView as its content, shown at OnStart.</summary>
public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
{
    bool dismissed;
    public Android.App.Dialog Dialog { get; private set; }
    public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(RequireActivity());
    public virtual void Show(FragmentManager manager, string tag) { dismissed = false; manager.BeginTransaction().Add(this, tag).Commit(); }
    public virtual int Show(FragmentTransaction transaction, string tag) { dismissed = false; return transaction.Add(this, tag).Commit(); }
    public virtual void Dismiss() => DismissInternal();
    public void DismissAllowingStateLoss() => DismissInternal();
    public virtual void OnCancel(IDialogInterface dialog) { }
    public virtual void OnDismiss(IDialogInterface dialog) => DismissInternal();
    public override void OnStart() => Dialog?.Show();
    public override void OnStop() => Dialog?.Hide();
    void DismissInternal()
    {
        if (dismissed) return;
        dismissed = true;
        Dialog?.Dismiss();
        // Removes the fragment at once, whereas Android's Dismiss commits the removal to run later
        // and only DismissNow removes it at once.
        if (manager != null) manager.BeginTransaction().Remove(this).CommitNow();
    }
    internal override void CreateView(ViewGroup container)
    {
        if (containerId != 0) { base.CreateView(container); return; }
        Dialog = OnCreateDialog(null);
        Dialog.owner = this;
        var v = OnCreateView(LayoutInflater, null, null);
        View = v;
        if (v != null) { Dialog.SetContentView(v); OnViewCreated(v, null); }
        OnActivityCreated(null);
    }
    internal override void DestroyView() { base.DestroyView(); if (Dialog != null) { Dialog.owner = null; Dialog.Dismiss(); Dialog = null; } }
}
