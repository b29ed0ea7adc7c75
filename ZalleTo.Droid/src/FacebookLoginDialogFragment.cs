/*
 * Shows a login page in a web view inside an alert dialog. The URL comes from the constructor and
 * is also saved in the fragment arguments. The web view gets a FacebookWebViewClient and an
 * OAuthWebChromeClient, and both are handed this fragment. A code that arrives through
 * CodeReceived is passed on to OnCodeReceived subscribers.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Java.Lang;

using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace ZalleTo.Droid
{
    public class FacebookLoginDialogFragment : MWDialogFragment
    {
        public const int activityId = 22;

        private string Url;

        private DialogWebView LoginViewport;

        /// <summary>
        /// Used when Android recreates the fragment; Url is then read back from Arguments in
        /// OnCreateDialog.
        /// </summary>
        public FacebookLoginDialogFragment() : base()
        {
        }

        public FacebookLoginDialogFragment(string url) : base()
        {
            Url = url;
            var args = new Bundle();
            args.PutString("url", url);
            Arguments = args;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A Url set by the constructor takes precedence; when the field is null, the copy
            // saved in the bundle is used instead.
            if (Url == null && Arguments != null)
            {
                Url = Arguments.GetString("url");
            }

            // Get the layout inflater
            var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);

            var contentView = inflater.Inflate(Resource.Layout.DialogLogin, null);
            LoginViewport = contentView.FindViewById<DialogWebView>(Resource.Id.Viewport);

            LoginViewport.SetWebViewClient(new FacebookWebViewClient(this));
            LoginViewport.SetWebChromeClient(new OAuthWebChromeClient(this));
            LoginViewport.LoadUrl(Url);

            // Use the Builder class for convenient dialog construction
            var builder = new AlertDialog.Builder(Activity);

            // Inflate and set the layout for the dialog
            // Pass null as the parent view because its going in the dialog layout
            builder.SetView(contentView);

            return builder.Create();
        }

        public delegate void CodeReceivedEventHandler(string code);

        public event CodeReceivedEventHandler OnCodeReceived;

        /// <summary>
        /// The event is invoked directly, so a subscriber must be attached before the page can
        /// deliver a code.
        /// </summary>
        public void CodeReceived(string code)
        {
            OnCodeReceived.Invoke(code);
        }

        /// <summary>
        /// Runs script in the loaded page that gives its body a minimum height of 800 px; this
        /// needs LoginViewport, which exists only after OnCreateDialog has run.
        /// </summary>
        public void FixFacebooksBullshitViewporting()
        {
            LoginViewport.EvaluateJavascript("document.body.style.minHeight = '800px'", null);
        }
    }
}
