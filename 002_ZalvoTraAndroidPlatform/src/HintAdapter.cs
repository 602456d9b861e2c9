/*
 * Array adapter whose Count reports one item fewer than it holds, hiding its last item from the
 * list; when empty, it reports zero.
 */
using Android.App;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
	public class HintAdapter : ArrayAdapter<object>
	{
		public HintAdapter(Android.Content.Context context, int textViewResourceId, object[] objects) : base(context, textViewResourceId, objects)
		{
			
		}

		public override int Count
		{
			get
			{
				int count = base.Count;

				return count > 0 ? count - 1 : count;
			}
		}
	}
}
