/*
 * Exposes four StepsActivity methods to the page's JavaScript: opening the glossary, the
 * page-loaded notice, showing the upgrade and requesting a tutor. Each call is forwarded unchanged
 * to the activity. WebView delivers these calls on its own bridge thread, not on the UI thread.
 */
using Android.Webkit;
using Java.Interop;

namespace ZalleTo.Droid
{
    public class StepsJavascriptInterface : JavascriptInterface
    {
        private StepsActivity Activity;

        public StepsJavascriptInterface(StepsActivity activity) : base(activity)
        {
            Activity = activity;
        }

        [Export]
        [JavascriptInterface]
        public void OpenGlossary(string data)
        {
            Activity.OpenGlossary(data);
        }

        [Export]
        [JavascriptInterface]
        public void PageLoaded()
        {
            Activity.PageLoaded();
        }

        [Export]
        [JavascriptInterface]
        public void ShowUpgrade()
        {
            Activity.DoUpgrade();
        }

        [Export]
        [JavascriptInterface]
        public void StudentRequestsTutor(string data)
        {
            Activity.StudentRequestsTutor(data);
        }
    }
}
