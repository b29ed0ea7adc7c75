/*
 * Turns a point into two crossing segments of the given color, each two units long and centred on
 * it. The PageImage.Point constructor only unpacks X and Y.
 */
using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// A point, drawn as a small cross.
    /// </summary>
    public class PointDrawable : IOcrDrawable
    {
        private readonly int _x;
        private readonly int _y;
        private readonly LineDrawable.ColorType _color;

        public PointDrawable(int x, int y, LineDrawable.ColorType color)
        {
            _x = x;
            _y = y;
            _color = color;
        }

        public PointDrawable(PageImage.Point p, LineDrawable.ColorType color)
            : this(p.X, p.Y, color)
        {
        }

        /// <summary>
        /// Returns a new list on each call. For example, (5, 7) gives a horizontal segment from (4,
        /// 7) to (6, 7) and a vertical one from (5, 6) to (5, 8).
        /// </summary>
        public List<LineDrawable> Draw()
        {
            return new List<LineDrawable>
            {
                new LineDrawable(_x - 1, _y, _x + 1, _y, _color),
                new LineDrawable(_x, _y - 1, _x, _y + 1, _color)
            };
        }
    }
}
