// Stand-in for Xam.Plugin.WebView (NuGet does not serve it here): its FormsWebView is a web view
// element of Xamarin.Forms; here it is Xamarin.Forms.WebView, whose Source takes a URL string.
namespace Xam.Plugin.WebView.Abstractions
{
    public class FormsWebView : Xamarin.Forms.WebView
    {
    }
}
