/*
 * Holds static helpers for a one-button alert, a yes/no prompt that answers a WebView JavaScript
 * dialog, and reading a bundled asset as text.
 */
using System.IO;
using Android.App;
using Android.Content;
using Android.Webkit;

namespace ZalleTo.Droid
{
    class UtilityHelper
    {
        public static void AlertDialog(Context context, string message)
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(context);
            alert.SetMessage(message);
            // The single neutral button is labelled "OK" in code, not taken from a string
            // resource.
            alert.SetNeutralButton("OK", (sender, args) =>
            {
                alert.Dispose();
            });
            alert.Show();
        }

        /// <summary>
        /// Yes calls Confirm and No calls Cancel on the JsResult, which lets the waiting page
        /// script continue with that answer.
        /// </summary>
        public static void YesNoDialog(Context context, string message, JsResult result)
        {
            Android.App.AlertDialog.Builder YesNoAlert = new Android.App.AlertDialog.Builder(context);
            YesNoAlert.SetTitle("");
            YesNoAlert.SetMessage(message);
            YesNoAlert.SetPositiveButton("Yes", (sender, args) =>
            {
                result.Confirm();
            });
            YesNoAlert.SetNegativeButton("No", (sender, args) =>
            {
                result.Cancel();
            });
            YesNoAlert.Show();
        }

        public static string ReadAssetFile(string filename)
        {
            // Reads the whole asset from the APK's assets folder into one string using the
            // StreamReader default UTF-8 decoding. The reader and stream are closed before
            // returning.
            var stream = Application.Context.Assets.Open(filename);
            var sr = new StreamReader (stream);
            var tmpStr = sr.ReadToEnd ();
            sr.Close ();
            stream.Close ();
            return tmpStr;
        }
    }
}
