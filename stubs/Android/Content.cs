// Stand-in of the Android host: the namespaces Android.Content, Android.Content.PM and Android.Content.Res
// (contexts, intents, dialogs' interfaces, package info, resources and assets read from 004's Resources/ and Assets/).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, SingleTop = 0x20000000, NewTask = 0x10000000, ClearTop = 0x04000000,
        ForwardResult = 0x02000000, ClearTask = 0x00008000, GrantReadUriPermission = 1
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string CameraService = "camera";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string WindowService = "window";

        public abstract AssetManager Assets { get; }
        public abstract ApplicationInfo ApplicationInfo { get; }
        public abstract Context ApplicationContext { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }

        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public abstract void SendBroadcast(Intent intent);
        public abstract void SetTheme(int resid);

        public string GetString(int resId) { return Resources.GetString(resId); }
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }
        public Drawable GetDrawable(int id) { return Resources.GetDrawable(id); }

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) { return new TypedArray(set, attrs); }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }

        public virtual Context BaseContext { get; }

        public override AssetManager Assets { get { return AndroidHost.Assets; } }
        public override ApplicationInfo ApplicationInfo { get { return AndroidHost.ApplicationInfo; } }
        public override Context ApplicationContext { get { return AndroidHost.Application; } }
        public override PackageManager PackageManager { get { return AndroidHost.PackageManager; } }
        public override string PackageName { get { return AndroidHost.PackageName; } }
        public override Resources Resources { get { return AndroidHost.Resources; } }

        public override Java.Lang.Object GetSystemService(string name) { return AndroidHost.GetSystemService(this, name); }
        public override void StartActivity(Intent intent) { AndroidHost.StartActivity(this, intent, -1); }
        public override void SendBroadcast(Intent intent) { AndroidHost.SendBroadcast(this, intent); }
        /// <summary>
        /// Ignored in this stub; on Android the theme applies to views inflated afterwards.
        /// </summary>
        public override void SetTheme(int resid) { }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener : IJavaObject
    {
        bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className) { PackageName = packageName; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal Bundle extras;

        public Intent() { }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        /// <summary>The activity, service or receiver class this intent names, or null for an intent to an outside app.</summary>
        public Type ComponentType { get; }

        public virtual string Action { get; private set; }
        public virtual Android.Net.Uri Data { get; private set; }
        public virtual ActivityFlags Flags { get; private set; }
        public virtual string Type { get; private set; }
        public virtual Bundle Extras { get { return extras == null ? null : new Bundle(extras); } }

        public virtual Intent SetAction(string action) { Action = action; return this; }
        public virtual Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public virtual Intent SetType(string type) { Type = type; return this; }
        public virtual Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public virtual Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        Intent Put(string name, object value)
        {
            if (extras == null) extras = new Bundle();
            extras.Put(name, value);
            return this;
        }

        public virtual Intent PutExtra(string name, string value) { return Put(name, value); }
        public virtual Intent PutExtra(string name, bool value) { return Put(name, value); }
        public virtual Intent PutExtra(string name, int value) { return Put(name, value); }
        public virtual Intent PutExtra(string name, long value) { return Put(name, value); }
        public virtual Intent PutExtra(string name, string[] value) { return Put(name, value); }
        public virtual Intent PutExtra(string name, Java.IO.ISerializable value) { return Put(name, value); }
        public virtual Intent PutExtra(string name, IParcelable value) { return Put(name, value); }
        public virtual Intent PutExtras(Bundle bundle) { foreach (var key in bundle.KeySet()) Put(key, bundle.Get(key)); return this; }
        public virtual Intent PutStringArrayListExtra(string name, IList<string> value) { return Put(name, value); }

        public virtual string GetStringExtra(string name) { return extras?.GetString(name); }
        public virtual int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
        public virtual bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
        public virtual IList<string> GetStringArrayListExtra(string name) { return extras?.Get(name) as IList<string>; }
        public virtual bool HasExtra(string name) { return extras != null && extras.ContainsKey(name); }

        public virtual ComponentName ResolveActivity(PackageManager pm) { return AndroidHost.ResolveActivity(this); }

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent("android.intent.action.CHOOSER").PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (ComponentType != null) parts.Add(ComponentType.Name);
            if (Action != null) parts.Add(Action);
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (extras != null) parts.Add(extras.ToString());
            return string.Join(" ", parts);
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ApplicationInfoFlags { Debuggable = 2 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, Keyboard = 0x10, KeyboardHidden = 0x20, ScreenLayout = 0x100, ScreenSize = 0x400 }

    [Flags]
    public enum PackageInfoFlags { Activities = 1, MetaData = 0x80 }

    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10, Locked = 14
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public ApplicationInfoFlags Flags { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public string PackageName { get; set; }
    }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags);
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    public sealed class AssetManager : Java.Lang.Object
    {
        readonly string root;
        internal AssetManager(string root) { this.root = root; }

        public System.IO.Stream Open(string fileName)
        {
            var path = System.IO.Path.Combine(root, fileName);
            // A missing file throws the base IOException here; Android throws
            // FileNotFoundException, a subclass, so a catch of that type alone does not see this
            // one.
            if (!System.IO.File.Exists(path)) throw new Java.IO.IOException(fileName);
            return System.IO.File.OpenRead(path);
        }

        public string[] List(string path)
        {
            var dir = System.IO.Path.Combine(root, path);
            return System.IO.Directory.Exists(dir) ? System.IO.Directory.GetFileSystemEntries(dir).Select(System.IO.Path.GetFileName).ToArray() : new string[0];
        }
    }

    public sealed class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
        /// <summary>
        /// These sizes and the portrait orientation are fixed in this stub; on Android they come
        /// from the device's screen and its current rotation.
        /// </summary>
        public int SmallestScreenWidthDp { get; set; } = 360;
        public int ScreenWidthDp { get; set; } = 360;
        public int ScreenHeightDp { get; set; } = 640;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class ColorStateList : Java.Lang.Object
    {
        /// <summary>
        /// The states and colors are dropped in this stub, whereas Android keeps them to pick a
        /// color for each view state.
        /// </summary>
        public ColorStateList(int[][] states, int[] colors) { }
        public static ColorStateList ValueOf(Android.Graphics.Color color) { return new ColorStateList(null, new int[] { color }); }
    }

    public class TypedArray : Java.Lang.Object
    {
        readonly IAttributeSet set;
        readonly int[] attrs;
        internal TypedArray(IAttributeSet set, int[] attrs) { this.set = set; this.attrs = attrs; }

        /// <summary>The resource id that the layout gives the attribute at index (e.g. android:background="@drawable/x").</summary>
        public virtual int GetResourceId(int index, int defValue)
        {
            if (set == null || attrs == null || index >= attrs.Length) return defValue;
            return set.GetAttributeResourceValue(AttributeNames.NameOf(attrs[index]), defValue);
        }

        public virtual string GetString(int index)
        {
            if (set == null || attrs == null || index >= attrs.Length) return null;
            return set.GetAttributeValue(AttributeNames.NameOf(attrs[index]));
        }

        public virtual void Recycle() { }
    }

    /// <summary>Names of the framework attributes whose ids the stand-in knows (android.R.attr).</summary>
    internal static class AttributeNames
    {
        public static string NameOf(int attr)
        {
            // Only android:background has a name here, so no other attribute can be read through
            // TypedArray; Android resolves every requested attribute.
            return attr == Android.Resource.Attribute.Background ? "background" : null;
        }
    }

    public class Resources : Java.Lang.Object
    {
        readonly ResourceTable table;
        internal Resources(ResourceTable table) { this.table = table; }

        public virtual DisplayMetrics DisplayMetrics { get { return AndroidHost.DisplayMetrics; } }
        public virtual Configuration Configuration { get { return AndroidHost.Configuration; } }

        public virtual string GetString(int id) { return table.GetString(id); }
        public virtual string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            return JavaFormat.Format(GetString(id), formatArgs.Select(a => (object)(a is Java.Lang.Boxed b ? b.Value : a?.ToString())).ToArray());
        }
        public virtual string[] GetStringArray(int id) { return table.GetStringArray(id); }
        public virtual bool GetBoolean(int id) { return table.GetBoolean(id); }
        public virtual int GetColor(int id) { return table.GetColor(id); }
        public virtual Drawable GetDrawable(int id) { return new ResourceDrawable(table.NameOf(id)); }
        /// <summary>
        /// defPackage is ignored in this stub, where Android looks the name up in that package.
        /// </summary>
        public virtual int GetIdentifier(string name, string defType, string defPackage) { return table.GetIdentifier(name, defType); }
        public virtual string GetResourceEntryName(int id) { return table.NameOf(id); }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string name) : base(name) { }
        }
    }

    /// <summary>Turns a Java format string (%s, %d, %1$s) into its text.</summary>
    internal static class JavaFormat
    {
        public static string Format(string format, object[] args)
        {
            int next = 0;
            // Only %s and %d, plain or with an n$ position, are replaced. Java's String.format
            // also handles flags, widths, %% and other conversions, which stay as written here. A
            // specifier with no matching argument is left in place, where Java throws.
            return System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[sd]", m =>
            {
                int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                return i < args.Length ? Convert.ToString(args[i], System.Globalization.CultureInfo.InvariantCulture) : m.Value;
            });
        }
    }
}
