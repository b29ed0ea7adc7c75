using SQLite.Net.Interop;

namespace ZalleTo.Droid
{
    /// <summary>
    /// The platform side of the local SQLite store: gives the SQLite platform the app runs on.
    /// DataLocalHelper_Android implements it.
    /// </summary>
    public interface IDataLocalHelper
    {
        ISQLitePlatform GetPlatform();
    }
}
