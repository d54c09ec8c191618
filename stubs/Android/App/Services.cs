// Stands in for Android.App services, notifications and the manifest attributes (Mono.Android).
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidStub;

namespace Android.App
{
    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public virtual IBinder OnBind(Intent intent) => null;
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;
        public void StopSelf() { }
        public void StopSelf(int startId) { }
        public void StartForeground(int id, Notification notification) { }
        public void StopForeground(bool removeNotification) { }
        public Application Application => (Application)Application.Context;
    }

    // OnHandleIntent runs on a worker the device waits for.
    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { }
        protected IntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected abstract void OnHandleIntent(Intent intent);
        internal void HandleIntent(Intent intent) => OnHandleIntent(intent);
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Device.Track(System.Threading.Tasks.Task.Run(() =>
            {
                try { OnHandleIntent(intent); }
                catch (Exception ex) { Device.Crash(GetType().Name + ".OnHandleIntent", ex); }
                finally { OnDestroy(); }
            }));
            return StartCommandResult.NotSticky;
        }
    }

    public enum StartCommandResult { StickyCompatibility = 0, NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }
    [Flags]
    public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, bool activity) { Intent = intent; IsActivity = activity; }
        internal Intent Intent { get; }
        internal bool IsActivity { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent, true);
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags, Bundle options) => new PendingIntent(intent, true);
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent, false);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags) => new PendingIntent(intent, false);
        public void Send()
        {
            if (IsActivity) Application.Context.StartActivity(Intent);
            else if (Intent.ComponentType != null) Application.Context.StartService(Intent);
            else Application.Context.SendBroadcast(Intent);
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

    public class Notification : Java.Lang.Object
    {
        public const int PriorityMax = 2;
        public const int PriorityHigh = 1;
        public const int PriorityDefault = 0;
        public const int PriorityLow = -1;
        public const int PriorityMin = -2;

        internal string Title, Text;
        public PendingIntent ContentIntent { get; set; }
        public NotificationFlags Flags { get; set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            public Builder(Context context) { }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            public Builder SetPriority(int pri) => this;
            public Builder SetAutoCancel(bool autoCancel) { if (autoCancel) n.Flags |= NotificationFlags.AutoCancel; return this; }
            public Builder SetTicker(string tickerText) => this;
            public Builder SetWhen(long when) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetColor(int argb) => this;
            public Notification Build() => n;
            public Notification Notification => n;
        }
    }

    [Flags]
    public enum NotificationFlags { ShowLights = 1, OngoingEvent = 2, Insistent = 4, OnlyAlertOnce = 8, AutoCancel = 16, NoClear = 32 }
    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    // Posted notifications go to the device log; the device's "notification" command opens one.
    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => Device.Notify(id, notification.Title, notification.Text, notification.ContentIntent);
        public void Notify(string tag, int id, Notification notification) => Notify(id, notification);
        public void Cancel(int id) { }
        public void CancelAll() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public int Icon { get; set; }
        public string Theme { get; set; }
        public bool Exported { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Views.SoftInput WindowSoftInputMode { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public string ParentActivity { get; set; }
        public string TaskAffinity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Permission { get; set; }
        public bool Enabled { get; set; }
        public string Process { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataMimeType { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Permission { get; set; }
        public string Label { get; set; }
    }
}
