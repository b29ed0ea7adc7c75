/*
 * Static helpers for the Android side: checking email and password input, converting dp to pixels,
 * writing framed debug log entries and reading the stored OCR capture into a byte array. The
 * methods share no state and can be called in any order.
 */
using System;
using System.IO;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Content.Res;

namespace ZalleTo.Droid
{
    public class AndroidHelper
    {

        /// <summary>
        /// Null, empty or whitespace input gives false. Otherwise the text must match the platform
        /// email pattern and must not contain one excluded domain, compared after lower-casing.
        /// </summary>
        public static bool IsEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) { return false; }
            return Android.Util.Patterns.EmailAddress.Matcher(email).Matches() && !email.ToLower().Contains("@syvilin.example");
        }

        public static bool IsPassword(string password)
        {
            if (string.IsNullOrWhiteSpace(password)) { return false; }
            // Any non-blank string longer than four characters passes: "abcd" fails and "abcde"
            // passes.
            return password.Length > 4;
        }

        public static int DipsToPixels(Context context, int dp)
        {
            // ApplyDimension returns a float and the cast truncates it, so 3 dp at a density of
            // 1.5 gives 4.5, which becomes 4 pixels.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, context.Resources.DisplayMetrics);
        }

        public static void LogMessage(string tag, string msg)
        {
            // Separator lines above and below the message make the entry easy to spot in logcat at
            // debug level.
            string logMsg = System.Environment.NewLine + "*********************************************" + 
                                System.Environment.NewLine + msg + System.Environment.NewLine + 
                                "*********************************************" + System.Environment.NewLine;
            Android.Util.Log.Debug(tag, logMsg);
        }

        public static void LogException(string tag, System.Exception ex)
        {
            // Same frame as LogMessage, with the stack trace added after the exception message.
            string logMsg = System.Environment.NewLine + "*********************************************" + 
                                System.Environment.NewLine + ex.Message + System.Environment.NewLine + ex.StackTrace + 
                                System.Environment.NewLine + "*********************************************" + System.Environment.NewLine;
            Android.Util.Log.Debug(tag, logMsg);
        }

        public static byte[] GetOCRImage()
        {
            // FileMode.Open throws if capture.jpg is missing from the OCR directory, so callers
            // get an exception rather than an empty array.
            using (Stream reader = new FileStream(Settings.GetOCRDirectory() + "capture.jpg", FileMode.Open, FileAccess.Read))
            {
                byte[] rawImageData = new Byte[reader.Length];
                int bytesReadCount = 0;
                while (true)
                {
                    // Read may return fewer bytes than requested, so each pass fills the remaining
                    // tail until a read returns zero.
                    int count = reader.Read(rawImageData, bytesReadCount, rawImageData.Length - bytesReadCount);
                    bytesReadCount += count;

                    if (count <= 0)
                        break;
                }
                return rawImageData;
            }
        }
    }
}
