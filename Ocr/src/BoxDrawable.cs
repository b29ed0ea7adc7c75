/*
 * Turns a box's inclusive bounds into four coloured line segments for the debug log, so an outline
 * can be drawn over the page image.
 */
using System.Collections.Generic;

namespace Ocr
{
    /// <summary>
    /// The outline of a box, its bounds taken when drawn into the log.
    /// </summary>
    public class BoxDrawable : IOcrDrawable
    {
        private readonly int _left;
        private readonly int _top;
        private readonly int _right;
        private readonly int _bottom;
        private readonly LineDrawable.ColorType _color;

        /// <summary>
        /// The outline is red unless another colour is given.
        /// </summary>
        public BoxDrawable(Box box, LineDrawable.ColorType color = LineDrawable.ColorType.Red)
            : this(box.Left, box.Top, box.Right, box.Bottom, color)
        {
        }

        public BoxDrawable(int left, int top, int right, int bottom, LineDrawable.ColorType color)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
            _color = color;
        }

        public List<LineDrawable> Draw()
        {
            // Traces the edges clockwise in image coordinates, where y grows downward: top, right,
            // bottom, then left. Each segment starts where the previous one ends, so the outline
            // closes on itself.
            return new List<LineDrawable>
            {
                new LineDrawable(_left, _top, _right, _top, _color),
                new LineDrawable(_right, _top, _right, _bottom, _color),
                new LineDrawable(_right, _bottom, _left, _bottom, _color),
                new LineDrawable(_left, _bottom, _left, _top, _color)
            };
        }
    }
}
