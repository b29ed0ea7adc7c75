using SkiaSharp;

namespace Syvilin
{
    public enum MWHatchStyle
    {
        Horizontal,
        LargeCheckerBoard
    }

    /// <summary>
    /// What fills text, dots and pen strokes, as System.Drawing.Brush.
    /// </summary>
    public abstract class MWBrush
    {
        internal abstract SKPaint ToPaint();
    }

    public class MWSolidBrush : MWBrush
    {
        public MWColor Color;

        public MWSolidBrush(MWColor color)
        {
            Color = color;
        }

        internal override SKPaint ToPaint()
        {
            return new SKPaint { Color = Color.ToSKColor() };
        }
    }

    /// <summary>
    /// A repeating 8x8 pixel pattern of ForeColor on BackColor, as System.Drawing's HatchBrush:
    /// Horizontal is one line in eight, LargeCheckerBoard 4x4 squares. A pen made of it draws
    /// dotted lines.
    /// </summary>
    public class MWHatchBrush : MWBrush
    {
        public MWHatchStyle HatchStyle;
        public MWColor ForeColor;
        public MWColor BackColor;

        public MWHatchBrush(MWHatchStyle hatchStyle, MWColor foreColor, MWColor backColor)
        {
            HatchStyle = hatchStyle;
            ForeColor = foreColor;
            BackColor = backColor;
        }

        internal override SKPaint ToPaint()
        {
            SKBitmap tile = new SKBitmap(8, 8);
            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    bool fore = HatchStyle == MWHatchStyle.Horizontal ? y == 0 : (x / 4 + y / 4) % 2 == 0;
                    tile.SetPixel(x, y, (fore ? ForeColor : BackColor).ToSKColor());
                }
            }
            return new SKPaint { Shader = tile.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat) };
        }
    }

    /// <summary>
    /// A stroke of a brush and a width in pixels, as System.Drawing.Pen.
    /// </summary>
    public class MWPen
    {
        public MWBrush Brush;
        public float Width;

        public MWPen(MWBrush brush, float width)
        {
            Brush = brush;
            Width = width;
        }

        public MWPen(MWColor color, float width = 1)
            : this(new MWSolidBrush(color), width)
        {
        }
    }
}
