// The device's resource table: the app's generated Resource class, its Resources/ XML and its manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace AndroidStub
{
    internal static class Res
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";

        // kind ("id", "layout", "string", ...) -> name -> value, and value -> (kind, name).
        static readonly Dictionary<string, Dictionary<string, int>> byKind = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<int, (string Kind, string Name)> byValue = new Dictionary<int, (string, string)>();
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static readonly Dictionary<string, string[]> arrays = new Dictionary<string, string[]>();
        /// <summary>
        /// Names that no Resource class field supplied get values counting up from here at run
        /// time; on Android every resource id is fixed when the app is built.
        /// </summary>
        static int nextId = 0x7f7f0000;
        static string resourcesDir;

        public static string PackageName { get; private set; } = "me.lanrovia.tether";
        public static string VersionName { get; private set; } = "1.0";
        public static int VersionCode { get; private set; } = 1;
        public static Android.Content.Res.Resources Resources { get; private set; } = new Android.Content.Res.Resources();

        public static void Init(Assembly app)
        {
            lock (byKind)
            {
                byKind.Clear(); byValue.Clear(); values.Clear(); arrays.Clear();
                Resources = new Android.Content.Res.Resources();
                string dir = Path.GetDirectoryName(app.Location);
                resourcesDir = Path.Combine(dir, "Resources");
                LoadResourceClass(app);
                LoadValues();
                LoadManifest(Path.Combine(dir, "Properties", "AndroidManifest.xml"));
            }
        }

        static void LoadResourceClass(Assembly app)
        {
            Type[] types;
            try { types = app.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            var resource = types.Where(t => t.Name == "Resource" && t.GetNestedTypes().Length > 0)
                .OrderBy(t => t.FullName == "me.lanrovia.tether.Resource" ? 0 : 1).FirstOrDefault();
            if (resource == null) return;
            foreach (var nested in resource.GetNestedTypes())
            {
                string kind = nested.Name == "Attribute" ? "attr" : nested.Name.ToLowerInvariant();
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    Add(kind, f.Name, (int)f.GetValue(null));
            }
        }

        static void Add(string kind, string name, int value)
        {
            if (!byKind.TryGetValue(kind, out var names)) byKind[kind] = names = new Dictionary<string, int>();
            names[name] = value;
            if (!byValue.ContainsKey(value) || kind == "id") byValue[value] = (kind, name);
        }

        // strings, colors, dimens, integers, bools and string arrays of every values/*.xml.
        static void LoadValues()
        {
            // Only the unqualified values folder is read; folders such as values-de or
            // values-night, which Android picks by configuration, are never looked at.
            string dir = Folder("values");
            if (dir == null) return;
            foreach (var file in Directory.GetFiles(dir, "*.xml"))
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    string name = (string)e.Attribute("name");
                    if (name == null) continue;
                    string kind = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                    if (kind == "string-array" || kind == "array") arrays[name] = e.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                    else if (kind != null) values[kind + "/" + name] = kind == "string" ? Unescape(e.Value) : e.Value.Trim();
                }
            foreach (var setting in Device.Settings) values["string/" + setting.Key] = setting.Value;
        }

        static void LoadManifest(string path)
        {
            if (!File.Exists(path)) return;
            var root = XDocument.Load(path).Root;
            PackageName = (string)root.Attribute("package") ?? PackageName;
            VersionName = (string)root.Attribute(XName.Get("versionName", AndroidNs)) ?? VersionName;
            if (int.TryParse((string)root.Attribute(XName.Get("versionCode", AndroidNs)), out int code)) VersionCode = code;
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\t", "\t").Replace("\\@", "@");
        }

        // The folder Resources/<name> (any casing), or null.
        static string Folder(string name) =>
            resourcesDir == null || !Directory.Exists(resourcesDir) ? null
            : Directory.GetDirectories(resourcesDir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), name, StringComparison.OrdinalIgnoreCase));

        // Resources/<folder>/<name>.xml or .axml, matched without regard to case.
        public static XDocument LoadXml(string folder, string name)
        {
            string dir = Folder(folder);
            if (dir == null || name == null) return null;
            string file = Directory.GetFiles(dir).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)
                && (f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".axml", StringComparison.OrdinalIgnoreCase)));
            return file == null ? null : XDocument.Load(file);
        }

        // The value of a named resource; an unknown "id" gets a new value when create is set.
        public static int Id(string kind, string name, bool create)
        {
            lock (byKind)
            {
                kind = kind?.ToLowerInvariant() ?? "id";
                if (byKind.TryGetValue(kind, out var names))
                {
                    if (names.TryGetValue(name, out int v)) return v;
                    // A name differing only in case still matches here, so "Title" finds "title";
                    // Android resource names are case-sensitive.
                    var key = names.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                    if (key != null) return names[key];
                }
                if (!create) return 0;
                int id = nextId++;
                Add(kind, name, id);
                return id;
            }
        }

        public static string NameOf(int value) { lock (byKind) return byValue.TryGetValue(value, out var n) ? n.Name : null; }
        public static string NameOf(string kind, int value)
        {
            lock (byKind)
            {
                if (byKind.TryGetValue(kind, out var names))
                    foreach (var kv in names) if (kv.Value == value) return kv.Key;
                return null;
            }
        }
        public static string IdName(int id) => id == -1 ? null : NameOf("id", id);
        public static string DrawableName(int id) => NameOf("drawable", id) ?? NameOf("mipmap", id) ?? NameOf(id) ?? id.ToString();

        public static string String(int id)
        {
            string name = NameOf("string", id);
            if (name != null && values.TryGetValue("string/" + name, out var v)) return v;
            throw new Android.Content.Res.Resources.NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        // A layout attribute's text: @string/name through values, else the literal.
        public static string Text(string raw)
        {
            if (raw == null) return null;
            if (raw.StartsWith("@string/")) return values.TryGetValue("string/" + raw.Substring(8), out var v) ? v : raw;
            // Any other framework string comes back as its bare name, so "@android:string/copy"
            // gives "copy"; Android looks up its own text.
            if (raw.StartsWith("@android:string/")) return raw.Substring(16) switch { "ok" => "OK", "cancel" => "Cancel", "yes" => "Yes", "no" => "No", var s => s };
            return Unescape(raw);
        }

        public static Android.Graphics.Color ParseColor(string raw)
        {
            if (raw != null && raw.StartsWith("@color/") && values.TryGetValue("color/" + raw.Substring(7), out var v)) raw = v;
            try { return raw != null && raw.StartsWith("#") ? Android.Graphics.Color.ParseColor(Expand(raw)) : Android.Graphics.Color.Black; }
            catch (ArgumentException) { return Android.Graphics.Color.Black; }
        }
        static string Expand(string c) => c.Length == 4 || c.Length == 5 ? "#" + string.Concat(c.Substring(1).Select(ch => new string(ch, 2))) : c;

        // match_parent / wrap_content / NNdp (2 px each) / NNsp / NNpx / @dimen/name.
        public static int Dimension(string raw, int defaultValue)
        {
            if (raw == null) return defaultValue;
            if (raw == "match_parent" || raw == "fill_parent") return -1;
            if (raw == "wrap_content") return -2;
            if (raw.StartsWith("@dimen/")) return values.TryGetValue("dimen/" + raw.Substring(7), out var v) ? Dimension(v, defaultValue) : defaultValue;
            var m = System.Text.RegularExpressions.Regex.Match(raw, @"^(-?[\d.]+)(dp|dip|sp|px)?$");
            if (!m.Success) return defaultValue;
            float n = float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // sp is doubled just like dp and fractions are cut off, so 0.7dp gives 1; Android
            // multiplies by the screen density and, for sp, also by the user's font scale.
            return (int)(m.Groups[2].Value == "px" ? n : n * 2);
        }

        // "@+id/name", "@id/name", "@android:id/list", "@layout/name" ... to a resource value.
        public static int Reference(string raw, bool createId)
        {
            if (string.IsNullOrEmpty(raw) || raw[0] != '@') return 0;
            int slash = raw.IndexOf('/');
            if (slash < 0) return 0;
            string kind = raw.Substring(1, slash - 1).TrimStart('+'), name = raw.Substring(slash + 1);
            if (kind.StartsWith("android:")) return Android.Resource.Framework(kind.Substring(8), name);
            return Id(kind, name, createId && kind == "id");
        }
    }
}
