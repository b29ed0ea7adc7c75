// Stand-in of the Android Support libraries (Xamarin.Android.Support.*): AppCompatActivity with its action bar,
// fragments and DialogFragment, the support AlertDialog, DrawerLayout, NavigationView, Snackbar (recorded for the host),
// ContextCompat/ActivityCompat (permissions granted unless the host's user refuses), Toolbar, CardView, AppCompatButton.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public virtual void Show() { }
        public virtual void Dismiss() { }
    }

    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Recorded when shown; the host can tap its action by the action's text.</summary>
    public sealed class Snackbar : BaseTransientBottomBar
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        readonly View view;

        Snackbar(View view, string text, int duration) { this.view = view; Text = text; Duration = duration; }

        public string Text { get; }
        public int Duration { get; }
        public string ActionText { get; private set; }
        internal Action<View> Action { get; private set; }
        internal View View { get { return view; } }

        public static Snackbar Make(View view, string text, int duration) { return new Snackbar(view, text, duration); }
        public static Snackbar Make(View view, int resId, int duration) { return new Snackbar(view, view.Context.Resources.GetString(resId), duration); }

        public Snackbar SetAction(string text, Action<View> listener) { ActionText = text; Action = listener; return this; }
        public Snackbar SetAction(int resId, Action<View> listener) { return SetAction(view.Context.Resources.GetString(resId), listener); }
        /// <summary>
        /// The colour is ignored here, unlike Android, which sets the action text's colour.
        /// </summary>
        public Snackbar SetActionTextColor(Color color) { return this; }

        public override void Show() { AndroidHost.ShowSnackbar(this); }
        public override void Dismiss() { AndroidHost.DismissSnackbar(this); }
    }

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public virtual IMenu Menu { get; } = new Android.Views.Menu();
        public virtual ColorStateList ItemIconTintList { get; set; }
        public virtual void InflateMenu(int resId) { AndroidHost.Inflater.InflateMenu(resId, (Android.Views.Menu)Menu); }

        /// <summary>The user picks the item (the host's `drawer` command).</summary>
        internal void SelectItem(IMenuItem item)
        {
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(true, item));
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Android.Support.Design.Internal
{
    public class NavigationMenuView : Android.Views.View
    {
        public NavigationMenuView(Context context) : base(context) { }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>Granted unless the host's user refused it (`permission NAME deny|never`).</summary>
        public static Permission CheckSelfPermission(Context context, string permission) { return AndroidHost.IsGranted(permission) ? Permission.Granted : Permission.Denied; }
        public static Color GetColor(Context context, int id) { return new Color(context.Resources.GetColor(id)); }
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) { return context.Resources.GetDrawable(id); }
    }
}

namespace Android.Support.V4.App
{
    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        /// <summary>The system's permission screen pauses the activity, answers with the host user's choices (granted unless refused), and the activity resumes.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            AndroidHost.RequestPermissions(activity, permissions, requestCode);
        }

        /// <summary>True after a refusal that was not for good.</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) { return AndroidHost.AskAgain(permission); }
    }

    public class SupportActivity : Activity { }

    public class FragmentActivity : SupportActivity
    {
        FragmentManager fragmentManager;
        public virtual FragmentManager SupportFragmentManager { get { return fragmentManager ?? (fragmentManager = new HostFragmentManager(this)); } }
        internal override void AfterResume() { ((HostFragmentManager)SupportFragmentManager).Resume(); }
        internal override void BeforePause() { ((HostFragmentManager)SupportFragmentManager).Pause(); }
    }

    public abstract class FragmentManager : Java.Lang.Object
    {
        public abstract Fragment FindFragmentByTag(string tag);
        public abstract IList<Fragment> Fragments { get; }
    }

    internal class HostFragmentManager : FragmentManager
    {
        readonly List<Fragment> fragments = new List<Fragment>();
        public HostFragmentManager(Activity activity) { Activity = activity; }
        public Activity Activity { get; }
        public override IList<Fragment> Fragments { get { return fragments.ToList(); } }
        public override Fragment FindFragmentByTag(string tag) { return fragments.LastOrDefault(f => f.Tag == tag); }
        internal void Add(Fragment f) { fragments.Add(f); }
        internal void Remove(Fragment f) { fragments.Remove(f); }
        internal void Resume() { foreach (var f in fragments.ToList()) if (!f.resumed) { f.resumed = true; f.OnResume(); } }
        internal void Pause() { foreach (var f in fragments.ToList()) if (f.resumed) { f.resumed = false; f.OnPause(); } }
    }

    public class Fragment : Java.Lang.Object
    {
        internal HostFragmentManager manager;
        internal bool resumed;

        public Fragment() { }

        public virtual Activity Activity { get { return manager?.Activity; } }
        public virtual Context Context { get { return Activity; } }
        /// <summary>
        /// When the fragment is not added, this falls back to the host's Resources, unlike the
        /// support Fragment, which throws IllegalStateException when it is not attached.
        /// </summary>
        public virtual Resources Resources { get { return Activity?.Resources ?? AndroidHost.Resources; } }
        public virtual FragmentManager FragmentManager { get { return manager; } }
        public string Tag { get; internal set; }
        public bool IsAdded { get { return manager != null; } }
        public virtual bool AllowEnterTransitionOverlap { get; set; }
        public virtual bool AllowReturnTransitionOverlap { get; set; }
        public virtual Bundle Arguments { get; set; }

        public string GetString(int resId) { return Resources.GetString(resId); }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
    }

    /// <summary>Show creates the dialog (OnCreateDialog), starts, shows and resumes it; dismissing the dialog ends the fragment.</summary>
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        Dialog dialog;

        public DialogFragment() { }

        public virtual Dialog Dialog { get { return dialog; } }
        public virtual bool Cancelable { get; set; } = true;
        public int Style { get; private set; }
        public int Theme { get; private set; }

        public virtual void SetStyle(int style, int theme) { Style = style; Theme = theme; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) { return new Dialog(Activity, Theme); }

        /// <summary>
        /// OnCreate, OnCreateDialog and OnStart all run inside this call here, unlike Android,
        /// where show commits a fragment transaction that runs after the current message.
        /// </summary>
        public virtual void Show(FragmentManager manager, string tag)
        {
            this.manager = (HostFragmentManager)manager;
            Tag = tag;
            this.manager.Add(this);
            OnCreate(null);
            dialog = OnCreateDialog(null);
            dialog.SetOnDismissListener(null);   // as on Android, the fragment itself is its dialog's dismiss listener (onDismissed)
            dialog.onCancelled = () => OnCancel(dialog);
            dialog.onDismissed = () => OnDismiss(dialog);
            if (!Cancelable) dialog.SetCancelable(false);
            OnStart();
            dialog.Show();
            if (this.manager.Activity == AndroidHost.CurrentActivity) { resumed = true; OnResume(); }
        }

        public virtual void Dismiss()
        {
            if (dialog != null && dialog.IsShowing) dialog.Dismiss();
            else AndroidHost.Post(End);
        }

        public virtual void DismissAllowingStateLoss() { Dismiss(); }

        public virtual void OnCancel(IDialogInterface dialog) { }

        /// <summary>As on Android, the fragment is removed by a transaction that runs after the current message: Activity stays set until then.</summary>
        public virtual void OnDismiss(IDialogInterface dialog) { AndroidHost.Post(End); }

        void End()
        {
            if (manager == null) return;
            if (resumed) { resumed = false; OnPause(); }
            OnStop();
            manager.Remove(this);
            manager = null;
        }
    }
}

namespace Android.Support.V4.Util
{
    public class Pair : Java.Lang.Object
    {
        public Pair(Java.Lang.Object first, Java.Lang.Object second) { First = first; Second = second; }
        public Java.Lang.Object First { get; }
        public Java.Lang.Object Second { get; }
    }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>One drawer (the child that is not the content); the host opens it and picks its items.</summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;

        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        bool open;

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int LockMode { get; private set; }

        internal Android.Views.View Drawer { get { return ChildCount > 1 ? GetChildAt(ChildCount - 1) : null; } }

        public virtual void AddDrawerListener(IDrawerListener listener) { listeners.Add(listener); }
        public virtual void RemoveDrawerListener(IDrawerListener listener) { listeners.Remove(listener); }
        public virtual void SetDrawerLockMode(int lockMode) { LockMode = lockMode; }
        /// <summary>
        /// The gravity is ignored and one open flag stands for the only drawer here, unlike
        /// Android, which checks the drawer at that gravity.
        /// </summary>
        public virtual bool IsDrawerOpen(int gravity) { return open; }
        public virtual bool IsDrawerOpen(Android.Views.View drawer) { return open; }

        /// <summary>The drawer slides open: it counts as open once the slide ends, at once on the UI queue.</summary>
        public virtual void OpenDrawer(int gravity)
        {
            AndroidHost.Post(() =>
            {
                if (open) return;
                open = true;
                // Only OnDrawerOpened reaches the listeners here, unlike Android, which also
                // raises OnDrawerSlide and OnDrawerStateChanged while the drawer moves.
                foreach (var l in listeners.ToList()) l.OnDrawerOpened(Drawer);
            });
        }

        public virtual void OpenDrawer(Android.Views.View drawer) { OpenDrawer(0); }

        public virtual void CloseDrawer(int gravity)
        {
            AndroidHost.Post(() =>
            {
                if (!open) return;
                open = false;
                foreach (var l in listeners.ToList()) l.OnDrawerClosed(Drawer);
            });
        }

        public virtual void CloseDrawer(Android.Views.View drawer) { CloseDrawer(0); }
        public virtual void CloseDrawers() { CloseDrawer(0); }

        internal override ViewGroup.LayoutParams MakeLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public int Gravity { get; set; }
        }

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
            void OnDrawerSlide(Android.Views.View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace Android.Support.V7.View
{
    public class ContextThemeWrapper : ContextWrapper
    {
        /// <summary>
        /// The theme id is ignored here, unlike Android, which applies that theme to the wrapped
        /// context.
        /// </summary>
        public ContextThemeWrapper(Context baseContext, int themeResId) : base(baseContext) { }
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual string Title { get; set; }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object { }
}

namespace Android.Support.V7.App
{
    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract string Title { get; set; }
        public abstract bool IsShowing { get; }
        public virtual float Elevation { get; set; }
        public abstract void Hide();
        public abstract void Show();
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public abstract void SetDisplayShowTitleEnabled(bool showTitle);
        public abstract void SetHomeButtonEnabled(bool enabled);
        public abstract void SetTitle(int resId);
        public void SetWindowTitle(string title) { Title = title; }
    }

    internal class HostActionBar : ActionBar
    {
        readonly Context context;
        bool showing = true;
        public HostActionBar(Context context) { this.context = context; }
        public override string Title { get; set; }
        public override bool IsShowing { get { return showing; } }
        public bool HomeAsUp { get; private set; }
        public override void Hide() { showing = false; }
        public override void Show() { showing = true; }
        public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { HomeAsUp = showHomeAsUp; }
        /// <summary>
        /// Both calls are ignored here, unlike Android, where they change what the action bar shows
        /// and whether Home can be tapped.
        /// </summary>
        public override void SetDisplayShowTitleEnabled(bool showTitle) { }
        public override void SetHomeButtonEnabled(bool enabled) { }
        public override void SetTitle(int resId) { Title = context.Resources.GetString(resId); }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar actionBar;
        public virtual Android.Support.V7.Widget.Toolbar Toolbar { get; private set; }
        public virtual ActionBar SupportActionBar { get { return actionBar ?? (actionBar = new HostActionBar(this)); } }
        /// <summary>
        /// The toolbar is only stored here and SupportActionBar stays the same HostActionBar,
        /// unlike Android, which wraps the toolbar so the action bar's title and buttons show on
        /// it.
        /// </summary>
        public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { Toolbar = toolbar; }
    }

    /// <summary>Toggles the drawer from the action bar's Home item.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly Android.Support.V4.Widget.DrawerLayout drawerLayout;

        public ActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            // The activity and both description ids are ignored, and the toggle is not added to
            // the drawer's listeners, unlike Android, where the drawer still has to be given it.
            this.drawerLayout = drawerLayout;
        }

        public virtual bool DrawerIndicatorEnabled { get; set; } = true;

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled) return false;
            if (drawerLayout.IsDrawerOpen(Android.Support.V4.View.GravityCompat.Start)) drawerLayout.CloseDrawer(Android.Support.V4.View.GravityCompat.Start);
            else drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
            return true;
        }

        /// <summary>
        /// Empty here, unlike Android, where it sets the indicator to match the drawer's state.
        /// </summary>
        public virtual void SyncState() { }
        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
        public virtual void OnDrawerSlide(Android.Views.View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        /// <summary>
        /// The theme is ignored here, unlike Android, which builds the dialog with that theme.
        /// </summary>
        public AppCompatDialog(Context context, int theme) : base(context) { }
    }

    public class AppCompatDialogFragment : Android.Support.V4.App.DialogFragment
    {
        public AppCompatDialogFragment() { }
        public override Dialog OnCreateDialog(Bundle savedInstanceState) { return new AppCompatDialog(Activity, Theme); }
    }

    public class AlertDialog : AppCompatDialog
    {
        public AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly AlertParams p = new AlertParams();

            public Builder(Context context) { p.Context = context; }
            /// <summary>
            /// themeResId is ignored here, unlike Android, which styles the dialog with it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public virtual Builder SetTitle(string title) { p.Title = title; return this; }
            public virtual Builder SetTitle(int titleId) { p.Title = p.Text(titleId); return this; }
            public virtual Builder SetCustomTitle(Android.Views.View customTitleView) { p.CustomTitle = customTitleView; return this; }
            public virtual Builder SetIcon(int iconId) { p.Icon = iconId; return this; }
            public virtual Builder SetMessage(string message) { p.Message = message; return this; }
            public virtual Builder SetMessage(int messageId) { p.Message = p.Text(messageId); return this; }
            public virtual Builder SetView(Android.Views.View view) { p.View = view; return this; }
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
}
