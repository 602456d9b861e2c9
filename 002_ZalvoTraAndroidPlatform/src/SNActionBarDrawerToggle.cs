/*
 * Extends the drawer toggle so that other code can subscribe to the drawer opening and closing,
 * with each event carrying IsOpen.
 */
using Android.App;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Drawer toggle of the main container; raises DrawerOpened and DrawerClosed when the side
    /// menu opens or closes.
    /// </summary>
    public class SNActionBarDrawerToggle : ActionBarDrawerToggle
    {
        public event ActionBarDrawerChangedEventHandler DrawerClosed;
        public event ActionBarDrawerChangedEventHandler DrawerOpened;

        public SNActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, AndroidX.AppCompat.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public override void OnDrawerClosed(View drawerView)
        {
            // The base call runs first so the toggle's own indicator updates before subscribers
            // run; with no subscribers, ?. skips the raise.
            base.OnDrawerClosed(drawerView);
            DrawerClosed?.Invoke(this, new ActionBarDrawerEventArgs { IsOpen = false });
        }

        public override void OnDrawerOpened(View drawerView)
        {
            // Same order on open, with IsOpen set to true.
            base.OnDrawerOpened(drawerView);
            DrawerOpened?.Invoke(this, new ActionBarDrawerEventArgs { IsOpen = true });
        }
    }
}
