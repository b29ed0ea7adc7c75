/*
 * Renders the tagged string in args[0] with clsFprint onto an 800×300 white 24-bit bitmap,
 * starting at (20, 100) in GalmevexFont at size 48. It saves the bitmap to the path in args[1] and
 * prints the end point that fPrint returns, with MaxX and saveBottomY. With fewer than two
 * arguments it prints usage and exits with 2.
 */
using System;
using Syvilin;

namespace Fprint
{
    /// <summary>
    /// Draws an FPRINT-tagged string with clsFprint.fPrint and saves it as a PNG:
    ///   dotnet run --project examples/Fprint -- "x&lt;E&gt;2&lt;e&gt;+&lt;F&gt;1/2&lt;f&gt;" out.png
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Fprint \"<tagged string>\" out.png");
                return 2;
            }
            MWBitmap bitmap = new MWBitmap(800, 300, MWPixelFormat.Format24bppRgb);
            MWGraphics graphics = new MWGraphics(bitmap);
            graphics.Clear(MWColor.White);

            clsFprint fprint = new clsFprint();
            fprint.Font = new MWFont("GalmevexFont", 48);
            fprint.X = 20;
            fprint.Y = 100;
            MWPoint end = fprint.fPrint(args[0], graphics);
            bitmap.Save(args[1]);

            Console.WriteLine("end=({0},{1}) MaxX={2} saveBottomY={3}", end.X, end.Y, fprint.MaxX, fprint.saveBottomY);
            return 0;
        }
    }
}
