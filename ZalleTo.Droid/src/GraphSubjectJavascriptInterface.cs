/*
 * Extends the base JavaScript bridge with problem-page actions: keyboard control, graph
 * completion, page-loaded notice and opening the camera. Each one forwards directly to the problem
 * activity. Android calls these methods on a web view background thread, not the UI thread.
 */
using Android.Webkit;
using Java.Interop;

namespace ZalleTo.Droid
{
    public class GraphSubjectJavascriptInterface : JavascriptInterface
    {
        protected ProblemActivity Activity;

        public GraphSubjectJavascriptInterface(ProblemActivity activity)
            : base(activity)
        {
            Activity = activity;
        }

        [Export]
        [JavascriptInterface]
        public void HideKeyboard()
        {
            Activity.HideKeyboard();
        }

        [Export]
        [JavascriptInterface]
        public void ShowKeyboard()
        {
            Activity.ShowKeyboard();
        }

        [Export]
        [JavascriptInterface]
        public void GraphDone()
        {
            Activity.GraphDone();
        }

        [Export]
        [JavascriptInterface]
        public void PageLoaded()
        {
            Activity.PageLoaded();
        }

        [Export]
        [JavascriptInterface]
        public void OpenCamera(string data)
        {
            Activity.OpenCamera(data);
        }
    }
}
