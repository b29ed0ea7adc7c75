extern alias backend;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Runtime;
using Xamarin.Forms;
using ZalleTo.Droid;

namespace ZalleTo.Tests.Droid
{
    /// <summary>
    /// Harness for tests of 004 (the Android app): it drives the app in this process through the Android host stand-in,
    /// the same runtime (stubs/Android AndroidHost, HostCommands) that stubs/AndroidHost uses, against the backend
    /// stand-in (stubs/Backend) started here on its HostLocal ports.
    ///
    ///     public class SomeJobTests : DroidTest
    ///     {
    ///         [Fact]
    ///         public void Job()
    ///         {
    ///             Launch();                    // a fresh install, online: splash, then the problem screen, settled
    ///             Run("js PageLoaded");        // any line the host takes (tap, type, menu, drawer, back, js, result, ...)
    ///             var screen = Screen();       // what `screen` prints, with what was recorded since the last screen
    ///             Assert.Contains("apps/auth", screen);
    ///         }
    ///     }
    ///
    /// Each Launch is a new device: a fresh storage folder (so a fresh SQLite file: Config, user state), the host's
    /// state (activity stack, dialogs, records) reset by AndroidHost.Start, the app's statics listed in Fresh put back as
    /// they were before the first launch, Forms initialised again (so the app's [ExportRenderer]s are registered even when
    /// another test class called Forms.Init before the app was loaded), and the app's [assembly: Dependency] classes
    /// registered again (another test class may have registered its own). Launch(online: false) starts without a network;
    /// Launch(config: ...) writes Config keys ("key=value") into the new install before the app starts. Relaunch(link)
    /// starts the app again on the same device (as the user opens it again), optionally from a link. Tests run one at a
    /// time (AssemblyInfo.cs).
    /// The backend is started once per process and keeps its users; sign up with new emails.
    /// </summary>
    public abstract class DroidTest : IDisposable
    {
        /// <summary>Types whose static fields start each launch as they were before the first one; add a type here when its statics must start fresh.</summary>
        static readonly Type[] Fresh = { typeof(Globals), typeof(Globals_Android), typeof(AdHelper) };

        static Tuple<FieldInfo, object>[] statics;
        static string storage, link;
        static bool sameDevice;

        /// <summary>Starts the app again on the same device (its storage kept, the app's statics as in a new process), opened from link if given (e.g. an invite link carrying ?auid=, as tapping it opens the app).</summary>
        protected static string Relaunch(string link = null)
        {
            DroidTest.link = link;
            sameDevice = true;
            try { return Launch(); } finally { DroidTest.link = null; sameDevice = false; }
        }

        /// <summary>Starts the app on a new device and lets it settle; gives the first screen.</summary>
        protected static string Launch(bool online = true, params string[] config)
        {
            StartBackend();
            Environment.SetEnvironmentVariable("ZALLETO_MATHPIX_URL", "http://localhost:50759/v3/latex");
            Environment.SetEnvironmentVariable("ZALLETO_SHORTLINKS_URL", "http://localhost:50759/v1/shortLinks");
            API.Host = HostType.Local;

            statics = statics ?? Fresh.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => Tuple.Create(f, f.GetValue(null))).ToArray();
            foreach (var s in statics) s.Item1.SetValue(null, s.Item2);

            if (!sameDevice)
            {
                if (storage != null) try { Directory.Delete(storage, true); } catch (IOException) { }
                storage = Path.Combine(Path.GetTempPath(), "zalleto-droid-tests", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(storage, "data", "Documents"));
            }
            Environment.SetEnvironmentVariable("HOME", Path.Combine(storage, "data"));   // the app's own folder, as AndroidHost.Start sets it
            var app = typeof(MainApplication).Assembly;
            // Forms initialised as in a new process, now that the app is loaded: a test class that called Forms.Init
            // before left the app's [ExportRenderer]s unregistered (no MathPixToolRenderer, so a drag moved no crop).
            typeof(Forms).GetProperty(nameof(Forms.IsInitialized)).SetValue(null, false);
            Forms.Init(null, null);
            foreach (var dep in app.GetCustomAttributes<DependencyAttribute>())
            {
                var impl = (Type)typeof(DependencyAttribute).GetProperty("Implementor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dep);
                foreach (var service in impl.GetInterfaces().Where(i => i.Assembly == typeof(API).Assembly || i.Assembly == app))
                    typeof(DependencyService).GetMethods().Single(m => m.Name == "Register" && m.GetGenericArguments().Length == 2)
                        .MakeGenericMethod(service, impl).Invoke(null, null);
            }
            foreach (var kv in config) Config.Set(kv.Substring(0, kv.IndexOf('=')), kv.Substring(kv.IndexOf('=') + 1));

            AndroidHost.Online = online;
            AndroidHost.Start(app, null, storage, link);
            return Screen();
        }

        static void StartBackend()
        {
            // Another process may hold the fixed ports for a while: wait and retry.
            for (int attempt = 0; ; attempt++)
            {
                try { backend::Backend.Server.Start(Path.Combine(Path.GetTempPath(), "zalleto-backend-" + Guid.NewGuid() + ".db")); return; }
                catch (Exception) when (attempt < 30) { System.Threading.Thread.Sleep(2000); }
            }
        }

        /// <summary>Runs one host command (as typed into stubs/AndroidHost) and lets the app settle; gives the host's answer.</summary>
        protected static string Run(string command) { return HostCommands.Execute(command); }

        /// <summary>What the host's `screen` prints: activity, dialog, views, and what was recorded since the last call.</summary>
        protected static string Screen() { return HostCommands.Screen(); }

        public virtual void Dispose() { AndroidHost.RunUntilIdle(); }
    }
}
