// The device's layout and menu inflater: builds views from the app's layout XML and menus from its menu XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidStub
{
    internal static class Inflater
    {
        static readonly XName AndroidId = XName.Get("id", Res.AndroidNs);

        public static View Inflate(Context context, int layoutId, ViewGroup root, bool attach)
        {
            // Every framework layout becomes a single TextView with id Text1, so a two-line
            // framework row such as simple_list_item_2 has no Text2 here, unlike Android.
            if (Android.Resource.IsFrameworkLayout(layoutId))
                return Attach(new TextView(context) { Id = Android.Resource.Id.Text1 }, root, attach, null);
            string name = Res.NameOf("layout", layoutId)
                ?? throw new InflateException("no layout with id 0x" + layoutId.ToString("x") + " in the app's Resource.Layout");
            var xml = Res.LoadXml("layout", name) ?? throw new InflateException("layout file Resources/layout/" + name + ".xml not found");
            var top = xml.Root;
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attach) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(context, top, root);
                return root;
            }
            var view = Build(context, top);
            return Attach(view, root, attach, root?.GenerateLayoutParams(new XmlAttributeSet(top)));
        }

        static View Attach(View view, ViewGroup root, bool attach, ViewGroup.LayoutParams lp)
        {
            if (root != null && attach)
            {
                root.AddView(view, lp ?? root.GenerateLayoutParams(null));
                return root;
            }
            if (lp != null) view.LayoutParameters = lp;
            return view;
        }

        // The element's view with its children, finished as after inflation.
        static View Build(Context context, XElement e)
        {
            var view = Create(context, e);
            if (view is ViewGroup group) AddChildren(context, e, group);
            view.FinishInflate();
            return view;
        }

        static void AddChildren(Context context, XElement e, ViewGroup parent)
        {
            foreach (var child in e.Elements())
            {
                switch (child.Name.LocalName)
                {
                    // A requestFocus or tag child is skipped here; Android gives its parent view
                    // focus or sets a keyed tag on it.
                    case "requestFocus":
                    case "tag":
                        continue;
                    case "include":
                        Include(context, child, parent);
                        continue;
                    case "fragment":
                        Fragment(context, child, parent);
                        continue;
                }
                var view = Build(context, child);
                parent.AddView(view, parent.GenerateLayoutParams(new XmlAttributeSet(child)));
            }
        }

        static void Include(Context context, XElement include, ViewGroup parent)
        {
            string layout = (string)include.Attribute("layout");
            string name = layout?.Substring(layout.IndexOf('/') + 1);
            var xml = Res.LoadXml("layout", name) ?? throw new InflateException("included layout " + layout + " not found");
            if (xml.Root.Name.LocalName == "merge") { AddChildren(context, xml.Root, parent); return; }
            var view = Build(context, xml.Root);
            var attrs = new XmlAttributeSet(include);
            if (include.Attribute(AndroidId) != null) view.Id = Res.Reference((string)include.Attribute(AndroidId), true);
            if (include.Attribute(XName.Get("visibility", Res.AndroidNs)) != null) view.Visibility = Visibility(attrs);
            bool ownSize = include.Attribute(XName.Get("layout_width", Res.AndroidNs)) != null;
            parent.AddView(view, parent.GenerateLayoutParams(ownSize ? attrs : new XmlAttributeSet(xml.Root)));
        }

        static void Fragment(Context context, XElement e, ViewGroup parent)
        {
            string cls = (string)e.Attribute(XName.Get("name", Res.AndroidNs)) ?? (string)e.Attribute("class");
            var type = FindType(cls, typeof(Fragment)) ?? throw new InflateException("fragment class " + cls + " not found");
            var fragment = (Fragment)Activator.CreateInstance(type, true);
            var activity = context as Activity;
            int id = Res.Reference((string)e.Attribute(AndroidId), true);
            fragment.Id = id;
            fragment.Tag = (string)e.Attribute(XName.Get("tag", Res.AndroidNs));
            activity?.FragmentManager.Add(fragment);
            var view = (activity != null ? fragment.Attach(activity, parent) : null) ?? new FrameLayout(context);
            view.Id = id;
            parent.AddView(view, parent.GenerateLayoutParams(new XmlAttributeSet(e)));
        }

        // Creates the element's class through its (Context, IAttributeSet) constructor and applies the common attributes.
        static View Create(Context context, XElement e)
        {
            string name = e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName;
            var attrs = new XmlAttributeSet(e);
            var type = FindType(name, typeof(View));
            if (type == null)
            {
                // An unknown class is logged and stood in for by a FrameLayout or View, where
                // Android fails the inflation with an InflateException.
                Device.AddLog("inflate: unknown view class " + name + " (shown as a " + (e.HasElements ? "FrameLayout" : "View") + ")");
                type = e.HasElements ? typeof(FrameLayout) : typeof(View);
            }
            View view;
            try
            {
                // A class without a (Context, IAttributeSet) constructor falls back to its
                // (Context) one; Android's inflater needs the two-argument constructor and fails
                // without it.
                var ctor2 = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                view = ctor2 != null ? (View)ctor2.Invoke(new object[] { context, attrs })
                    : (View)Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { context }, null);
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Error inflating class " + name + ": " + ex.InnerException?.Message, ex.InnerException);
            }
            Apply(view, attrs);
            return view;
        }

        static void Apply(View view, XmlAttributeSet a)
        {
            string Get(string n) => a.GetAttributeValue(Res.AndroidNs, n);
            if (Get("id") != null) view.Id = Res.Reference(Get("id"), true);
            if (Get("visibility") != null) view.Visibility = Visibility(a);
            if (Get("enabled") == "false") view.Enabled = false;
            if (Get("clickable") != null) view.Clickable = Get("clickable") == "true";
            if (Get("tag") != null) view.Tag = Res.Text(Get("tag"));
            if (Get("contentDescription") != null) view.ContentDescription = Res.Text(Get("contentDescription"));
            if (Get("background") != null) view.Background = Background(Get("background"));
            if (view is TextView t)
            {
                if (Get("text") != null) t.Text = Res.Text(Get("text"));
                if (Get("hint") != null) t.Hint = Res.Text(Get("hint"));
            }
            if (view is CompoundButton cb && Get("checked") == "true") cb.Checked = true;
            if (view is ImageView iv && Get("src") != null) iv.Source = Get("src").Replace("@mipmap/", "@drawable/");
            if (view is ProgressBar pb)
            {
                if (int.TryParse(Get("max"), out int max)) pb.Max = max;
                if (int.TryParse(Get("progress"), out int p)) pb.Progress = p;
                pb.Indeterminate = Get("indeterminate") == "true";
            }
            if (view is LinearLayout ll && Get("orientation") == "vertical") ll.Orientation = Android.Widget.Orientation.Vertical;
        }

        static ViewStates Visibility(XmlAttributeSet a) => a.GetAttributeValue(Res.AndroidNs, "visibility") switch
        {
            "gone" => ViewStates.Gone,
            "invisible" => ViewStates.Invisible,
            _ => ViewStates.Visible,
        };

        // A colour, or the drawable XML's kind (<clip> gives a ClipDrawable, <shape> a GradientDrawable);
        // a drawable with no XML (a picture) is a ClipDrawable too, which any Drawable cast accepts.
        static Drawable Background(string raw)
        {
            if (raw.StartsWith("#") || raw.StartsWith("@color/") || raw.StartsWith("@android:color/")) return new ColorDrawable(Res.ParseColor(raw));
            string name = raw.Substring(raw.IndexOf('/') + 1);
            var xml = Res.LoadXml("drawable", name);
            // A selector gives a plain Drawable here, where Android builds a StateListDrawable,
            // and a picture gives a ClipDrawable instead of Android's BitmapDrawable.
            Drawable d = xml?.Root.Name.LocalName switch
            {
                "shape" => new GradientDrawable(),
                                "selector" => new Drawable(),
                _ => new ClipDrawable(),
            };
            d.Source = "@drawable/" + name;
            return d;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // "TextView" in Android.Widget / Android.Views / Android.Webkit; a full .NET name; or a Java name
        // ("android.support.v4.view.ViewPager") matched on its class name among the loaded types.
        static Type FindType(string name, Type baseType)
        {
            if (name == null) return null;
            lock (types)
            {
                if (types.TryGetValue(name, out var cached)) return cached;
                var framework = typeof(View).Assembly;
                Type found = null;
                if (!name.Contains('.'))
                    found = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => framework.GetType(ns + name)).FirstOrDefault(t => t != null);
                if (found == null)
                {
                    var all = AppDomain.CurrentDomain.GetAssemblies()
                        .OrderBy(asm => asm == Device.AppAssembly ? 0 : asm == framework ? 2 : 1)
                        .SelectMany(asm => { try { return asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null).ToArray(); } })
                        .Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract).ToList();
                    string simple = name.Substring(name.LastIndexOf('.') + 1);
                    found = all.FirstOrDefault(t => t.FullName == name)
                        ?? all.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                        ?? all.FirstOrDefault(t => t.Name == simple && t.Assembly != framework)
                        ?? all.FirstOrDefault(t => t.Name == simple);
                }
                types[name] = found;
                return found;
            }
        }

        // Menu XML: Resources/menu/NAME.xml (or a menu the app files under layout/); groups and sub-menus flattened.
        public static void InflateMenu(int menuRes, Android.Views.Menu menu)
        {
            string name = Res.NameOf("menu", menuRes) ?? Res.NameOf("layout", menuRes) ?? Res.NameOf(menuRes);
            var xml = Res.LoadXml("menu", name) ?? Res.LoadXml("layout", name)
                ?? throw new InflateException("menu file Resources/menu/" + name + ".xml not found");
            AddItems(xml.Root, menu, 0);
        }

        static void AddItems(XElement parent, Android.Views.Menu menu, int groupId)
        {
            foreach (var e in parent.Elements())
            {
                var a = new XmlAttributeSet(e);
                string Get(string n) => a.GetAttributeValue(Res.AndroidNs, n);
                int id = Res.Reference(Get("id"), true);
                if (e.Name.LocalName == "group") { AddItems(e, menu, id); continue; }
                if (e.Name.LocalName != "item") continue;
                var item = (Android.Views.MenuItem)menu.Add(groupId, id, menu.Size(), Res.Text(Get("title")));
                if (Get("visible") == "false") item.IsVisible = false;
                if (Get("enabled") == "false") item.IsEnabled = false;
                foreach (var sub in e.Elements().Where(s => s.Name.LocalName == "menu")) AddItems(sub, menu, groupId);
            }
        }
    }

    // IAttributeSet over one layout element.
    internal class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<XAttribute> attributes;
        public XmlAttributeSet(XElement e) { attributes = e.Attributes().Where(x => !x.IsNamespaceDeclaration).ToList(); }
        /// <summary>
        /// When no attribute matches both namespace and name, the first attribute with that local
        /// name in any namespace is returned; Android's AttributeSet gives null when the namespace
        /// does not match.
        /// </summary>
        public string GetAttributeValue(string @namespace, string name) =>
            (attributes.FirstOrDefault(x => x.Name.LocalName == name && (@namespace == null || x.Name.NamespaceName == @namespace))
             ?? attributes.FirstOrDefault(x => x.Name.LocalName == name))?.Value;
    }
}

namespace Android.Views
{
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, System.Exception inner) : base(message, inner) { }
    }
}
