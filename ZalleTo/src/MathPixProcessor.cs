/*
 * Each call looks up the platform implementation through the Xamarin.Forms DependencyService, then
 * passes its arguments and any return value through unchanged, so an implementation must be
 * registered before either method runs.
 */
using Xamarin.Forms;

namespace ZalleTo
{
    //
    // Forwards to the platform's IMathPixProcessor implementation
    //
    public static class MathPixProcessor
    {
        public static byte[] GetImageDataFromCrop(int pageWidth, int pageHeight, string filepath, Rectangle rect)
        {
            return DependencyService.Get<IMathPixProcessor>().GetImageDataFromCrop(pageWidth, pageHeight, filepath, rect);
        }
        public static void SaveCroppedImage(byte[] data, int width, int height)
        {
            DependencyService.Get<IMathPixProcessor>().SaveCroppedImage(data, width, height);
        }
    }
}
