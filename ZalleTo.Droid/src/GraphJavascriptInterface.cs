/*
 * Lets JavaScript in the graph page call back into GraphActivity: GraphDone forwards to the
 * activity, and PageLoaded does nothing.
 */
using Android.Webkit;

using Java.Interop;

namespace ZalleTo.Droid
{
    public class GraphJavascriptInterface : JavascriptInterface
    {
        protected GraphActivity Activity;

        public GraphJavascriptInterface(GraphActivity activity) : base(activity)
        {
            Activity = activity;
        }

        /// <summary>
        /// Export and JavascriptInterface together make the method visible to page script through
        /// the WebView bridge.
        /// </summary>
        [Export]
        [Android.Webkit.JavascriptInterface]
        public void GraphDone()
        {
            Activity.GraphDone();
        }

        [Export]
        [Android.Webkit.JavascriptInterface]
        public void PageLoaded()
        {
        }
    }
}
