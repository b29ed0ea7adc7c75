/*
 * A single coloured segment between two pixel points, the unit that every IOcrDrawable's Draw
 * returns.
 */
using System.Collections.Generic;

namespace Ocr
{
    public class LineDrawable : IOcrDrawable
    {
        public enum ColorType
        {
            Red,
            Green,
            Blue
        }

        public readonly int X1;
        public readonly int Y1;
        public readonly int X2;
        public readonly int Y2;
        public readonly ColorType Color;

        public LineDrawable(int x1, int y1, int x2, int y2, ColorType color)
        {
            X1 = x1;
            Y1 = y1;
            X2 = x2;
            Y2 = y2;
            Color = color;
        }

        public LineDrawable(PageImage.Point a, PageImage.Point b, ColorType color)
            : this(a.X, a.Y, b.X, b.Y, color)
        {
        }

        public List<LineDrawable> Draw()
        {
            // A line is already its own drawing, so it returns just itself in a fresh one-item
            // list.
            return new List<LineDrawable> { this };
        }
    }
}
