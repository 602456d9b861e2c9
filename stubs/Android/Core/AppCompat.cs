// Stand-in for the Android platform (AndroidX.AppCompat.App): AppCompatActivity with its action bar, the drawer toggle, AppCompatDialogFragment, night mode.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using StandIn;

namespace AndroidX.AppCompat.App;

public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
{
    public override Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireActivity());
}

public static class AppCompatDelegate
{
    public const int ModeNightFollowSystem = -1, ModeNightAuto = 0, ModeNightNo = 1, ModeNightYes = 2;
    static int nightMode = ModeNightFollowSystem;
    /// <summary>As AppCompat's: a change that turns night on or off recreates the AppCompat activities already started.</summary>
    public static int DefaultNightMode
    {
        get => nightMode;
        set
        {
            bool antes = Night; nightMode = value;
            if (Night != antes) foreach (var a in Platform.Activities.OfType<AppCompatActivity>().Where(a => a.state is Android.App.Activity.State.Started or Android.App.Activity.State.Resumed or Android.App.Activity.State.Paused or Android.App.Activity.State.Stopped)) a.Recreate();
        }
    }
    static bool Night => nightMode == ModeNightYes || (nightMode != ModeNightNo && Platform.Night);
    public static bool CompatVectorFromResourcesEnabled { get; set; }
}

public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
{
    ActionBar supportActionBar;
    public ActionBar SupportActionBar => supportActionBar ??= new ActionBar(this, null);
    public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => supportActionBar = new ActionBar(this, toolbar);
    internal override void OnTitleChanged(string value) { if (supportActionBar?.toolbar != null) supportActionBar.toolbar.Title = value; }
}

/// <summary>Toggles the drawer when the up/home item is picked; forwards drawer events to its virtual methods.</summary>
public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
{
    readonly AndroidX.DrawerLayout.Widget.DrawerLayout drawer;
    public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { drawer = drawerLayout; }
    public ActionBarDrawerToggle(Android.App.Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes) : this(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes) { }
    /// <summary>
    /// Does nothing here, whereas AppCompat updates the toolbar's drawer indicator to match whether
    /// the drawer is open.
    /// </summary>
    public void SyncState() { }
    public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
    public bool OnOptionsItemSelected(IMenuItem item)
    {
        if (item?.ItemId != Android.Resource.Id.Home) return false;
        if (drawer.IsDrawerOpen(GravityStart)) drawer.CloseDrawer(GravityStart); else drawer.OpenDrawer(GravityStart);
        return true;
    }
    const int GravityStart = 8388611;
    public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
    public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
    public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
    public virtual void OnDrawerStateChanged(int newState) { }
}

public class ActionBar : Java.Lang.Object
{
    readonly Android.App.Activity activity;
    internal readonly AndroidX.AppCompat.Widget.Toolbar toolbar;
    internal ActionBar(Android.App.Activity a, AndroidX.AppCompat.Widget.Toolbar t) { activity = a; toolbar = t; if (t != null && a.Title != null && t.Title == null) t.Title = a.Title; }
    public string Title { get => activity.Title; set => activity.Title = value; }
    public Android.Views.View CustomView { get; private set; }
    public void SetCustomView(Android.Views.View view) => CustomView = view;
    public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
    public void SetDisplayShowTitleEnabled(bool showTitle) { }
    public void SetHomeButtonEnabled(bool enabled) { }
    public void SetHomeAsUpIndicator(int resId) { }
    public void SetHomeAsUpIndicator(Drawable indicator) { }
    public void SetBackgroundDrawable(Drawable d) { }
    /// <summary>The up arrow is shown: the host may pick android.R.id.home.</summary>
    internal bool HomeAsUp { get; private set; }
}
