/*
 * Draws and drives the crop tool over the captured image. Touches go to the MathPixTool element
 * with raw screen coordinates, and after each handled touch the view redraws from the tool's Crop
 * rectangle and the form's page size. Each frame darkens the page, clears the crop area, outlines
 * it in white and puts a handle on each corner. Apart from a flag that thins out move events, the
 * crop geometry is kept in the tool, not in the renderer.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Runtime;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ZalleTo.MathPixTool), typeof(ZalleTo.Droid.MathPixToolRenderer))]

namespace ZalleTo.Droid
{
    public class MathPixToolRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public MathPixTool tool;
        private Bitmap bitmap;
        private Paint clearPaint;
        private Paint alphaPaint;
        private Paint strokePaint;
        private Paint dotPaint;
        /// <summary>
        /// Flipped on every move event. Because it starts true, the first move is forwarded and
        /// every second move after it is dropped.
        /// </summary>
        bool skipMove;
        public MathPixToolRenderer() : base()
        {
            Init();
        }

        public MathPixToolRenderer(ContextCompat context)
        {
            Init();
        }

        private void Init()
        {
            SetWillNotDraw(false);
            SetBackgroundColor(global::Android.Graphics.Color.Transparent);

            // Clear mode wipes the pixels it covers to full transparency; it is used to cut the
            // crop window out of the dark layer.
            clearPaint = new Paint();
            clearPaint.AntiAlias = true;
            clearPaint.Color = global::Android.Graphics.Color.Transparent;
            clearPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));

            alphaPaint = new Paint();
            alphaPaint.AntiAlias = true;
            alphaPaint.Color = Color.Argb(160, 0, 0, 0);
            alphaPaint.Alpha = 160;

            strokePaint = new Paint();
            strokePaint.AntiAlias = true;
            // Gives the crop outline a 2 dp line width; the corner handles also use this paint,
            // filled.
            strokePaint.StrokeWidth = LayoutHelper.ConvertDpToPixels(2);
            strokePaint.Color = global::Android.Graphics.Color.White;

            dotPaint = new Paint();
            dotPaint.AntiAlias = true;
            dotPaint.Color = global::Android.Graphics.Color.Black;
            skipMove = true;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }
            tool = e.NewElement as MathPixTool;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // The pointer id comes from the action index. Down, Move and Up pass it on with RawX
            // and RawY, which are screen coordinates rather than view-relative ones.
            int pointerIndex = e.ActionIndex;
            int pointerId = e.GetPointerId(pointerIndex);

            switch (e.Action)
            {
                case MotionEventActions.Down:
                    tool.OnDown(pointerId, e.RawX, e.RawY);
                    break;
                case MotionEventActions.Move:

                    // Halves the rate of move updates sent to the tool. A dropped move returns
                    // false and skips the redraw.
                    skipMove = !skipMove;
                    if (!skipMove)
                    { 
                        tool.OnMove(pointerId, e.RawX, e.RawY);
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case MotionEventActions.Up:
                    tool.OnUp(pointerId, e.RawX, e.RawY);
                    break;
            }
            // Other actions, such as cancel, also reach this line and are reported as handled.
            PostInvalidate(); // force the screen to re-draw
            return true;
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            float pageWidth = tool.Form.PageWidthPx;
            float pageHeight = tool.Form.PageHeightPx;

            float left = (float) tool.Crop.Left;
            float top = (float) tool.Crop.Top;
            float right = (float) tool.Crop.Right;
            float bottom = (float) tool.Crop.Bottom;

            // A page-sized transparent layer is built on every draw. It is tinted, the crop
            // rectangle is cleared to transparent, the result is drawn over the image, and then
            // the layer is disposed.
            var image = Bitmap.CreateBitmap((int) pageWidth, (int) pageHeight, Bitmap.Config.Argb8888);
            image.EraseColor(global::Android.Graphics.Color.Transparent);
            var imageCanvas = new Canvas(image);
            imageCanvas.DrawColor(Color.Argb(160, 0, 0, 0), PorterDuff.Mode.Overlay);
            imageCanvas.DrawRect(left, top, right, bottom, clearPaint);
            canvas.DrawBitmap(image, 0, 0, null);
            imageCanvas.Dispose();
            image.Dispose();

            // DrawLines reads four floats per segment, so the 16 values form the top, right,
            // bottom and left edges.
            canvas.DrawLines(
                new float[]
                {
                    left,  top, right, top, right, top, right, bottom,
                    right, bottom, left, bottom, left, bottom, left, top
                }, strokePaint);
            DrawCropToolHandle(canvas, left, top);
            DrawCropToolHandle(canvas, right, top);
            DrawCropToolHandle(canvas, left, bottom);
            DrawCropToolHandle(canvas, right, bottom);
        }

        /// <summary>
        /// Paint's default fill style makes the 12 dp circle solid white, and a 3 dp black dot is
        /// drawn on top of it at the same centre.
        /// </summary>
        protected void DrawCropToolHandle(Canvas canvas, float x, float y)
        {
            var outerHandle = LayoutHelper.ConvertDpToPixels(12);
            canvas.DrawCircle(x, y, outerHandle, strokePaint);
            var innerHandle = LayoutHelper.ConvertDpToPixels(3);
            canvas.DrawCircle(x, y, innerHandle, dotPaint);
        }
    }
}
