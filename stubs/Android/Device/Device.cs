// The device: one UI queue, the activity back stack, shown dialogs and popups, receivers, services, notifications.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;

namespace AndroidStub
{
    public static partial class Device
    {
        public const int ScreenWidth = 1080, ScreenHeight = 1920;
        public static readonly string[] DefaultFacebookAccount = { "100200300", "testuser@tether.example", "Test User", "male", "01/15/1990" };

        // Hooks shared with the stand-ins and the tests.
        public static readonly List<string> Log = new List<string>();
        public static string[] Nearby { get; set; }
        // Device settings that replace string resources (values/strings.xml), e.g. server_url for a test server's port.
        public static readonly System.Collections.Generic.Dictionary<string, string> Settings = new System.Collections.Generic.Dictionary<string, string>();
        public static event Action MediaEnded;
        public static string DataFolder { get; private set; } = Path.GetFullPath("device-data");
        static bool networkOn = true;
        // Off: the app's requests reach nothing, not even this machine.
        public static bool NetworkOn
        {
            get => networkOn;
            set { networkOn = value; System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9", value); }
        }
        public static Assembly AppAssembly { get; private set; }
        public static string[] FacebookAccount { get; set; } = DefaultFacebookAccount;
        public static Activity Top { get { lock (stack) return stack.LastOrDefault(); } }
        public static IReadOnlyList<Activity> Activities { get { lock (stack) return stack.ToList(); } }
        // The full text of the last exception the app did not catch.
        public static string LastCrash { get; private set; }

        internal static Application App { get; private set; }
        internal static string SdCard => Path.Combine(DataFolder, "sdcard");
        internal static DragEvent CurrentDrag;

        static readonly List<Activity> stack = new List<Activity>();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<Task> tracked = new List<Task>();
        static readonly TrackingScheduler scheduler = new TrackingScheduler();
        static readonly List<Java.Lang.Object> windows = new List<Java.Lang.Object>();
        static readonly List<(Context Owner, BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();
        static readonly List<(string Text, PendingIntent Intent)> notifications = new List<(string, PendingIntent)>();
        static int uiThread;

        public static void AddLog(string line) { lock (Log) Log.Add(line); }

        // ---- start and stop ----

        // Sets HOME and XDG_DOCUMENTS_DIR to DATA/personal so SpecialFolder.Personal / MyDocuments resolve there
        // (on Linux .NET reads them on every call), then starts the app's MainLauncher activity.
        public static void Start(Assembly app, string dataFolder)
        {
            if (App != null) Stop();
            DataFolder = Path.GetFullPath(dataFolder);
            string personal = Path.Combine(DataFolder, "personal");
            foreach (var dir in new[] { personal, SdCard }) Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("HOME", personal);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", personal);
            // The phone's network reaches only this machine: other hosts go to a closed local port and fail.
            NetworkOn = true;
            lock (Log) Log.Clear();
            AppAssembly = app;
            uiThread = Environment.CurrentManagedThreadId;
            Res.Init(app);
            App = new Application();
            var main = AppTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("the app has no [Activity(MainLauncher = true)]");
            RunOnUi(() => Launch(App, new Intent(App, main) { Action = Intent.ActionMain }, -1));
            Pump();
        }

        // Finishes every activity and forgets the session, so the app can be started again in this process.
        public static void Stop()
        {
            uiThread = Environment.CurrentManagedThreadId;
            if (App != null) Execute(KillApp);
            WaitForBackground(5000);
            lock (queue) queue.Clear();
            lock (receivers) receivers.Clear();
            lock (notifications) notifications.Clear();
            PendingIntent.Forget();
            lock (windows) windows.Clear();
            lock (Log) Log.Clear();
            SharedPreferences.Forget();
            App = null;
            NetworkOn = true;
            Nearby = null;
            CurrentDrag = null;
        }

        internal static IEnumerable<Type> AppTypes()
        {
            try { return AppAssembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        // ---- the UI queue ----

        internal static bool OnUiThread => Environment.CurrentManagedThreadId == uiThread;
        public static void RunOnUi(Action action) { lock (queue) queue.Enqueue(action); }
        // Inline on the UI thread, else queued.
        internal static void Ui(Action action) { if (OnUiThread) action(); else RunOnUi(action); }
        public static void Track(Task task) { lock (tracked) tracked.Add(task); }
        static volatile bool layoutRequested;
        internal static void RequestLayout() => layoutRequested = true;

        /// <summary>
        /// An exception that reaches here is recorded and logged, and the session goes on; on
        /// Android an uncaught exception ends the app's process.
        /// </summary>
        internal static void Crash(string where, Exception ex)
        {
            while (ex is TargetInvocationException || ex is AggregateException) ex = ex.InnerException ?? ex;
            LastCrash = where + ": " + ex;
            AddLog("crash: " + where + ": " + ex.GetType().Name + ": " + ex.Message);
        }

        // Runs on the UI thread with a task scheduler that tracks the tasks the app starts from there, and a
        // synchronization context that brings awaits back to the UI queue and counts running async void methods.
        static void Execute(Action action)
        {
            var task = new Task(action);
            var saved = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(uiContext);
            try { task.RunSynchronously(scheduler); }
            finally { SynchronizationContext.SetSynchronizationContext(saved); }
            if (task.IsFaulted) Crash("UI thread", task.Exception);
        }

        static readonly UiContext uiContext = new UiContext();
        internal static SynchronizationContext UiSynchronizationContext => uiContext;
        class UiContext : SynchronizationContext
        {
            int operations;
            public int Operations => Volatile.Read(ref operations);
            public override void Post(SendOrPostCallback d, object state) => RunOnUi(() => d(state));
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        static bool Busy
        {
            get
            {
                lock (tracked)
                {
                    tracked.RemoveAll(t => t.IsCompleted);
                    return tracked.Count > 0 || scheduler.Pending > 0 || uiContext.Operations > 0;
                }
            }
        }

        // Runs the UI queue until it is empty, the tracked background work is done and 50 ms passed quietly.
        public static void Pump(int capMillis = 30000)
        {
            uiThread = Environment.CurrentManagedThreadId;
            var total = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.ElapsedMilliseconds < capMillis)
            {
                Action next = null;
                lock (queue) if (queue.Count > 0) next = queue.Dequeue();
                if (next != null) { Execute(next); quiet.Restart(); layoutRequested = true; continue; }
                bool laidOut = false;
                if (layoutRequested)
                {
                    layoutRequested = false;
                    Execute(() => laidOut = LayoutPass());
                }
                if (laidOut) { quiet.Restart(); continue; }
                if (Busy) { quiet.Restart(); Thread.Sleep(5); continue; }
                if (quiet.ElapsedMilliseconds >= 50) return;
                Thread.Sleep(5);
            }
        }

        static void WaitForBackground(int capMillis)
        {
            var sw = Stopwatch.StartNew();
            while (Busy && sw.ElapsedMilliseconds < capMillis) Thread.Sleep(5);
        }

        class TrackingScheduler : TaskScheduler
        {
            int pending;
            public int Pending => Volatile.Read(ref pending);
            protected override void QueueTask(Task task)
            {
                Interlocked.Increment(ref pending);
                ThreadPool.UnsafeQueueUserWorkItem(_ =>
                {
                    try { TryExecuteTask(task); }
                    finally { Interlocked.Decrement(ref pending); }
                }, null);
            }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
                !taskWasPreviouslyQueued && OnUiThread && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() => Array.Empty<Task>();
        }

        // ---- activities ----

        static void Call(Activity a, string what, Action callback)
        {
            try { callback(); }
            catch (Exception ex) { Crash(a.GetType().Name + "." + what, ex); }
        }

        internal static void Launch(Context from, Intent intent, int requestCode)
        {
            var type = intent.ComponentType;
            // An intent that names no activity class is only logged, where Android resolves it to
            // a matching activity of any installed app or throws ActivityNotFoundException when
            // none handles it.
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                AddLog("intent: " + intent);
                return;
            }
            var caller = from as Activity;
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask))
                foreach (var a in Activities.AsEnumerable().Reverse()) Remove(a);
            else if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                var list = Activities;
                int at = list.ToList().FindLastIndex(a => a.GetType() == type);
                if (at >= 0) foreach (var a in list.Skip(at).Reverse()) Remove(a);
            }

            var previous = Top;
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            activity.Title = type.GetCustomAttribute<ActivityAttribute>()?.Label ?? type.Name;
            activity.ActionBar.Title = activity.Title;
            if (previous?.Resumed == true) Call(previous, "OnPause", previous.Pause);
            lock (stack) stack.Add(activity);
            Call(activity, "OnCreate", () => activity.Create(null));
            if (activity.IsFinishing)
            {
                Remove(activity);
                DeliverResult(activity);
                if (previous != null && Top == previous) Call(previous, "OnResume", previous.Resume);
                return;
            }
            Call(activity, "OnStart", activity.Start);
            Call(activity, "OnResume", activity.Resume);
            Call(activity, "OnWindowFocusChanged", () => activity.OnWindowFocusChanged(true));
            if (previous != null && Activities.Contains(previous))
            {
                Call(previous, "OnStop", previous.Stop);
                bool noHistory = previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true
                                 || previous.Intent?.Flags.HasFlag(ActivityFlags.NoHistory) == true;
                if (noHistory) Remove(previous);
            }
        }

        // Finish(): the activity goes; its result reaches the caller; the one below comes back.
        internal static void FinishActivity(Activity activity)
        {
            if (!Activities.Contains(activity)) return;
            bool wasTop = activity == Top;
            if (activity.Resumed) Call(activity, "OnPause", activity.Pause);
            lock (stack) stack.Remove(activity);
            DeliverResult(activity);
            var top = Top;
            if (wasTop && top != null)
            {
                Call(top, "OnRestart", top.Restart);
                Call(top, "OnStart", top.Start);
                Call(top, "OnResume", top.Resume);
                Call(top, "OnWindowFocusChanged", () => top.OnWindowFocusChanged(true));
            }
            Destroy(activity);
        }

        static void DeliverResult(Activity activity)
        {
            var caller = activity.Caller;
            if (activity.RequestCode >= 0 && caller != null && Activities.Contains(caller))
                Call(caller, "OnActivityResult", () => caller.ActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
        }

        // Removes an activity without bringing another back (cleared by flags, finished in OnCreate, killed).
        static void Remove(Activity activity)
        {
            if (activity.Resumed) Call(activity, "OnPause", activity.Pause);
            activity.IsFinishing = true;
            lock (stack) stack.Remove(activity);
            Destroy(activity);
        }

        static void Destroy(Activity activity)
        {
            if (activity.Destroyed) return;
            activity.Destroyed = true;
            activity.IsFinishing = true;
            Call(activity, "OnStop", activity.Stop);
            Call(activity, "OnDestroy", activity.Destroy);
            lock (windows) windows.RemoveAll(w => Owner(w) == activity);
            // As on a phone: the receivers it left registered are dropped and reported as leaked.
            lock (receivers)
                if (receivers.RemoveAll(r => r.Owner == activity) > 0) AddLog("leaked receiver: " + activity.GetType().Name + " did not unregister it");
        }

        // Process.KillProcess / FinishAffinity: every activity goes, top first.
        internal static void KillApp()
        {
            foreach (var a in Activities.AsEnumerable().Reverse()) Remove(a);
            lock (windows) windows.Clear();
        }

        // ---- windows: dialogs and popup menus ----

        internal static void ShowWindow(Java.Lang.Object window) { lock (windows) { windows.Remove(window); windows.Add(window); } }
        internal static void HideWindow(Java.Lang.Object window) { lock (windows) windows.Remove(window); }
        static Context Owner(Java.Lang.Object window) => window is Dialog d ? d.Context : window is PopupMenu p ? p.Anchor?.Context : null;

        // Dialogs and popups of the top activity or of no activity (application context), last shown last.
        internal static List<Java.Lang.Object> ShownWindows()
        {
            var top = Top;
            lock (windows) return windows.Where(w => !(Owner(w) is Activity a) || a == top).ToList();
        }
        internal static Java.Lang.Object TopWindow => ShownWindows().LastOrDefault();

        // ---- services, receivers, notifications ----

        static int startId;
        internal static void StartService(Context from, Intent intent)
        {
            var type = intent.ComponentType;
            if (type == null || !typeof(Service).IsAssignableFrom(type))
            {
                AddLog("intent: service " + intent);
                return;
            }
            // Each start builds a fresh service instance and runs OnCreate again, while Android
            // keeps one instance of a running service and calls only OnStartCommand on later
            // starts.
            RunOnUi(() =>
            {
                var service = (Service)Activator.CreateInstance(type, true);
                service.OnCreate();
                service.OnStartCommand(intent, 0, ++startId);
            });
        }

        internal static Intent RegisterReceiver(Context owner, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((owner, receiver, filter));
            if (!filter.HasAction(ConnectivityManager.ConnectivityAction)) return null;
            // The connectivity broadcast is sticky: a new receiver hears the current state at once.
            var sticky = ConnectivityIntent();
            RunOnUi(() => { if (IsRegistered(receiver)) receiver.OnReceive(owner, sticky); });
            return sticky;
        }
        static bool IsRegistered(BroadcastReceiver r) { lock (receivers) return receivers.Any(x => x.Receiver == r); }
        internal static void UnregisterReceiver(BroadcastReceiver r) { lock (receivers) receivers.RemoveAll(x => x.Receiver == r); }

        internal static void Broadcast(Intent intent)
        {
            List<(Context Owner, BroadcastReceiver Receiver, IntentFilter Filter)> targets;
            // Receivers are matched on the action alone; Android's IntentFilter matching also
            // checks the intent's categories and data.
            lock (receivers) targets = receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            foreach (var t in targets) RunOnUi(() => { if (IsRegistered(t.Receiver)) t.Receiver.OnReceive(t.Owner, intent); });
        }

        static Intent ConnectivityIntent()
        {
            var intent = new Intent(ConnectivityManager.ConnectivityAction);
            intent.PutExtra("noConnectivity", !NetworkOn);
            return intent;
        }

        internal static void Notify(int id, string title, string text, PendingIntent intent)
        {
            // The id is ignored, so two posts with one id keep two entries; on Android a
            // notification posted with an id already shown replaces the earlier one.
            lock (notifications) notifications.Add((title + " - " + text, intent));
            AddLog("notification: " + title + " - " + text);
        }

        internal static void RaiseMediaEnded() => MediaEnded?.Invoke();

        // ---- the layout pass: adapter views render their rows ----

        internal static IEnumerable<View> Roots(Activity activity)
        {
            if (activity == null) yield break;
            if (activity.ActionBar.IsShowing && activity.ActionBar.ShowCustom && activity.ActionBar.CustomView != null)
                yield return activity.ActionBar.CustomView;
            yield return activity.Content;
        }

        static bool LayoutPass()
        {
            bool rendered = false;
            var roots = Roots(Top).Concat(ShownWindows().OfType<Dialog>().Select(d => (View)d.Content)).ToList();
            foreach (var root in roots)
                foreach (var view in Shown(root).OfType<AdapterView>().ToList())
                    if (view.Stale) { view.Render(); rendered = true; }
            return rendered;
        }

        // The view and its descendants that are visible.
        internal static IEnumerable<View> Shown(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible) yield break;
            yield return view;
            if (view is ViewGroup g)
                foreach (var c in g.ChildList.ToList())
                    foreach (var v in Shown(c)) yield return v;
        }

        static IEnumerable<View> All(View view)
        {
            if (view == null) yield break;
            yield return view;
            if (view is ViewGroup g)
                foreach (var c in g.ChildList.ToList())
                    foreach (var v in All(c)) yield return v;
        }

        // The view with the @+id name: in the top dialog first, then the activity; a visible one before a hidden one.
        public static View FindView(string idName)
        {
            int id = idName != null && idName.StartsWith("#") && int.TryParse(idName.Substring(1), out int given) ? given : Res.Id("id", idName?.TrimStart('@'), false);
            if (id == 0) return null;
            var roots = ShownWindows().OfType<Dialog>().Reverse().Select(d => (View)d.Content).Concat(Roots(Top)).ToList();
            return roots.SelectMany(Shown).FirstOrDefault(v => v.Id == id)
                ?? roots.SelectMany(All).FirstOrDefault(v => v.Id == id);
        }
    }
}
