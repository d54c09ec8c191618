// Stands in for the Android Support Library v4 binding, only the members the app calls.
namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static global::Android.Graphics.Drawables.Drawable GetDrawable(global::Android.Content.Res.Resources res, int id, global::Android.Content.Res.Resources.Theme theme)
            => res.GetDrawable(id);
    }
}

// Namespaces the app only imports.
namespace Android.Support.V4.App { internal static class ImportedOnly { } }
namespace Android.Support.V4.View { internal static class ImportedOnly { } }
namespace Android.Support.V4.Widget { internal static class ImportedOnly { } }
