/*
 * Contract that crops an image from a file into bytes and saves cropped data.
 */
namespace ZalleTo
{
	public interface IMathPixProcessor
	{
		byte[] GetImageDataFromCrop (int pageWidth, int pageHeight, string filepath, Xamarin.Forms.Rectangle rect);

		void SaveCroppedImage (byte[] data, int width, int height);
	}
}
