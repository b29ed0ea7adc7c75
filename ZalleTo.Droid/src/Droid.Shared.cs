/*
 * Three enums naming network connection states, log severity levels and field validation kinds.
 */
namespace ZalleTo.Droid
{
    public enum NetworkType
    {
        NotConnected,
        Wifi,
        Mobile
    }

    public enum LogLevel
    {
        Notice,
        Warning,
        Error
    }

    public enum ValidationType
    {
        NotSet,
        Empty,
        Email,
        Password
    }
}
