/*
 * Drives MathPixForm's send button against the backend on a fresh database, with the cropped
 * picture supplied by the test through GivenCrop rather than taken from a page. Send stores the
 * picture, builds a form, taps its only icon button and waits for whichever of the form's two
 * events comes first, giving null when the error event wins. The first test compares the form's
 * answer with what the local OCR engine reads from the same drawn picture; the second expects the
 * error event for a blank page and for bytes that are no image.
 */
extern alias backend;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ocr;
using Ocr.Parser;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZalleTo.Tests.Ocr;
using ZalleTo.Tests.Shared;

namespace ZalleTo.Tests.Backend
{
    /// <summary>MathPixForm's send button: the crop posted to the backend's v3/latex and the answer's event.</summary>
    public class LatexTests
    {
        /// <summary>The platform's crop: the picture the test gives.</summary>
        class GivenCrop : IMathPixProcessor
        {
            /// <summary>
            /// Static because DependencyService creates its own GivenCrop; Send sets it before each
            /// tap.
            /// </summary>
            public static byte[] Image;
            public byte[] GetImageDataFromCrop(int pageWidth, int pageHeight, string filepath, Rectangle rect) => Image;
            public void SaveCroppedImage(byte[] data, int width, int height) { }
        }

        public LatexTests()
        {
            backend::Backend.Server.Start(Path.Combine(Path.GetTempPath(), "zalleto-backend-" + Guid.NewGuid() + ".db"));
            AppState.Start();
            DependencyService.Register<IMathPixProcessor, GivenCrop>();
            // The form posts the crop to whatever address this variable holds; here it is the
            // local backend's latex route.
            Environment.SetEnvironmentVariable("ZALLETO_MATHPIX_URL", "http://localhost:50759/v3/latex");
        }

        /// <summary>Taps send on a new form; the AsciiMath and confidence found, or null when the form reports an error.</summary>
        static Tuple<string, decimal> Send(byte[] image)
        {
            GivenCrop.Image = image;
            var form = new MathPixForm(true, 360, 640, 720, 1280, "capture.jpg", 720, 1280, false);
            var answer = new TaskCompletionSource<Tuple<string, decimal>>();
            // TrySetResult lets only the first event set the answer; a later event is ignored
            // instead of throwing.
            form.AsciiMathFound += (asciiMath, confidence) => answer.TrySetResult(Tuple.Create(asciiMath, confidence));
            form.AsciiMathError += () => answer.TrySetResult(null);
            ((IButtonController)((AbsoluteLayout)form.Content).Children.OfType<IconButton>().Single()).SendClicked();
            // Fails after sixty seconds rather than hanging when neither event fires.
            Assert.True(answer.Task.Wait(60000));
            return answer.Task.Result;
        }

        [Fact]
        public void ADrawnExpressionComesBackAsTheEngineReadsIt()
        {
            var gray = DrawnExpression.Draw("2x+3=7");
            var read = new PageImage(gray, DrawnExpression.Width, DrawnExpression.Height, Engine.Shared, 0, false).FindMath();
            // The expected text is the engine's labels joined with spaces and converted to
            // AsciiMath, the same reading the backend is expected to give.
            var expected = NeighborFormatParser.AsciiMath(string.Join(" ", read.Select(x => x.GetLabel())));

            var png = SKImage.FromPixelCopy(new SKImageInfo(DrawnExpression.Width, DrawnExpression.Height, SKColorType.Gray8, SKAlphaType.Opaque), gray).Encode(SKEncodedImageFormat.Png, 100).ToArray();
            // Until 002's weights are trained the engine may read nothing: then the form reports an error too.
            var found = Send(png);
            // An empty expected reading means the form should report an error, which Send turns
            // into null.
            Assert.Equal(string.IsNullOrEmpty(expected) ? null : expected, found?.Item1);
            if (found != null)
            {
                // Confidence is only checked to lie between 0 and 1 inclusive.
                Assert.InRange(found.Item2, 0m, 1m);
            }
        }

        [Fact]
        public void ABlankPageOrAnUndecodablePictureIsNotRead()
        {
            // A page with nothing drawn, sent as JPEG at quality 50.
            var blank = SKImage.FromPixelCopy(new SKImageInfo(DrawnExpression.Width, DrawnExpression.Height, SKColorType.Gray8, SKAlphaType.Opaque), DrawnExpression.Draw("")).Encode(SKEncodedImageFormat.Jpeg, 50).ToArray();
            Assert.Null(Send(blank));
            // Three bytes that match no image format.
            Assert.Null(Send(new byte[] { 1, 2, 3 }));
        }
    }
}
