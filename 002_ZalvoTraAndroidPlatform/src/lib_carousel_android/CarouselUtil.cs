using System;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace lib_carousel_android
{
    /// <summary>
    /// Pictures of the children for the carousel and the cards.
    /// </summary>
    public static class CarouselUtil
    {
        /// <summary>
        /// The child's picture from its base64 text, or null when there is none that can be read.
        /// </summary>
        public static Drawable GetChildPicture(string picture, string name, string ap)
        {
            if (string.IsNullOrWhiteSpace(picture))
                return null;
            try
            {
                return Drawable.CreateFromStream(new MemoryStream(Convert.FromBase64String(picture)), null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// As above, but a child without a picture gets its initials drawn with the given colours.
        /// </summary>
        public static Drawable GetChildPicture(string url, string name, string apPaterno, Color text, Color bg)
        {
            Drawable picture = GetChildPicture(url, name, apPaterno);
            if (picture != null || string.IsNullOrWhiteSpace(name))
                return picture;

            string initials = (name.Trim().Substring(0, 1) + (string.IsNullOrWhiteSpace(apPaterno) ? "" : apPaterno.Trim().Substring(0, 1))).ToUpper();
            int dim = 100;
            Bitmap bitmap = Bitmap.CreateBitmap(dim, dim, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            canvas.DrawColor(bg);
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = text;
            paint.TextSize = 40.0f;
            canvas.DrawText(initials, (dim - paint.MeasureText(initials)) / 2.0f, (dim - paint.Descent() - paint.Ascent()) / 2.0f, paint);

            var png = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, png);
            png.Position = 0;
            return Drawable.CreateFromStream(png, null);
        }
    }
}
