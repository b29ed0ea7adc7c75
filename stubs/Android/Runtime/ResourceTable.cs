// Stand-in of the Android host: the resource table that aapt would build. Ids come from the app's generated
// Resource class (found by reflection), values from 004's Resources/values/*.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Runtime
{
    public class ResourceTable
    {
        readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        readonly Dictionary<int, KeyValuePair<string, string>> names = new Dictionary<int, KeyValuePair<string, string>>();
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
        int nextId = 0x7f300000;

        /// <summary>Reads the ids of the app's Resource class (nested Layout, Id, String, ...) and the values under resourcesDir.</summary>
        public ResourceTable(Assembly app, string resourcesDir)
        {
            ResourcesDir = resourcesDir;
            var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null)
                ?? app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0);
            if (resource != null)
                foreach (var nested in resource.GetNestedTypes())
                {
                    string kind = KindOf(nested.Name);
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        Add(kind, f.Name, (int)f.GetValue(null));
                }
            var valuesDir = Path.Combine(resourcesDir, "values");
            if (Directory.Exists(valuesDir))
                foreach (var file in Directory.GetFiles(valuesDir, "*.xml").OrderBy(f => f))
                    ReadValues(XDocument.Load(file));
        }

        public string ResourcesDir { get; }

        /// <summary>The aapt kind of a Resource nested class: Layout → layout, Attribute → attr, Boolean → bool.</summary>
        static string KindOf(string nestedName)
        {
            switch (nestedName)
            {
                case "Attribute": return "attr";
                case "Boolean": return "bool";
                case "Dimension": return "dimen";
                default: return nestedName.ToLowerInvariant();
            }
        }

        void Add(string kind, string name, int id)
        {
            ids[kind + "/" + name] = id;
            if (!names.ContainsKey(id)) names[id] = new KeyValuePair<string, string>(kind, name);
        }

        void ReadValues(XDocument doc)
        {
            foreach (var e in doc.Root.Elements())
            {
                var name = (string)e.Attribute("name");
                if (name == null) continue;
                string kind = e.Name.LocalName;
                if (kind == "item") kind = (string)e.Attribute("type") ?? "item";
                if (kind.EndsWith("-array") || kind == "array")
                {
                    arrays[name] = e.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                    kind = "array";
                }
                else values[kind + "/" + name] = kind == "string" ? Unescape(string.Concat(e.Nodes())) : e.Value.Trim();
                if (!ids.ContainsKey(kind + "/" + name)) Add(kind, name, nextId++);
            }
        }

        /// <summary>Android's string escapes: surrounding quotes, \' \" \n \t \@ \?.</summary>
        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
            }
            return System.Net.WebUtility.HtmlDecode(sb.ToString());
        }

        /// <summary>The id of kind/name (e.g. "id", "x"), giving a new id to a name the Resource class lacks.</summary>
        public int IdOf(string kind, string name, bool create)
        {
            int id;
            if (ids.TryGetValue(kind + "/" + name, out id)) return id;
            if (!create) return 0;
            id = nextId++;
            Add(kind, name, id);
            return id;
        }

        public int GetIdentifier(string name, string defType)
        {
            int slash = name.IndexOf('/');
            if (slash >= 0) { defType = name.Substring(0, slash).TrimStart('@'); name = name.Substring(slash + 1); }
            return IdOf(defType, name, false);
        }

        public string NameOf(int id)
        {
            KeyValuePair<string, string> kn;
            return names.TryGetValue(id, out kn) ? kn.Value : null;
        }

        public string KindOf(int id)
        {
            KeyValuePair<string, string> kn;
            return names.TryGetValue(id, out kn) ? kn.Key : null;
        }

        string Value(string kind, int id)
        {
            var name = NameOf(id);
            string v;
            if (name == null || !values.TryGetValue(kind + "/" + name, out v))
                throw new Resources.NotFoundException(kind + " resource ID #0x" + id.ToString("x"));
            return v;
        }

        /// <summary>A value written as a reference (@string/x, @color/x) or plainly.</summary>
        public string Resolve(string value)
        {
            if (value == null || !value.StartsWith("@") || value.StartsWith("@+")) return value;
            var parts = value.Substring(1).Split('/');
            // A reference with a package prefix, such as @android:color/white, comes back
            // unchanged here, unlike Android, which resolves framework resources to their values.
            if (parts.Length != 2 || parts[0].Contains(":")) return value;
            string v;
            return values.TryGetValue(parts[0] + "/" + parts[1], out v) ? Resolve(v) : value;
        }

        public string GetString(int id) { return Resolve(Value("string", id)); }
        public bool GetBoolean(int id) { return bool.Parse(Resolve(Value("bool", id))); }

        public int GetColor(int id)
        {
            if (id == Android.Resource.Color.Transparent) return 0;
            return ParseColor(Resolve(Value("color", id)));
        }

        public static int ParseColor(string text)
        {
            if (text == "@android:color/transparent") return 0;
            if (text == "@android:color/white") return unchecked((int)0xFFFFFFFF);
            if (text == "@android:color/black") return unchecked((int)0xFF000000);
            return Android.Graphics.Color.ParseColor(text);
        }

        public string[] GetStringArray(int id)
        {
            var name = NameOf(id);
            string[] items;
            if (name == null || !arrays.TryGetValue(name, out items)) throw new Resources.NotFoundException("array resource ID #0x" + id.ToString("x"));
            return items.Select(Resolve).ToArray();
        }
    }
}
