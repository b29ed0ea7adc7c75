using System.IO;
using SkiaSharp;

namespace Syvilin
{
    public enum MWPixelFormat
    {
        Format24bppRgb
    }

    public enum MWSmoothingMode
    {
        None,
        AntiAlias
    }

    /// <summary>
    /// GenericTypographic measures text without the padding MeasureString adds.
    /// </summary>
    public class MWStringFormat
    {
        public static MWStringFormat GenericTypographic { get; } = new MWStringFormat();
    }

    /// <summary>
    /// An opaque bitmap, black when made, as System.Drawing.Bitmap.
    /// </summary>
    public class MWBitmap
    {
        internal SKBitmap Bitmap;

        public MWBitmap(int width, int height, MWPixelFormat format)
        {
            Bitmap = new SKBitmap(new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Opaque));
            Bitmap.Erase(SKColors.Black);
        }

        public void Save(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                Bitmap.Encode(stream, SKEncodedImageFormat.Png, 100);
            }
        }
    }

    /// <summary>
    /// Draws on an MWBitmap with SkiaSharp, following System.Drawing.Graphics: (x, y) is the
    /// top-left corner of a text box, angles are degrees clockwise from the x axis, and font sizes
    /// are pixels. MeasureString, like GDI+'s, pads the text by a sixth of an em on either side,
    /// and DrawString leaves the same gap on the left; clsFprint advances single characters by
    /// three quarters of that padded width.
    /// </summary>
    public class MWGraphics
    {
        private readonly SKCanvas canvas;

        public MWSmoothingMode SmoothingMode { get; set; }

        public MWGraphics(MWBitmap bitmap)
        {
            canvas = new SKCanvas(bitmap.Bitmap);
        }

        public void Clear(MWColor color)
        {
            canvas.Clear(color.ToSKColor());
        }

        public MWSizeF MeasureString(string text, MWFont font)
        {
            return new MWSizeF(font.SKFont.MeasureText(text) + font.Size / 3, font.SKFont.Spacing);
        }

        /// <summary>
        /// The width without padding; text is kept on one line whatever the layout width.
        /// </summary>
        public MWSizeF MeasureString(string text, MWFont font, int width, MWStringFormat format)
        {
            return new MWSizeF(font.SKFont.MeasureText(text), font.SKFont.Spacing);
        }

        public virtual void DrawString(string text, MWFont font, MWBrush brush, float x, float y)
        {
            using (SKPaint paint = brush.ToPaint())
            {
                paint.IsAntialias = true;
                canvas.DrawText(text, x + font.Size / 6, y - font.SKFont.Metrics.Ascent, font.SKFont, paint);
            }
        }

        public virtual void DrawLine(MWPen pen, float x1, float y1, float x2, float y2)
        {
            using (SKPaint paint = StrokePaint(pen))
            {
                canvas.DrawLine(x1, y1, x2, y2, paint);
            }
        }

        public void DrawLine(MWPen pen, MWPoint point1, MWPoint point2)
        {
            DrawLine(pen, point1.X, point1.Y, point2.X, point2.Y);
        }

        public void DrawArc(MWPen pen, float x, float y, float width, float height, float startAngle, float sweepAngle)
        {
            using (SKPaint paint = StrokePaint(pen))
            {
                canvas.DrawArc(SKRect.Create(x, y, width, height), startAngle, sweepAngle, false, paint);
            }
        }

        public void DrawBezier(MWPen pen, float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
            using (SKPath path = new SKPath())
            using (SKPaint paint = StrokePaint(pen))
            {
                path.MoveTo(x1, y1);
                path.CubicTo(x2, y2, x3, y3, x4, y4);
                canvas.DrawPath(path, paint);
            }
        }

        public void DrawEllipse(MWPen pen, float x, float y, float width, float height)
        {
            using (SKPaint paint = StrokePaint(pen))
            {
                canvas.DrawOval(SKRect.Create(x, y, width, height), paint);
            }
        }

        public void FillEllipse(MWBrush brush, float x, float y, float width, float height)
        {
            using (SKPaint paint = brush.ToPaint())
            {
                paint.IsAntialias = SmoothingMode == MWSmoothingMode.AntiAlias;
                canvas.DrawOval(SKRect.Create(x, y, width, height), paint);
            }
        }

        public void DrawRectangle(MWPen pen, float x, float y, float width, float height)
        {
            using (SKPaint paint = StrokePaint(pen))
            {
                canvas.DrawRect(SKRect.Create(x, y, width, height), paint);
            }
        }

        private SKPaint StrokePaint(MWPen pen)
        {
            SKPaint paint = pen.Brush.ToPaint();
            paint.Style = SKPaintStyle.Stroke;
            paint.StrokeWidth = pen.Width;
            paint.IsAntialias = SmoothingMode == MWSmoothingMode.AntiAlias;
            return paint;
        }
    }
}
