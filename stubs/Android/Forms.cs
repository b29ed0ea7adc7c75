// Stand-in of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android and Xamarin.Forms.Forms): Forms.Init
// with a plain IPlatformServices on the host's UI queue and the app's [assembly: Dependency]/[ExportRenderer]
// registrations; Platform.CreateRenderer gives a renderer whose ViewGroup holds the Forms element for the host, with the
// registered renderers of the elements under it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        /// <summary>Sets the platform services and registers the renderers and dependencies that the loaded assemblies export.</summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            // Forms.Context is replaced on every call, but the platform services and the
            // registrations are set up only on the first call, because of the early return that
            // follows.
            Context = activity;
            if (IsInitialized) return;
            Device.PlatformServices = new Platform.Android.HostPlatformServices();
            Device.Info = new Platform.Android.HostDeviceInfo();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute), typeof(ExportImageSourceHandlerAttribute), typeof(ExportFontAttribute) });
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms
{
    /// <summary>Names the renderer of a Forms element type; Forms.Init registers every one the loaded assemblies carry.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target) { }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute
    {
        public ExportImageSourceHandlerAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using global::Android.Content;
    using global::Android.Views;
    using global::Android.Widget;
    using AView = global::Android.Views.View;

    internal class HostPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired { get { return !global::Android.Runtime.AndroidHost.IsUiThread; } }
        public string RuntimePlatform { get { return Device.Android; } }
        /// <summary>
        /// This stub always gives Light. Xamarin.Forms on Android reads the night-mode bits of the
        /// current configuration instead.
        /// </summary>
        public OSAppTheme RequestedTheme { get { return OSAppTheme.Light; } }

        public void BeginInvokeOnMainThread(Action action) { global::Android.Runtime.AndroidHost.Post(action); }
        public Ticker CreateTicker() { return new HostTicker(); }
        public Assembly[] GetAssemblies() { return AppDomain.CurrentDomain.GetAssemblies(); }
        public string GetHash(string input) { return GetMD5Hash(input); }

        public string GetMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public Color GetNamedColor(string name) { return Color.Default; }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                default: return 18;
            }
        }

        /// <summary>
        /// This stub always reports a zero size. Xamarin.Forms on Android measures the element's
        /// native view through its renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) { return new SizeRequest(new Size(0, 0)); }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new System.Net.Http.HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// This stub throws. Xamarin.Forms on Android returns a wrapper over the application's
        /// isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() { throw new NotSupportedException(); }

        /// <summary>
        /// This stub records the request with the host and starts no activity. Xamarin.Forms on
        /// Android starts an ACTION_VIEW intent for the URI.
        /// </summary>
        public void OpenUriAction(Uri uri) { global::Android.Runtime.AndroidHost.Record("intent", "android.intent.action.VIEW " + uri); }
        public void QuitApplication() { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            global::Android.Runtime.AndroidHost.Post(() => { if (callback()) StartTimer(interval, callback); }, (long)interval.TotalMilliseconds);
        }

        class HostTicker : Ticker
        {
            Timer timer;
            /// <summary>
            /// This stub ticks from a thread timer every 16 ms and posts each signal to the host's
            /// UI queue. Xamarin.Forms on Android drives its ticker from an Android animator that
            /// follows the display's frames.
            /// </summary>
            protected override void EnableTimer() { timer = new Timer(_ => global::Android.Runtime.AndroidHost.Post(() => SendSignals()), null, 16, 16); }
            protected override void DisableTimer() { timer?.Dispose(); timer = null; }
        }
    }

    internal class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize
        {
            get { var m = global::Android.Runtime.AndroidHost.DisplayMetrics; return new Size(m.WidthPixels, m.HeightPixels); }
        }

        public override Size ScaledScreenSize { get { var s = PixelScreenSize; return new Size(s.Width / ScalingFactor, s.Height / ScalingFactor); } }
        public override double ScalingFactor { get { return global::Android.Runtime.AndroidHost.DisplayMetrics.Density; } }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        VisualElementTracker Tracker { get; }
        ViewGroup ViewGroup { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class VisualElementTracker : IDisposable
    {
        readonly IVisualElementRenderer renderer;
        public VisualElementTracker(IVisualElementRenderer renderer) { this.renderer = renderer; }

        /// <summary>Lays the native view out at the Forms element's bounds (in pixels).</summary>
        public void UpdateLayout()
        {
            var e = renderer.Element;
            if (e == null) return;
            double d = global::Android.Runtime.AndroidHost.DisplayMetrics.Density;
            renderer.View.Layout((int)(e.X * d), (int)(e.Y * d), (int)((e.X + e.Width) * d), (int)((e.Y + e.Height) * d));
        }

        public void Dispose() { }
    }

    public abstract class VisualElementRenderer<TElement> : FrameLayout, IVisualElementRenderer where TElement : VisualElement
    {
        VisualElementTracker tracker;

        protected VisualElementRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use VisualElementRenderer(Context) instead.")]
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element { get { return Element; } }
        public VisualElementTracker Tracker { get { return tracker ?? (tracker = new VisualElementTracker(this)); } }
        public ViewGroup ViewGroup { get { return this; } }
        public AView View { get { return this; } }

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { ElementChanged?.Invoke(this, e); }

        /// <summary>
        /// Disposing does nothing in this stub. Xamarin.Forms renderers unhook from their element
        /// and dispose their child renderers.
        /// </summary>
        void IDisposable.Dispose() { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : Xamarin.Forms.View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() { return default(TNativeView); }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control != null) AddView(control);
        }
    }

    /// <summary>The renderer of an element that has none registered: it holds the element for the host to print and tap.</summary>
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    public static class Platform
    {
        /// <summary>The renderer registered for the element's type (ctor (Context) or ()), else a DefaultRenderer.</summary>
        public static IVisualElementRenderer CreateRenderer(VisualElement element)
        {
            return CreateRendererWithContext(element, Forms.Context);
        }

        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.Registered.GetHandlerTypeForObject(element);
            IVisualElementRenderer renderer = null;
            if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
            {
                var withContext = type.GetConstructor(new[] { typeof(Context) });
                renderer = (IVisualElementRenderer)(withContext != null ? withContext.Invoke(new object[] { context }) : Activator.CreateInstance(type));
            }
            renderer = renderer ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            Pack(renderer, element, context);
            return renderer;
        }

        /// <summary>
        /// As Forms' packager does: each descendant element that has a renderer registered gets it, added to this renderer's
        /// view and shown as the element's IsVisible says (its own descendants go to it); the others stay in the element tree.
        /// </summary>
        static void Pack(IVisualElementRenderer renderer, Element element, Context context)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                var visual = child as VisualElement;
                var type = visual == null ? null : Registrar.Registered.GetHandlerTypeForObject(visual);
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type)) { Pack(renderer, child, context); continue; }
                var view = CreateRendererWithContext(visual, context).View;
                Action show = () => view.Visibility = visual.IsVisible ? ViewStates.Visible : ViewStates.Invisible;
                show();
                visual.PropertyChanged += (s, a) => { if (a.PropertyName == VisualElement.IsVisibleProperty.PropertyName) show(); };
                renderer.ViewGroup.AddView(view);
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using global::Android.Content;
    using global::Android.Support.V7.Widget;
    using Xamarin.Forms.Internals;

    /// <summary>Its native control is an AppCompatButton with the element's text; a click sends the element's Clicked.</summary>
    public class ButtonRenderer : ViewRenderer<Button, AppCompatButton>
    {
        public ButtonRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ButtonRenderer(Context) instead.")]
        public ButtonRenderer() { }

        protected override AppCompatButton CreateNativeControl() { return new AppCompatButton(Context); }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null)
            {
                var button = CreateNativeControl();
                // Only the text and the click reach the native button in this stub. The
                // Xamarin.Forms renderer also applies the button's colors, font, border and image.
                button.Click += (s, a) => ((IButtonController)Element)?.SendClicked();
                SetNativeControl(button);
            }
            Control.Text = e.NewElement.Text;
            e.NewElement.PropertyChanged += (s, a) => { if (a.PropertyName == Button.TextProperty.PropertyName && Control != null) Control.Text = Element.Text; };
        }
    }

    public class FrameRenderer : CardView, IVisualElementRenderer
    {
        VisualElementTracker tracker;

        public FrameRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use FrameRenderer(Context) instead.")]
        public FrameRenderer() : base(Forms.Context) { }

        public Frame Element { get; set; }
        VisualElement IVisualElementRenderer.Element { get { return Element; } }
        public VisualElementTracker Tracker { get { return tracker ?? (tracker = new VisualElementTracker(this)); } }
        public global::Android.Views.ViewGroup ViewGroup { get { return this; } }
        public global::Android.Views.View View { get { return this; } }

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (Frame)element;
            OnElementChanged(new ElementChangedEventArgs<Frame>(old, Element));
        }

        /// <summary>
        /// This stub does nothing here. The Xamarin.Forms renderer applies the frame's background,
        /// corner radius and shadow, and renders the frame's content.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e) { }

        void IDisposable.Dispose() { }
    }
}
