/*
 * Base object handed to a web view as a JavaScript bridge. It forwards loading-indicator and
 * analytics calls to the drawer activity. Export exposes each method to Java, and the
 * JavascriptInterface attribute makes it callable from page script.
 */
using Android.Webkit;
using Java.Interop;

namespace ZalleTo.Droid
{
    public class JavascriptInterface : Java.Lang.Object
    {
        protected DrawerActivity ParentActivity { get; set; }

        public JavascriptInterface(DrawerActivity activity)
        {
            ParentActivity = activity;
        }

        [Export]
        [JavascriptInterface]
        public void ShowLoading()
        {
            ParentActivity.ShowLoading();
        }

        [Export]
        [JavascriptInterface]
        public void HideLoading()
        {
            ParentActivity.HideLoading();
        }

        [Export]
        [JavascriptInterface]
        public void GoogleAnalyticsEvent(string data)
        {
            ParentActivity.GoogleAnalyticsEvent(data);
        }
    }
}
