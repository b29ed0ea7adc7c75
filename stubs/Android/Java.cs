// Stand-in of the Android host: the Java.* bindings of Mono.Android (Java.Lang, Java.IO, Java.Interop, Java.Math,
// Java.Net, Java.Nio, Java.Util) and the Android.Runtime interop glue, for what 004 names.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Offers an exception thrown on the UI thread to the handlers; true when one handled it.</summary>
        public static bool RaiseUnhandled(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            // A plain C# cast, which throws InvalidCastException unless the object's C# type
            // already implements TResult; the binding's JavaCast checks the Java object instead
            // and can hand back a new wrapper.
            return (TResult)instance;
        }
    }

    /// <summary>Called by the generated Resource class; the ids there are final, so there is nothing to update.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method that Java (here: the host's js command) calls by name.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        /// <summary>
        /// Always IntPtr.Zero here: no JNI reference stands behind these objects.
        /// </summary>
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public Class Class { get { return new Class(GetType()); } }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(Object[] values) { return new ObjectArray(values); }
        public static implicit operator Object(string value) { return value == null ? null : new String(value); }
        public static explicit operator int(Object value) { return ((Integer)value).IntValue(); }
        public static explicit operator string(Object value) { return value?.ToString(); }
    }

    /// <summary>A Java array handed where an Object is expected (the binding's JavaArray).</summary>
    public class ObjectArray : Object
    {
        public ObjectArray(Object[] items) { Items = items; }
        public Object[] Items { get; }
    }

    /// <summary>Holds a plain C# value where the binding hands back a Java object.</summary>
    public class Boxed : Object
    {
        public Boxed(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() { return Value?.ToString(); }
    }

    public sealed class Class : Object
    {
        readonly Type type;
        public Class(Type type) { this.type = type; }
        public string SimpleName { get { return type.Name; } }
        public string Name { get { return type.FullName; } }
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public override string ToString() { return value; }
        public IEnumerator<char> GetEnumerator() { return value.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return value.GetEnumerator(); }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException() { }
        public SecurityException(string message) : base(message) { }
    }

    public class InterruptedException : Exception
    {
        public InterruptedException() { }
        public InterruptedException(string message) : base(message) { }
    }

    public abstract class Number : Object
    {
        public abstract int IntValue();
    }

    public sealed class Integer : Number
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public override int IntValue() { return value; }
        public override string ToString() { return value.ToString(); }
    }

    public static class Math
    {
        public static int Max(int a, int b) { return System.Math.Max(a, b); }
        public static float Max(float a, float b) { return System.Math.Max(a, b); }
        public static int Min(int a, int b) { return System.Math.Min(a, b); }
        public static float Min(float a, float b) { return System.Math.Min(a, b); }
        public static double Abs(double a) { return System.Math.Abs(a); }
        public static int Abs(int a) { return System.Math.Abs(a); }
    }

    public class Thread : Object
    {
        System.Threading.Thread thread;

        public Thread() { }
        public Thread(string name) { Name = name; }

        public string Name { get; set; }
        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public virtual void Start()
        {
            // An exception thrown by Run is not passed to DefaultUncaughtExceptionHandler here,
            // unlike Java, which hands an uncaught exception to that handler.
            thread = new System.Threading.Thread(Run) { IsBackground = true, Name = Name };
            thread.Start();
        }

        public virtual void Run() { }

        public void Join() { thread?.Join(); }

        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }
    }
}

namespace Java.Math
{
    public class BigDecimal : Java.Lang.Number
    {
        readonly decimal value;
        public BigDecimal(string value) { this.value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture); }
        /// <summary>
        /// The cast to decimal rounds, so 0.1 gives 0.1, while Java's BigDecimal(double) keeps the
        /// double's exact binary value with many more digits.
        /// </summary>
        public BigDecimal(double value) { this.value = (decimal)value; }
        /// <summary>
        /// Out of int range this throws OverflowException, whereas Java's intValue keeps only the
        /// low 32 bits.
        /// </summary>
        public override int IntValue() { return (int)value; }
        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject { }

    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string path) { this.path = path; }
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.path, child); }

        public virtual string AbsolutePath { get { return System.IO.Path.GetFullPath(path); } }
        public virtual string Path { get { return path; } }
        public virtual string Name { get { return System.IO.Path.GetFileName(path); } }

        public virtual bool Exists() { return System.IO.File.Exists(path) || System.IO.Directory.Exists(path); }

        public virtual bool Mkdirs()
        {
            if (System.IO.Directory.Exists(path)) return false;
            // A path that cannot be created throws here instead of giving false as Java does.
            System.IO.Directory.CreateDirectory(path);
            return true;
        }

        public virtual bool Delete()
        {
            // Only files are deleted; an empty directory gives false here, whereas Java deletes
            // it.
            if (!System.IO.File.Exists(path)) return false;
            System.IO.File.Delete(path);
            return true;
        }

        public override string ToString() { return path; }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public virtual void Close() { }
        public virtual void Flush() { }
        public virtual void Write(byte[] buffer) { Write(buffer, 0, buffer.Length); }
        public abstract void Write(byte[] buffer, int offset, int count);
        protected override void Dispose(bool disposing) { Close(); }
    }

    public class FileOutputStream : OutputStream
    {
        System.IO.FileStream stream;

        public FileOutputStream(File file)
        {
            try { stream = new System.IO.FileStream(file.AbsolutePath, System.IO.FileMode.Create); }
            catch (System.IO.IOException e) { throw new IOException(e.Message); }
            catch (UnauthorizedAccessException e) { throw new IOException(e.Message); }
        }

        public FileOutputStream(string path) : this(new File(path)) { }

        public override void Write(byte[] buffer, int offset, int count) { stream.Write(buffer, offset, count); }
        public override void Flush() { stream?.Flush(); }
        public override void Close() { stream?.Dispose(); stream = null; }
    }
}

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        internal System.Net.IPAddress Address;
        public static InetAddress GetByName(string host)
        {
            System.Net.IPAddress address;
            // A name that cannot be resolved throws SocketException here, not Java's
            // UnknownHostException.
            if (!System.Net.IPAddress.TryParse(host, out address))
                address = System.Net.Dns.GetHostAddresses(host)[0];
            return new InetAddress { Address = address };
        }
    }

    public abstract class SocketAddress : Java.Lang.Object { }

    public class InetSocketAddress : SocketAddress
    {
        public InetSocketAddress(InetAddress address, int port) { Address = address; Port = port; }
        public InetAddress Address { get; }
        public int Port { get; }
    }

    public class Socket : Java.Lang.Object
    {
        System.Net.Sockets.Socket socket;

        public Socket() { }

        public virtual void Connect(SocketAddress endpoint) { Connect(endpoint, 0); }

        public virtual void Connect(SocketAddress endpoint, int timeout)
        {
            var address = (InetSocketAddress)endpoint;
            socket = new System.Net.Sockets.Socket(address.Address.Address.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
            try
            {
                var connect = socket.ConnectAsync(address.Address.Address, address.Port);
                if (!connect.Wait(timeout > 0 ? timeout : System.Threading.Timeout.Infinite))
                    throw new Java.IO.IOException("connect timed out");
            }
            catch (AggregateException e) { throw new Java.IO.IOException(e.InnerException?.Message); }
        }

        public virtual void Close() { socket?.Dispose(); }
        protected override void Dispose(bool disposing) { Close(); }
    }
}

namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        public abstract int Remaining();
    }

    public abstract class ByteBuffer : Buffer
    {
        public abstract ByteBuffer Get(byte[] dst);
    }
}

namespace Java.Util
{
    public sealed class Currency : Java.Lang.Object
    {
        Currency(string code) { CurrencyCode = code; }
        public string CurrencyCode { get; }
        /// <summary>
        /// Any code is accepted here, while Java throws IllegalArgumentException for a code that is
        /// not an ISO 4217 currency.
        /// </summary>
        public static Currency GetInstance(string code) { return new Currency(code); }
        public override string ToString() { return CurrencyCode; }
    }

    public sealed class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        readonly System.Globalization.CultureInfo culture;
        /// <summary>
        /// CultureInfo throws CultureNotFoundException for an unknown language, while Java's Locale
        /// takes any string unchecked.
        /// </summary>
        public Locale(string language) { culture = new System.Globalization.CultureInfo(language); }
        Locale(System.Globalization.CultureInfo culture) { this.culture = culture; }

        public static Locale Default { get; set; } = new Locale(System.Globalization.CultureInfo.CurrentCulture);
        public string Language { get { return culture.TwoLetterISOLanguageName; } }
        internal System.Globalization.CultureInfo Culture { get { return culture; } }
        public override string ToString() { return culture.Name.Replace('-', '_'); }
    }
}

namespace Java.Util.Concurrent
{
    public class TimeUnit : Java.Lang.Object { }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        Pattern(string pattern) { regex = new System.Text.RegularExpressions.Regex("^(?:" + pattern + ")$"); }
        public static Pattern Compile(string pattern) { return new Pattern(pattern); }
        public Matcher Matcher(string input) { return new Matcher(regex.IsMatch(input ?? "")); }
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly bool matches;
        internal Matcher(bool matches) { this.matches = matches; }
        public bool Matches() { return matches; }
    }
}
