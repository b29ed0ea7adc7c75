/*
 * Runs the app's start-up call against a backend server started on a fresh temporary database for
 * each test. The constructor starts that server, registers one Platform class for the three
 * service interfaces the shared code asks for, gives it a fresh app database path and points API
 * at the local host. Each test then calls API.init, signs up through the real API, changes the
 * locally saved user state and calls init again to see what init restores or removes. DbPath is
 * set before any test calls API, so GetDBPath hands out the new path.
 */
extern alias backend;
using System;
using System.IO;
using Xamarin.Forms;
using Xunit;
using ZalleTo;

namespace ZalleTo.Tests.Backend
{
    /// <summary>API.init, the app's start-up call, against the backend stand-in on the HostLocal ports.</summary>
    public class ApiInitTests
    {
        /// <summary>The platform services the shared code asks DependencyService for, on a temp database.</summary>
        class Platform : IGlobals, ISettings, IDataSvcHelper
        {
            /// <summary>
            /// Static, so every Platform instance DependencyService creates answers with the same
            /// path; the constructor replaces it for each test.
            /// </summary>
            public static string DbPath;
            public void Navigate(string url) { }
            public bool IsForeign() => false;
            public string GetVersion() => "1.0";
            public string GetCulture() => "en-US";
            public string GetLocalizedPrice(string price) => price;
            public string GetDeviceName() => "test";
            public string GetDeviceString() => "test device";
            public void LogMessage(string tag, string msg) { }
            public void LogException(string tag, Exception ex) { }
            public string GetLocalizedString(string key) => key;
            public decimal GetFontScale() => 1;
            public byte[] GetOCRImage() => new byte[0];
            public void TrackEvent(string category, string action, string label, string value = "") { }
            public string GetStringResourceValue(string key) => key;
            public bool GetBooleanResourceValue(string key) => false;
            /// <summary>
            /// The working and the original database paths are the same temporary file.
            /// </summary>
            public string GetDBPath() => DbPath;
            public string GetOriginalDBPath() => DbPath;
            public string GetOCRDirectory() => Path.GetTempPath();
            /// <summary>
            /// Both checks report a connection, so nothing in init is skipped for being offline.
            /// </summary>
            public bool IsConnected() => true;
            public bool IsWiFiConnected() => true;
        }

        public ApiInitTests()
        {
            // xUnit builds a new class instance for each test, and the Guid in the file name gives
            // each test an empty backend store.
            backend::Backend.Server.Start(Path.Combine(Path.GetTempPath(), "zalleto-backend-" + Guid.NewGuid() + ".db"));
            // Forms.Init as on the device (the host's); the platform's services are then the ones registered here.
            Forms.Init(null, null);
            // One class serves all three interfaces.
            DependencyService.Register<IGlobals, Platform>();
            DependencyService.Register<ISettings, Platform>();
            DependencyService.Register<IDataSvcHelper, Platform>();
            Platform.DbPath = Path.Combine(Path.GetTempPath(), "zalleto-app-" + Guid.NewGuid() + ".db");
            // The second assertion of the first test expects init to store this choice as "Local"
            // under the key "host".
            API.Host = HostType.Local;
        }

        static UserStateDTO SignUp()
        {
            // The "N" format writes the Guid as 32 hex digits without hyphens, so the address is
            // new on every call; "secret7" has seven characters with letters and a digit.
            var res = API.signUp(new signInUpData("init" + Guid.NewGuid().ToString("N") + "@example.com", "secret7", "test"));
            Assert.Equal(ResponseStatuses.Success, res.status);
            return UserStateDTO.getLocal();
        }

        [Fact]
        public void InitStoresHostAndAnonymousIdOnceAndRefreshesTheUser()
        {
            API.init("Android");
            var anonUserId = Config.Get("anonUserId");
            Assert.Equal("Local", Config.Get("host"));
            Assert.False(string.IsNullOrEmpty(anonUserId));

            // A signed-in user whose local copy has gone stale gets the server's state back.
            var user = SignUp();
            var email = user.email;
            // Only the local copy is changed; the server still has the address sign-up gave, and
            // the next init is expected to bring that back.
            user.email = "stale@example.com";
            user.saveLocal();

            API.init("Android");
            // The anonymous id written by the first init is kept, not replaced, by the second.
            Assert.Equal(anonUserId, Config.Get("anonUserId"));
            Assert.Equal(email, UserStateDTO.getLocal().email);
            Assert.Equal(anonUserId, UserStateDTO.getLocal().mwAnonUserId);
        }

        [Fact]
        public void InitWithAnUnknownSessionRemovesTheLocalUser()
        {
            API.init("Android");
            var user = SignUp();
            // A token the server never issued, so init has no session to find and is expected to
            // sign the user out and set userSessionExpired to "true".
            user.token = "ended";
            user.saveLocal();

            API.init("Android");
            Assert.False(UserStateDTO.getLocal().isSignedIn());
            Assert.Equal("true", Config.Get("userSessionExpired"));
        }
    }
}
