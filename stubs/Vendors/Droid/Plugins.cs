// Stand-in for the Plugin.CurrentActivity and Xam.Plugin.Connectivity bindings (namespaces Plugin.CurrentActivity,
// Plugin.Connectivity, Plugin.Connectivity.Abstractions).
// CurrentActivity holds the activity that the app's lifecycle callbacks set. Connectivity checks this machine's network
// interfaces, and the host's `online off` (AndroidHost.Online) turns it off.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Android.App;
using Android.Runtime;
using Plugin.Connectivity.Abstractions;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Application application);
    }

    public class CrossCurrentActivity
    {
        static readonly ICurrentActivity current = new CurrentActivityImplementation();

        public static ICurrentActivity Current => current;
    }

    class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        /// <summary>
        /// The app registers its own lifecycle callbacks, which set Activity; nothing more is registered here.
        /// </summary>
        public void Init(Application application)
        {
        }
    }
}

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity : IDisposable
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        static readonly IConnectivity current = new ConnectivityImplementation();

        public static IConnectivity Current => current;
    }

    class ConnectivityImplementation : IConnectivity
    {
        /// <summary>
        /// Connected when the host is online and some network interface of this machine is up; loopback counts, as the backend
        /// stand-in is served on it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (!AndroidHost.Online)
                    return false;
                return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                    || n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down);
            }
        }

        public void Dispose()
        {
        }
    }
}
