/*
 * Runs math recognition on a grayscale image and returns the labels of the items it finds, joined
 * by single spaces. Each call builds its own RecognitionEngine and gives recognition a
 * cancellation token set to a 10-second limit. Any exception yields an empty string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V7.App;
using Ocr;



namespace ZalleTo.Droid
{
    public class OcrHelper
    {
	    /// <summary>
	    /// The timeout is in milliseconds, so 10000 gives a 10-second limit.
	    /// </summary>
	    const int TimeOut = 10000;

		Task<RecognitionEngine> _loadTask;

		// debug
		public string NFout = "";

		public OcrHelper()
		{
		}

		public async Task<string> ProcessBitmapAsync(byte[] grayscale, int width, int height, int rotation)
		{
            RecognitionEngine engine = new RecognitionEngine();
            try
            {
                var image = new PageImage(grayscale, width, height, engine, rotation, false);
                var cts = new System.Threading.CancellationTokenSource(TimeOut);
                cts.CancelAfter(TimeOut);
                // The joined result is also kept in NFout for inspection. If the call throws,
                // NFout keeps its earlier value.
                NFout = string.Join(" ", image.FindMath(cts.Token).Select(x => x.GetLabel()));
                return NFout;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
