// Stand-in for the SQLite.Net.Platform.XamarinAndroid package (namespaces SQLite.Net.Interop and
// SQLite.Net.Platform.XamarinAndroid): the platform object that DataLocalHelper_Android.GetPlatform hands out.
// The app opens its database through sqlite-net-pcl, so nothing is asked of the platform object.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroidN : SQLite.Net.Interop.ISQLitePlatform
    {
    }
}
