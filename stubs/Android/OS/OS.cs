// Stands in for Android.OS (Mono.Android): Bundle, AsyncTask, Handler/Looper, Build, Process, Environment folders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using AndroidStub;

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle b) { PutAll(b); }

        internal void Put(string key, object value) { lock (map) map[key] = value; }
        object Find(string key) { lock (map) return key != null && map.TryGetValue(key, out var v) ? v : null; }

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutFloat(string key, float value) => Put(key, value);
        public void PutBundle(string key, Bundle value) => Put(key, value);
        public void PutStringArray(string key, string[] value) => Put(key, value);
        public void PutStringArrayList(string key, IList<string> value) => Put(key, value?.ToList());
        public void PutParcelable(string key, IParcelable value) => Put(key, value);
        public void PutAll(Bundle b) { if (b != null) lock (b.map) foreach (var kv in b.map) Put(kv.Key, kv.Value); }

        public string GetString(string key) => Find(key)?.ToString();
        public string GetString(string key, string defaultValue) => Find(key)?.ToString() ?? defaultValue;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Find(key) is int v ? v : defaultValue;
        public long GetLong(string key) => GetLong(key, 0);
        public long GetLong(string key, long defaultValue) => Find(key) is long v ? v : Find(key) is int i ? i : defaultValue;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Find(key) is bool v ? v : defaultValue;
        public double GetDouble(string key, double defaultValue) => Find(key) is double v ? v : Find(key) is float f ? f : defaultValue;
        public float GetFloat(string key, float defaultValue) => Find(key) is float v ? v : defaultValue;
        public Bundle GetBundle(string key) => Find(key) as Bundle;
        public string[] GetStringArray(string key) => Find(key) as string[];
        public IList<string> GetStringArrayList(string key) => Find(key) as IList<string>;
        public Java.Lang.Object GetParcelable(string key) => Find(key) as Java.Lang.Object;
        public Java.Lang.Object Get(string key) => Java.Lang.Object.Wrap(Find(key));

        public bool ContainsKey(string key) { lock (map) return key != null && map.ContainsKey(key); }
        public void Remove(string key) { lock (map) map.Remove(key); }
        public void Clear() { lock (map) map.Clear(); }
        public int Size() { lock (map) return map.Count; }
        public bool IsEmpty => Size() == 0;
        public ICollection<string> KeySet() { lock (map) return map.Keys.ToList(); }
        public override string ToString() { lock (map) return "Bundle[{" + string.Join(", ", map.Select(kv => kv.Key + "=" + kv.Value)) + "}]"; }
    }

    // DoInBackground runs on a worker the device waits for; OnPreExecute / OnPostExecute on the UI queue.
    public abstract class AsyncTask : Java.Lang.Object
    {
        public AsyncTask() { }
        protected AsyncTask(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPreExecute() { }
        protected virtual void OnPostExecute(Java.Lang.Object result) { }
        protected virtual void OnProgressUpdate(params Java.Lang.Object[] values) { }
        protected virtual void OnCancelled() { }
        protected void PublishProgress(params Java.Lang.Object[] values) => Device.RunOnUi(() => OnProgressUpdate(values));

        public AsyncTask.Status GetStatus() => status;
        public bool IsCancelled { get; private set; }
        public bool Cancel(bool mayInterruptIfRunning) { IsCancelled = true; return true; }
        Status status = Status.Pending;

        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            status = Status.Running;
            Device.Ui(() =>
            {
                OnPreExecute();
                Device.Track(Task.Run(() =>
                {
                    Java.Lang.Object result = null;
                    try { result = DoInBackground(@params); }
                    catch (Exception ex) { Device.Crash(GetType().Name + ".DoInBackground", ex); }
                    Device.RunOnUi(() =>
                    {
                        status = Status.Finished;
                        if (IsCancelled) OnCancelled(); else OnPostExecute(result);
                    });
                }));
            });
            return this;
        }

        public sealed class Status : Java.Lang.Object
        {
            Status(string name) { Name = name; }
            public string Name { get; }
            public static readonly Status Pending = new Status("PENDING");
            public static readonly Status Running = new Status("RUNNING");
            public static readonly Status Finished = new Status("FINISHED");
            public override string ToString() => Name;
        }
    }

    public abstract class AsyncTask<TParams, TProgress, TResult> : AsyncTask
    {
        protected abstract TResult RunInBackground(params TParams[] @params);
        protected virtual void OnPostExecute(TResult result) { }
        protected virtual void OnProgressUpdate(params TProgress[] values) { }
        protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params) =>
            new Java.Lang.Object(RunInBackground(args.ToArray()));
        protected override void OnPostExecute(Java.Lang.Object result) => OnPostExecute((TResult)result?.Value);
        protected void PublishProgress(params TProgress[] values) => Device.RunOnUi(() => OnProgressUpdate(values));
        List<TParams> args = new List<TParams>();
        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            args = @params.ToList();
            base.Execute();
            return this;
        }
    }

    public sealed class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
        public static Looper MyLooper() => Device.OnUiThread ? MainLooper : null;
        public static void Prepare() { }
    }

    // Every Handler posts onto the device's one UI queue.
    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        public bool Post(Action action) { Device.RunOnUi(action); return true; }
        public bool Post(Java.Lang.IRunnable r) { Device.RunOnUi(r.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.RunOnUiAfter(action, delayMillis); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) { Device.RunOnUiAfter(r.Run, delayMillis); return true; }
        public void RemoveCallbacks(Action action) { }
        public void RemoveCallbacks(Java.Lang.IRunnable r) { }
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { }
    }

    public interface IBinder : IJavaObject { }

    public static class Build
    {
        public static readonly string Manufacturer = "AndroidStub";
        public static readonly string Model = "Phone";
        public static readonly string Brand = "AndroidStub";
        public static readonly string Device = "stub";
        public static readonly string Product = "stub";
        public static readonly string CpuAbi = "x86_64";
        public static readonly string Serial = "STUB0001";

        public static class VERSION
        {
            public static readonly string Release = "6.0";
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.M;
            public static readonly string Sdk = "23";
        }
    }

    public enum BuildVersionCodes
    {
        Base = 1, Froyo = 8, Gingerbread = 9, Honeycomb = 11, IceCreamSandwich = 14, JellyBean = 16,
        JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        // Killing the app's process ends every activity on the device.
        public static void KillProcess(int pid) => Device.KillApp();
    }

    // The external storage is the data folder's sdcard/.
    public static class Environment
    {
        public const string MediaMounted = "mounted";
        public static string DirectoryMusic = "Music";
        public static string DirectoryDownloads = "Download";
        public static string DirectoryPictures = "Pictures";
        public static string DirectoryMovies = "Movies";
        public static string DirectoryDcim = "DCIM";
        public static string ExternalStorageState => MediaMounted;
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Device.SdCard);
        public static Java.IO.File DataDirectory => new Java.IO.File(Device.DataFolder);
        public static Java.IO.File RootDirectory => new Java.IO.File(Device.DataFolder);
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(Device.SdCard, type));
        public static bool IsExternalStorageRemovable => false;
    }
}
