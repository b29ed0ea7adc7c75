/*
 * Registered as the Xamarin.Forms IMathPixProcessor. It crops a saved capture to a rectangle given
 * in page coordinates and returns the crop as JPEG bytes. It also writes supplied bytes over the
 * shared capture.jpg in the OCR directory.
 */
using Android.Content;
using Android.Graphics;
using Java.IO;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(ZalleTo.Droid.MathPixProcessor_Android))]

namespace ZalleTo.Droid
{
    public class MathPixProcessor_Android : Java.Lang.Object, IMathPixProcessor
    {
        public MathPixProcessor_Android()
        {
        }

        public byte[] GetImageDataFromCrop(int pageWidth, int pageHeight, string filepath, Xamarin.Forms.Rectangle rect)
        {
            // Decoding and compressing block on .Result, so callers wait synchronously for both.
            var bitmap = BitmapFactory.DecodeFileAsync(filepath, new BitmapFactory.Options()).Result;

            //scale calcs
            rect = ScaleCrop(pageWidth, pageHeight, bitmap.Width, bitmap.Height, rect);

            //convert rect into ints
            var left = (int)rect.Left;
            // Coordinates are truncated to whole pixels before cropping.
            var top = (int)rect.Top;
            var width = (int)(rect.Right - left);
            var height = (int)(rect.Bottom - top);

            bitmap = Bitmap.CreateBitmap(bitmap, left, top, width, height);

            var stream = new System.IO.MemoryStream();

            // JPEG quality 50 into memory. The stream and both bitmaps are released only after the
            // bytes are copied out.
            var test = bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 50, stream).Result;

            var compressedImage = stream.ToArray();

            stream.Dispose();
            bitmap.Dispose();

            return compressedImage;
        }

        /// <summary>
        /// Scales a page-space rectangle to image pixels. For a page of 400x600 and an image of
        /// 1200x1800 the scale is 3, so left 10, top 20, right 110, bottom 220 becomes (30, 60)
        /// with width 300 and height 600.
        /// </summary>
        Xamarin.Forms.Rectangle ScaleCrop(int pageWidth, int pageHeight, int imageWidth, int imageHeight, Xamarin.Forms.Rectangle rect)
        {
            var scaleX = (float)imageWidth / pageWidth;
            var scaleY = (float)imageHeight / pageHeight;

            var x1 = rect.Left * scaleX;
            var y1 = rect.Top * scaleY;

            var x2 = rect.Right * scaleX;
            var y2 = rect.Bottom * scaleY;

            return new Xamarin.Forms.Rectangle(x1, y1, x2 - x1, y2 - y1);
        }

        public void SaveCroppedImage(byte[] data, int width, int height)
        {
            var SaveFolder = Settings.GetOCRDirectory();
            var filename = "capture.jpg";

            try
            {
                // I/O failures are logged, not rethrown, so the caller gets no signal that the
                // write failed.
                using (Java.IO.FileOutputStream streamWriter = new Java.IO.FileOutputStream(new Java.IO.File(SaveFolder + filename)))
                {
                    streamWriter.Write(data);
                    streamWriter.Flush();
                }
            }
            catch (IOException ex)
            {
                Globals.LogException("ZalleTo.Droid.MathPixProcessor_Android.SaveCroppedImage", ex);
            }
        }
    }
}
