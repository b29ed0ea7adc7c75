/*
 * Exposes methods that page script in a WebView can call by name, and each one forwards to the
 * ProblemActivity given to the constructor. Every method carries both [Export], which makes it
 * visible to the Java side, and [JavascriptInterface], which makes it reachable from JavaScript;
 * without both, the page could not call it. Most methods pass their string argument through
 * unchanged, while a few call a differently named activity method or drop the argument. Android
 * runs these bridge calls on a WebView thread rather than the UI thread, so the activity methods
 * they reach must handle that.
 */
using Android.Webkit;
using Java.Interop;

using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using Android.Content.Res;

namespace ZalleTo.Droid
{
    public class ChatJavascriptInterface : JavascriptInterface
    {
        /// <summary>
        /// Set once in the constructor; every bridge method below dispatches to this instance.
        /// </summary>
        protected ProblemActivity Activity;
            
        public ChatJavascriptInterface(ProblemActivity activity) : base(activity)
        {
            Activity = activity;
        }

        /// <summary>
        /// Passes the editor state string from the page through to the activity as is.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void EditorState(string data)
        {
            Activity.EditorState(data);
        }

        [Export]
        [JavascriptInterface]
        public void OpenGlossary(string data)
        {
            Activity.OpenGlossary(data);
        }

        [Export]
        [JavascriptInterface]
        public void OpenCamera(string data)
        {
            Activity.OpenCamera(data);
        }

        [Export]
        [JavascriptInterface]
        public void ShowTopics(string data)
        {
            Activity.ShowTopics(data);
        }

        /// <summary>
        /// Calls the same ShowTopics as the method above, so the page sees no difference between
        /// the two calls.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void ShowTopicsInfinite(string data)
        {
            Activity.ShowTopics(data);
        }

        /// <summary>
        /// The activity method has a different name (LoadNextTopicPage) from the one the page
        /// calls.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void NextTopicPage(string data)
        {
            Activity.LoadNextTopicPage(data);
        }

        /// <summary>
        /// Forwards to LoadTopicsForSearch, another name mismatch between the page and the
        /// activity.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void TopicsForSearch(string data)
        {
            Activity.LoadTopicsForSearch(data);
        }

        [Export]
        [JavascriptInterface]
        public void ShowRateSolution(string data)
        {
            Activity.ShowRateSolution(data);
        }

        [Export]
        [JavascriptInterface]
        public void ViewStepsClick(string data)
        {
            Activity.ViewStepsClick(data);
        }

        [Export]
        [JavascriptInterface]
        public void ShowLogin()
        {
            Activity.ShowLogin(  );
        }


        [Export]
        [JavascriptInterface]
        public void OpenGraph(string data)
        {
            Activity.OpenGraph(data);
        }

        [Export]
        [JavascriptInterface]
        public void OpenExamples()
        {
            Activity.OpenExamples();
        }

        /// <summary>
        /// A tap in the chat area hides the soft keyboard, and focus in the editor (below) shows it
        /// again.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void ChatTapped()
        {
            Activity.HideKeyboard();
        }

        [Export]
        [JavascriptInterface]
        public void EditorFocus()
        {
            Activity.ShowKeyboard();
        }

        [Export]
        [JavascriptInterface]
        public void StartTutorial()
        {
            Activity.StartTutorial();
        }
        
        [Export]
        [JavascriptInterface]
        public void PageLoaded()
        {
            Activity.PageLoaded();
        }

        [Export]
        [JavascriptInterface]
        public void AppStore()
        {
            Activity.AppStore();
        }

        /* Tutor */
        [Export]
        [JavascriptInterface]
        public void StudentRequestsTutor(string data)
        {
            // no action needed
        }

        /// <summary>
        /// The invite data goes to TutorSessionStarted, which marks the start of a tutor session in
        /// the activity.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void TutorAcceptedInvite(string data)
        {
            Activity.TutorSessionStarted(data);
        }

        

        /// <summary>
        /// Calls EndTutorSession with no data; the page reports only that the student's room has
        /// finished.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void RoomFinishedStudent()
        {
            Activity.EndTutorSession();
        }

        /// <summary>
        /// The rating data is not used; this call only hides the keyboard.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void ShowRateTutor(string data)
        {
            Activity.HideKeyboard();
        }

        [Export]
        [JavascriptInterface]
        public void ShowUpgrade()
        {
        
            Activity.ShowUpgrade();
        }


        /// <summary>
        /// The page sends no argument, so an empty string is passed to OpenSpeechToText.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void SpeechToText()
        {
            Activity.OpenSpeechToText(string.Empty);
        }

        [Export]
        [JavascriptInterface]
        public void ShowInAppRating()
        {
            Activity.ShowInAppRating();
        }
        
        [Export]
        [JavascriptInterface]
        public void SurveyOpenDialog(string data)
        {
            Activity.ShowSurveyDetailDialog(data);
        }

        [Export]
        [JavascriptInterface]
        public void AppShareBubble()
        {
            Activity.ShowAppShare();
        }


        /// <summary>
        /// Takes no data from the page and asks the activity to show an interstitial ad.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void ShowInterstitial() {
            Activity.ShowInterstitialAd();
        }

        [Export]
        [JavascriptInterface]
        public void ProblemSolved(string data) {
            Activity.ProblemSolved(data);
        }
    }
}
