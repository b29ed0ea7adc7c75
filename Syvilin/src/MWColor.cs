/*
 * Holds a colour as four bytes, built from RGB components or a packed ARGB integer, and converts
 * it to an SKColor for SkiaSharp drawing.
 */
using SkiaSharp;

namespace Syvilin
{
    /// <summary>
    /// An opaque or ARGB colour, as System.Drawing.Color.
    /// </summary>
    public struct MWColor
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public MWColor(int r, int g, int b)
        {
            // Colours built from three components are always opaque; only the packed form sets any
            // other alpha.
            A = 255;
            // Each cast keeps only the low byte, so 256 becomes 0 and -1 becomes 255; no range
            // check is made.
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
        }

        public static MWColor Black { get { return new MWColor(0, 0, 0); } }
        public static MWColor Red { get { return new MWColor(255, 0, 0); } }
        public static MWColor Gray { get { return new MWColor(128, 128, 128); } }
        public static MWColor White { get { return new MWColor(255, 255, 255); } }

        public static MWColor FromArgb(int r, int g, int b)
        {
            return new MWColor(r, g, b);
        }

        /// <summary>
        /// A packed 32-bit value, alpha in the top byte: -16776961 (0xFF0000FF) is opaque blue.
        /// </summary>
        public static MWColor FromArgb(int argb)
        {
            MWColor color = new MWColor((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
            // Alpha is set after construction because the constructor always sets it to 255.
            color.A = (byte)((argb >> 24) & 0xFF);
            return color;
        }

        internal SKColor ToSKColor()
        {
            return new SKColor(R, G, B, A);
        }
    }
}
