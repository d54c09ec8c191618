// Stands in for Android.Util (Mono.Android): display metrics of a 1080x1920 phone, TypedValue, attribute sets, Log, Patterns.
using System;
using Android.Runtime;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;
        public int WidthPixels { get; set; } = AndroidStub.Device.ScreenWidth;
        public int HeightPixels { get; set; } = AndroidStub.Device.ScreenHeight;
        public float Xdpi { get; set; } = 320;
        public float Ydpi { get; set; } = 320;
        public void SetToDefaults() => CopyFrom(new DisplayMetrics());
        internal void CopyFrom(DisplayMetrics o)
        {
            Density = o.Density; ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi;
            WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Xdpi = o.Xdpi; Ydpi = o.Ydpi;
        }
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480 }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }
        public int ResourceId { get; set; }
        public int Type { get; set; }
        // Data holds pixels here (ResolveAttribute writes them), so the conversion is the identity.
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) => data;
        public static float ComplexToDimension(int data, DisplayMetrics metrics) => data;
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip || unit == ComplexUnitType.Sp ? value * metrics.Density : value;
    }

    // The attributes of one layout XML element (android: names without the prefix).
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string @namespace, string name);
        int GetAttributeIntValue(string @namespace, string attribute, int defaultValue);
        bool GetAttributeBooleanValue(string @namespace, string attribute, bool defaultValue);
        float GetAttributeFloatValue(string @namespace, string attribute, float defaultValue);
        int GetAttributeResourceValue(string @namespace, string attribute, int defaultValue);
        string IdAttribute { get; }
        string ClassAttribute { get; }
        int StyleAttribute { get; }
    }

    public static class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Wtf(string tag, string msg) => Write("F", tag, msg);
        // logcat is not the device log: it goes to stderr only when ANDROIDSTUB_LOGCAT is set.
        static int Write(string level, string tag, string msg)
        {
            if (Environment.GetEnvironmentVariable("ANDROIDSTUB_LOGCAT") != null) Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            return 0;
        }
    }

    public static class Patterns
    {
        public static readonly Java.Util.Regex.Pattern EmailAddress = Java.Util.Regex.Pattern.Compile(
            @"[a-zA-Z0-9+._%\-]{1,256}@[a-zA-Z0-9][a-zA-Z0-9\-]{0,64}(\.[a-zA-Z0-9][a-zA-Z0-9\-]{0,25})+");
        public static readonly Java.Util.Regex.Pattern Phone = Java.Util.Regex.Pattern.Compile(@"(\+[0-9]+[\- \.]*)?(\([0-9]+\)[\- \.]*)?([0-9][0-9\- \.]+[0-9])");
    }
}

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        Pattern(string p) { regex = new System.Text.RegularExpressions.Regex("^(?:" + p + ")$"); }
        public static Pattern Compile(string regex) => new Pattern(regex);
        public Matcher Matcher(string input) => new Matcher(regex, input ?? "");
    }

    public sealed class Matcher : Java.Lang.Object
    {
        readonly System.Text.RegularExpressions.Regex regex;
        readonly string input;
        internal Matcher(System.Text.RegularExpressions.Regex regex, string input) { this.regex = regex; this.input = input; }
        public bool Matches() => regex.IsMatch(input);
    }
}
