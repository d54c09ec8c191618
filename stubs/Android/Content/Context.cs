// Stands in for Android.Content.Context / ContextWrapper (Mono.Android): activities, services, receivers, system services, prefs.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidStub;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string AudioService = "audio";
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string ClipboardService = "clipboard";
        public const string AlarmService = "alarm";
        public const string VibratorService = "vibrator";
        public const string DownloadService = "download";
        public const string ActivityService = "activity";

        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Resources Resources => AndroidStub.Res.Resources;
        public virtual Resources.Theme Theme => new Resources.Theme();
        public virtual PackageManager PackageManager => new PackageManager();
        public virtual string PackageName => AndroidStub.Res.PackageName;
        public virtual Context ApplicationContext => Application.Context;
        public virtual Looper MainLooper => Looper.MainLooper;
        public virtual Java.IO.File FilesDir => new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
        public virtual Java.IO.File GetExternalFilesDir(string type) => Android.OS.Environment.ExternalStorageDirectory;

        public virtual string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        // Activities are created by the device on its UI queue.
        public virtual void StartActivity(Intent intent) => Device.RunOnUi(() => Device.Launch(this, intent, -1));
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual ComponentName StartService(Intent intent)
        {
            Device.StartService(this, intent);
            return new ComponentName(PackageName, intent.ComponentType?.FullName ?? "");
        }
        public virtual bool StopService(Intent intent) => true;

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Device.RegisterReceiver(this, receiver, filter);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Device.UnregisterReceiver(receiver);
        public virtual void SendBroadcast(Intent intent) => Device.Broadcast(intent);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LayoutInflaterService: return LayoutInflater.From(this);
                case ConnectivityService: return new ConnectivityManager();
                case NotificationService: return new NotificationManager();
                case TelephonyService: return new Android.Telephony.TelephonyManager();
                case WindowService: return new WindowManager();
                default: return null;
            }
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context @base) { }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context BaseContext => this;
    }

    [Flags]
    public enum FileCreationMode { Private = 0, Append = 32768, WorldReadable = 1, WorldWriteable = 2, MultiProcess = 4 }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context pkg, Type cls) : this(pkg?.PackageName, cls.FullName) { }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class BroadcastReceiver : Java.Lang.Object
    {
        public BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual void OnReceive(Context context, Intent intent) { }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly System.Collections.Generic.List<string> actions = new System.Collections.Generic.List<string>();
        public IntentFilter() { }
        public IntentFilter(string action) { AddAction(action); }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
        public int Priority { get; set; }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject { void OnClick(IDialogInterface dialog, int which); }
    public interface IDialogInterfaceOnDismissListener : IJavaObject { void OnDismiss(IDialogInterface dialog); }
    public interface IDialogInterfaceOnCancelListener : IJavaObject { void OnCancel(IDialogInterface dialog); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class ClipData : Java.Lang.Object
    {
        ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        public string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
        public int ItemCount => 1;
    }
}
