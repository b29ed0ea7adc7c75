// Stand-in of the Android host: Android.Views (the view tree, ViewStub, inflaters, menus, windows, touch),
// Android.Views.Animations (ending at once on the UI queue) and Android.Views.InputMethods. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Java.Lang;

namespace Android.Views
{
    public enum FeedbackConstants { LongPress = 0, VirtualKey = 1, KeyboardTap = 3 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80,
        Start = 8388611, End = 8388613
    }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67, Menu = 82 }

    public enum KeyEventActions { Down = 0, Up = 1 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255 }

    public enum OverScrollMode { Always = 0, IfContentScrolls = 1, Never = 2 }

    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32 }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }

    [Flags]
    public enum WindowManagerFlags { DimBehind = 2, KeepScreenOn = 0x80, Fullscreen = 0x400, Secure = 0x2000 }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
    }

    public interface IViewParent : IJavaObject { }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams p);
        void RemoveView(View view);
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        public virtual void GetMetrics(DisplayMetrics outMetrics) { outMetrics.CopyFrom(AndroidHost.DisplayMetrics); }
        public virtual void GetSize(Point outSize) { outSize.X = Width; outSize.Y = Height; }
        public virtual void GetRealSize(Point outSize) { GetSize(outSize); }
        /// <summary>
        /// Always Rotation0 here, unlike Android, which reports the screen's current rotation.
        /// </summary>
        public virtual SurfaceOrientation Rotation { get { return SurfaceOrientation.Rotation0; } }
        public virtual int Width { get { return AndroidHost.DisplayMetrics.WidthPixels; } }
        public virtual int Height { get { return AndroidHost.DisplayMetrics.HeightPixels; } }
    }

    internal class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        /// <summary>
        /// Both do nothing here, unlike Android, where adding a view opens it in a new window on
        /// the screen.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams p) { }
        public void RemoveView(View view) { }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        float x, y;

        /// <summary>
        /// Only one pointer exists here: PointerCount is always 1, and downTime, eventTime and
        /// metaState are dropped, unlike Android, which keeps them for GetDownTime, EventTime and
        /// MetaState.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action, x = x, y = y, RawX = x, RawY = y };
        }

        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
        public int ActionIndex { get { return 0; } }
        public float RawX { get; private set; }
        public float RawY { get; private set; }
        public int PointerCount { get { return 1; } }

        public int GetPointerId(int pointerIndex) { return 0; }
        public float GetX() { return x; }
        public float GetY() { return y; }
        public float GetX(int pointerIndex) { return x; }
        public float GetY(int pointerIndex) { return y; }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        readonly Context context;
        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        int measuredWidth, measuredHeight;
        internal IAttributeSet attributes;
        internal ViewGroup parent;

        public View(Context context) { this.context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { attributes = attrs; }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) { }

        public event EventHandler Click;

        public virtual Context Context { get { return context; } }
        public virtual Resources Resources { get { return context.Resources; } }
        public virtual int Id { get; set; } = NoId;
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual IViewParent Parent { get { return parent; } }
        public virtual View RootView { get { View v = this; while (v.parent != null) v = v.parent; return v; } }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Clickable { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual string ContentDescription { get; set; }
        public virtual OverScrollMode OverScrollMode { get; set; }
        public virtual bool HapticFeedbackEnabled { get; set; }
        /// <summary>
        /// Always null here, unlike Android, which gives the window's token once the view is
        /// attached.
        /// </summary>
        public virtual IBinder WindowToken { get { return null; } }
        public virtual float Alpha { get; set; } = 1f;
        public virtual float TranslationX { get; set; }
        public virtual float TranslationY { get; set; }
        public virtual int Left { get; private set; }
        public virtual int Top { get; private set; }
        public virtual int Right { get; private set; }
        public virtual int Bottom { get; private set; }
        public virtual int Width { get { return Right - Left; } }
        public virtual int Height { get { return Bottom - Top; } }
        public virtual int MeasuredWidth { get { return measuredWidth; } }
        public virtual int MeasuredHeight { get { return measuredHeight; } }
        public virtual int PaddingLeft { get; private set; }
        public virtual int PaddingTop { get; private set; }
        public virtual int PaddingRight { get; private set; }
        public virtual int PaddingBottom { get; private set; }
        public virtual ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
        public virtual int BackgroundResource { get; private set; }
        public virtual Color BackgroundColor { get; private set; }

        /// <summary>Shown when it and every parent are visible.</summary>
        public virtual bool IsShown { get { return Visibility == ViewStates.Visible && (parent == null || parent.IsShown); } }
        public virtual bool HasOnClickListeners { get { return Click != null || clickListener != null; } }
        internal bool HasTouchListener { get { return touchListener != null; } }

        public virtual View FindViewById(int id) { return id == Id ? this : null; }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public static View Inflate(Context context, int resource, ViewGroup root) { return LayoutInflater.From(context).Inflate(resource, root); }

        public virtual void SetOnClickListener(IOnClickListener l) { clickListener = l; Clickable = true; }
        public virtual void SetOnTouchListener(IOnTouchListener l) { touchListener = l; }

        /// <summary>Clicks the view: its OnClickListener and Click handlers run.</summary>
        public virtual bool PerformClick()
        {
            if (!HasOnClickListeners) return false;
            clickListener?.OnClick(this);
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Delivers a touch: the OnTouchListener first, then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (touchListener != null && Enabled && touchListener.OnTouch(this, e)) return true;
            return OnTouchEvent(e);
        }

        /// <summary>
        /// Always false here, unlike Android, where a clickable, enabled view takes the touch and
        /// calls PerformClick when the finger lifts.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) { return false; }
        public virtual bool OnCheckIsTextEditor() { return false; }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) { OnMeasure(widthMeasureSpec, heightMeasureSpec); }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The size of each spec is taken in every mode here, unlike Android, which uses the
            // suggested minimum size when the mode is Unspecified.
            SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnDraw(Canvas canvas) { }

        /// <summary>
        /// These do nothing: no layout or drawing pass ever runs on its own, so Measure and Layout
        /// happen only when called and OnDraw is never called, unlike Android, which schedules
        /// those passes.
        /// </summary>
        public virtual void Invalidate() { }
        public virtual void PostInvalidate() { }
        public virtual void RequestLayout() { }
        public virtual bool RequestFocus() { return true; }
        public virtual bool Post(Action action) { AndroidHost.Post(action); return true; }
        public virtual bool PostDelayed(Action action, long delayMillis) { AndroidHost.Post(action, delayMillis); return true; }
        /// <summary>
        /// HapticFeedbackEnabled starts false here, so this returns false until it is set, unlike
        /// Android, where it starts true.
        /// </summary>
        public virtual bool PerformHapticFeedback(FeedbackConstants feedbackConstant) { return HapticFeedbackEnabled; }

        public virtual void SetBackgroundColor(Color color) { BackgroundColor = color; }
        public virtual void SetBackgroundResource(int resid) { BackgroundResource = resid; }
        public virtual void SetLayerType(LayerType layerType, Paint paint) { }
        public virtual void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public virtual void SetWillNotDraw(bool willNotDraw) { }
        public virtual void SetMinimumHeight(int minHeight) { }
        public virtual void SetMinimumWidth(int minWidth) { }

        public virtual void GetLocationOnScreen(int[] outLocation)
        {
            int x = 0, y = 0;
            // Only Left and Top are summed here, with no translation, scroll or window offset,
            // unlike Android. For example, a child at (10, 20) in a group at (5, 5) gives (15,
            // 25).
            for (View v = this; v != null; v = v.parent) { x += v.Left; y += v.Top; }
            outLocation[0] = x;
            outLocation[1] = y;
        }

        public virtual void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            // The full display is given here, unlike Android, which leaves out the status bar and
            // any area the keyboard covers.
            outRect.Set(0, 0, AndroidHost.DisplayMetrics.WidthPixels, AndroidHost.DisplayMetrics.HeightPixels);
        }

        /// <summary>The animation ends at once: its end is raised on the UI queue.</summary>
        public virtual void StartAnimation(Android.Views.Animations.Animation animation) { animation.Run(this); }
        public virtual void ClearAnimation() { }

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class MeasureSpec : Java.Lang.Object
        {
            public static int GetSize(int measureSpec) { return measureSpec & 0x3FFFFFFF; }
            public static MeasureSpecMode GetMode(int measureSpec) { return (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000)); }
            public static int MakeMeasureSpec(int size, [GeneratedEnum] MeasureSpecMode mode) { return (size & 0x3FFFFFFF) | (int)mode; }
        }
    }

    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        public virtual int ChildCount { get { return children.Count; } }
        internal IReadOnlyList<View> Children { get { return children; } }

        public virtual View GetChildAt(int index) { return index >= 0 && index < children.Count ? children[index] : null; }
        public virtual int IndexOfChild(View child) { return children.IndexOf(child); }

        /// <summary>The layout params of this group's kind (a parent gives its children its own LayoutParams class).</summary>
        internal virtual LayoutParams MakeLayoutParams(int width, int height) { return new MarginLayoutParams(width, height); }

        public virtual void AddView(View child) { AddView(child, -1); }
        public virtual void AddView(View child, LayoutParams p) { child.LayoutParameters = p; AddView(child, -1); }
        public virtual void AddView(View child, int width, int height) { AddView(child, new LayoutParams(width, height)); }

        public virtual void AddView(View child, int index)
        {
            if (child.parent != null) throw new IllegalStateException("The specified child already has a parent.");
            // An index out of range is clamped to the end here, unlike Android, which throws
            // IndexOutOfBoundsException when the index is greater than the child count.
            if (index < 0 || index > children.Count) index = children.Count;
            if (child.LayoutParameters == null) child.LayoutParameters = MakeLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            children.Insert(index, child);
            child.parent = this;
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view)) view.parent = null;
        }

        public virtual void RemoveViewAt(int index) { RemoveView(children[index]); }

        public virtual void RemoveAllViews()
        {
            foreach (var child in children) child.parent = null;
            children.Clear();
        }

        public override View FindViewById(int id)
        {
            if (id == Id) return this;
            foreach (var child in children)
            {
                var found = child.FindViewById(id);
                if (found != null) return found;
            }
            return null;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Each child gets the parent's own specs here, unlike Android, where a ViewGroup's
            // default onMeasure does not measure its children.
            foreach (var child in children) child.Measure(widthMeasureSpec, heightMeasureSpec);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Each child goes at (0, 0) with its measured size here, unlike Android, where
            // ViewGroup.onLayout is abstract and each layout places its own children.
            foreach (var child in children) child.Layout(0, 0, child.MeasuredWidth, child.MeasuredHeight);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams() { }
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public virtual void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    internal class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    /// <summary>Inflates its layout (LayoutResource) in its place in the parent.</summary>
    public sealed class ViewStub : View
    {
        public ViewStub(Context context) : base(context) { }
        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int LayoutResource { get; set; }
        public int InflatedId { get; set; } = NoId;

        public View Inflate()
        {
            var group = parent;
            if (group == null) throw new IllegalStateException("ViewStub must have a non-null ViewGroup viewParent");
            var view = LayoutInflater.From(Context).Inflate(LayoutResource, group, false);
            if (InflatedId != NoId) view.Id = InflatedId;
            int index = group.IndexOfChild(this);
            group.RemoveView(this);
            if (LayoutParameters != null) view.LayoutParameters = LayoutParameters;
            group.AddView(view, index);
            return view;
        }
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context) { }
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual ISurfaceHolder Holder { get; } = new SurfaceHolder();

        /// <summary>The surface is made (then sized to the display) on the UI queue after a callback is added, as when the view is attached.</summary>
        class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            public Surface Surface { get; } = new Surface(null);
            public void AddCallback(ISurfaceHolderCallback callback)
            {
                AndroidHost.Post(() =>
                {
                    callback.SurfaceCreated(this);
                    callback.SurfaceChanged(this, Format.Opaque, AndroidHost.DisplayMetrics.WidthPixels, AndroidHost.DisplayMetrics.HeightPixels);
                });
            }
            /// <summary>
            /// Empty here: SurfaceDestroyed is never raised, and every AddCallback posts a create
            /// and change again, unlike Android, which raises created only for a new surface and
            /// destroyed when it goes away.
            /// </summary>
            public void RemoveCallback(ISurfaceHolderCallback callback) { }
        }
    }

    public interface ISurfaceHolder : IJavaObject
    {
        Surface Surface { get; }
        void AddCallback(ISurfaceHolderCallback callback);
        void RemoveCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback : IJavaObject
    {
        void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class Surface : Java.Lang.Object
    {
        public Surface(SurfaceTexture surfaceTexture) { }
    }

        public class TextureView : View
    {
        public TextureView(Context context) : base(context) { }
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextureView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        ISurfaceTextureListener listener;

        /// <summary>Setting the listener makes the surface available at once (on the UI queue).</summary>
        public virtual ISurfaceTextureListener SurfaceTextureListener
        {
            get { return listener; }
            set
            {
                listener = value;
                if (value == null || IsAvailable) return;
                AndroidHost.Post(() =>
                {
                    SurfaceTexture = new SurfaceTexture(0);
                    IsAvailable = true;
                    listener?.OnSurfaceTextureAvailable(SurfaceTexture, AndroidHost.DisplayMetrics.WidthPixels, AndroidHost.DisplayMetrics.HeightPixels);
                });
            }
        }

        public virtual bool IsAvailable { get; private set; }
        public virtual SurfaceTexture SurfaceTexture { get; set; }
        /// <summary>
        /// The matrix is ignored here, unlike Android, which transforms what the view shows.
        /// </summary>
        public virtual void SetTransform(Matrix transform) { }

        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { listeners.Add(listener); }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { listeners.Remove(listener); }
        /// <summary>
        /// Layout does not call this here, unlike Android, which raises the global layout event
        /// after every layout pass.
        /// </summary>
        internal void DispatchGlobalLayout() { foreach (var l in listeners.ToList()) l.OnGlobalLayout(); }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public GravityFlags Gravity { get; set; }
        public WindowManagerFlags Flags { get; set; }
        public float DimAmount { get; set; }

        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width; Height = o.Height; Gravity = o.Gravity; Flags = o.Flags; DimAmount = o.DimAmount;
            // Always 0 here, unlike Android, which returns a bit mask of the fields that changed.
            return 0;
        }
    }

    /// <summary>An activity's or dialog's window: its DecorView holds the content view.</summary>
    public class Window : Java.Lang.Object
    {
        readonly Context context;
        FrameDecor decor;
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        public Window(Context context) { this.context = context; }

        public Context Context { get { return context; } }
        public virtual View DecorView { get { return decor ?? (decor = new FrameDecor(context)); } }
        public virtual WindowManagerLayoutParams Attributes { get { return attributes; } set { attributes = value; } }
        public virtual IWindowManager WindowManager { get { return AndroidHost.WindowManager; } }
        public virtual SoftInput SoftInputMode { get; private set; }

        internal void SetContent(View view)
        {
            var d = (FrameDecor)DecorView;
            d.RemoveAllViews();
            if (view != null) d.AddView(view);
        }

        public virtual void ClearFlags(WindowManagerFlags flags) { attributes.Flags &= ~flags; }
        public virtual void AddFlags(WindowManagerFlags flags) { attributes.Flags |= flags; }
        public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { attributes.Flags = (attributes.Flags & ~mask) | (flags & mask); }
        public virtual void SetBackgroundDrawableResource(int resId) { }
        public virtual void SetLayout(int width, int height) { attributes.Width = width; attributes.Height = height; }
        public virtual void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }

        class FrameDecor : ViewGroup
        {
            public FrameDecor(Context context) : base(context) { }
        }
    }

    /// <summary>Builds views from the layout files of 004 (Resources/layout/NAME.xml).</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        internal LayoutInflater(Context context) { this.context = context; }

        public virtual Context Context { get { return context; } }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public virtual View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = AndroidHost.Inflater.Inflate(context, resource, root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }
        public virtual void Inflate(int menuRes, IMenu menu) { AndroidHost.Inflater.InflateMenu(menuRes, (Menu)menu); }
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        ICharSequence TitleFormatted { get; }
        ICharSequence TitleCondensedFormatted { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        bool IsCheckable { get; }
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(ICharSequence title);
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
    }

    /// <summary>An options menu or a navigation view's menu: items in order, found by id.</summary>
    internal class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();

        public IReadOnlyList<MenuItem> Items { get { return items; } }

        public IMenuItem Add(string title) { return Add(0, 0, 0, title); }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // groupId and order are ignored and items stay in the order they were added, unlike
            // Android, which sorts items by order and keeps their group.
            var item = new MenuItem(itemId, title);
            items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id) { return items.FirstOrDefault(i => i.ItemId == id); }
        public IMenuItem GetItem(int index) { return items[index]; }
        public int Size() { return items.Count; }
        public void Clear() { items.Clear(); }
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }

        public int ItemId { get; }
        public string Title { get; private set; }
        public string IdName { get; set; }
        public ICharSequence TitleFormatted { get { return new Java.Lang.String(Title); } }
        public ICharSequence TitleCondensedFormatted { get { return TitleFormatted; } }
        public bool IsVisible { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; }

        /// <summary>The items of its group when the group's checkableBehavior is single: checking one unchecks the others.</summary>
        internal List<MenuItem> SingleGroup { get; set; }

        public IMenuItem SetChecked(bool @checked)
        {
            if (@checked && SingleGroup != null) foreach (var other in SingleGroup) other.IsChecked = false;
            IsChecked = @checked;
            return this;
        }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        /// <summary>
        /// Icons are ignored here, unlike Android, which shows them on the item.
        /// </summary>
        public IMenuItem SetIcon(Drawable icon) { return this; }
        public IMenuItem SetIcon(int iconRes) { return this; }
        public IMenuItem SetTitle(ICharSequence title) { Title = title?.ToString(); return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    }
}

namespace Android.Views.Animations
{
    public abstract class Animation : Java.Lang.Object
    {
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        public virtual long Duration { get; set; }
        public virtual bool FillAfter { get; set; }

        /// <summary>Starts and ends at once; both are raised on the UI queue.</summary>
        internal void Run(View view)
        {
            // Duration is ignored and AnimationRepeat is never raised here, unlike Android, which
            // runs the animation over Duration and raises repeat for each repeat.
            AndroidHost.Post(() =>
            {
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                Apply(view);
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            });
        }

        internal virtual void Apply(View view) { }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; }
        }
    }

    public class AlphaAnimation : Animation
    {
        readonly float fromAlpha, toAlpha;
        public AlphaAnimation(float fromAlpha, float toAlpha) { this.fromAlpha = fromAlpha; this.toAlpha = toAlpha; }
        /// <summary>
        /// With FillAfter, this stub sets the view's Alpha property to toAlpha, and without it
        /// alpha stays as it was. Android applies the fade while drawing and never changes the
        /// view's Alpha property.
        /// </summary>
        internal override void Apply(View view) { if (FillAfter) view.Alpha = toAlpha; }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Both return true and no keyboard is shown or hidden here, unlike Android, which returns
        /// false when the request cannot be carried out.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, [GeneratedEnum] HideSoftInputFlags flags) { return true; }
        public bool ShowSoftInput(View view, [GeneratedEnum] ShowFlags flags) { return true; }
    }
}
