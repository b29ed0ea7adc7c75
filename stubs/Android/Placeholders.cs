// Stand-in of the Android host: namespaces that 004 imports but takes no type from (Android.Animation, Android.Print,
// Android.Renderscripts, Android.Telecom, Android.Telephony); each holds one type so that the import resolves.
namespace Android.Animation
{
    public class Animator : Java.Lang.Object { }
}

namespace Android.Print
{
    public class PrintManager : Java.Lang.Object { }
}

namespace Android.Renderscripts
{
    public class RenderScript : Java.Lang.Object { }
}

namespace Android.Telecom
{
    public class TelecomManager : Java.Lang.Object { }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object { }
}
