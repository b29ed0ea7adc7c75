using System;
using System.Linq;
using System.Threading;
using Ocr;
using Ocr.Parser;
using SkiaSharp;

namespace OcrExample
{
    /// <summary>
    /// Reads the math in an image: dotnet run --project examples/Ocr -- image.png
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: OcrExample image.png");
                return 2;
            }

            // Decode to 8-bit grey, one byte a pixel, row by row: what PageImage reads.
            int width, height;
            byte[] gray;
            using (var decoded = SKBitmap.Decode(args[0]))
            {
                if (decoded == null)
                {
                    Console.Error.WriteLine("cannot decode " + args[0]);
                    return 1;
                }
                width = decoded.Width;
                height = decoded.Height;
                using (var grey = new SKBitmap(new SKImageInfo(width, height, SKColorType.Gray8, SKAlphaType.Opaque)))
                using (var canvas = new SKCanvas(grey))
                {
                    canvas.Clear(SKColors.White);
                    canvas.DrawBitmap(decoded, 0, 0);
                    gray = grey.Bytes;
                }
            }

            // As 004's OcrHelper does: an engine, the page at rotation 0, FindMath with a 10 s limit.
            var engine = new RecognitionEngine();
            var page = new PageImage(gray, width, height, engine, 0, false);
            var cts = new CancellationTokenSource(10000);
            var tokens = string.Join(" ", page.FindMath(cts.Token).Select(x => x.GetLabel()));

            Console.WriteLine("tokens:    " + tokens);
            Console.WriteLine("asciimath: " + (NeighborFormatParser.AsciiMath(tokens) ?? "(does not parse)"));
            return 0;
        }
    }
}
