/*
 * Draws the captured photo behind a MathPixFrame. When an element is attached, it decodes the
 * image file named by the frame's form. A landscape image is turned upright: it is rotated 90
 * degrees, written back over the same file as JPEG, and its new size is stored on the form so
 * later code sees portrait dimensions. OnDraw then stretches the bitmap over the full display in
 * pixels.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Runtime;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms.Platform.Android;
using System.IO;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ZalleTo.MathPixFrame), typeof(ZalleTo.Droid.MathPixFrameRenderer))]

namespace ZalleTo.Droid
{
    public class MathPixFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public MathPixFrame frame;
        private Bitmap bitmap;
        public MathPixFrameRenderer() : base()
        {
            Init();
        }

        public MathPixFrameRenderer(ContextCompat context)
        {
            Init();
        }

        private void Init()
        {
            // Without this the view would skip OnDraw and the image would never appear.
            SetWillNotDraw(false);
            SetBackgroundColor(Color.Transparent);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null)
            {
                return;
            }

            // Subscribes to the new element, and adds a handler on every element change.
            e.NewElement.PropertyChanged += (_s, _e) =>
            {
                Invalidate();
            };

            frame = e.NewElement as MathPixFrame;
            // A file that fails to decode leaves bitmap null, and nothing is drawn.
            bitmap = BitmapFactory.DecodeFile(frame.Form.ImageFilepath, new BitmapFactory.Options());
            if (bitmap == null)
            {
                return;
            }
            // For example, a 4000 × 3000 photo becomes 3000 × 4000. A square or portrait image is
            // kept as decoded, and its file is not rewritten.
            if(bitmap.Width > bitmap.Height)
            {
                Matrix matrix = new Matrix();
                matrix.PostRotate(90);
                bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                // FileMode.Create truncates the file, so the source image is replaced by the
                // rotated copy at quality 100.
                using (var fs = new FileStream(frame.Form.ImageFilepath, FileMode.Create))
                {
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, fs);
                }
                frame.Form.ImageWidth = bitmap.Width;
                frame.Form.ImageHeight = bitmap.Height;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (bitmap == null)
            {
                return;
            }
            // The whole bitmap is scaled into a rectangle the size of the display, not the size of
            // the view's own bounds, and its aspect ratio is not kept.
            canvas.DrawBitmap(
                bitmap,
                new Rect(0, 0, bitmap.Width, bitmap.Height),
                new Rect(0, 0, Resources.DisplayMetrics.WidthPixels, Resources.DisplayMetrics.HeightPixels),
                new Paint()
            );
        }
    }
}
