// Stands in for Android.Content.ISharedPreferences (Mono.Android): one object per name; the app keeps no values in it.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    /// <summary>
    /// No members are declared, unlike the platform interface, which reads values and hands out an
    /// editor.
    /// </summary>
    public interface ISharedPreferences : IJavaObject
    {
    }

    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();

        internal static ISharedPreferences Get(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name, out var p)) open[name] = p = new SharedPreferences();
                return p;
            }
        }
        internal static void Forget() { lock (open) open.Clear(); }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context) =>
            Android.Content.SharedPreferences.Get(AndroidStub.Res.PackageName + "_preferences");
    }
}
