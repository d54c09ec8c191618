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
        public string GetString(int id, params Java.Lang.Object[] formatArgs) =>
            Java.Lang.StringFormat.Format(GetString(id), formatArgs.Select(a => (object)a?.ToString()).ToArray());
        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.CharSequence(GetString(id));
        public string[] GetStringArray(int id) => AndroidStub.Res.StringArray(id);
        public Color GetColor(int id) => AndroidStub.Res.Color(id);
        public Color GetColor(int id, Theme theme) => AndroidStub.Res.Color(id);
        public Drawable GetDrawable(int id) => new Drawable { Source = AndroidStub.Res.DrawableName(id) };
        public Drawable GetDrawable(int id, Theme theme) => GetDrawable(id);
        public float GetDimension(int id) => AndroidStub.Res.DimensionById(id);
        public int GetDimensionPixelSize(int id) => (int)AndroidStub.Res.DimensionById(id);
        public int GetDimensionPixelOffset(int id) => (int)AndroidStub.Res.DimensionById(id);
        public int GetInteger(int id) => int.TryParse(AndroidStub.Res.Value("integer", id), out var v) ? v : 0;
        public bool GetBoolean(int id) => AndroidStub.Res.Value("bool", id) == "true";
        public int GetIdentifier(string name, string defType, string defPackage) => AndroidStub.Res.Id(defType, name, false);
        public string GetResourceEntryName(int resid) => AndroidStub.Res.NameOf(resid);
        public string GetResourceName(int resid) => AndroidStub.Res.PackageName + ":" + AndroidStub.Res.NameOf(resid);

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
        public int ScreenWidthDp { get; set; } = 540;
        public int ScreenHeightDp { get; set; } = 960;
        public float FontScale { get; set; } = 1;
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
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

    [Flags]
    public enum PackageInfoFlags { Activities = 1, Receivers = 2, Services = 4, Providers = 8, Signatures = 64, MetaData = 128 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048, FontScale = 1073741824
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}
