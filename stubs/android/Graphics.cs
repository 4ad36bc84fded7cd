// Stands in for Mono.Android's Android.Graphics: bitmaps (real pixels through SkiaSharp), colours, drawables.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// Red, Transparent and ParseColor all give the same default value here; Android's Red is
        /// opaque red, and its ParseColor throws on a string it cannot parse.
        /// </summary>
        public static Color Red => new Color();
        public static Color Transparent => new Color();
        public static Color ParseColor(string colorString) => new Color();
    }


    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Pixels;
        internal Bitmap(SKBitmap pixels) { Pixels = pixels; }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var data = Pixels.Encode(format.Format, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        /// <summary>The part (x, y, width, height) of source, transformed by m and moved back to the origin.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var matrix = m?.Value ?? SKMatrix.Identity;
            if (x == 0 && y == 0 && width == source.Width && height == source.Height && matrix.IsIdentity) return source;
            // Android throws IllegalArgumentException when the part runs past the source's edges;
            // this stub does no such check.
            var bounds = matrix.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap(new SKImageInfo((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), source.Pixels.ColorType, source.Pixels.AlphaType));
            using (var canvas = new SKCanvas(result))
            using (var image = SKImage.FromBitmap(source.Pixels))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(matrix);
                canvas.DrawImage(image, SKRect.Create(x, y, width, height), SKRect.Create(width, height),
                    new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest));
            }
            return new Bitmap(result);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat Format;
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }

        public sealed class Config : Java.Lang.Object
        {
            internal readonly SKColorType ColorType;
            Config(SKColorType colorType) { ColorType = colorType; }
            public static Config Rgb565 { get; } = new Config(SKColorType.Rgb565);
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeFile(string pathName, Options opts) =>
            File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;

        public static Bitmap DecodeStream(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return Decode(bytes.ToArray(), null);
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => Decode(data.AsSpan(offset, length).ToArray(), null);

        /// <summary>
        /// As Android: bounds only when InJustDecodeBounds (unscaled, null returned); otherwise the
        /// pixels, InSampleSize times smaller, in the preferred config when the image is opaque.
        /// The EXIF orientation is not applied.
        /// </summary>
        static Bitmap Decode(byte[] data, Options opts)
        {
            using var codec = SKCodec.Create(new MemoryStream(data));
            if (codec == null) return null;
            if (opts != null && opts.InJustDecodeBounds)
            {
                opts.OutWidth = codec.Info.Width;
                opts.OutHeight = codec.Info.Height;
                return null;
            }
            bool opaque = codec.Info.AlphaType == SKAlphaType.Opaque;
            var info = new SKImageInfo(codec.Info.Width, codec.Info.Height,
                opts?.InPreferredConfig != null && opaque ? opts.InPreferredConfig.ColorType : SKImageInfo.PlatformColorType,
                opaque ? SKAlphaType.Opaque : SKAlphaType.Premul);
            var pixels = SKBitmap.Decode(codec, info);
            if (pixels == null) return null;
            // Android rounds InSampleSize down to a power of two, but this stub divides by the
            // value as given, so 3 turns a 300-pixel width into 100 rather than 150.
            int sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (sample > 1)
            {
                var full = pixels;
                pixels = full.Resize(info.WithSize(Math.Max(1, info.Width / sample), Math.Max(1, info.Height / sample)), new SKSamplingOptions(SKFilterMode.Linear));
                full.Dispose();
            }
            if (opts != null)
            {
                opts.OutWidth = pixels.Width;
                opts.OutHeight = pixels.Height;
            }
            return new Bitmap(pixels);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value = SKMatrix.Identity;

        public bool PreRotate(float degrees)
        {
            Value = Value.PreConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
    /// <summary>
    /// The colour is ignored here, whereas Android's ColorDrawable keeps it and draws with it.
    /// </summary>
    public class ColorDrawable : Drawable { public ColorDrawable(Android.Graphics.Color color) { } }
}
