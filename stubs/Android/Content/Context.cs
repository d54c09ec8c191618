// Stands in for Android.Content.Context / ContextWrapper (Mono.Android): activities, services, receivers, system services.
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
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
        public const string WindowService = "window";

        protected Context() { }

        public virtual Resources Resources => AndroidStub.Res.Resources;
        public virtual Resources.Theme Theme => new Resources.Theme();
        public virtual PackageManager PackageManager => new PackageManager();
        public virtual string PackageName => AndroidStub.Res.PackageName;
        public virtual Context ApplicationContext => Application.Context;

        public virtual string GetString(int resId) => Resources.GetString(resId);

        // Activities are created by the device on its UI queue.
        public virtual void StartActivity(Intent intent) => Device.RunOnUi(() => Device.Launch(this, intent, -1));

        /// <summary>
        /// This stub always returns a name, with an empty class when the intent names no type;
        /// Android returns null when no such service exists.
        /// </summary>
        public virtual ComponentName StartService(Intent intent)
        {
            Device.StartService(this, intent);
            return new ComponentName(PackageName, intent.ComponentType?.FullName ?? "");
        }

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
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class BroadcastReceiver : Java.Lang.Object
    {
        public BroadcastReceiver() { }
        public virtual void OnReceive(Context context, Intent intent) { }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly System.Collections.Generic.List<string> actions = new System.Collections.Generic.List<string>();
        public IntentFilter(string action) { AddAction(action); }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }

    public interface IDialogInterface : IJavaObject
    {
    }


    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class ClipData : Java.Lang.Object
    {
        ClipData(string label, string text) { Label = label; Text = text; }
        public string Label { get; }
        public string Text { get; }
        public static ClipData NewPlainText(string label, string text) => new ClipData(label, text);
    }
}
