// Stand-in of the Android host: the user's side of the device. It prints the screen (activity, dialog, their views
// and Forms elements, and what was recorded since) and acts as the user would: tap, type, menu, drawer, back, and the
// outside world: js (the page calls the app), result (an outside activity returns), broadcast, camera, permission, online;
// drag moves a finger across the screen.
// stubs/AndroidHost and the tests share it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using AView = Android.Views.View;
using FElement = Xamarin.Forms.Element;

namespace Android.Runtime
{
    public static class HostCommands
    {
        static readonly Dictionary<string, Func<string[], string>> extra = new Dictionary<string, Func<string[], string>>();

        /// <summary>Adds a command (e.g. a vendor stand-in's `ad`); it gets the words after the name.</summary>
        public static void Register(string name, Func<string[], string> handler) { extra[name] = handler; }

        /// <summary>
        /// Lets the app settle (AndroidHost.RunUntilIdle), so that work which came back while the host waited runs first,
        /// runs one command line, settles again and gives the answer to print.
        /// </summary>
        public static string Execute(string line)
        {
            var words = Split(line);
            if (words.Count == 0) return "";
            var name = words[0].ToLowerInvariant();
            var args = words.Skip(1).ToArray();
            AndroidHost.RunUntilIdle();
            string answer;
            try { answer = Run(name, args, line); }
            catch (Exception e) { answer = "error: " + e.Message; }
            AndroidHost.RunUntilIdle();
            return answer;
        }

        static string Run(string name, string[] args, string line)
        {
            switch (name)
            {
                case "screen": return Screen();
                case "tap": return Need(args, 1) ?? Tap(string.Join(" ", args));
                case "press": return Need(args, 1) ?? Press(string.Join(" ", args));
                case "type": return Need(args, 2) ?? Type(args[0], line.Substring(line.IndexOf(args[0], line.IndexOf(' ')) + args[0].Length).Trim());
                case "menu": return Need(args, 1) ?? Menu(args[0]);
                case "drawer": return Need(args, 1) ?? Drawer(string.Join(" ", args));
                case "back": AndroidHost.Back(); return "ok";
                case "js": return Need(args, 1) ?? Js(args[0], args.Skip(1).ToArray());
                case "result": return Need(args, 1) ?? Result(args[0], args.Skip(1).ToArray());
                case "broadcast": return Need(args, 1) ?? Broadcast(args[0]);
                case "camera": AndroidHost.SetCameraFrame(string.Join(" ", args)); return "ok";
                case "permission": return Need(args, 2) ?? Permission(args[0], args[1]);
                case "drag": return Need(args, 4) ?? Drag(args);
                case "online":
                    AndroidHost.Online = args.FirstOrDefault() != "off";
                    AndroidHost.SendBroadcast(AndroidHost.Application, new Intent("android.net.conn.CONNECTIVITY_CHANGE"));
                    return AndroidHost.Online ? "online" : "offline";
            }
            Func<string[], string> handler;
            if (extra.TryGetValue(name, out handler)) return handler(args);
            return "unknown command: " + name;
        }

        static string Need(string[] args, int count) { return args.Length < count ? "missing argument" : null; }

        /// <summary>Words, with "quoted text" kept as one word.</summary>
        static List<string> Split(string line)
        {
            var words = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; continue; }
                if (char.IsWhiteSpace(c) && !quoted) { if (sb.Length > 0) { words.Add(sb.ToString()); sb.Clear(); } continue; }
                sb.Append(c);
            }
            if (sb.Length > 0) words.Add(sb.ToString());
            return words;
        }

        // ---- the screen ----

        /// <summary>The current activity and dialog with their views, then what was recorded since the last screen.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            var activity = AndroidHost.CurrentActivity;
            if (activity == null) sb.AppendLine(AndroidHost.Exited ? "app closed" : "no activity");
            else
            {
                sb.Append("activity ").Append(activity.GetType().Name);
                var bar = (activity as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar;
                var title = bar != null && bar.IsShowing ? bar.Title : activity.Title;
                if (!string.IsNullOrEmpty(title)) sb.Append(" \"").Append(title).Append('"');
                sb.AppendLine();
                Print(sb, activity.contentView, 1);
            }
            var dialog = AndroidHost.CurrentDialog;
            if (dialog != null)
            {
                sb.Append("dialog ").AppendLine(dialog.GetType().Name);
                Print(sb, dialog.contentView, 1);
            }
            var snackbar = AndroidHost.CurrentSnackbar;
            if (snackbar != null) sb.Append("snackbar \"").Append(snackbar.Text).Append("\" action \"").Append(snackbar.ActionText).AppendLine("\"");
            var waiting = AndroidHost.PendingOutsideRequest;
            if (waiting != null) sb.Append("waiting for result of ").AppendLine(waiting.ToString());
            foreach (var r in AndroidHost.TakeRecorded())
                sb.Append(r.Key).Append(": ").AppendLine(r.Value);
            return sb.ToString().TrimEnd();
        }

        static string IdName(int id)
        {
            if (id == AView.NoId) return null;
            if (id == Android.Resource.Id.Text1) return "text1";
            return AndroidHost.Inflater?.Table.NameOf(id);
        }

        static string TextOf(AView v)
        {
            if (v is TextView t && !string.IsNullOrEmpty(t.Text)) return t.Text;
            if (v is TextView h && !string.IsNullOrEmpty(h.Hint)) return "hint: " + h.Hint;
            return v.ContentDescription;
        }

        /// <summary>One line a view that has an id, a text, a listener or a Forms element; a view not shown is marked and its children left out.</summary>
        static void Print(StringBuilder sb, AView v, int depth)
        {
            if (v == null) return;
            var id = IdName(v.Id);
            var text = TextOf(v);
            bool notable = id != null || text != null || v.HasOnClickListeners || v.HasTouchListener || v is WebView || v is AdapterView
                || v is IVisualElementRenderer || v is Android.Support.V4.Widget.DrawerLayout;
            if (notable)
            {
                sb.Append(' ', depth * 2).Append(id ?? "-").Append(' ').Append(v.GetType().Name);
                if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (v.Visibility != ViewStates.Visible) sb.Append(v.Visibility == ViewStates.Gone ? " (gone)" : " (invisible)");
                if (v is CompoundButton cb && cb.Checked) sb.Append(" (checked)");
                if (v is AdapterView av && av.SelectedItemPosition >= 0 && v is AbsSpinner) sb.Append(" selected ").Append(av.SelectedItemPosition);
                if (v is Android.Support.V4.Widget.DrawerLayout dl) sb.Append(dl.IsDrawerOpen(0) ? " (drawer open)" : " (drawer closed)");
                if (v is WebView w)
                {
                    if (w.Url != null) sb.Append(" url ").Append(w.Url);
                    if (w.Interfaces.Count > 0) sb.Append(" js ").Append(string.Join(",", w.Interfaces.Keys));
                    var shown = PageText(w.Page);
                    if (shown != "") sb.Append(" page \"").Append(shown).Append('"');
                }
                sb.AppendLine();
                if (v.Visibility != ViewStates.Visible) return;
                depth++;
            }
            else if (v.Visibility != ViewStates.Visible) return;
            if (v is IVisualElementRenderer renderer && renderer.Element != null) PrintForms(sb, renderer.Element, depth);
            if (v is Android.Support.Design.Widget.NavigationView nav && nav.Menu is Android.Views.Menu menu)
                foreach (var item in menu.Items.Where(i => i.IsVisible))
                    sb.Append(' ', depth * 2).Append("item ").Append(item.IdName ?? "-").Append(" \"").Append(item.Title).Append('"').AppendLine(item.IsChecked ? " (checked)" : "");
            if (v is ViewGroup g)
                foreach (var child in g.Children.ToList())
                    if (!(child is IVisualElementRenderer) || !(v is IVisualElementRenderer)) Print(sb, child, depth);
        }

        /// <summary>What a page shows as text: its body's words, its head and preformatted blocks (the posted data, printed as the post) left out.</summary>
        static string PageText(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            html = Regex.Replace(html, "<head.*?</head>|<pre.*?</pre>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<[^>]*>", " ");
            return Regex.Replace(System.Net.WebUtility.HtmlDecode(html), "\\s+", " ").Trim();
        }

        static IEnumerable<FElement> FormsChildren(FElement e)
        {
            return ((Xamarin.Forms.IElementController)e).LogicalChildren;
        }

        static string FormsText(FElement e)
        {
            switch (e)
            {
                case Xamarin.Forms.Button b: return b.Text;
                case Xamarin.Forms.Label l: return l.Text ?? l.FormattedText?.ToString();
                case Xamarin.Forms.Entry en: return string.IsNullOrEmpty(en.Text) ? (en.Placeholder == null ? null : "hint: " + en.Placeholder) : en.Text;
                case Xamarin.Forms.Editor ed: return ed.Text;
                default: return null;
            }
        }

        static string FormsId(FElement e) { return e.AutomationId ?? e.StyleId ?? e.ClassId; }

        static void PrintForms(StringBuilder sb, FElement e, int depth)
        {
            var visual = e as Xamarin.Forms.VisualElement;
            var text = FormsText(e);
            bool tappable = e is Xamarin.Forms.Button || (e is Xamarin.Forms.View fv && fv.GestureRecognizers.OfType<Xamarin.Forms.TapGestureRecognizer>().Any());
            bool notable = text != null || FormsId(e) != null || tappable || e is Xamarin.Forms.InputView || e is Xamarin.Forms.Page;
            if (notable)
            {
                sb.Append(' ', depth * 2).Append(FormsId(e) ?? "-").Append(" forms ").Append(e.GetType().Name);
                if (text != null) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
                if (visual != null && !visual.IsVisible) sb.Append(" (gone)");
                sb.AppendLine();
                depth++;
            }
            if (visual != null && !visual.IsVisible) return;
            foreach (var child in FormsChildren(e)) PrintForms(sb, child, depth);
        }

        // ---- finding what to act on ----

        /// <summary>The roots to search, the dialog first.</summary>
        static IEnumerable<AView> Roots()
        {
            var dialog = AndroidHost.CurrentDialog;
            if (dialog?.contentView != null) yield return dialog.contentView;
            var activity = AndroidHost.CurrentActivity;
            if (activity?.contentView != null && dialog == null) yield return activity.contentView;
        }

        static IEnumerable<AView> Shown(AView v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            if (v is ViewGroup g)
                foreach (var child in g.Children.ToList())
                    foreach (var x in Shown(child)) yield return x;
        }

        static IEnumerable<FElement> FormsShown(FElement e)
        {
            if (e is Xamarin.Forms.VisualElement ve && !ve.IsVisible) yield break;
            yield return e;
            foreach (var child in FormsChildren(e))
                foreach (var x in FormsShown(child)) yield return x;
        }

        /// <summary>The shown view with that id name (or text); "ID:N" is the N-th child (from 1) of the view with that id.</summary>
        static AView FindView(string key)
        {
            var views = Roots().SelectMany(Shown).ToList();
            int colon = key.LastIndexOf(':'), n;
            if (colon > 0 && int.TryParse(key.Substring(colon + 1), out n))
            {
                var parent = views.FirstOrDefault(v => IdName(v.Id) == key.Substring(0, colon)) as ViewGroup;
                if (parent != null) return n >= 1 && n <= parent.ChildCount ? parent.GetChildAt(n - 1) : null;
            }
            return views.FirstOrDefault(v => IdName(v.Id) == key)
                ?? views.FirstOrDefault(v => string.Equals(TextOf(v), key, StringComparison.OrdinalIgnoreCase));
        }

        static FElement FindForms(string key)
        {
            var elements = Roots().SelectMany(Shown).OfType<IVisualElementRenderer>().Where(r => r.Element != null)
                .SelectMany(r => FormsShown(r.Element)).Distinct().ToList();
            return elements.FirstOrDefault(e => FormsId(e) == key)
                ?? elements.FirstOrDefault(e => string.Equals(FormsText(e), key, StringComparison.OrdinalIgnoreCase));
        }

        // ---- acting ----

        /// <summary>Clicks the view with that id name or text (its listeners, an adapter view's item click, or a touch down/up); a Forms element gets Clicked or its tap; else the snackbar's action or a notification (by title or text).</summary>
        public static string Tap(string key)
        {
            var view = FindView(key);
            if (view != null)
            {
                AndroidHost.Post(() => Click(view));
                return "ok";
            }
            var element = FindForms(key);
            if (element != null)
            {
                AndroidHost.Post(() => ClickForms(element));
                return "ok";
            }
            if (AndroidHost.TapSnackbarAction(key)) return "ok";
            if (Android.App.NotificationManager.Tap(key)) return "ok";
            return "no view " + key;
        }

        static void Click(AView view)
        {
            if (!view.Enabled) return;
            if (view.HasOnClickListeners || view is CompoundButton) { view.PerformClick(); return; }
            for (AView v = view; v != null; v = v.parent)
                if (v.parent is AdapterView list)
                {
                    int position = list.IndexOfChild(v);
                    list.PerformItemClick(v, position, position);
                    return;
                }
            if (view.HasTouchListener)
            {
                float x = view.Width / 2f, y = view.Height / 2f;
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Up, x, y, 0));
                return;
            }
            view.PerformClick();
        }

        /// <summary>Puts a finger down on a view with a touch listener without lifting it (a key shows its popup row, whose keys can then be tapped).</summary>
        public static string Press(string key)
        {
            var view = FindView(key);
            if (view == null || !view.HasTouchListener) return "no touch view " + key;
            AndroidHost.Post(() => view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, view.Width / 2f, view.Height / 2f, 0)));
            return "ok";
        }

        /// <summary>
        /// A finger goes down at screen point (X1, Y1), moves to (X2, Y2) and lifts, on the topmost shown view that takes
        /// touches (a touch listener or its own OnTouchEvent); the coordinates are screen pixels.
        /// </summary>
        public static string Drag(string[] args)
        {
            var p = args.Take(4).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            var view = Roots().SelectMany(Shown).LastOrDefault(v => v.HasTouchListener
                || v.GetType().GetMethod("OnTouchEvent", new[] { typeof(MotionEvent) }).DeclaringType != typeof(AView));
            if (view == null) return "no touch view";
            AndroidHost.Post(() =>
            {
                const int steps = 8;
                view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, p[0], p[1], 0));
                for (int i = 1; i <= steps; i++)
                    view.DispatchTouchEvent(MotionEvent.Obtain(0, i * 10, MotionEventActions.Move, p[0] + (p[2] - p[0]) * i / steps, p[1] + (p[3] - p[1]) * i / steps, 0));
                view.DispatchTouchEvent(MotionEvent.Obtain(0, steps * 10 + 10, MotionEventActions.Up, p[2], p[3], 0));
            });
            return "ok";
        }

        /// <summary>The user's answer when the app asks for a permission (android.permission.NAME, or NAME alone): allow, deny, or never (denied, don't ask again).</summary>
        public static string Permission(string name, string answer)
        {
            var permission = name.Contains('.') ? name : "android.permission." + name.ToUpperInvariant();
            switch (answer.ToLowerInvariant())
            {
                case "allow": AndroidHost.SetPermission(permission, true); break;
                case "deny": AndroidHost.SetPermission(permission, false); break;
                case "never": AndroidHost.SetPermission(permission, false, true); break;
                default: return "allow, deny or never";
            }
            return "ok";
        }

        static void ClickForms(FElement element)
        {
            if (element is Xamarin.Forms.IButtonController button) { button.SendClicked(); return; }
            // A touch on an element without a tap of its own reaches the nearest layout around it that has one.
            var view = element as Xamarin.Forms.View;
            while (view != null && !view.GestureRecognizers.OfType<Xamarin.Forms.TapGestureRecognizer>().Any() && view.Parent is Xamarin.Forms.View parent)
                view = parent;
            if (view != null)
                foreach (var tap in view.GestureRecognizers.OfType<Xamarin.Forms.TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
        }

        /// <summary>Sets the text of the text field with that id name (or text).</summary>
        public static string Type(string key, string text)
        {
            var view = FindView(key) as TextView;
            if (view != null) { AndroidHost.Post(() => view.Text = text); return "ok"; }
            var element = FindForms(key);
            if (element is Xamarin.Forms.InputView input) { AndroidHost.Post(() => input.Text = text); return "ok"; }
            return "no text field " + key;
        }

        /// <summary>Chooses an options-menu item (by id name or title; "home" is the action bar's Home).</summary>
        public static string Menu(string key)
        {
            var activity = AndroidHost.CurrentActivity;
            if (activity == null) return "no activity";
            IMenuItem item;
            if (key == "home") item = new Android.Views.MenuItem(Android.Resource.Id.Home, "home");
            else
            {
                var menu = new Android.Views.Menu();
                activity.OnCreateOptionsMenu(menu);
                activity.OnPrepareOptionsMenu(menu);
                item = menu.Items.FirstOrDefault(i => i.IsVisible && (i.IdName == key || string.Equals(i.Title, key, StringComparison.OrdinalIgnoreCase)));
                if (item == null) return "no menu item " + key + " (items: " + string.Join(", ", menu.Items.Where(i => i.IsVisible).Select(i => i.IdName)) + ")";
            }
            AndroidHost.Post(() => activity.OnOptionsItemSelected(item));
            return "ok";
        }

        /// <summary>Picks an item of the navigation drawer (by id name or title).</summary>
        public static string Drawer(string key)
        {
            var nav = AndroidHost.Find<NavigationView>(AndroidHost.CurrentActivity?.contentView).FirstOrDefault();
            if (nav == null) return "no navigation drawer";
            var item = ((Android.Views.Menu)nav.Menu).Items.FirstOrDefault(i => i.IsVisible && (i.IdName == key || string.Equals(i.Title, key, StringComparison.OrdinalIgnoreCase)));
            if (item == null) return "no drawer item " + key;
            AndroidHost.Post(() => nav.SelectItem(item));
            return "ok";
        }

        /// <summary>The page calls the app: the [Export]ed method of a JavaScript interface of a shown web view, off the UI thread.</summary>
        public static string Js(string method, string[] args)
        {
            var roots = new[] { AndroidHost.CurrentDialog?.contentView, AndroidHost.CurrentActivity?.contentView };
            var webViews = roots.SelectMany(r => Shown(r)).OfType<WebView>().Concat(roots.SelectMany(r => AndroidHost.Find<WebView>(r))).Distinct();
            foreach (var web in webViews)
                foreach (var target in web.Interfaces.Values)
                {
                    var m = target.GetType().GetMethods().FirstOrDefault(x =>
                    {
                        var export = x.GetCustomAttribute<ExportAttribute>(true) ?? x.GetBaseDefinition().GetCustomAttribute<ExportAttribute>(true);
                        return export != null && (export.Name ?? x.Name) == method;
                    });
                    if (m == null) continue;
                    var ps = m.GetParameters();
                    var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
                    AndroidHost.RunInBackground(() =>
                    {
                        try { m.Invoke(target, values); }
                        catch (TargetInvocationException e) { AndroidHost.Record("crash", e.InnerException?.GetType().Name + ": " + e.InnerException?.Message + "\n" + e.InnerException?.StackTrace); }
                        return System.Threading.Tasks.Task.CompletedTask;
                    });
                    return "ok";
                }
            return "no JavaScript interface method " + method;
        }

        static object Convert(string value, System.Type type)
        {
            if (type == typeof(string)) return value;
            if (type == typeof(Java.Lang.Object)) return new Java.Lang.String(value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The outside activity that the app waits for returns with the code (ok, canceled or a number) and extras K=V
        /// (kept as strings; K=[a,b] is a string list; uri=U sets the result's data URI).
        /// </summary>
        public static string Result(string code, string[] extras)
        {
            Result result;
            switch (code.ToLowerInvariant())
            {
                case "ok": result = App.Result.Ok; break;
                case "canceled": case "cancelled": result = App.Result.Canceled; break;
                default: result = (Result)int.Parse(code, CultureInfo.InvariantCulture); break;
            }
            Intent data = null;
            foreach (var kv in extras)
            {
                data = data ?? new Intent();
                int eq = kv.IndexOf('=');
                if (eq < 0) continue;
                string key = kv.Substring(0, eq), value = kv.Substring(eq + 1);
                if (key == "uri") data.SetData(Android.Net.Uri.Parse(value));
                else if (value.StartsWith("[") && value.EndsWith("]"))
                    data.PutStringArrayListExtra(key, value.Substring(1, value.Length - 2).Split(',').Select(s => s.Trim()).ToList());
                else data.PutExtra(key, value);
            }
            return AndroidHost.DeliverResult(result, data) ? "ok" : "no activity waits for a result";
        }

        /// <summary>An outside app sends this broadcast.</summary>
        public static string Broadcast(string action)
        {
            AndroidHost.SendBroadcast(AndroidHost.Application, new Intent(action));
            return "ok";
        }
    }
}
