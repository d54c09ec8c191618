// Stands in for Android.App services, notifications and the manifest attributes (Mono.Android).
using System;
using System.Collections.Generic;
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
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        /// <summary>
        /// Always NotSticky here, while Android's Service returns a sticky result by default.
        /// </summary>
        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;
    }

    // OnHandleIntent runs on a worker the device waits for.
    public abstract class IntentService : Service
    {
        protected IntentService(string name) { }
        protected abstract void OnHandleIntent(Intent intent);
        /// <summary>
        /// Each intent gets its own task, so several can run at once and OnDestroy follows every
        /// one; Android's IntentService handles them one by one on a single worker.
        /// </summary>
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

    public enum StartCommandResult { NotSticky = 2 }
    [Flags]
    public enum StartCommandFlags { }

    // As on a phone: asked again for the same request code and activity, GetActivity hands back the first one (with
    // its extras), and a one-shot one opens once.
    public class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> live = new List<PendingIntent>();
        readonly int requestCode;
        readonly bool oneShot;
        PendingIntent(Intent intent, bool activity, int requestCode, bool oneShot) { Intent = intent; IsActivity = activity; this.requestCode = requestCode; this.oneShot = oneShot; }
        internal Intent Intent { get; }
        internal bool IsActivity { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags, Bundle options)
        {
            lock (live)
            {
                // Matches on request code and component type only; Android also compares action,
                // data, type and categories.
                var same = live.Find(p => p.requestCode == requestCode && p.Intent.ComponentType == intent.ComponentType);
                if (same != null) return same;
                var created = new PendingIntent(intent, true, requestCode, flags.HasFlag(PendingIntentFlags.OneShot));
                live.Add(created);
                return created;
            }
        }
        internal static void Forget() { lock (live) live.Clear(); }
        public void Send()
        {
            lock (live)
                if (oneShot && !live.Remove(this)) { Device.AddLog("pending intent: cancelled"); return; }
            if (IsActivity) Application.Context.StartActivity(Intent);
            else if (Intent.ComponentType != null) Application.Context.StartService(Intent);
            else Application.Context.SendBroadcast(Intent);
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000 }

    public class Notification : Java.Lang.Object
    {
        public const int PriorityMax = 2;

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
            public Notification Build() => n;
        }
    }

    [Flags]
    public enum NotificationFlags { AutoCancel = 16 }

    // Posted notifications go to the device log; the device's "notification" command opens one.
    public class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => Device.Notify(id, notification.Title, notification.Text, notification.ContentIntent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
}
