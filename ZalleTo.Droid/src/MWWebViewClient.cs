/*
 * WebViewClient for a ProblemActivity's WebView, whose overrides keep the default navigation and
 * page-finished behaviour.
 */
using Android.Content;
using Android.App;
using Android.Webkit;
using Android.Graphics;
using Android.Views;
using Android.Print;
using ZalleTo.Droid.Helpers;


namespace ZalleTo.Droid
{
	public class MWWebViewClient : WebViewClient
	{
		ProblemActivity activity;
		public MWWebViewClient (ProblemActivity _activity)
		{
			activity = _activity;
		}

		public override bool ShouldOverrideUrlLoading (WebView view, string url)
		{
			// The base decision lets the WebView load the URL itself rather than hand it to
			// another app.
			return base.ShouldOverrideUrlLoading (view, url);
		}

		public override void OnPageFinished (WebView view, string url)
		{
			base.OnPageFinished (view, url);
		}
	}

}
