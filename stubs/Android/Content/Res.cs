// Stands in for Android.Content.Res and Android.Content.PM (Mono.Android): the app's values XML, display, manifest version.
using System;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using AndroidStub;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id) => AndroidStub.Res.String(id);
        public Drawable GetDrawable(int id) => new Drawable { Source = AndroidStub.Res.DrawableName(id) };

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name) { }
        }

        public class Theme : Java.Lang.Object
        {
            // Only the action bar height is asked for: 56dp.
            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (resid != Android.Resource.Attribute.ActionBarSize) return false;
                outValue.Data = 112;
                return true;
            }
        }
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public enum Orientation { Portrait = 1, Landscape = 2 }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// flags is ignored, and only the app's own package is known here; Android would return
        /// info for any other installed package instead of throwing.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, [GeneratedEnum] PackageInfoFlags flags)
        {
            if (packageName != AndroidStub.Res.PackageName) throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AndroidStub.Res.VersionName, VersionCode = AndroidStub.Res.VersionCode };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    /// <summary>
    /// Declared with no members, unlike the platform enum.
    /// </summary>
    [Flags]
    public enum PackageInfoFlags { }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128, ScreenSize = 1024
    }
}
