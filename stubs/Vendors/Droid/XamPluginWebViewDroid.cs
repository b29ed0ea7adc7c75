// Stand-in for the Android part of the Xam.Plugin.WebView package (namespace Xam.Plugin.WebView.Droid): the renderer's
// Initialize call that UpgradeTutorActivity makes. The host shows Forms elements (FormsWebView among them) itself,
// so there is no native renderer to set up.
namespace Xam.Plugin.WebView.Droid
{
    public class FormsWebViewRenderer
    {
        public static void Initialize()
        {
        }
    }
}
