/*
 * Gives shared code one static entry point to platform services and app-wide state. Each
 * forwarding method looks up the IGlobals implementation through Xamarin.Forms DependencyService
 * on every call and passes its arguments straight through. The public static fields are mutable
 * app-wide strings and flags that any code can read or write without locking, so a reader sees
 * whatever was last assigned. The viewport URL methods append a fixed page name to ApiClient's Web
 * base URL, so they follow whichever environment that URL reflects.
 */
using System;
using Xamarin.Forms;

namespace ZalleTo
{
    //
    // Forwards to the platform's IGlobals implementation, and holds the app-wide state that the
    // shared code and the platform screens pass to each other.
    //
    public static class Globals
    {
        /// <summary>
        /// These strings start empty rather than null, so readers can use them before anything
        /// assigns them.
        /// </summary>
        public static string capturetext = "";
        public static string cameradetails = "";
        public static string filename = "";
        public static bool OcrStored = false;
        public static bool ShouldLogOut = false;
        public static bool ShouldClearChat = false;
        public static bool AndroidCameraActive = false;
        public static bool UpgradeAllowed = true;
        private static int historyPages = 0;

        public static void Navigate(string url)
        {
            DependencyService.Get<IGlobals>().Navigate(url);
        }
        public static string GetVersion()
        {
            return DependencyService.Get<IGlobals>().GetVersion();
        }
        public static string GetCulture()
        {
            return DependencyService.Get<IGlobals>().GetCulture();
        }
        public static bool isEnglish()
        {
            // True whenever the platform does not report the culture as foreign, so any culture it
            // does not flag counts as English.
            return !DependencyService.Get<IGlobals>().IsForeign();
        }
        public static string GetDeviceName()
        {
            return DependencyService.Get<IGlobals>().GetDeviceName();
        }
        public static string GetDeviceString()
        {
            return DependencyService.Get<IGlobals>().GetDeviceString();
        }
        public static void LogMessage(string tag, string msg)
        {
            DependencyService.Get<IGlobals>().LogMessage(tag, msg);
        }
        public static void LogException(string tag, Exception ex)
        {
            DependencyService.Get<IGlobals>().LogException(tag, ex);
        }
        public static string GetLocalizedString(string key)
        {
            return DependencyService.Get<IGlobals>().GetLocalizedString(key);
        }
        public static decimal GetFontScale()
        {
            return DependencyService.Get<IGlobals>().GetFontScale();
        }
        public static byte[] GetOCRImage()
        {
            return DependencyService.Get<IGlobals>().GetOCRImage();
        }
        /// <summary>
        /// When a caller gives no value, the platform tracker receives an empty string rather than
        /// null.
        /// </summary>
        public static void TrackEvent(string category, string action, string label, string value = "")
        {
            DependencyService.Get<IGlobals>().TrackEvent(category, action, label, value);
        }

        /// <summary>
        /// Chat and editor both live in the one viewport page, so either target goes to the chat
        /// client.
        /// </summary>
        public static void InjectJS(string js, WebViewType target)
        {
            // A new ChatClient is built for each call, so no client instance is kept between
            // injections.
            new ChatClient().EvalJs(js);
        }

        public static void ResetHistoryPages()
        {
            historyPages = 0;
        }

        /// <summary>
        /// "Pre-Algebra" gives "prealgebra": the form used in keyboard file and resource names.
        /// </summary>
        public static string StripSubject(string subject)
        {
            // Spaces are removed first, then hyphens, then the text is lowercased; a null subject
            // throws at the first Replace.
            return subject.Replace(" ", "").Replace("-", "").ToLower();
        }

        // The viewport pages are served by the Web host of the chosen environment.
        public static string ChatViewportUrl()
        {
            // No separator is inserted, so each viewport URL is well formed only if the Web base
            // URL already ends with a slash.
            return ApiClient.GetBaseUrl(ApiClient.Service.Web) + "AppsChat";
        }
        public static string StepsViewportUrl()
        {
            return ApiClient.GetBaseUrl(ApiClient.Service.Web) + "AppsSteps";
        }
        public static string GraphViewportUrl()
        {
            return ApiClient.GetBaseUrl(ApiClient.Service.Web) + "AppsGraph";
        }
        public static string GraphSubjectViewportUrl()
        {
            return ApiClient.GetBaseUrl(ApiClient.Service.Web) + "AppsGraphSubject";
        }
        public static string DefinitionViewportUrl()
        {
            return ApiClient.GetBaseUrl(ApiClient.Service.Web) + "AppsDefinition";
        }
    }
}
