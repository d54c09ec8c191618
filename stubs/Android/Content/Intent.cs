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
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { ComponentType = type; }
        public Intent(Context packageContext, Java.Lang.Class cls) { ComponentType = cls.Type; }
        public Intent(Intent o)
        {
            Action = o.Action; Data = o.Data; Type = o.Type; Flags = o.Flags; ComponentType = o.ComponentType;
            if (o.Extras != null) Extras = new Bundle(o.Extras);
        }

        // The activity/service class this intent names (null for an action intent).
        public Type ComponentType { get; private set; }
        public ComponentName Component => ComponentType == null ? null : new ComponentName(AndroidStub.Res.PackageName, ComponentType.FullName);
        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }
        public ICollection<string> Categories { get; } = new List<string>();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetClass(Context packageContext, Type type) { ComponentType = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent SetPackage(string packageName) => this;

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
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, float value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, int[] value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtras(Bundle extras)
        {
            Extras ??= new Bundle();
            Extras.PutAll(extras);
            return this;
        }
        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value?.ToList());
        public Intent PutIntegerArrayListExtra(string name, IList<int> value) => Put(name, value?.ToList());

        public bool HasExtra(string name) => Extras != null && Extras.ContainsKey(name);
        public void RemoveExtra(string name) => Extras?.Remove(name);
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras != null ? Extras.GetInt(name, defaultValue) : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Extras != null ? Extras.GetLong(name, defaultValue) : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras != null ? Extras.GetBoolean(name, defaultValue) : defaultValue;
        public double GetDoubleExtra(string name, double defaultValue) => Extras != null ? Extras.GetDouble(name, defaultValue) : defaultValue;
        public float GetFloatExtra(string name, float defaultValue) => (float)GetDoubleExtra(name, defaultValue);
        public string[] GetStringArrayExtra(string name) => Extras?.GetStringArray(name);
        public IList<string> GetStringArrayListExtra(string name) => Extras?.GetStringArrayList(name);
        public Bundle GetBundleExtra(string name) => Extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => Extras?.Get(name);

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

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ClearWhenTaskReset = 0x00080000,
        NewDocument = 0x00080000,
        NoAnimation = 0x00010000,
        ReorderToFront = 0x00020000,
        ClearTask = 0x00008000,
        TaskOnHome = 0x00004000,
        GrantReadUriPermission = 0x00000001,
    }
}
