/*
 * Watches page loads in the Facebook login web view. After each load it asks the fragment to
 * adjust the viewport, and when the path contains RequestFbCallback it extracts the code query
 * value and passes it to the fragment.
 */
using Android.Webkit;
using System;

namespace ZalleTo.Droid
{
    public class FacebookWebViewClient : WebViewClient
    {
        private FacebookLoginDialogFragment Fragment;

        public FacebookWebViewClient(FacebookLoginDialogFragment fragment)
        {
            Fragment = fragment;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            Fragment.FixFacebooksBullshitViewporting();

            var uriObject = new Uri(url);

            if (uriObject.LocalPath.Contains("RequestFbCallback"))
            {
                string code = "";

                string query = uriObject.Query;

                if (query.StartsWith("?"))
                {
                    query = query.Substring(1);
                }

                // The query is split into name=value pairs. For "?state=x&code=abc" the code is
                // "abc". If the name appears twice, the last one wins. If it is absent, an empty
                // string is passed. Values are not URL-decoded.
                string[] queryParts = query.Split('&');
                foreach (var queryPart in queryParts)
                {
                    string[] vals = queryPart.Split('=');
                    if (vals.Length == 2 && vals[0] == "code")
                        code = vals[1];
                }

                Fragment.CodeReceived(code);
            }
        }
    }
}
