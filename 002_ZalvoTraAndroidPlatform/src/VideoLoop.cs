/*
 * Media player listener that turns on looping once preparation finishes, so the prepared clip
 * repeats indefinitely.
 */
using System;
using Android.Media;
using Android.Views;
using Android.Widget;
using ZalvoTra.AndroidPlatform;

namespace ZalvoTra.AndroidPlatform
{
    public class VideoLoop : Java.Lang.Object, MediaPlayer.IOnPreparedListener
    {
        public void OnPrepared(MediaPlayer mp)
        {
            mp.Looping = true;
        }
    }
}
