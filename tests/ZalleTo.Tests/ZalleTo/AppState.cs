/*
 * Sets up the shared app code for tests without a device. Start installs Forms platform services
 * once per process, then on every call registers the test implementations of the platform
 * interfaces. It also points the app at the local host and empties the local tables, keeping the
 * host setting. The registered classes answer with fixed values or read static state here:
 * SwitchedDataSvc reports the Connected flag, and RecordingChatClient appends each script to
 * Scripts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZalleTo;

namespace ZalleTo.Tests.Shared
{
    /// <summary>
    /// Puts the shared code on its feet without a phone: Forms' platform services, the platform
    /// interfaces in DependencyService, and a SQLite file of its own; the host is Local.
    /// </summary>
    public static class AppState
    {
        /// <summary>
        /// The process id in the name gives each test process its own database file in the temp
        /// folder.
        /// </summary>
        public static readonly string DbPath = Path.Combine(Path.GetTempPath(), "zalleto-tests-" + Environment.ProcessId + ".db");
        /// <summary>
        /// Read by SwitchedDataSvc for both connectivity checks; Start sets it false, so app code
        /// sees no network until a test sets it.
        /// </summary>
        public static bool Connected;
        /// <summary>
        /// Scripts the app asked the chat view to evaluate, in call order; Start clears it.
        /// </summary>
        public static readonly List<string> Scripts = new List<string>();
        /// <summary>
        /// Guards only the platform-services step; the registrations and resets after it run on
        /// every call.
        /// </summary>
        private static bool started;

        public static void Start()
        {
            if (!started)
            {
                // Left as it is when a host (Forms.Init) has set it already.
                try
                {
                    // Reading the property throws InvalidOperationException when no services are
                    // set, which is what the catch below depends on.
                    var services = Device.PlatformServices;
                }
                catch (InvalidOperationException)
                {
                    Device.PlatformServices = new PlainPlatformServices();
                }
                started = true;
            }
            // Each time: the app's tests (tests/ZalleTo.Tests/Droid) register the app's own in between.
            DependencyService.Register<ISettings, FileSettings>();
            DependencyService.Register<IGlobals, PlainGlobals>();
            DependencyService.Register<IDataSvcHelper, SwitchedDataSvc>();
            DependencyService.Register<IChatClient, RecordingChatClient>();
            // The host is set both in API and in config, because the config row is what survives
            // the table cleanup below.
            API.Host = HostType.Local;
            Config.Set("host", HostType.Local.ToString());
            var db = DataLocalHelper.GetConnection();
            db.DeleteAll<UserStateLocal>();
            db.DeleteAll<SyvilinUserLocal>();
            db.DeleteAll<SyvilinSolutionsLocal>();
            // Every config row except the host just written is deleted, so each test starts with
            // only the local host set.
            db.Execute("DELETE FROM ConfigLocal WHERE Key <> ?", "host");
            Connected = false;
            Scripts.Clear();
        }
    }

    public class FileSettings : ISettings
    {
        /// <summary>
        /// Resource keys are returned as their own values, and booleans as false.
        /// </summary>
        public string GetStringResourceValue(string key) { return key; }
        public bool GetBooleanResourceValue(string key) { return false; }
        /// <summary>
        /// The working database and the original one are the same file, so nothing is copied from
        /// elsewhere.
        /// </summary>
        public string GetDBPath() { return AppState.DbPath; }
        public string GetOriginalDBPath() { return AppState.DbPath; }
        public string GetOCRDirectory() { return Path.GetTempPath(); }
    }

    public class PlainGlobals : IGlobals
    {
        public void Navigate(string url) { }
        public bool IsForeign() { return false; }
        public string GetVersion() { return "1.0"; }
        public string GetCulture() { return "en-US"; }
        public string GetLocalizedPrice(string price) { return price; }
        public string GetDeviceName() { return "test"; }
        public string GetDeviceString() { return "test"; }
        public void LogMessage(string tag, string msg) { }
        public void LogException(string tag, Exception ex) { }
        public string GetLocalizedString(string key) { return key; }
        /// <summary>
        /// A font scale of 1 leaves sizes unchanged, and the OCR image is empty.
        /// </summary>
        public decimal GetFontScale() { return 1; }
        public byte[] GetOCRImage() { return new byte[0]; }
        public void TrackEvent(string category, string action, string label, string value = "") { }
    }

    public class SwitchedDataSvc : IDataSvcHelper
    {
        /// <summary>
        /// Both checks give the same answer, so Wi-Fi and general connectivity cannot differ in
        /// tests.
        /// </summary>
        public bool IsConnected() { return AppState.Connected; }
        public bool IsWiFiConnected() { return AppState.Connected; }
    }

    public class RecordingChatClient : IChatClient
    {
        public void EvalJs(string js) { AppState.Scripts.Add(js); }
    }

    public class PlainPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired { get { return false; } }
        public OSAppTheme RequestedTheme { get { return OSAppTheme.Unspecified; } }
        public string RuntimePlatform { get { return "Test"; } }
        /// <summary>
        /// Actions run at once on the calling thread, so code meant for the main thread finishes
        /// before the call returns.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) { action(); }
        public Ticker CreateTicker() { return null; }
        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
        /// <summary>
        /// Both hashes return the input unchanged.
        /// </summary>
        public string GetHash(string input) { return input; }
        public string GetMD5Hash(string input) { return input; }
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) { return 14; }
        public Color GetNamedColor(string name) { return Color.Default; }
        /// <summary>
        /// Every stream request returns an empty stream, whatever the URI.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) { return Task.FromResult<Stream>(new MemoryStream()); }
        public IIsolatedStorageFile GetUserStoreForApplication() { return null; }
        public void OpenUriAction(Uri uri) { }
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(); }
    }
}
