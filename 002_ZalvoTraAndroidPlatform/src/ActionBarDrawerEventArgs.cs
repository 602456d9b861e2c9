/*
 * Event data with a single settable IsOpen flag, passed to ActionBarDrawerChangedEventHandler
 * callbacks.
 */
namespace ZalvoTra.AndroidPlatform
{
	public class ActionBarDrawerEventArgs
	{
		public bool IsOpen { get; set; }
	}
}
