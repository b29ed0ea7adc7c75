/*
 * Each call looks up the platform's ISettings through the DependencyService afresh and returns its
 * answer unchanged.
 */
using Xamarin.Forms;

namespace ZalleTo
{
    //
    // Forwards to the platform's ISettings implementation
    //
    public static class Settings
    {
        public static string GetStringResourceValue(string key)
        {
            return DependencyService.Get<ISettings>().GetStringResourceValue(key);
        }
        public static string GetDBPath()
        {
            return DependencyService.Get<ISettings>().GetDBPath();
        }
    }
}
