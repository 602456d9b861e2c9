// Stand-in for the Android platform (Android.Graphics, Android.Graphics.Drawables): colors, size-only bitmaps, drawables that remember their resource.
using System;
using System.IO;
using System.Threading.Tasks;
using StandIn;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public int ToArgb() => argb;
        public static Color ParseColor(string colorString) => new(ResTable.ParseColor(colorString));
        public static Color Argb(int alpha, int red, int green, int blue) => new((byte)red, (byte)green, (byte)blue, (byte)alpha);
        public static Color Black => new(unchecked((int)0xFF000000));
        public static Color Blue => new(unchecked((int)0xFF0000FF));
        public static Color Gray => new(unchecked((int)0xFF888888));
        public static Color Red => new(unchecked((int)0xFFFF0000));
        public static Color Transparent => new(0);
        public static Color White => new(unchecked((int)0xFFFFFFFF));
        public static implicit operator int(Color c) => c.argb;
        public static bool operator ==(Color a, Color b) => a.argb == b.argb;
        public static bool operator !=(Color a, Color b) => a.argb != b.argb;
        public bool Equals(Color other) => argb == other.argb;
        public override bool Equals(object obj) => obj is Color c && c.argb == argb;
        public override int GetHashCode() => argb;
        public override string ToString() => "#" + ((uint)argb).ToString("X8");
    }

    /// <summary>A bitmap has a size and, when decoded from bytes, those bytes; there are no pixels.</summary>
    public class Bitmap : Java.Lang.Object, Android.OS.IParcelable
    {
        internal byte[] bytes;
        internal Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public static Bitmap CreateBitmap(int width, int height, Config config) => new(width, height);
        /// <summary>
        /// Keeps the source's bytes and only changes the size, so Compress writes the unscaled
        /// image; Android resamples the pixels.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new(dstWidth, dstHeight) { bytes = src.bytes };
        /// <summary>
        /// x and y are ignored and the whole source's bytes are kept; Android copies just that
        /// region's pixels.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new(width, height) { bytes = source.bytes };
        /// <summary>Writes the decoded bytes back, or a 1x1 PNG.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream) { var b = bytes ?? TinyPng; stream.Write(b, 0, b.Length); return true; }
        internal static readonly byte[] TinyPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        public sealed class CompressFormat : Java.Lang.Object { CompressFormat() { } public static CompressFormat Jpeg { get; } = new(); public static CompressFormat Png { get; } = new(); public static CompressFormat Webp { get; } = new(); }
        public sealed class Config : Java.Lang.Object { Config() { } public static Config Argb8888 { get; } = new(); public static Config Rgb565 { get; } = new(); }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object { public bool InPurgeable { get; set; } public int InSampleSize { get; set; } public bool InJustDecodeBounds { get; set; } }
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        /// <summary>
        /// opts is ignored: InJustDecodeBounds still returns a bitmap and InSampleSize doesn't
        /// shrink it, unlike Android.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var b = new byte[length]; Array.Copy(data, offset, b, 0, length);
            var (w, h) = Size(b);
            // Non-empty data with no known header still gives a 1x1 bitmap here, where Android
            // returns null for bytes it can't decode.
            return w <= 0 ? null : new Bitmap(w, h) { bytes = b };
        }
        public static Bitmap DecodeStream(Stream stream) { var ms = new MemoryStream(); stream.CopyTo(ms); var a = ms.ToArray(); return DecodeByteArray(a, 0, a.Length); }
        /// <summary>
        /// Ignores res and id and always gives a 1x1 bitmap; Android decodes the resource's image.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new(1, 1);

        /// <summary>Width and height from a PNG, GIF or JPEG header; (1,1) for other non-empty data.</summary>
        static (int, int) Size(byte[] b)
        {
            if (b.Length == 0) return (0, 0);
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P') return (Be(b, 16), Be(b, 20));
            if (b.Length > 10 && b[0] == 'G' && b[1] == 'I') return (b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
                for (int i = 2; i + 9 < b.Length;)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    int marker = b[i + 1], len = b[i + 2] << 8 | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) return (b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
                    i += 2 + len;
                }
            return (1, 1);
        }
        static int Be(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }

    public class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Draw calls leave the bitmap unchanged in this stub, unlike Android, which draws into its
        /// pixels.
        /// </summary>
        public Canvas(Bitmap bitmap) { }
        public void DrawColor(Color color) { }
        public void DrawText(string text, float x, float y, Paint paint) { }
        public int Save() => 1;
        public void Restore() { }
    }

    [Flags] public enum PaintFlags { AntiAlias = 1, UnderlineText = 8 }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float TextSize { get; set; } = 12;
        public Align TextAlign { get; set; }
        /// <summary>
        /// Width is estimated from character count and text size, with fixed ratios for ascent and
        /// descent; Android measures the typeface's glyphs.
        /// </summary>
        public float MeasureText(string text) => (text?.Length ?? 0) * TextSize * 0.55f;
        public float Ascent() => -0.93f * TextSize;
        public float Descent() => 0.24f * TextSize;
        public sealed class Align : Java.Lang.Object { Align() { } public static Align Left { get; } = new(); public static Align Center { get; } = new(); public static Align Right { get; } = new(); }
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object { Mode() { } public static Mode Multiply { get; } = new(); public static Mode SrcAtop { get; } = new(); public static Mode SrcIn { get; } = new(); }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2 }


    public sealed class ColorSpace : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable knows the resource it came from (ResourceName) or what made it; nothing is drawn.</summary>
    public class Drawable : Java.Lang.Object
    {
        internal string source;
        public virtual Drawable Current => this;
        public Drawable Mutate() => this;
        public void SetTint(int tintColor) { }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public static Drawable CreateFromStream(Stream @is, string srcName) { var bmp = BitmapFactory.DecodeStream(@is); return bmp == null ? null : new Drawable { source = $"image {bmp.Width}x{bmp.Height}" }; }
        public static Task<Drawable> CreateFromStreamAsync(Stream @is, string srcName) => Task.FromResult(CreateFromStream(@is, srcName));
        public override string ToString() => source ?? GetType().Name;

        /// <summary>@drawable/@mipmap files by their root element (shape, selector, layer-list, ripple, animation-list), @color as a ColorDrawable.</summary>
        internal static Drawable FromResource(int id)
        {
            var (kind, name) = ResTable.Entry(id);
            if (name == null) throw new Android.Content.Res.Resources.NotFoundException($"Drawable resource ID #0x{id:x}");
            Drawable d;
            if (kind == "color" || kind == "android:color") d = new Drawable();
            else
                d = ResTable.Xml(id)?.Name.LocalName switch
                {
                    "shape" => new GradientDrawable(), "selector" => new StateListDrawable(), "layer-list" => new LayerDrawable(new Drawable[0]),
                    "ripple" => new RippleDrawable(null, null, null), "animation-list" => new AnimationDrawable(), _ => new Drawable()
                };
            d.source = "@" + kind + "/" + name;
            return d;
        }
    }

    public class GradientDrawable : Drawable
    {
        public void SetColor(int argb) { }
    }
    public class DrawableContainer : Drawable { }
    public class StateListDrawable : DrawableContainer { public void AddState(int[] stateSet, Drawable drawable) { } }
    public class AnimationDrawable : DrawableContainer { public void Start() { } public void Stop() { } }
    public class LayerDrawable : Drawable
    {
        public LayerDrawable(Drawable[] layers) { }
        /// <summary>
        /// Always true here; Android returns false when no layer has that id.
        /// </summary>
        public bool SetDrawableByLayerId(int id, Drawable drawable) => true;
    }
    public class RippleDrawable : LayerDrawable { public RippleDrawable(Android.Content.Res.ColorStateList color, Drawable content, Drawable mask) : base(new Drawable[0]) { } }
}
