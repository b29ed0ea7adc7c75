// Stand-in of the Android host: Android.Webkit. A WebView makes the HTTP request of LoadUrl/PostUrl and keeps the
// page, records the scripts it is asked to run, and holds the JavaScript interfaces that the host's `js` command calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute { }

    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class JsResult : Java.Lang.Object
    {
        public bool? Confirmed { get; private set; }
        public virtual void Cancel() { Confirmed = false; }
        public virtual void Confirm() { Confirmed = true; }
    }

    public abstract class WebSettings : Java.Lang.Object
    {
        public abstract bool JavaScriptEnabled { get; set; }
        public abstract bool BuiltInZoomControls { get; set; }
        public abstract bool AllowFileAccess { get; set; }
        public abstract bool AllowFileAccessFromFileURLs { get; set; }
        public abstract bool AllowUniversalAccessFromFileURLs { get; set; }
        public abstract bool DomStorageEnabled { get; set; }
        public abstract int TextZoom { get; set; }
        public abstract void SetSupportMultipleWindows(bool support);
        public abstract void SetSupportZoom(bool support);
    }

    internal class HostWebSettings : WebSettings
    {
        public override bool JavaScriptEnabled { get; set; }
        public override bool BuiltInZoomControls { get; set; }
        public override bool AllowFileAccess { get; set; } = true;
        public override bool AllowFileAccessFromFileURLs { get; set; }
        public override bool AllowUniversalAccessFromFileURLs { get; set; }
        public override bool DomStorageEnabled { get; set; }
        public override int TextZoom { get; set; } = 100;
        public override void SetSupportMultipleWindows(bool support) { }
        public override void SetSupportZoom(bool support) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Message resultMsg) { return false; }
        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) { return false; }
        public virtual bool OnJsConfirm(WebView view, string url, string message, JsResult result) { return false; }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) { return false; }

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract Intent CreateIntent();

            /// <summary>The chosen files of a file chooser's result: its data URI, or null when cancelled.</summary>
            public static Android.Net.Uri[] ParseResult(int resultCode, Intent data)
            {
                if (resultCode != (int)Android.App.Result.Ok || data?.Data == null) return null;
                return new[] { data.Data };
            }
        }
    }

    public class WebView : AbsoluteLayout
    {
        static readonly HttpClient http = new HttpClient();
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly List<string> scripts = new List<string>();
        WebViewClient client;
        WebChromeClient chromeClient;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public virtual WebSettings Settings { get; } = new HostWebSettings();
        public virtual string Url { get; private set; }
        /// <summary>The body of the last page loaded (or the error that loading it gave).</summary>
        public string Page { get; private set; }
        public string PostedData { get; private set; }
        public IReadOnlyList<string> Scripts { get { lock (scripts) return scripts.ToList(); } }
        internal IReadOnlyDictionary<string, Java.Lang.Object> Interfaces { get { return interfaces; } }
        internal WebChromeClient ChromeClient { get { return chromeClient; } }

        public static void SetWebContentsDebuggingEnabled(bool enabled) { }

        public virtual void SetWebViewClient(WebViewClient client) { this.client = client; }
        public virtual void SetWebChromeClient(WebChromeClient client) { chromeClient = client; }
        public virtual void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { interfaces[interfaceName] = obj; }
        public virtual void RemoveJavascriptInterface(string interfaceName) { interfaces.Remove(interfaceName); }

        public virtual void LoadUrl(string url) { Load(url, null); }

        public virtual void PostUrl(string url, byte[] postData) { Load(url, postData); }

        public virtual void LoadData(string data, string mimeType, string encoding)
        {
            Url = "data:" + mimeType;
            // The encoding argument is ignored, so data passed with the encoding "base64" stays
            // encoded here, while Android decodes it before showing it.
            Page = data;
            AndroidHost.Post(() => client?.OnPageFinished(this, Url));
        }

        /// <summary>Requests the page off the UI thread; the page and OnPageFinished follow on the UI queue.</summary>
        void Load(string url, byte[] postData)
        {
            // Android never calls ShouldOverrideUrlLoading for the app's own LoadUrl or PostUrl,
            // but this stub asks the client first and drops the load when it returns true.
            if (client != null && client.ShouldOverrideUrlLoading(this, url)) return;
            var body = postData == null ? null : System.Text.Encoding.UTF8.GetString(postData);
            AndroidHost.Record(postData == null ? "page" : "post", postData == null ? url : url + " " + body);
            AndroidHost.RunInBackground(async () =>
            {
                string page;
                try
                {
                    var response = postData == null ? await http.GetAsync(url)
                        : await http.PostAsync(url, new ByteArrayContent(postData) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } });
                    page = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode) page = (int)response.StatusCode + " " + response.ReasonPhrase + "\n" + page;
                }
                catch (Exception e) { page = "error: " + e.Message; }
                AndroidHost.Post(() =>
                {
                    Url = url;
                    PostedData = body;
                    Page = page;
                    client?.OnPageFinished(this, url);
                });
            });
        }

        /// <summary>Records the script; no script engine runs it, so the callback gets "null".</summary>
        public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            lock (scripts) scripts.Add(script);
            AndroidHost.Record("script", script);
            if (resultCallback != null) AndroidHost.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null")));
        }

        public virtual void Reload() { if (Url != null) Load(Url, PostedData == null ? null : System.Text.Encoding.UTF8.GetBytes(PostedData)); }
        /// <summary>
        /// This does nothing here, whereas Android halts the current load, so a request already
        /// under way still sets the page and calls OnPageFinished.
        /// </summary>
        public virtual void StopLoading() { }
        /// <summary>
        /// This is always false in this stub and GoBack does nothing, whereas Android keeps a
        /// history and steps back through it.
        /// </summary>
        public virtual bool CanGoBack() { return false; }
        public virtual void GoBack() { }
        public virtual void Destroy() { }

        public class WebViewTransport : Java.Lang.Object
        {
            public virtual WebView WebView { get; set; }
        }
    }
}
