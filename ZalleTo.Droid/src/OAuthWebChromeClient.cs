/*
 * Lets OAuth pages open pop-up windows inside the dialog. Each request gets a new WebView created
 * in the fragment's context, which is handed back through the message's transport.
 */
using Android.OS;
using Android.Webkit;
using System.Collections.Generic;

namespace ZalleTo.Droid
{
    public class OAuthWebChromeClient : WebChromeClient
    {
        private MWDialogFragment Fragment;
        private List<WebView> windows { get; set; } = new List<WebView>();

        public OAuthWebChromeClient(MWDialogFragment fragment)
        {
            Fragment = fragment;
        }

        public override bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg)
        {
            var newWebView = new WebView(Fragment.Context);
            // Adding each pop-up to the list keeps a reference to it.
            windows.Add(newWebView);

            ((WebView.WebViewTransport)resultMsg.Obj).WebView = newWebView;
            // Sending the message delivers the new view to the web view that asked. Returning true
            // reports that the window was created.
            resultMsg.SendToTarget();

            return true;
        }
    }
}
