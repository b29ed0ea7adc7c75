// Stand-in of the Android host: the runtime that Android itself would be. It starts the app's [Application] and its
// MainLauncher activity, keeps the activity stack (lifecycle, results, NoHistory), runs the one UI queue that
// RunOnUiThread/Handler.Post feed, keeps the current dialog and snackbar, and records what the app shows or sends out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Activity = Android.App.Activity;

namespace Android.Runtime
{
    public static class AndroidHost
    {
        class Record_ { public Activity Activity; public Activity Caller; public int RequestCode = -1; public bool NoHistory, Stopped; }

        class Work { public long Due; public Action Action; }

        static readonly object gate = new object();
        static readonly List<Work> queue = new List<Work>();
        static readonly List<Record_> stack = new List<Record_>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly List<KeyValuePair<string, string>> recorded = new List<KeyValuePair<string, string>>();
        static readonly List<Tuple<Activity, int, Intent>> outsideRequests = new List<Tuple<Activity, int, Intent>>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        [ThreadStatic] static bool pumping;
        static int background;
        static long lastPost;
        static byte[] cameraFrame;
        static readonly Dictionary<string, bool> refused = new Dictionary<string, bool>();

        /// <summary>The folder that holds ZalleTo.Droid (ZALLETO_ROOT, else found by walking up from the current folder).</summary>
        public static string Root { get; private set; }
        public static string AppFolder { get { return Path.Combine(Root, "ZalleTo.Droid"); } }
        public static Assembly AppAssembly { get; private set; }
        public static Application Application { get; private set; }
        public static Resources Resources { get; private set; }
        public static AssetManager Assets { get; private set; }
        public static LayoutInflation Inflater { get; private set; }
        /// <summary>The package, version name and code of Properties/AndroidManifest.xml.</summary>
        public static string PackageName { get; private set; } = "com.galmevex.zalleto";
        public static string VersionName { get; private set; } = "1.0";
        public static int VersionCode { get; private set; } = 1;
        public static string StorageRoot { get; private set; }
        public static ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();
        public static PackageManager PackageManager { get; } = new HostPackageManager();
        public static DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f, ScaledDensity = 3f, DensityDpi = 480 };
        public static Configuration Configuration { get; } = new Configuration();
        public static IWindowManager WindowManager { get; } = new WindowManagerImpl();
        /// <summary>What Build.VERSION.SdkInt reports: 28 (Android 9) on each start; a test may set an older one.</summary>
        public static Android.OS.BuildVersionCodes SdkInt { get; set; } = Android.OS.BuildVersionCodes.P;

        /// <summary>Whether the device has a network (the host's `online on|off`).</summary>
        public static bool Online { get; set; } = true;
        /// <summary>True on the thread that runs the UI queue.</summary>
        public static bool IsUiThread { get { return pumping; } }
        /// <summary>True once the last activity has finished.</summary>
        public static bool Exited { get; private set; }

        public static Activity CurrentActivity { get { lock (gate) return stack.Count == 0 ? null : stack[stack.Count - 1].Activity; } }
        public static IReadOnlyList<Activity> Activities { get { lock (gate) return stack.Select(r => r.Activity).ToList(); } }
        /// <summary>The last dialog shown over the current activity (a dialog lies in its activity's window, which another activity covers).</summary>
        public static Dialog CurrentDialog { get { lock (gate) return dialogs.LastOrDefault(d => !(d.Context is Activity) || d.Context == CurrentActivity); } }
        public static Snackbar CurrentSnackbar { get; private set; }

        static AndroidHost()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpWatcher());
        }

        /// <summary>
        /// Creates the app's [Application] (OnCreate) and starts its MainLauncher activity; runs the UI queue until idle.
        /// storage is the device's storage, kept between starts (ZALLETO_DATA, else the temp folder's zalleto-android):
        /// its data/ folder is the app's own (HOME, as Xamarin.Android sets it; Environment.SpecialFolder.Personal is
        /// data/Documents here, as .NET on Linux has it), the rest is the external storage. A fresh folder is a fresh install.
        /// link: the app is opened from a link (an ACTION_VIEW intent carrying it as its data), as a tapped invite link opens it.
        /// </summary>
        public static void Start(Assembly appAssembly, string root = null, string storage = null, string link = null)
        {
            Reset();
            AppAssembly = appAssembly;
            Root = root ?? Environment.GetEnvironmentVariable("ZALLETO_ROOT") ?? FindRoot();
            StorageRoot = storage ?? Environment.GetEnvironmentVariable("ZALLETO_DATA") ?? Path.Combine(Path.GetTempPath(), "zalleto-android");
            Directory.CreateDirectory(Path.Combine(StorageRoot, "data", "Documents"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(StorageRoot, "data"));
            // The device's language is en-US: Xamarin.Android gives .NET the device's locale as its cultures.
            var culture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = culture;
            Configuration.Locale = Java.Util.Locale.Default = new Java.Util.Locale("en-US");
            var manifest = Path.Combine(AppFolder, "Properties", "AndroidManifest.xml");
            if (File.Exists(manifest))
            {
                var m = System.Xml.Linq.XElement.Load(manifest);
                System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";
                PackageName = (string)m.Attribute("package") ?? PackageName;
                VersionName = (string)m.Attribute(android + "versionName") ?? VersionName;
                VersionCode = (int?)m.Attribute(android + "versionCode") ?? VersionCode;
            }
            var table = new ResourceTable(appAssembly, Path.Combine(AppFolder, "Resources"));
            Resources = new Resources(table);
            Assets = new AssetManager(Path.Combine(AppFolder, "Assets"));
            Inflater = new LayoutInflation(table, appAssembly);
            ApplicationInfo.Flags = 0;

            var types = appAssembly.GetTypes();
            var appType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Post(() =>
            {
                Application = appType == null ? new Application() : Create<Application>(appType);
                Application.OnCreate();
            });
            var launcher = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null) throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + appAssembly.GetName().Name);
            var intent = new Intent(Application, launcher);
            if (link != null) { intent.SetAction(Intent.ActionView); intent.SetData(Android.Net.Uri.Parse(link)); }
            Post(() => StartActivity(Application, intent, -1));
            RunUntilIdle();
        }

        static void Reset()
        {
            lock (gate)
            {
                queue.Clear(); stack.Clear(); dialogs.Clear(); recorded.Clear(); outsideRequests.Clear();
            }
            CurrentSnackbar = null;
            lock (NotificationManager.Shown) NotificationManager.Shown.Clear();
            Exited = false;
            cameraFrame = null;
            lock (refused) refused.Clear();
            SdkInt = Android.OS.BuildVersionCodes.P;
        }

        static string FindRoot()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "ZalleTo.Droid"))) return dir.FullName;
            throw new DirectoryNotFoundException("no folder holding ZalleTo.Droid above " + Directory.GetCurrentDirectory() + "; set ZALLETO_ROOT");
        }

        static T Create<T>(Type type)
        {
            var jni = type.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
            return (T)(jni != null ? jni.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(type));
        }

        // ---- the UI queue ----

        public static void Post(Action action) { Post(action, 0); }

        public static void Post(Action action, long delayMillis)
        {
            lock (gate)
            {
                queue.Add(new Work { Due = clock.ElapsedMilliseconds + Math.Max(0, delayMillis), Action = action });
                lastPost = clock.ElapsedMilliseconds;
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>The UI thread's context, as Android's main looper has one: an await begun there goes on in the UI queue.</summary>
        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { AndroidHost.Post(() => d(state)); }
        }

        static readonly UiContext uiContext = new UiContext();

        /// <summary>Work off the UI thread that the pump waits for (page loads, JavaScript interface calls).</summary>
        public static void RunInBackground(Func<Task> work)
        {
            Interlocked.Increment(ref background);
            Task.Run(async () =>
            {
                try { await work(); }
                finally { lock (gate) { background--; lastPost = clock.ElapsedMilliseconds; Monitor.PulseAll(gate); } }
            });
        }

        /// <summary>Runs the UI work that is due now, on this thread; false when there was none.</summary>
        public static bool RunPending()
        {
            bool ran = false;
            while (true)
            {
                Work next;
                lock (gate)
                {
                    long now = clock.ElapsedMilliseconds;
                    next = queue.Where(w => w.Due <= now).OrderBy(w => w.Due).FirstOrDefault();
                    if (next == null) return ran;
                    queue.Remove(next);
                }
                ran = true;
                bool outer = pumping;
                var outerContext = SynchronizationContext.Current;
                pumping = true;
                SynchronizationContext.SetSynchronizationContext(uiContext);
                try { next.Action(); }
                catch (Exception e) { if (!AndroidEnvironment.RaiseUnhandled(e)) Record("crash", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
                finally { pumping = outer; SynchronizationContext.SetSynchronizationContext(outerContext); }
            }
        }

        /// <summary>
        /// Runs the UI queue until the app is idle: no UI work due, no page load, JavaScript call or HTTP request under way,
        /// and nothing posted for quietMillis (so that Task.Run work coming back is waited for); at most timeoutMillis.
        /// </summary>
        public static void RunUntilIdle(int quietMillis = 300, int timeoutMillis = 30000)
        {
            long end = clock.ElapsedMilliseconds + timeoutMillis;
            while (clock.ElapsedMilliseconds < end)
            {
                if (RunPending()) continue;
                lock (gate)
                {
                    long now = clock.ElapsedMilliseconds;
                    bool busy = background > 0 || HttpWatcher.InFlight > 0 || now - lastPost < quietMillis
                        || queue.Any(w => w.Due <= now + quietMillis);
                    if (!busy) return;
                    Monitor.Wait(gate, 20);
                }
            }
        }

        /// <summary>Runs the UI queue until the condition holds (checked between work items); false on timeout.</summary>
        public static bool RunUntil(Func<bool> condition, int timeoutMillis = 30000)
        {
            long end = clock.ElapsedMilliseconds + timeoutMillis;
            while (!condition())
            {
                if (clock.ElapsedMilliseconds >= end) return false;
                if (!RunPending()) lock (gate) Monitor.Wait(gate, 20);
            }
            return true;
        }

        // ---- activities ----

        /// <summary>
        /// Starts the activity that the intent names (on the UI queue), pausing the one below; an intent to an outside app is
        /// recorded, and when it asks for a result the host's `result` command answers it.
        /// </summary>
        public static void StartActivity(Context from, Intent intent, int requestCode)
        {
            var caller = from as Activity;
            if (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType))
            {
                if (intent.ComponentType != null && typeof(Service).IsAssignableFrom(intent.ComponentType)) { StartService(intent); return; }
                Record("intent", intent.ToString());
                if (requestCode >= 0 && caller != null) lock (gate) outsideRequests.Add(Tuple.Create(caller, requestCode, intent));
                return;
            }
            Post(() => Launch(caller, intent, requestCode));
        }

        static void Launch(Activity caller, Intent intent, int requestCode)
        {
            var type = intent.ComponentType;
            var below = stack.LastOrDefault();
            if (below != null && !below.Activity.finishing) Pause(below.Activity);

            var activity = Create<Activity>(type);
            activity.Intent = intent;
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var record = new Record_
            {
                Activity = activity, Caller = requestCode >= 0 ? caller : null, RequestCode = requestCode,
                NoHistory = attr?.NoHistory == true || (intent.Flags & ActivityFlags.NoHistory) != 0,
            };
            lock (gate) stack.Add(record);
            activity.PerformCreate(null);
            if (activity.finishing) return;
            activity.PerformStart();
            Callbacks(c => c.OnActivityStarted(activity));
            Resume(activity);

            if (below != null && !below.Activity.finishing)
            {
                Stop(below);
                if (below.NoHistory) Destroy(below);
            }
        }

        static void Pause(Activity a)
        {
            a.BeforePause();
            a.PerformPause();
            Callbacks(c => c.OnActivityPaused(a));
        }

        static void Resume(Activity a)
        {
            a.PerformResume();
            Callbacks(c => c.OnActivityResumed(a));
            a.AfterResume();
        }

        static void Stop(Record_ r)
        {
            if (r.Stopped) return;
            r.Stopped = true;
            r.Activity.PerformStop();
            Callbacks(c => c.OnActivityStopped(r.Activity));
        }

        static void Destroy(Record_ r)
        {
            lock (gate)
            {
                stack.Remove(r);
                dialogs.RemoveAll(d => d.Context == r.Activity);
            }
            r.Activity.PerformDestroy();
            Callbacks(c => c.OnActivityDestroyed(r.Activity));
        }

        internal static void Callbacks(Action<Application.IActivityLifecycleCallbacks> call)
        {
            if (Application == null) return;
            foreach (var c in Application.lifecycleCallbacks.ToList()) call(c);
        }

        /// <summary>Finishes the activity: it is paused and removed, its result goes to the caller, and the one below resumes.</summary>
        public static void Finish(Activity activity)
        {
            if (activity.finishing) return;
            activity.finishing = true;
            Post(() =>
            {
                var r = stack.FirstOrDefault(x => x.Activity == activity);
                if (r == null) return;
                bool top = stack.LastOrDefault() == r;
                if (top && !r.Stopped) Pause(activity);
                lock (gate) stack.Remove(r);
                if (r.Caller != null) r.Caller.PerformActivityResult(r.RequestCode, activity.resultCode, activity.resultData);
                var next = stack.LastOrDefault();
                if (top && next != null && next.Stopped)
                {
                    next.Stopped = false;
                    next.Activity.PerformRestart();
                    next.Activity.PerformStart();
                    Callbacks(c => c.OnActivityStarted(next.Activity));
                    Resume(next.Activity);
                }
                else if (top && next != null) Resume(next.Activity);
                Stop(r);
                Destroy(r);
                if (CurrentSnackbar?.View.Context == activity) CurrentSnackbar = null;   // a snackbar goes with its activity's views
                if (stack.Count == 0) Exited = true;
            });
        }

        /// <summary>The host's Back: a dialog takes it first, then an open drawer, then the activity.</summary>
        public static void Back()
        {
            Post(() =>
            {
                var dialog = CurrentDialog;
                if (dialog != null) { dialog.PressBack(); return; }
                var activity = CurrentActivity;
                if (activity == null) return;
                var drawer = Find<Android.Support.V4.Widget.DrawerLayout>(activity.contentView).FirstOrDefault(d => d.IsDrawerOpen(0));
                if (drawer != null) { drawer.CloseDrawers(); return; }
                activity.PerformBackPressed();
            });
        }

        /// <summary>The outside activity that the app waits for returns (the latest one asked for).</summary>
        public static bool DeliverResult(Result resultCode, Intent data)
        {
            Tuple<Activity, int, Intent> request;
            lock (gate)
            {
                request = outsideRequests.LastOrDefault();
                if (request == null) return false;
                outsideRequests.Remove(request);
            }
            Post(() => request.Item1.PerformActivityResult(request.Item2, resultCode, data));
            return true;
        }

        public static Intent PendingOutsideRequest { get { lock (gate) return outsideRequests.LastOrDefault()?.Item3; } }

        internal static ComponentName ResolveActivity(Intent intent)
        {
            if (intent.ComponentType != null) return new ComponentName(PackageName, intent.ComponentType.FullName);
            return intent.Action == null ? null : new ComponentName("android", intent.Action);
        }

        // ---- services and broadcasts ----

        static readonly List<Service> services = new List<Service>();

        public static void StartService(Intent intent)
        {
            Post(() =>
            {
                var service = services.FirstOrDefault(s => s.GetType() == intent.ComponentType);
                if (service == null)
                {
                    service = Create<Service>(intent.ComponentType);
                    services.Add(service);
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, services.Count);
            });
        }

        internal static void StopService(Service service)
        {
            Post(() => { if (services.Remove(service)) service.OnDestroy(); });
        }

        /// <summary>Delivers the broadcast to the app's [BroadcastReceiver] classes whose [IntentFilter] names the action.</summary>
        public static void SendBroadcast(Context from, Intent intent)
        {
            Post(() =>
            {
                foreach (var type in AppAssembly.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var filters = type.GetCustomAttributes<IntentFilterAttribute>();
                    if (!filters.Any(f => f.Actions.Contains(intent.Action))) continue;
                    Create<BroadcastReceiver>(type).OnReceive(Application, intent);
                }
            });
        }

        // ---- dialogs, snackbars, what is recorded ----

        internal static void ShowDialog(Dialog dialog) { lock (gate) { dialogs.Remove(dialog); dialogs.Add(dialog); } }
        internal static void DismissDialog(Dialog dialog) { lock (gate) dialogs.Remove(dialog); }

        internal static void ShowSnackbar(Snackbar snackbar)
        {
            Record("snackbar", snackbar.Text + (snackbar.ActionText == null ? "" : " [" + snackbar.ActionText + "]"));
            if (snackbar.ActionText != null) CurrentSnackbar = snackbar;
        }

        internal static void DismissSnackbar(Snackbar snackbar) { if (CurrentSnackbar == snackbar) CurrentSnackbar = null; }

        /// <summary>Taps the current snackbar's action.</summary>
        public static bool TapSnackbarAction(string text)
        {
            var s = CurrentSnackbar;
            if (s == null || !string.Equals(s.ActionText, text, StringComparison.OrdinalIgnoreCase)) return false;
            CurrentSnackbar = null;
            Post(() => s.Action?.Invoke(s.View));
            return true;
        }

        /// <summary>Notes something the app showed or sent out (toast, snackbar, script, page, post, intent, notification, crash).</summary>
        public static void Record(string kind, string text)
        {
            lock (gate) recorded.Add(new KeyValuePair<string, string>(kind, text));
        }

        /// <summary>What was recorded since the last call.</summary>
        public static IList<KeyValuePair<string, string>> TakeRecorded()
        {
            lock (gate)
            {
                var list = recorded.ToList();
                recorded.Clear();
                return list;
            }
        }

        // ---- camera ----

        /// <summary>What the camera sees from now on: this image file (the host's `camera FILE`), as the scene in front of the phone held upright.</summary>
        public static void SetCameraFrame(string file) { cameraFrame = File.ReadAllBytes(file); }

        /// <summary>
        /// What a sensor of that size (landscape) mounted at sensorOrientation degrees sees: the image is the scene in front
        /// of the phone held upright, fitted into the upright frame on white, and turned as the sensor sees it. Null when the
        /// host gave no image.
        /// </summary>
        internal static SkiaSharp.SKBitmap SensorFrame(int width, int height, int sensorOrientation)
        {
            var frame = cameraFrame;
            if (frame == null) return null;
            using (var scene = SkiaSharp.SKBitmap.Decode(frame))
            {
                if (scene == null) return null;
                bool turned = sensorOrientation % 180 != 0;
                int uprightWidth = turned ? height : width, uprightHeight = turned ? width : height;
                float scale = Math.Min((float)uprightWidth / scene.Width, (float)uprightHeight / scene.Height);
                var sensor = new SkiaSharp.SKBitmap(width, height);
                using (var canvas = new SkiaSharp.SKCanvas(sensor))
                {
                    canvas.Clear(SkiaSharp.SKColors.White);
                    canvas.Translate(width / 2f, height / 2f);
                    canvas.RotateDegrees(-sensorOrientation);
                    canvas.Scale(scale);
                    canvas.DrawBitmap(scene, -scene.Width / 2f, -scene.Height / 2f);
                }
                return sensor;
            }
        }

        /// <summary>A still capture as a JPEG (its orientation is only a tag: the pixels stay as the sensor sees them).</summary>
        internal static byte[] TakeCameraFrame(int width, int height, int sensorOrientation)
        {
            using (var sensor = SensorFrame(width, height, sensorOrientation))
            {
                if (sensor == null) return null;
                using (var image = SkiaSharp.SKImage.FromBitmap(sensor))
                    return image.Encode(SkiaSharp.SKEncodedImageFormat.Jpeg, 95).ToArray();
            }
        }

        // ---- permissions ----

        /// <summary>The user's answer to the app's permission requests (the host's `permission NAME allow|deny|never`): allowed (as each start has it), denied (asked again next time), or denied for good.</summary>
        public static void SetPermission(string permission, bool allowed, bool forGood = false)
        {
            lock (refused) { if (allowed) refused.Remove(permission); else refused[permission] = forGood; }
        }

        internal static bool IsGranted(string permission) { lock (refused) return !refused.ContainsKey(permission); }

        /// <summary>Denied, but not for good: the app may explain and ask again.</summary>
        internal static bool AskAgain(string permission) { bool forGood; lock (refused) return refused.TryGetValue(permission, out forGood) && !forGood; }

        /// <summary>The system's permission screen comes over the activity (which pauses) and answers with the user's choices; then the activity resumes.</summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Post(() =>
            {
                bool top = CurrentActivity == activity;
                if (top) Pause(activity);
                activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray());
                if (top) Resume(activity);
            });
        }

        // ---- system services ----

        internal static Java.Lang.Object GetSystemService(Context context, string name)
        {
            switch (name)
            {
                case Context.LayoutInflaterService: return LayoutInflater.From(context);
                case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case Context.CameraService: return new Android.Hardware.Camera2.CameraManager();
                case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
                case Context.NotificationService: return new NotificationManager();
                case Context.PowerService: return new Android.OS.PowerManager();
                case Context.WindowService: return (Java.Lang.Object)WindowManager;
                default: return null;
            }
        }

        /// <summary>Every view of the type in the tree.</summary>
        public static IEnumerable<T> Find<T>(View root) where T : View
        {
            if (root == null) yield break;
            if (root is T t) yield return t;
            if (root is ViewGroup g)
                foreach (var child in g.Children.ToList())
                    foreach (var found in Find<T>(child)) yield return found;
        }

        class HostPackageManager : PackageManager
        {
            public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            {
                return new PackageInfo { PackageName = packageName, VersionName = VersionName, VersionCode = VersionCode };
            }
        }

        /// <summary>Counts the HTTP requests under way (System.Net.Http's diagnostic events), so that the pump waits for them.</summary>
        class HttpWatcher : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            static int inFlight;
            public static int InFlight { get { return Volatile.Read(ref inFlight); } }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref inFlight);
                    lock (gate) { lastPost = clock.ElapsedMilliseconds; Monitor.PulseAll(gate); }
                }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
