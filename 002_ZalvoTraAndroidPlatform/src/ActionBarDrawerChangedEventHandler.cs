/*
 * Delegate type for handlers that receive a sender and ActionBarDrawerEventArgs.
 */
namespace ZalvoTra.AndroidPlatform
{
    public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
}
