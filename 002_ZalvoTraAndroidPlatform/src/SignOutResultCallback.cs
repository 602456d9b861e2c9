using Android.Gms.Common.Apis;
using Java.Lang;

namespace ZalvoTra.AndroidPlatform
{
    public class SignOutResultCallback : Java.Lang.Object, IResultCallback
    {
        //This is presumably called when we have logged out. We update our UI
        //element and all
        public Login Activity { get; set; }

        /// <summary>
        /// Activity must be set before the callback fires, or this throws on a null reference.
        /// </summary>
        public void OnResult(Java.Lang.Object result)
        {
            Activity.UpdateUI(false);
        }
    }
}
