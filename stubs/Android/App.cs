// Stand-in of the Android host: the namespaces Android (Manifest, the framework's Resource ids) and Android.App
// (Activity, Application, Dialog, AlertDialog, Service, notifications), run by Android.Runtime.AndroidHost.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed class Manifest : Java.Lang.Object
    {
        public sealed class Permission : Java.Lang.Object
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Internet = "android.permission.INTERNET";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
        }
    }

    /// <summary>The framework's own resource ids (android.R).</summary>
    public sealed class Resource : Java.Lang.Object
    {
        public sealed class Attribute { public const int Background = 0x010100d4; }
        public sealed class Color { public const int Transparent = 0x0106000d; }
        public sealed class Drawable { public const int IcDialogAlert = 0x01080027; }
        public sealed class Id { public const int Home = 0x0102002c; public const int Text1 = 0x01020014; }
        public sealed class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
            public const int SimpleSpinnerItem = 0x01090008;
            public const int SimpleSpinnerDropDownItem = 0x01090009;
        }
    }
}

namespace Android.App
{
    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public enum DialogFragmentStyle { Normal = 0, NoTitle = 1, NoFrame = 2, NoInput = 3 }

    [Flags]
    public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public enum StartCommandResult { StickyCompatibility = 0, Sticky = 1, NotSticky = 2, RedeliverIntent = 3 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public class Activity : ContextThemeWrapper
    {
        internal View contentView;
        internal Window window;
        internal Result resultCode = Result.Canceled;
        internal Intent resultData;
        internal bool finishing, destroyed;
        internal readonly List<Dialog> dialogs = new List<Dialog>();

        public Activity() { }
        public Activity(IntPtr javaReference, JniHandleOwnership transfer) { }

        public virtual Intent Intent { get; set; }
        public virtual Window Window { get { return window ?? (window = new Window(this)); } }
        public virtual IWindowManager WindowManager { get { return Window.WindowManager; } }
        public virtual string Title { get; set; }
        public virtual MenuInflater MenuInflater { get { return new MenuInflater(this); } }
        public virtual LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
        public virtual ScreenOrientation RequestedOrientation { get; set; }
        public virtual Application Application { get { return AndroidHost.Application; } }
        public bool IsFinishing { get { return finishing; } }
        public virtual bool IsDestroyed { get { return destroyed; } }

        public virtual View FindViewById(int id) { return contentView?.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public virtual void SetContentView(int layoutResID) { SetContentView(LayoutInflater.Inflate(layoutResID, null)); }
        public virtual void SetContentView(View view) { contentView = view; Window.SetContent(view); }

        // As on Android, base.OnCreate tells the application's lifecycle callbacks (so the app's code after it sees them).
        protected virtual void OnCreate(Bundle savedInstanceState) { AndroidHost.Callbacks(c => c.OnActivityCreated(this, savedInstanceState)); }
        /// <summary>
        /// Unlike OnCreate, this and the other lifecycle methods here report nothing to the
        /// registered lifecycle callbacks. On Android, base OnStart, OnResume, OnPause, OnStop and
        /// OnDestroy each dispatch the matching callback.
        /// </summary>
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnBackPressed() { Finish(); }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        /// <summary>
        /// Does nothing in this stub; on Android it makes the options menu be created and prepared
        /// again.
        /// </summary>
        public virtual void InvalidateOptionsMenu() { }

        /// <summary>
        /// Always true here; Android returns whether the feature was enabled for the window.
        /// </summary>
        public virtual bool RequestWindowFeature(WindowFeatures featureId) { return true; }

        public void RunOnUiThread(Action action) { AndroidHost.Post(action); }
        public void RunOnUiThread(Java.Lang.IRunnable action) { AndroidHost.Post(action.Run); }

        public void SetResult(Result resultCode) { SetResult(resultCode, null); }
        public void SetResult(Result resultCode, Intent data) { this.resultCode = resultCode; resultData = data; }

        public virtual void StartActivityForResult(Intent intent, int requestCode) { AndroidHost.StartActivity(this, intent, requestCode); }
        public virtual void Finish() { AndroidHost.Finish(this); }

        internal void PerformCreate(Bundle state) { OnCreate(state); }
        internal void PerformStart() { OnStart(); }
        internal void PerformRestart() { OnRestart(); }
        internal void PerformResume() { OnResume(); }
        internal void PerformPause() { OnPause(); }
        internal void PerformStop() { OnStop(); }
        internal void PerformDestroy() { destroyed = true; OnDestroy(); }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
        internal virtual void PerformBackPressed() { OnBackPressed(); }
        internal virtual void AfterResume() { }
        internal virtual void BeforePause() { }
    }

    public class Application : ContextWrapper
    {
        internal readonly List<IActivityLifecycleCallbacks> lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        public Application() { }
        public Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        /// <summary>The application context of the running app.</summary>
        public static Context Context { get { return AndroidHost.Application; } }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public virtual void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lifecycleCallbacks.Add(callback); }
        public virtual void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lifecycleCallbacks.Remove(callback); }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) { return StartCommandResult.Sticky; }
        public virtual void StopSelf() { AndroidHost.StopService(this); }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnKeyListener keyListener;
        internal View contentView;
        internal Action onDismissed, onCancelled;

        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme id is ignored in this stub; on Android this constructor styles the dialog with
        /// that theme.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        public Context Context { get; }
        public virtual Window Window { get { return window ?? (window = new Window(Context)); } }
        public virtual bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;

        public virtual void SetContentView(View view) { contentView = view; Window.SetContent(view); }
        public virtual View FindViewById(int id) { return contentView?.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public virtual void SetCancelable(bool flag) { Cancelable = flag; }
        /// <summary>
        /// Ignored in this stub, so a touch outside never cancels the dialog; on Android it sets
        /// whether such a touch cancels it.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dismissListener = listener; }
        public virtual void SetOnKeyListener(IDialogInterfaceOnKeyListener listener) { keyListener = listener; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void Show()
        {
            if (IsShowing) return;
            // On Android, OnCreate runs on the first show even when a content view was set
            // beforehand. Here it runs only while no content view is set, so a dialog given its
            // view before Show never gets OnCreate.
            if (contentView == null) OnCreate(null);
            IsShowing = true;
            AndroidHost.ShowDialog(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            AndroidHost.DismissDialog(this);
            dismissListener?.OnDismiss(this);
            onDismissed?.Invoke();
        }

        public virtual void Cancel()
        {
            if (!IsShowing) return;
            onCancelled?.Invoke();
            Dismiss();
        }

        /// <summary>Back pressed while the dialog shows: its key listener first, then cancel if cancelable.</summary>
        internal void PressBack()
        {
            if (keyListener != null && keyListener.OnKey(this, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back))) return;
            if (Cancelable) Cancel();
        }
    }

    /// <summary>What an AlertDialog builder collects; shared by Android.App and the support library's builders.</summary>
    internal class AlertParams
    {
        public Context Context;
        public string Title, Message;
        public View CustomTitle, View;
        public int Icon;
        public bool Cancelable = true;
        public string PositiveText, NegativeText, NeutralText;
        public EventHandler<DialogClickEventArgs> Positive, Negative, Neutral;

        public string Text(int resId) { return Context.Resources.GetString(resId); }

        /// <summary>Lays the dialog out as views: title, message, custom view, then the buttons.</summary>
        public void Apply(Dialog dialog)
        {
            var root = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
            if (CustomTitle != null) root.AddView(CustomTitle);
            else if (Title != null) root.AddView(new TextView(Context) { Text = Title });
            if (Message != null) root.AddView(new TextView(Context) { Text = Message });
            if (View != null) root.AddView(View);
            AddButton(root, dialog, PositiveText, Positive, -1);
            AddButton(root, dialog, NegativeText, Negative, -2);
            AddButton(root, dialog, NeutralText, Neutral, -3);
            dialog.SetCancelable(Cancelable);
            dialog.SetContentView(root);
        }

        void AddButton(LinearLayout root, Dialog dialog, string text, EventHandler<DialogClickEventArgs> handler, int which)
        {
            if (text == null) return;
            var button = new Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(dialog, new DialogClickEventArgs(which));
                dialog.Dismiss();
            };
            root.AddView(button);
        }
    }

    public class AlertDialog : Dialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly AlertParams p = new AlertParams();

            public Builder(Context context) { p.Context = context; }
            /// <summary>
            /// The theme id is ignored here, while Android applies it to the dialog the builder
            /// creates.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public virtual Builder SetTitle(string title) { p.Title = title; return this; }
            public virtual Builder SetTitle(int titleId) { p.Title = p.Text(titleId); return this; }
            public virtual Builder SetMessage(string message) { p.Message = message; return this; }
            public virtual Builder SetMessage(int messageId) { p.Message = p.Text(messageId); return this; }
            public virtual Builder SetView(View view) { p.View = view; return this; }
            public virtual Builder SetCancelable(bool cancelable) { p.Cancelable = cancelable; return this; }
            public virtual Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { p.PositiveText = text; p.Positive = handler; return this; }
            public virtual Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetPositiveButton(p.Text(textId), handler); }
            public virtual Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { p.NegativeText = text; p.Negative = handler; return this; }
            public virtual Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNegativeButton(p.Text(textId), handler); }
            public virtual Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { p.NeutralText = text; p.Neutral = handler; return this; }
            public virtual Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNeutralButton(p.Text(textId), handler); }

            public virtual AlertDialog Create()
            {
                var dialog = new AlertDialog(p.Context);
                p.Apply(dialog);
                return dialog;
            }

            public virtual AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        /// <summary>
        /// Replaces the whole content with a plain TextView; Android's ProgressDialog keeps its
        /// progress indicator and only updates the message shown beside it.
        /// </summary>
        public void SetMessage(string message) { SetContentView(new TextView(Context) { Text = message }); }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text;
        internal PendingIntent ContentIntent;
        internal bool AutoCancel;

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context) { }

            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            /// <summary>
            /// SetDefaults and SetSmallIcon are ignored in this stub; on Android they set the
            /// sound, vibration and lights and the status-bar icon.
            /// </summary>
            public Builder SetDefaults(NotificationDefaults defaults) { return this; }
            public Builder SetSmallIcon(int icon) { return this; }
            public Notification Notification { get { return n; } }
            /// <summary>
            /// Build and Notification give the same object every time, so setters called after
            /// Build still change it; Android's Build creates a new Notification.
            /// </summary>
            public Notification Build() { return n; }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>The notifications in the shade, by id (a new one with the same id replaces the one before).</summary>
        internal static readonly Dictionary<int, Notification> Shown = new Dictionary<int, Notification>();

        public virtual void Notify(int id, Notification notification)
        {
            lock (Shown) Shown[id] = notification;
            AndroidHost.Record("notification", notification.Title + ": " + notification.Text);
        }

        /// <summary>The user taps the notification with that title, text or "title: text": its content intent is started (an auto-cancel one leaves the shade).</summary>
        internal static bool Tap(string key)
        {
            KeyValuePair<int, Notification> shown;
            lock (Shown)
            {
                shown = Shown.FirstOrDefault(kv => new[] { kv.Value.Title, kv.Value.Text, kv.Value.Title + ": " + kv.Value.Text }.Any(t => string.Equals(t, key, StringComparison.OrdinalIgnoreCase)));
                if (shown.Value == null) return false;
                if (shown.Value.AutoCancel) Shown.Remove(shown.Key);
            }
            if (shown.Value.ContentIntent != null) AndroidHost.Post(() => AndroidHost.StartActivity(AndroidHost.Application, shown.Value.ContentIntent.Intent, -1));
            return true;
        }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }

        /// <summary>
        /// The context, requestCode and flags are ignored here. On Android they decide whether a
        /// matching PendingIntent is reused, updated, cancelled first, or usable once only.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }
}
