// Stand-in of the Android host: Android.OS (Build with SdkInt 28 unless a test sets it, Bundle, Handler on the host's UI queue),
// Android.Net, Android.Provider, Android.Speech, Android.Icu, Android.Util and Android.Text, for what 004 names.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Java.Lang;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, KitkatWatch = 20, Lollipop = 21, LollipopMr1 = 22,
        M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29
    }

    public enum WakeLockFlags { Partial = 1, Full = 26 }

    public class Build : Java.Lang.Object
    {
        /// <summary>
        /// These identity strings are fixed here, and Release stays "9" even when a test lowers
        /// SdkInt; on a device all of them come from the build properties.
        /// </summary>
        public static string Device { get { return "generic"; } }
        public static string Model { get { return "Android host stand-in"; } }
        public static string Product { get { return "sdk"; } }
        public static string Manufacturer { get { return "stand-in"; } }

        public class VERSION : Java.Lang.Object
        {
            /// <summary>28 (Android 9), the host's device; a test may set AndroidHost.SdkInt to an older one.</summary>
            public static BuildVersionCodes SdkInt { get { return Android.Runtime.AndroidHost.SdkInt; } }
            public static string Codename { get { return "REL"; } }
            public static string Incremental { get { return "1"; } }
            public static string Release { get { return "9"; } }
        }
    }

    public interface IParcelable : IJavaObject { }

    public interface IBinder : IJavaObject { }

    /// <summary>Keeps values as given: a string stays a string, and a read of another type gives the default.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map;

        public Bundle() { map = new Dictionary<string, object>(); }
        public Bundle(Bundle other) { map = new Dictionary<string, object>(other.map); }

        internal void Put(string key, object value) { map[key] = value; }
        internal object Get(string key) { object v; return map.TryGetValue(key, out v) ? v : null; }

        public bool ContainsKey(string key) { return map.ContainsKey(key); }
        public ICollection<string> KeySet() { return map.Keys.ToList(); }
        public int Size() { return map.Count; }

        public void PutString(string key, string value) { Put(key, value); }
        public void PutBoolean(string key, bool value) { Put(key, value); }
        public void PutInt(string key, int value) { Put(key, value); }
        public void PutLong(string key, long value) { Put(key, value); }

        public string GetString(string key) { return Get(key) as string; }
        public string GetString(string key, string defaultValue) { return Get(key) as string ?? defaultValue; }
        public bool GetBoolean(string key) { return GetBoolean(key, false); }
        public bool GetBoolean(string key, bool defaultValue) { var v = Get(key); return v is bool b ? b : defaultValue; }
        public int GetInt(string key) { return GetInt(key, 0); }
        public int GetInt(string key, int defaultValue) { var v = Get(key); return v is int i ? i : defaultValue; }
        /// <summary>
        /// An int stored under the key is widened to long here, whereas Android's getLong returns
        /// the default (0) when the stored value is not a Long.
        /// </summary>
        public long GetLong(string key) { var v = Get(key); return v is long l ? l : v is int i ? i : 0; }

        public override string ToString()
        {
            // Prints "{key=value, ...}" without the "Bundle[...]" wrapper that Android's toString
            // uses.
            return "{" + string.Join(", ", map.Select(kv => kv.Key + "=" + Show(kv.Value))) + "}";
        }

        static string Show(object value)
        {
            if (value is System.Collections.IEnumerable list && !(value is string)) return "[" + string.Join(",", list.Cast<object>()) + "]";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class Environment : Java.Lang.Object
    {
        public static string DirectoryPictures { get { return "Pictures"; } }

        /// <summary>The host's external storage is the device's storage folder (AndroidHost.StorageRoot).</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var dir = System.IO.Path.Combine(AndroidHost.StorageRoot, type);
            // Creates the folder as a side effect; Android's method does not create it, so callers
            // there must make it themselves.
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(AndroidHost.StorageRoot); } }
    }

    public sealed class Looper : Java.Lang.Object
    {
        internal Looper(bool main) { IsMain = main; }
        internal bool IsMain { get; }
        public static Looper MainLooper { get; } = new Looper(true);
        /// <summary>
        /// Always gives the main looper, where Android returns null on a thread that has no looper.
        /// </summary>
        public static Looper MyLooper() { return MainLooper; }
    }

    /// <summary>Posts onto the host's UI queue (the main looper) or, for a HandlerThread's looper, runs on the thread pool.</summary>
    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        /// <summary>
        /// Binds to the main looper, unlike Android, whose parameterless constructor uses the
        /// calling thread's looper and throws when that thread has none.
        /// </summary>
        public Handler() : this(Looper.MainLooper) { }
        public Handler(Looper looper) { this.looper = looper ?? Looper.MainLooper; }

        public bool Post(Action action) { return PostDelayed(action, 0); }

        public bool PostDelayed(Action action, long delayMillis)
        {
            if (looper.IsMain) AndroidHost.Post(action, delayMillis);
            else System.Threading.Tasks.Task.Delay((int)delayMillis).ContinueWith(t => action());
            return true;
        }

        public bool Post(IRunnable r) { return Post(r.Run); }
        /// <summary>
        /// Empty body: nothing is removed, so actions already posted still run, unlike Android,
        /// which drops the pending callbacks and messages.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
    }

    public class HandlerThread : Java.Lang.Thread
    {
        public HandlerThread(string name) : base(name) { }
        public virtual Looper Looper { get; } = new Looper(false);
        /// <summary>
        /// Start and QuitSafely do nothing here, so no thread or loop is created; work posted to
        /// this Looper runs on the thread pool.
        /// </summary>
        public override void Start() { }
        public virtual bool QuitSafely() { return true; }
    }

    public sealed class Message : Java.Lang.Object
    {
        public Java.Lang.Object Obj { get; set; }
        public int What { get; set; }
        internal Action Target;
        public void SendToTarget() { Target?.Invoke(); }
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// The level, flags and tag are ignored; every lock is a plain on/off flag.
        /// </summary>
        public WakeLock NewWakeLock([GeneratedEnum] WakeLockFlags levelAndFlags, string tag) { return new WakeLock(); }

        public sealed class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            /// <summary>
            /// Not reference-counted: one Release clears IsHeld however many times Acquire ran,
            /// while Android's wake locks count acquires by default.
            /// </summary>
            public void Acquire() { IsHeld = true; }
            public void Release() { IsHeld = false; }
        }
    }
}

namespace Android.Net
{
    public enum ConnectivityType { Mobile = 0, Wifi = 1, Ethernet = 9 }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>The host's network shows as Wi-Fi, connected while the host is online (`online on|off`).</summary>
        public virtual NetworkInfo GetNetworkInfo([GeneratedEnum] ConnectivityType networkType)
        {
            return new NetworkInfo(networkType, networkType == ConnectivityType.Wifi && AndroidHost.Online);
        }

        public virtual NetworkInfo ActiveNetworkInfo { get { return AndroidHost.Online ? new NetworkInfo(ConnectivityType.Wifi, true) : null; } }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, bool connected) { Type = type; IsConnected = connected; }
        public virtual bool IsConnected { get; }
        public virtual ConnectivityType Type { get; }
    }

    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri Parse(string uriString) { return new StringUri(uriString); }
        public static Uri FromFile(Java.IO.File file) { return new StringUri("file://" + file.AbsolutePath); }
        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return new StringUri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));
        }

        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string GetQueryParameter(string key);

        sealed class StringUri : Uri
        {
            readonly string text;
            public StringUri(string text) { this.text = text; }

            public override string Scheme { get { int i = text.IndexOf(':'); return i < 0 ? null : text.Substring(0, i); } }

            public override string Path
            {
                get
                {
                    System.Uri u;
                    return System.Uri.TryCreate(text, UriKind.Absolute, out u) ? u.AbsolutePath : text;
                }
            }

            public override string GetQueryParameter(string key)
            {
                int q = text.IndexOf('?');
                if (q < 0) return null;
                foreach (var pair in text.Substring(q + 1).Split('#')[0].Split('&'))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    if (System.Uri.UnescapeDataString(kv[0]) == key) return kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                }
                return null;
            }

            public override string ToString() { return text; }
        }
    }
}

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }

    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Speech
{
    public class RecognizerIntent : Java.Lang.Object
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
        public const string ExtraLanguage = "android.speech.extra.LANGUAGE";
        public const string ExtraLanguageModel = "android.speech.extra.LANGUAGE_MODEL";
        public const string ExtraMaxResults = "android.speech.extra.MAX_RESULTS";
        public const string ExtraPrompt = "android.speech.extra.PROMPT";
        public const string ExtraResults = "android.speech.extra.RESULTS";
        public const string ExtraSpeechInputCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string ExtraSpeechInputMinimumLengthMillis = "android.speech.extras.SPEECH_INPUT_MINIMUM_LENGTH_MILLIS";
        public const string ExtraSpeechInputPossiblyCompleteSilenceLengthMillis = "android.speech.extras.SPEECH_INPUT_POSSIBLY_COMPLETE_SILENCE_LENGTH_MILLIS";
        public const string LanguageModelFreeForm = "free_form";
    }
}

namespace Android.Icu.Util
{
    public class Currency : Java.Lang.Object
    {
        Currency(string code) { CurrencyCode = code; }
        public string CurrencyCode { get; }
        public static Currency GetInstance(string currencyCode) { return new Currency(currencyCode); }
    }
}

namespace Android.Icu.Text
{
    public class NumberFormat : Java.Lang.Object
    {
        System.Globalization.NumberFormatInfo info;

        public static NumberFormat GetCurrencyInstance(Java.Util.Locale locale)
        {
            return new NumberFormat { info = (System.Globalization.NumberFormatInfo)locale.Culture.NumberFormat.Clone() };
        }

        public virtual Android.Icu.Util.Currency Currency
        {
            // Always null, even after a set; Android returns the currency that was set.
            get { return null; }
            set { info.CurrencySymbol = CurrencySymbols.Symbol(value.CurrencyCode); }
        }

        /// <summary>
        /// Starts at 2 whatever the currency; Android's currency instance takes its default from
        /// the currency, for example 0 digits for yen.
        /// </summary>
        public virtual int MaximumFractionDigits { get; set; } = 2;

        public virtual string Format(double number) { return number.ToString("C" + MaximumFractionDigits, info); }
    }

    internal static class CurrencySymbols
    {
        public static string Symbol(string code)
        {
            foreach (var c in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
            {
                var region = new System.Globalization.RegionInfo(c.Name);
                if (region.ISOCurrencySymbol == code) return region.CurrencySymbol;
            }
            return code;
        }
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class AndroidException : System.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }

        internal void CopyFrom(DisplayMetrics m)
        {
            WidthPixels = m.WidthPixels; HeightPixels = m.HeightPixels; Density = m.Density; ScaledDensity = m.ScaledDensity; DensityDpi = m.DensityDpi;
        }
    }

    /// <summary>The attributes of one layout element.</summary>
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string name);
        int GetAttributeResourceValue(string attribute, int defaultValue);
    }

    public sealed class Log : Java.Lang.Object
    {
        public static int Debug(string tag, string msg) { return Write("D", tag, msg); }
        public static int Info(string tag, string msg) { return Write("I", tag, msg); }
        public static int Warn(string tag, string msg) { return Write("W", tag, msg); }
        public static int Error(string tag, string msg) { return Write("E", tag, msg); }

        static int Write(string level, string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine(level + "/" + tag + ": " + msg);
            // Always returns 0, where Android returns the number of bytes written.
            return 0;
        }
    }

    public class Patterns : Java.Lang.Object
    {
        public static Java.Util.Regex.Pattern EmailAddress { get; } = Java.Util.Regex.Pattern.Compile(
            @"[a-zA-Z0-9\+\._%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
    }

    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension([GeneratedEnum] ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                // Points, inches and millimetres use DensityDpi here; Android uses the metrics'
                // xdpi for these three units.
                case ComplexUnitType.Pt: return value * metrics.DensityDpi / 72f;
                case ComplexUnitType.In: return value * metrics.DensityDpi;
                case ComplexUnitType.Mm: return value * metrics.DensityDpi / 25.4f;
                default: return value;
            }
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public interface ISpanned : ICharSequence { }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, [GeneratedEnum] SpanTypes flags);
    }

    public interface IEditable : ISpannable { }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        public SpannableString(string source) { text = source ?? ""; }
        public SpannableString(ICharSequence source) : this(source?.ToString()) { }

        public int Length() { return text.Length; }
        /// <summary>
        /// Empty body: spans are dropped and never affect the text, unlike Android, which stores
        /// them on the string.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, [GeneratedEnum] SpanTypes flags) { }
        public override string ToString() { return text; }
        public IEnumerator<char> GetEnumerator() { return text.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return text.GetEnumerator(); }
    }

    public class Html : Java.Lang.Object
    {
        /// <summary>The text of the HTML with its tags dropped and its entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            // Only <br> turns into a line break; Android also breaks at block tags such as <p> and
            // keeps styling as spans, and neither happens here.
            var text = System.Text.RegularExpressions.Regex.Replace(source ?? "", "<br\\s*/?>", "\n");
            text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
            return new SpannableString(System.Net.WebUtility.HtmlDecode(text));
        }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text; Start = start; BeforeCount = before; AfterCount = after;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    internal class Editable : SpannableString, IEditable
    {
        public Editable(string text) : base(text) { }
    }
}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }

    public class RelativeSizeSpan : CharacterStyle
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
    }
}

namespace Android.Text.Method
{
    public class PasswordTransformationMethod : Java.Lang.Object
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}
