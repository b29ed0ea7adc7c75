/*
 * Renders a string into a 640×240 grey bitmap with the DejaVu Sans font and returns its pixel
 * bytes. Characters are drawn one at a time from x = 220: plain ones at size 48 on a baseline of
 * 137, raised ones at size 30 on a baseline of 112. Each character moves the pen by its own
 * measured width.
 */
using SkiaSharp;

namespace ZalleTo.Tests.Ocr
{
    /// <summary>
    /// Draws an expression in DejaVu Sans, black on white, as the 8-bit grey bytes PageImage reads.
    /// A '^' raises the character after it as an exponent.
    /// </summary>
    internal static class DrawnExpression
    {
        public const int Width = 640;
        public const int Height = 240;

        public static byte[] Draw(string text)
        {
            // The font is read from a fixed system path, so that file must exist on the machine
            // running the tests.
            using (var typeface = SKTypeface.FromFile("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"))
            using (var font = new SKFont(typeface, 48))
            using (var small = new SKFont(typeface, 30))
            using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
            using (var bitmap = new SKBitmap(new SKImageInfo(Width, Height, SKColorType.Gray8, SKAlphaType.Opaque)))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.White);
                float x = 220;
                for (int i = 0; i < text.Length; i++)
                {
                    var raised = text[i] == '^';
                    if (raised)
                    {
                        // Steps past the '^' so that the following character is the one drawn
                        // raised.
                        i++;
                    }
                    var s = text[i].ToString();
                    canvas.DrawText(s, x, raised ? 112 : 137, raised ? small : font, paint);
                    // The advance uses the font the character was drawn with, so for "x^2" the 2
                    // starts right after the 48-px x and the + after the narrower 30-px 2.
                    x += (raised ? small : font).MeasureText(s);
                }
                // One byte per pixel in Gray8, so the result is 640 × 240 = 153,600 bytes.
                return bitmap.Bytes;
            }
        }
    }
}
