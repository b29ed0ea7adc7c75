/*
 * Configures a WebView for in-app dialogs. It disables overscroll and zoom, enlarges text on large
 * screens, enables JavaScript, DOM storage and multiple windows, blocks file-URL access to other
 * files and origins, and allows remote debugging only in debuggable builds.
 */
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Views.Animations;

namespace ZalleTo.Droid
{
    public class DialogWebView : Android.Webkit.WebView
    {
        public static Typeface SyvilinOne;

        public DialogWebView(Context context) : base(context)
        {
            Init();
        }
        public DialogWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }
        
        public DialogWebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        protected void Init()
        {
            OverScrollMode = OverScrollMode.Never;

            // A smallest width of 600 dp or more gets text at 135 percent.
            if (Context.Resources.Configuration.SmallestScreenWidthDp >= 600) {
                Settings.TextZoom = 135;
            }

            WebSettings settings = Settings;
            settings.JavaScriptEnabled = true;
            settings.BuiltInZoomControls = false;
            settings.SetSupportZoom(false);
            settings.AllowFileAccessFromFileURLs = false;
            settings.DomStorageEnabled = true;
            settings.SetSupportMultipleWindows(true);

            // Script in file URLs may not read content from other origins.
            if ((int)Build.VERSION.SdkInt >= 16) {
                settings.AllowUniversalAccessFromFileURLs = false;
            }
            
            // WebView content debugging needs API 19 or later and is turned on only when the app
            // is flagged debuggable.
            if ((int)Build.VERSION.SdkInt >= 19 && (Context.ApplicationInfo.Flags & ApplicationInfoFlags.Debuggable) != 0) {
                SetWebContentsDebuggingEnabled(true);
            }
        }


        /// <summary>
        /// Reporting the view as a text editor lets the soft keyboard attach to input fields on the
        /// page.
        /// </summary>
        public override bool OnCheckIsTextEditor()
        {
            return true;
        }
    }
}
