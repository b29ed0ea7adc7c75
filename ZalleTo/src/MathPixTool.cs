/*
 * Keeps a crop rectangle that one pointer resizes by one corner at a time. OnDown picks the
 * closest corner within reach and remembers the pointer. OnMove moves that corner, and OnUp
 * applies the last position and then releases the corner. Handle and PointerId carry state between
 * the three calls. Moves arrive ignored when no corner is held or when they come from a different
 * pointer.
 */
using System;
using Xamarin.Forms;

namespace ZalleTo
{
    /// <summary>
    /// The crop rectangle over the photo, in page pixels. A touch near a corner takes that corner's
    /// handle, and moving drags it; the rectangle never gets narrower or shorter than MinSize.
    /// </summary>
    public class MathPixTool : Frame
    {
        public const double MinSize = 50;
        public MathPixForm Form { get; set; }
        public Rectangle Crop { get; set; }
        private ToolHandle Handle { get; set; }
        private int PointerId { get; set; }

        public MathPixTool(MathPixForm form)
        {
            this.Form = form;
            // Starts as a band across the middle of the page: 80% wide, 20% high.
            double width = form.PageWidthPx * 0.8, height = form.PageHeightPx * 0.2;
            // For example, a 1000 by 500 page gives an 800 by 100 rectangle at (100, 200).
            this.Crop = new Rectangle((form.PageWidthPx - width) / 2, (form.PageHeightPx - height) / 2, width, height);
            this.Handle = ToolHandle.None;
        }

        public void OnDown(int pointerId, float rawX, float rawY)
        {
            // A corner is taken when the touch lands within a tenth of the page's shorter side.
            double reach = Math.Min(Form.PageWidthPx, Form.PageHeightPx) / 10;
            this.Handle = ToolHandle.None;
            this.PointerId = pointerId;
            // Starting at reach means only corners within reach can win. Because of the <= test, a
            // later corner in the list takes a tie. On a 1000 by 500 page, reach is 50.
            double nearest = reach;
            foreach (ToolHandle h in new[] { ToolHandle.TopLeft, ToolHandle.TopRight, ToolHandle.BottomLeft, ToolHandle.BottomRight })
            {
                Point corner = Corner(h);
                double distance = Math.Sqrt(Math.Pow(corner.X - rawX, 2) + Math.Pow(corner.Y - rawY, 2));
                if (distance <= nearest)
                {
                    nearest = distance;
                    this.Handle = h;
                }
            }
        }

        public void OnMove(int pointerId, float rawX, float rawY)
        {
            if (this.Handle == ToolHandle.None || pointerId != this.PointerId)
            {
                return;
            }
            double left = Crop.Left, top = Crop.Top, right = Crop.Right, bottom = Crop.Bottom;
            // The touch is clamped to the page first, so a dragged corner never leaves it.
            double x = Math.Max(0, Math.Min(rawX, Form.PageWidthPx));
            double y = Math.Max(0, Math.Min(rawY, Form.PageHeightPx));
            if (this.Handle == ToolHandle.TopLeft || this.Handle == ToolHandle.BottomLeft)
            {
                // Only the dragged side moves; the opposite edge stays fixed. For example, with
                // Right at 900 and x at 880, Left becomes min(880, 850) = 850.
                left = Math.Min(x, right - MinSize);
            }
            else
            {
                right = Math.Max(x, left + MinSize);
            }
            if (this.Handle == ToolHandle.TopLeft || this.Handle == ToolHandle.TopRight)
            {
                top = Math.Min(y, bottom - MinSize);
            }
            else
            {
                // This is the vertical counterpart of the Left/Right rule: Top and Bottom stay at
                // least MinSize apart.
                bottom = Math.Max(y, top + MinSize);
            }
            this.Crop = new Rectangle(left, top, right - left, bottom - top);
        }

        public void OnUp(int pointerId, float rawX, float rawY)
        {
            // When the pointer differs, OnMove changes nothing, but the handle is still released
            // below.
            OnMove(pointerId, rawX, rawY);
            this.Handle = ToolHandle.None;
        }

        private Point Corner(ToolHandle h)
        {
            switch (h)
            {
                case ToolHandle.TopLeft:
                    return new Point(Crop.Left, Crop.Top);
                case ToolHandle.TopRight:
                    return new Point(Crop.Right, Crop.Top);
                case ToolHandle.BottomLeft:
                    return new Point(Crop.Left, Crop.Bottom);
                // The default case serves BottomRight; OnDown only ever passes the four corners.
                default:
                    return new Point(Crop.Right, Crop.Bottom);
            }
        }
    }
}
