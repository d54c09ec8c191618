// Stands in for Android.Util (Mono.Android): display metrics of a 1080x1920 phone, TypedValue, attribute sets, Log, Patterns.
using System;
using Android.Runtime;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public int WidthPixels { get; set; } = AndroidStub.Device.ScreenWidth;
        public int HeightPixels { get; set; } = AndroidStub.Device.ScreenHeight;
    }

    public class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }
        // Data holds pixels here (ResolveAttribute writes them), so the conversion is the identity.
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) => data;
    }

    // The attributes of one layout XML element (android: names without the prefix).
    public interface IAttributeSet : IJavaObject
    {
        string GetAttributeValue(string @namespace, string name);
    }

    public static class Log
    {
        public static int Info(string tag, string msg) => Write("I", tag, msg);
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
