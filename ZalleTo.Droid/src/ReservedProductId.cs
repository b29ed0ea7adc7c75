/*
 * Exposes Google Play's reserved static test product ids for a successful purchase, a canceled one
 * and an unavailable item.
 */
using Android.Gms.Analytics;
using Android.Gms.Common;

namespace ZalleTo.Droid
{
    public static class ReservedProductId
    {
        public static string Purchased { get { return "android.test.purchased"; } }
        public static string Canceled { get { return "android.test.canceled"; } }
        public static string Unavailable { get { return "android.test.item_unavailable"; } }
    }
}
