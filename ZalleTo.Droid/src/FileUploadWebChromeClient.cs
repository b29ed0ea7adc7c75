/*
 * Handles web view file-input requests for the problem activity by launching the system file
 * chooser and leaving the callback on the activity for its result handler.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using System;

namespace ZalleTo.Droid
{
    public class FileUploadWebChromeClient : WebChromeClient
    {
        public const int FileUploadCode = 123;

        private ProblemActivity Activity;

        public FileUploadWebChromeClient(ProblemActivity activity)
        {
            Activity = activity;
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            // The callback is stored before launch so the activity can deliver the chosen files
            // when request code 123 returns.
            Activity.UploadMessage = filePathCallback;

            Intent i = fileChooserParams.CreateIntent();

            try
            {
                Activity.StartActivityForResult(i, FileUploadCode);
            }
            catch (Exception e)
            {
                // If no chooser can start, the callback is cleared and false is returned, which
                // tells the web view no chooser is showing.
                Activity.UploadMessage = null;
                Toast.MakeText(Activity, Resource.String.upload_failed, ToastLength.Long).Show();
                return false;
            }

            return true;
        }
    }
}
