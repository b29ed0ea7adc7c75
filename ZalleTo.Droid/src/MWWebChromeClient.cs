/*
 * Answers JavaScript alert and confirm calls from a WebView without showing any dialog,
 * acknowledging alerts and declining confirms.
 */
using Android.Content;
using Android.App;
using Android.Webkit;
using Android.Graphics;
using Android.Views;
using Android.Print;

namespace ZalleTo.Droid
{
	public class MWWebChromeClient : WebChromeClient
	{
		DrawerActivity activity;
		public MWWebChromeClient (DrawerActivity _activity)
		{
			activity = _activity;
		}
		public override bool OnJsAlert (WebView view, string url, string message, JsResult result)
		{
			activity.RunOnUiThread (() => {
			});
			// Confirm lets the paused alert() call return, and returning true stops the WebView
			// from showing its own dialog.
			result.Confirm ();
			return true;
		}

		/// <summary>
		/// Returning true marks the confirm handled; Cancel releases the paused script.
		/// </summary>
		public override bool OnJsConfirm (WebView view, string url, string message, JsResult result)
		{
			activity.RunOnUiThread (() => {
			});
			// Cancel makes confirm() evaluate to false in the page.
			result.Cancel ();
			return true;
		}
	}
}
