/*
 * Photographs a drawn problem through the app's camera screens and checks that the crop is read by
 * the backend and published to the page. DrawnProblem writes the picture the host's camera command
 * will return; the camera test then moves the crop, submits it to an empty area, to a refusing
 * address and to the latex route, checking that the app stays on the crop screen until a reading
 * comes back. The other tests cover a refused camera permission and the legacy camera chosen when
 * the SDK level is set below 28.
 */
using System;
using System.IO;
using Android.OS;
using Android.Runtime;
using SkiaSharp;
using Xunit;
using ZalleTo.Tests.Ocr;

namespace ZalleTo.Tests.Droid
{
    /// <summary>Photographing a problem: camera, permission, crop, recognition by the backend's v3/latex.</summary>
    public class CameraTests : DroidTest
    {
        /// <summary>"2x+3=7" as ProblemActivity publishes it: Base64 of the UTF-8 text.</summary>
        static readonly string Problem = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("2x+3=7"));

        /// <summary>A drawn "2x+3=7" as a PNG file: what the camera sees.</summary>
        static string DrawnProblem()
        {
            // The same file name is used on every call, so the file is overwritten.
            var file = Path.Combine(Path.GetTempPath(), "zalleto-camera-2x+3=7.png");
            var info = new SKImageInfo(DrawnExpression.Width, DrawnExpression.Height, SKColorType.Gray8, SKAlphaType.Opaque);
            // Gray8 and opaque as drawn, encoded as PNG at quality 100.
            File.WriteAllBytes(file, SKImage.FromPixelCopy(info, DrawnExpression.Draw("2x+3=7")).Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return file;
        }

        [Fact]
        public void APhotographedProblemCroppedByTouchIsPublishedAsOcr()
        {
            Launch();
            Run("js OpenCamera");
            Run("camera " + DrawnProblem());
            Run("tap camphoto_shutter");
            // Taking the picture moves on to the crop screen.
            Assert.StartsWith("activity MathPixActivity", Screen());

            // The crop's bottom edge dragged above the problem: nothing to read, the crop screen stays.
            Run("drag 972 1152 972 900");
            Run("tap Submit your problem");
            var screen = Screen();
            Assert.StartsWith("activity MathPixActivity", screen);
            Assert.Contains("toast: Could not find any math in the picture.", screen);

            // Starts where the previous drag ended, so it moves the same handle again.
            Run("drag 972 900 780 1040");
            // The upload refused with an error status: the error is shown and the button answers again.
            System.Environment.SetEnvironmentVariable("ZALLETO_MATHPIX_URL", "http://localhost:50759/v3/refused");
            Run("tap Submit your problem");
            Assert.Contains("toast: Could not find any math in the picture.", Screen());
            // Restored before the next submit and for later tests in the run.
            System.Environment.SetEnvironmentVariable("ZALLETO_MATHPIX_URL", "http://localhost:50759/v3/latex");
            Run("tap Submit your problem");
            screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            // Only the published text is checked; the confidence value is not.
            Assert.Contains("script: $.publish('ocr/mathpix', [{\"text\":\"" + Problem + "\",\"confidence\":", screen);
            Assert.DoesNotContain("crash", screen);
        }

        [Fact]
        public void ARefusedCameraPermissionOpensNoCameraAndForGoodPointsToTheSettings()
        {
            Launch();
            // A refusal the user may be asked about again: no settings button yet.
            Run("permission camera deny");
            Run("js OpenCamera");
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.DoesNotContain("btnSettings", screen);

            // A refusal for good: the screen offers a button that opens the app's settings page
            // and goes away once tapped.
            Run("permission camera never");
            Run("js OpenCamera");
            screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("btnSettings", screen);
            Run("tap btnSettings");
            screen = Screen();
            Assert.Contains("intent: ", screen);
            Assert.Contains("APPLICATION_DETAILS_SETTINGS", screen);
            Assert.DoesNotContain("btnSettings", screen);
        }

        [Fact]
        public void BelowSdk28TheLegacyCameraTakesThePictureTheSameWay()
        {
            Launch();
            // OMr1 is API level 27; set after the launch and before the camera opens, so only the
            // camera choice sees it.
            AndroidHost.SdkInt = BuildVersionCodes.OMr1;
            Run("js OpenCamera");
            Assert.StartsWith("activity CameraLegacyActivity", Screen());
            Run("camera " + DrawnProblem());
            // The legacy screen has its own capture button.
            Run("tap camera_capture_button");
            Assert.StartsWith("activity MathPixActivity", Screen());
            // No drag here: the crop as first shown is submitted.
            Run("tap Submit your problem");
            var screen = Screen();
            Assert.StartsWith("activity ProblemActivity", screen);
            Assert.Contains("script: $.publish('ocr/mathpix', [{\"text\":\"" + Problem + "\",\"confidence\":", screen);
        }
    }
}
