// Stands in for Android.Resource (Mono.Android): the framework's resource ids the app and its layouts name.
namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int ActionBarSize = 16843499;
        }

        public sealed class Id
        {
            public const int Content = 16908290;
            public const int Text1 = 16908308;
        }

        // "@android:id/text1" and the like in layout XML.
        internal static int Framework(string kind, string name)
        {
            var nested = typeof(Resource).GetNestedType(char.ToUpperInvariant(kind[0]) + kind.Substring(1));
            if (nested == null) return 0;
            string wanted = name.Replace("_", "");
            foreach (var f in nested.GetFields())
                if (string.Equals(f.Name, wanted, System.StringComparison.OrdinalIgnoreCase)) return (int)f.GetValue(null);
            return 0;
        }
        internal static bool IsFrameworkLayout(int id) => id >= 17367040 && id < 17367100;
    }
}
