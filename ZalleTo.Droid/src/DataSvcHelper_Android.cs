/*
 * Implements IDataSvcHelper and registers it with Xamarin.Forms through the assembly Dependency
 * attribute, so shared code can ask about connectivity. IsConnected and IsWiFiConnected read the
 * state of the Wi-Fi and mobile networks from ConnectivityManager.
 */
using Android.Content;
using Android.Net;
using Android.App;
using Java.Net;

[assembly: Xamarin.Forms.Dependency(typeof(ZalleTo.Droid.DataSvcHelper_Android))]

namespace ZalleTo.Droid
{
    public class DataSvcHelper_Android : Java.Lang.Object, IDataSvcHelper
    {
        private const string PING_URL = "testapi3.syvilin.example";
        private const int PING_PORT = 80;

        /// <summary>
        /// Xamarin.Forms' DependencyService creates this type through its parameterless
        /// constructor.
        /// </summary>
        public DataSvcHelper_Android() {}
        public bool IsConnected()
        {
            // "connectivity" is the value of Context.ConnectivityService. Wi-Fi is checked first,
            // then mobile, and any other network type leads to false.
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService("connectivity");
            if (connectivityManager != null)
            {
                var NetworkInfo = connectivityManager.GetNetworkInfo(ConnectivityType.Wifi);
                if (NetworkInfo != null && NetworkInfo.IsConnected)
                {
                    return true;
                }
                var MobileInfo = connectivityManager.GetNetworkInfo(ConnectivityType.Mobile);
                if (MobileInfo != null && MobileInfo.IsConnected)
                {
                    return true;
                }
            }
            return false;
        }

        bool CanActuallyConnect()
        {
            try
            {
                // A failed DNS lookup or a failed TCP connect to port 80 lands in the catch and
                // gives false.
                InetAddress address = InetAddress.GetByName(PING_URL);
                using (Socket testSocket = new Socket())
                {
                    testSocket.Connect(new InetSocketAddress(address, PING_PORT));
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        
        public bool IsWiFiConnected()
        {
            // Same lookup as IsConnected, but only Wi-Fi counts as connected.
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService("connectivity");
            if (connectivityManager != null)
            {
                var NetworkInfo = connectivityManager.GetNetworkInfo(ConnectivityType.Wifi);
                if (NetworkInfo != null && NetworkInfo.IsConnected)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
