/*
 * Exposes AndroidX FileProvider under this namespace, adding no behavior of its own.
 */
using Android.Content;
using AndroidX.Core.Content;

namespace ZalvoTra.AndroidPlatform
{
    public class GenericFileProvider : FileProvider
    {
        public GenericFileProvider()
        {

        }

    }
}
