// Stand-in of the Android host: the layout and menu inflater. It reads 004's Resources/layout/NAME.xml and
// Resources/menu/NAME.xml and builds the views (Android widget names, support/app classes by full name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Runtime
{
    public class LayoutInflation
    {
        static readonly string[] widgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        readonly ResourceTable table;
        readonly Assembly app;
        Dictionary<string, Type> viewTypes;

        public LayoutInflation(ResourceTable table, Assembly app)
        {
            this.table = table;
            this.app = app;
        }

        public ResourceTable Table { get { return table; } }

        /// <summary>Builds the layout with this id; the framework's simple list and spinner items are a TextView (android:text1).</summary>
        public View Inflate(Context context, int layoutId, ViewGroup parent = null)
        {
            if (layoutId == Android.Resource.Layout.SimpleListItem1 || layoutId == Android.Resource.Layout.SimpleSpinnerItem
                || layoutId == Android.Resource.Layout.SimpleSpinnerDropDownItem)
                return new TextView(context) { Id = Android.Resource.Id.Text1 };
            var name = table.NameOf(layoutId);
            if (name == null) throw new Android.Content.Res.Resources.NotFoundException("layout resource ID #0x" + layoutId.ToString("x"));
            var path = Path.Combine(table.ResourcesDir, "layout", name + ".xml");
            if (!File.Exists(path)) throw new Android.Content.Res.Resources.NotFoundException("layout/" + name + ".xml");
            return Build(context, XDocument.Load(path).Root, parent);
        }

        View Build(Context context, XElement e, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet(e, table);
            string tag = e.Name.LocalName;
            View view;
            if (tag == "include")
            {
                view = Inflate(context, table.IdOf("layout", Ref(attrs.GetAttributeValue("layout")), false), parent);
                ApplyId(view, attrs);
                ApplyCommon(view, attrs, parent);
                return view;
            }
            // A merge root becomes a FrameLayout holding its children, unlike Android, where
            // merge's children go straight into the parent; a fragment tag gives an empty
            // FrameLayout here, whereas Android creates the named fragment.
            if (tag == "merge" || tag == "fragment") view = new FrameLayout(context, attrs);
            else view = Create(tag == "view" ? attrs.GetAttributeValue("class") : tag, context, attrs);

            ApplyId(view, attrs);
            ApplyCommon(view, attrs, parent);
            // Children of an AdapterView are skipped silently in this stub, unlike Android, where
            // adding them throws UnsupportedOperationException.
            if (view is ViewGroup group && !(view is AdapterView))
                foreach (var child in e.Elements())
                    group.AddView(Build(context, child, group));
            return view;
        }

        static string Ref(string value) { return value == null ? null : value.Substring(value.IndexOf('/') + 1); }

        void ApplyId(View view, XmlAttributeSet attrs)
        {
            var id = attrs.GetAttributeValue("id");
            if (id == null) return;
            if (id.StartsWith("@android:id/"))
            {
                var f = typeof(Android.Resource.Id).GetField(Pascal(Ref(id)));
                if (f != null) view.Id = (int)f.GetValue(null);
                return;
            }
            view.Id = table.IdOf("id", Ref(id), true);
        }

        static string Pascal(string name)
        {
            return string.Concat(name.Split('_').Select(p => p.Length == 0 ? p : char.ToUpperInvariant(p[0]) + p.Substring(1)));
        }

        void ApplyCommon(View view, XmlAttributeSet attrs, ViewGroup parent)
        {
            int w = Dimension(attrs.GetAttributeValue("layout_width")), h = Dimension(attrs.GetAttributeValue("layout_height"));
            // Without layout_width no layout params are set, and a missing layout_height falls
            // back to wrap_content; Android throws in both cases.
            if (attrs.GetAttributeValue("layout_width") != null)
                view.LayoutParameters = parent == null ? new ViewGroup.LayoutParams(w, h) : parent.MakeLayoutParams(w, h);
            switch (attrs.GetAttributeValue("visibility"))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            if (attrs.GetAttributeValue("enabled") == "false") view.Enabled = false;
            var description = attrs.GetAttributeValue("contentDescription");
            if (description != null) view.ContentDescription = table.Resolve(description);
            if (view is TextView text)
            {
                var t = attrs.GetAttributeValue("text");
                if (t != null) text.Text = table.Resolve(t);
                var hint = attrs.GetAttributeValue("hint");
                if (hint != null) text.Hint = table.Resolve(hint);
            }
            if (view is CompoundButton compound && attrs.GetAttributeValue("checked") == "true") compound.Checked = true;
            if (view is ViewStub stub)
            {
                var layout = attrs.GetAttributeValue("layout");
                if (layout != null) stub.LayoutResource = table.IdOf("layout", Ref(layout), false);
                var inflated = attrs.GetAttributeValue("inflatedId");
                if (inflated != null) stub.InflatedId = table.IdOf("id", Ref(inflated), true);
            }
            if (view is LinearLayout linear && attrs.GetAttributeValue("orientation") == "vertical") linear.Orientation = Orientation.Vertical;
            if (view is Android.Support.Design.Widget.NavigationView nav)
            {
                var menu = attrs.GetAttributeValue("menu");
                if (menu != null) nav.InflateMenu(table.IdOf("menu", Ref(menu), false));
            }
            if (view is AbsSpinner spinner)
            {
                var entries = attrs.GetAttributeValue("entries");
                if (entries != null)
                    spinner.Adapter = new ArrayAdapter<string>(view.Context, Android.Resource.Layout.SimpleSpinnerItem, table.GetStringArray(table.IdOf("array", Ref(entries), false)));
            }
        }

        static int Dimension(string value)
        {
            if (value == null) return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            var digits = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            float n;
            if (!float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out n)) return ViewGroup.LayoutParams.WrapContent;
            // Every unit other than px, including sp, pt, in and mm, is scaled only by display
            // density, unlike Android, which uses each unit's own factor (sp also follows font
            // scale).
            return value.EndsWith("px") ? (int)n : (int)(n * AndroidHost.DisplayMetrics.Density);
        }

        /// <summary>The view class of a layout tag: an Android widget's simple name, or a full class name (any case).</summary>
        View Create(string tag, Context context, IAttributeSet attrs)
        {
            var type = Resolve(tag);
            // Android throws InflateException here rather than InvalidOperationException.
            if (type == null) throw new InvalidOperationException("Binary XML: Error inflating class " + tag);
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttrs != null) return (View)withAttrs.Invoke(new object[] { context, attrs });
            return (View)type.GetConstructor(new[] { typeof(Context) }).Invoke(new object[] { context });
        }

        Type Resolve(string tag)
        {
            if (viewTypes == null) viewTypes = ViewTypes();
            Type t;
            if (!tag.Contains("."))
            {
                foreach (var ns in widgetNamespaces)
                    if (viewTypes.TryGetValue((ns + tag).ToLowerInvariant(), out t)) return t;
                return null;
            }
            // Class names match in any case, unlike Android, where class lookup is case-sensitive.
            if (viewTypes.TryGetValue(tag.ToLowerInvariant(), out t)) return t;
            viewTypes = ViewTypes();
            return viewTypes.TryGetValue(tag.ToLowerInvariant(), out t) ? t : null;
        }

        Dictionary<string, Type> ViewTypes()
        {
            var map = new Dictionary<string, Type>();
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            if (!assemblies.Contains(app)) assemblies.Add(app);
            foreach (var a in assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                foreach (var type in types)
                    if (typeof(View).IsAssignableFrom(type) && !type.IsAbstract && type.FullName != null)
                        map[type.FullName.Replace('+', '.').ToLowerInvariant()] = type;
            }
            return map;
        }

        /// <summary>Adds the items of Resources/menu/NAME.xml (groups and submenus flattened) to the menu.</summary>
        internal void InflateMenu(int menuId, Android.Views.Menu menu)
        {
            var name = table.NameOf(menuId);
            var path = name == null ? null : Path.Combine(table.ResourcesDir, "menu", name + ".xml");
            if (path == null || !File.Exists(path)) throw new Android.Content.Res.Resources.NotFoundException("menu resource ID #0x" + menuId.ToString("x"));
            var singleGroups = new Dictionary<XElement, List<Android.Views.MenuItem>>();
            foreach (var item in XDocument.Load(path).Root.Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var attrs = new XmlAttributeSet(item, table);
                var idName = Ref(attrs.GetAttributeValue("id"));
                // Each item gets group id 0 and order 0, whereas Android's MenuInflater passes the
                // XML group's id and the item's orderInCategory.
                var m = (Android.Views.MenuItem)menu.Add(0, idName == null ? 0 : table.IdOf("id", idName, true), 0, table.Resolve(attrs.GetAttributeValue("title")));
                m.IdName = idName;
                if (attrs.GetAttributeValue("visible") == "false") m.SetVisible(false);
                var group = item.Parent.Name.LocalName == "group" && (string)item.Parent.Attributes().FirstOrDefault(a => a.Name.LocalName == "checkableBehavior") == "single" ? item.Parent : null;
                if (group != null)
                {
                    m.SetCheckable(true);
                    m.SingleGroup = singleGroups.TryGetValue(group, out var list) ? list : singleGroups[group] = new List<Android.Views.MenuItem>();
                    m.SingleGroup.Add(m);
                }
                if (attrs.GetAttributeValue("checkable") == "true") m.SetCheckable(true);
                if (attrs.GetAttributeValue("checked") == "true") m.SetChecked(true);
            }
        }

        /// <summary>The attributes of one layout element, by local name (android:id → "id").</summary>
        class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly List<XAttribute> list;
            readonly ResourceTable table;

            public XmlAttributeSet(XElement e, ResourceTable table)
            {
                list = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
                this.table = table;
            }

            public int AttributeCount { get { return list.Count; } }
            public string GetAttributeName(int index) { return list[index].Name.LocalName; }
            public string GetAttributeValue(int index) { return list[index].Value; }
            public string GetAttributeValue(string name) { return list.FirstOrDefault(a => a.Name.LocalName == name)?.Value; }

            public int GetAttributeResourceValue(string attribute, int defaultValue)
            {
                var v = attribute == null ? null : GetAttributeValue(attribute);
                if (v == null || !v.StartsWith("@")) return defaultValue;
                var parts = v.TrimStart('@', '+').Split('/');
                int id = parts.Length == 2 ? table.IdOf(parts[0], parts[1], false) : 0;
                return id == 0 ? defaultValue : id;
            }
        }
    }
}
