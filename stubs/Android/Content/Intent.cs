// Stands in for Android.Content.Intent and ActivityFlags (Mono.Android): target type or action, data, type, flags, extras.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>
        /// packageContext is not used here; Android also takes the package name for the component
        /// from it.
        /// </summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Context packageContext, Java.Lang.Class cls) { ComponentType = cls.Type; }

        // The activity/service class this intent names (null for an action intent).
        public Type ComponentType { get; private set; }
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }

        /// <summary>
        /// Data is kept here, whereas Android's setType clears any data that was set before.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        Intent Put(string name, object value)
        {
            Extras ??= new Bundle();
            Extras.Put(name, value);
            return this;
        }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);

        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras != null ? Extras.GetInt(name, defaultValue) : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Extras != null ? Extras.GetLong(name, defaultValue) : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras != null ? Extras.GetBoolean(name, defaultValue) : defaultValue;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras = new Bundle();
            chooser.Extras.Put(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        // One line for the device log: "action type=... extras".
        public override string ToString()
        {
            // Android's own Intent.toString gives the form "Intent { act=... }"; this stub prints
            // a shorter line, and for a chooser it shows the title and the wrapped intent.
            if (Action == ActionChooser && Extras?.Get(ExtraIntent) is Intent target)
                return "chooser \"" + Extras.GetString(ExtraTitle) + "\": " + target;
            var parts = new List<string> { Action ?? ComponentType?.FullName ?? "(no action)" };
            if (Data != null) parts.Add(Data.ToString());
            if (Type != null) parts.Add("type=" + Type);
            if (Extras != null) parts.AddRange(Extras.KeySet().Select(k => ShortKey(k) + "=" + Extras.Get(k)));
            return string.Join(" ", parts);
        }

        static string ShortKey(string key) => key.StartsWith("android.intent.extra.") ? key.Substring("android.intent.extra.".Length).ToLowerInvariant() : key;
    }

    /// <summary>
    /// Only five of the platform's activity flags are declared, each with the platform's value.
    /// </summary>
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        ClearWhenTaskReset = 0x00080000,
        ClearTask = 0x00008000,
    }
}
