// Stand-in of the Android host: Android.Graphics and Android.Graphics.Drawables. Bitmaps are SkiaSharp bitmaps, so
// decoding, cropping, scaling, drawing one bitmap on another and compressing do real work; views are never drawn.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags { AntiAlias = 1, FilterBitmap = 2, Dither = 4 }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public enum Format { Opaque = -1, Transparent = -2, Translucent = -3, Unknown = 0, Rgba8888 = 1, Rgbx8888 = 2, Rgb888 = 3, Rgb565 = 4 }

    public enum ImageFormatType
    {
        Unknown = 0, Rgb565 = 4, Yv12 = 0x32315659, Nv16 = 0x10, Nv21 = 0x11, Yuy2 = 0x14, Jpeg = 0x100, Yuv420888 = 0x23,
        Yuv422888 = 0x27, Yuv444888 = 0x28, FlexRgb888 = 0x29, FlexRgba8888 = 0x2a, RawSensor = 0x20, Raw10 = 0x25, Raw12 = 0x26,
        Private = 0x22, Depth16 = 0x44363159, DepthPointCloud = 0x101
    }

    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        public Color(byte r, byte g, byte b, byte a) { argb = (a << 24) | (r << 16) | (g << 8) | b; }

        public byte A { get { return (byte)(argb >> 24); } }
        public byte R { get { return (byte)(argb >> 16); } }
        public byte G { get { return (byte)(argb >> 8); } }
        public byte B { get { return (byte)argb; } }

        public int ToArgb() { return argb; }
        public static Color Argb(int alpha, int red, int green, int blue) { return new Color((byte)red, (byte)green, (byte)blue, (byte)alpha); }
        public static Color Rgb(int red, int green, int blue) { return Argb(255, red, green, blue); }

        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            uint v = Convert.ToUInt32(hex, 16);
            if (hex.Length == 6) v |= 0xFF000000;
            return new Color(unchecked((int)v));
        }

        public static implicit operator int(Color color) { return color.argb; }

        public static Color Transparent { get { return new Color(0); } }
        public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }
        public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
        public static Color Gray { get { return new Color(unchecked((int)0xFF888888)); } }
        public static Color Red { get { return new Color(unchecked((int)0xFFFF0000)); } }
        public static Color Green { get { return new Color(unchecked((int)0xFF00FF00)); } }
        public static Color Blue { get { return new Color(unchecked((int)0xFF0000FF)); } }

        internal SKColor ToSK() { return new SKColor(R, G, B, A); }
        public override string ToString() { return "#" + argb.ToString("X8"); }
    }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() { return Right - Left; }
        public int Height() { return Bottom - Top; }
        internal SKRect ToSK() { return new SKRect(Left, Top, Right, Bottom); }
    }

    public class RectF
    {
        public float Left, Top, Right, Bottom;

        public RectF() { }

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public float Width() { return Right - Left; }

        public float Height() { return Bottom - Top; }

        public float CenterX() { return (Left + Right) / 2; }

        public float CenterY() { return (Top + Bottom) / 2; }

        public void Offset(float dx, float dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }

        internal SKRect ToSK() { return new SKRect(Left, Top, Right, Bottom); }
    }

    public class ColorFilter : Java.Lang.Object
    {
        internal SKColorFilter Filter;
    }

    public class ColorMatrix : Java.Lang.Object
    {
        internal float[] Values = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

        public ColorMatrix() { }

        public virtual void SetSaturation(float sat)
        {
            float invSat = 1 - sat, r = 0.213f * invSat, g = 0.715f * invSat, b = 0.072f * invSat;
            Values = new[] { r + sat, g, b, 0, 0, r, g + sat, b, 0, 0, r, g, b + sat, 0, 0, 0, 0, 0, 1, 0 };
        }
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        public ColorMatrixColorFilter(ColorMatrix matrix) { Filter = SKColorFilter.CreateColorMatrix(matrix.Values); }
    }

    public class Xfermode : Java.Lang.Object
    {
        internal SKBlendMode Blend = SKBlendMode.SrcOver;
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            Mode(SKBlendMode blend) { Blend = blend; }
            internal SKBlendMode Blend { get; }
            public static Mode Clear { get; } = new Mode(SKBlendMode.Clear);
            public static Mode Overlay { get; } = new Mode(SKBlendMode.Overlay);
            public static Mode SrcOver { get; } = new Mode(SKBlendMode.SrcOver);
            public static Mode SrcIn { get; } = new Mode(SKBlendMode.SrcIn);
            public static Mode Multiply { get; } = new Mode(SKBlendMode.Multiply);
        }
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { Blend = mode.Blend; }
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
        public static Typeface DefaultBold { get; } = new Typeface { Style = TypefaceStyle.Bold };
        public TypefaceStyle Style { get; private set; }
        /// <summary>
        /// Both factories ignore the family and the font file here, so every typeface draws in the
        /// default font. Android loads the asset and keeps the family.
        /// </summary>
        public static Typeface Create(Typeface family, TypefaceStyle style) { return new Typeface { Style = style }; }
        public static Typeface CreateFromAsset(AssetManager mgr, string path) { return new Typeface(); }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Paint(PaintFlags flags) { AntiAlias = (flags & PaintFlags.AntiAlias) != 0; }

        public virtual Color Color { get; set; } = Color.Black;
        public virtual float TextSize { get; set; } = 12;
        public virtual float StrokeWidth { get; set; }
        public virtual bool AntiAlias { get; set; }
        public virtual int Alpha { get { return Color.A; } set { Color = Color.Argb(value, Color.R, Color.G, Color.B); } }
        internal Style PaintStyle = Style.Fill;
        internal ColorFilter Filter;
        internal Xfermode Mode;
        internal Typeface Face;

        public virtual void SetStyle(Style style) { PaintStyle = style; }
        public virtual ColorFilter SetColorFilter(ColorFilter filter) { Filter = filter; return filter; }
        public virtual Xfermode SetXfermode(Xfermode xfermode) { Mode = xfermode; return xfermode; }
        public virtual Typeface SetTypeface(Typeface typeface) { Face = typeface; return typeface; }
        /// <summary>
        /// The shadow is ignored in this stub. Android draws it beneath text and shapes.
        /// </summary>
        public virtual void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }
        public virtual void SetARGB(int a, int r, int g, int b) { Color = Color.Argb(a, r, g, b); }

        /// <summary>Width of the text in the default font at TextSize.</summary>
        public virtual float MeasureText(string text)
        {
            // The paint's typeface is ignored in this stub, and so is it in DrawText below.
            // Android measures with the typeface that is set.
            using (var font = new SKFont(SKTypeface.Default, TextSize)) return font.MeasureText(text ?? "");
        }

        internal SKPaint ToSK()
        {
            return new SKPaint
            {
                Color = Color.ToSK(),
                IsAntialias = AntiAlias,
                StrokeWidth = StrokeWidth,
                Style = PaintStyle == Style.Stroke ? SKPaintStyle.Stroke : PaintStyle == Style.FillAndStroke ? SKPaintStyle.StrokeAndFill : SKPaintStyle.Fill,
                ColorFilter = Filter?.Filter,
                BlendMode = Mode?.Blend ?? SKBlendMode.SrcOver,
            };
        }

        public sealed class Style : Java.Lang.Object
        {
            Style() { }
            public static Style Fill { get; } = new Style();
            public static Style Stroke { get; } = new Style();
            public static Style FillAndStroke { get; } = new Style();
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value = SKMatrix.Identity;

        public Matrix() { }

        public virtual bool PostRotate(float degrees) { Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees)); return true; }
        public virtual bool PostRotate(float degrees, float px, float py) { Value = Value.PostConcat(SKMatrix.CreateRotationDegrees(degrees, px, py)); return true; }
        public virtual bool PostScale(float sx, float sy) { Value = Value.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }
        public virtual bool PostScale(float sx, float sy, float px, float py) { Value = Value.PostConcat(SKMatrix.CreateScale(sx, sy, px, py)); return true; }

        /// <summary>
        /// The ScaleToFit argument is ignored, so this always behaves like Fill. For example, a
        /// 100x50 source into a 200x200 target gives sx = 2 and sy = 4. Android's Center, Start and
        /// End would keep one scale of 2 and place the result inside the target.
        /// </summary>
        public virtual bool SetRectToRect(RectF src, RectF dst, ScaleToFit stf)
        {
            float sx = dst.Width() / src.Width(), sy = dst.Height() / src.Height();
            Value = SKMatrix.CreateScale(sx, sy).PostConcat(SKMatrix.CreateTranslation(dst.Left - src.Left * sx, dst.Top - src.Top * sy));
            return true;
        }

        public sealed class ScaleToFit : Java.Lang.Object
        {
            ScaleToFit() { }
            public static ScaleToFit Fill { get; } = new ScaleToFit();
            public static ScaleToFit Start { get; } = new ScaleToFit();
            public static ScaleToFit Center { get; } = new ScaleToFit();
            public static ScaleToFit End { get; } = new ScaleToFit();
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Sk;

        internal Bitmap(SKBitmap bitmap) { Sk = bitmap; }

        public int Width { get { return Sk.Width; } }
        public int Height { get { return Sk.Height; } }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(new SKBitmap(width, height, config.ColorType, SKAlphaType.Premul));
        }

        public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
        {
            var b = CreateBitmap(width, height, config);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    b.Sk.SetPixel(x, y, new Color(colors[y * width + x]).ToSK());
            return b;
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
        {
            return CreateBitmap(source, x, y, width, height, null, false);
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (x < 0 || y < 0 || x + width > source.Width || y + height > source.Height)
                throw new Java.Lang.IllegalArgumentException("x + width must be <= bitmap.width()");
            var subset = new SKBitmap();
            source.Sk.ExtractSubset(subset, new SKRectI(x, y, x + width, y + height));
            // This stub always returns a copy. Android can return the source bitmap itself when
            // all of an immutable bitmap is asked for with no transform.
            if (m == null || m.Value.IsIdentity) return new Bitmap(subset.Copy());
            var bounds = m.Value.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.SetMatrix(m.Value.PostConcat(SKMatrix.CreateTranslation(-bounds.Left, -bounds.Top)));
                canvas.DrawBitmap(subset, 0, 0);
            }
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight, src.Sk.ColorType, src.Sk.AlphaType), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));
        }

        public void EraseColor(Color color) { Sk.Erase(color.ToSK()); }
        public int GetPixel(int x, int y) { return (int)(uint)Sk.GetPixel(x, y); }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Sk))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }

        /// <summary>
        /// This runs synchronously before returning. The Xamarin.Android binding runs the
        /// compression on a background task.
        /// </summary>
        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) { return Task.FromResult(Compress(format, quality, stream)); }

        /// <summary>
        /// This does nothing here. Android frees the pixels, and later use of the bitmap fails.
        /// </summary>
        public void Recycle() { }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
            internal SKEncodedImageFormat Format { get; }
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }

        public sealed class Config : Java.Lang.Object
        {
            Config(SKColorType type) { ColorType = type; }
            internal SKColorType ColorType { get; }
            public static Config Argb8888 { get; } = new Config(SKColorType.Rgba8888);
            public static Config Rgb565 { get; } = new Config(SKColorType.Rgb565);
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var sk = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return sk == null ? null : new Bitmap(sk);
        }

        public static Bitmap DecodeFile(string pathName) { return DecodeFile(pathName, null); }

        /// <summary>
        /// The options are ignored in this stub. InJustDecodeBounds still returns a full bitmap and
        /// leaves OutWidth and OutHeight unset, and InSampleSize does not shrink the result.
        /// Android returns null and fills only the out fields for a bounds-only decode, and it
        /// subsamples.
        /// </summary>
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (!File.Exists(pathName)) return null;
            var sk = SKBitmap.Decode(pathName);
            return sk == null ? null : new Bitmap(sk);
        }

        public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts) { return Task.FromResult(DecodeFile(pathName, opts)); }

        public class Options : Java.Lang.Object
        {
            public Options() { }
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }
    }

    /// <summary>Draws on a bitmap; a canvas without a bitmap draws nothing.</summary>
    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;

        public Canvas() { }
        public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.Sk); }

        void Draw(Paint paint, Action<SKPaint> draw)
        {
            if (sk == null) return;
            using (var p = paint?.ToSK() ?? new SKPaint()) draw(p);
        }

        public virtual void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { Draw(paint, p => sk.DrawBitmap(bitmap.Sk, left, top, p)); }
        public virtual void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            Draw(paint, p => sk.DrawBitmap(bitmap.Sk, src?.ToSK() ?? new SKRect(0, 0, bitmap.Width, bitmap.Height), dst.ToSK(), p));
        }
        public virtual void DrawCircle(float cx, float cy, float radius, Paint paint) { Draw(paint, p => sk.DrawCircle(cx, cy, radius, p)); }
        public virtual void DrawColor(Color color) { sk?.DrawColor(color.ToSK()); }
        public virtual void DrawColor(Color color, PorterDuff.Mode mode) { sk?.DrawColor(color.ToSK(), mode.Blend); }
        public virtual void DrawLines(float[] pts, Paint paint)
        {
            Draw(paint, p => { for (int i = 0; i + 3 < pts.Length; i += 4) sk.DrawLine(pts[i], pts[i + 1], pts[i + 2], pts[i + 3], p); });
        }
        public virtual void DrawRect(float left, float top, float right, float bottom, Paint paint) { Draw(paint, p => sk.DrawRect(new SKRect(left, top, right, bottom), p)); }
        public virtual void DrawRect(RectF rect, Paint paint) { Draw(paint, p => sk.DrawRect(rect.ToSK(), p)); }
        public virtual void DrawRect(Rect rect, Paint paint) { Draw(paint, p => sk.DrawRect(rect.ToSK(), p)); }
        public virtual void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint)
        {
            Draw(paint, p => sk.DrawRoundRect(new SKRect(left, top, right, bottom), rx, ry, p));
        }
        public virtual void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { Draw(paint, p => sk.DrawRoundRect(rect.ToSK(), rx, ry, p)); }
        public virtual void DrawText(string text, float x, float y, Paint paint)
        {
            Draw(paint, p => { using (var font = new SKFont(SKTypeface.Default, paint.TextSize)) sk.DrawText(text, x, y, font, p); });
        }
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName) { }
        public virtual void SetDefaultBufferSize(int width, int height) { }
    }

    /// <summary>An NV21 camera frame; compresses to JPEG through its luminance plane.</summary>
    public class YuvImage : Java.Lang.Object
    {
        readonly byte[] data;

        public YuvImage(byte[] yuv, ImageFormatType format, int width, int height, int[] strides)
        {
            data = yuv; Width = width; Height = height;
        }

        public virtual int Width { get; }
        public virtual int Height { get; }

        /// <summary>
        /// The format and strides are ignored, so each row is read at Width bytes. Android honours
        /// the strides and uses the chroma planes to produce a colour JPEG.
        /// </summary>
        public virtual bool CompressToJpeg(Rect rectangle, int quality, Stream stream)
        {
            using (var gray = new SKBitmap(rectangle.Width(), rectangle.Height(), SKColorType.Gray8, SKAlphaType.Opaque))
            {
                for (int y = 0; y < gray.Height; y++)
                    for (int x = 0; x < gray.Width; x++)
                    {
                        byte l = data[(rectangle.Top + y) * Width + rectangle.Left + x];
                        gray.SetPixel(x, y, new SKColor(l, l, l));
                    }
                return new Bitmap(gray).Compress(Bitmap.CompressFormat.Jpeg, quality, stream);
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual string Name { get { return null; } }
    }

    /// <summary>A drawable named by its resource (drawables are blank placeholders).</summary>
    internal class ResourceDrawable : Drawable
    {
        readonly string name;
        public ResourceDrawable(string name) { this.name = name; }
        public override string Name { get { return name; } }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}
