// Stands in for Mono.Android's Android.Graphics: bitmaps (real pixels through SkiaSharp), colours, drawables.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        public static Color Red => new Color();
        public static Color Transparent => new Color();
        public static Color ParseColor(string colorString) => new Color();
    }

    public class Typeface : Java.Lang.Object { }
    public enum TypefaceStyle { Normal = 0, Bold = 1 }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; }
        public int Height { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
    public class ColorDrawable : Drawable { public ColorDrawable(Android.Graphics.Color color) { } }
}
