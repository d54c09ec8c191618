// Stands in for Android.OS (Mono.Android): Bundle, AsyncTask, Build, Process, Environment folders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidStub;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();
        public Bundle() { }

        internal void Put(string key, object value) { lock (map) map[key] = value; }
        object Find(string key) { lock (map) return key != null && map.TryGetValue(key, out var v) ? v : null; }

        public void PutString(string key, string value) => Put(key, value);

        public string GetString(string key) => Find(key)?.ToString();
        public string GetString(string key, string defaultValue) => Find(key)?.ToString() ?? defaultValue;
        public int GetInt(string key, int defaultValue) => Find(key) is int v ? v : defaultValue;
        /// <summary>
        /// An int stored under the key is also returned here; Android's getLong gives the default
        /// for an int value.
        /// </summary>
        public long GetLong(string key, long defaultValue) => Find(key) is long v ? v : Find(key) is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue) => Find(key) is bool v ? v : defaultValue;
        public Java.Lang.Object Get(string key) => Java.Lang.Object.Wrap(Find(key));

        public ICollection<string> KeySet() { lock (map) return map.Keys.ToList(); }
        public override string ToString() { lock (map) return "Bundle[{" + string.Join(", ", map.Select(kv => kv.Key + "=" + kv.Value)) + "}]"; }
    }

    // DoInBackground runs on a worker the device waits for; OnPreExecute / OnPostExecute on the UI queue.
    public abstract class AsyncTask : Java.Lang.Object
    {
        public AsyncTask() { }

        protected abstract Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params);
        protected virtual void OnPreExecute() { }
        protected virtual void OnPostExecute(Java.Lang.Object result) { }

        public AsyncTask Execute(params Java.Lang.Object[] @params)
        {
            Device.Ui(() =>
            {
                OnPreExecute();
                Device.Track(Task.Run(() =>
                {
                    Java.Lang.Object result = null;
                    try { result = DoInBackground(@params); }
                    catch (Exception ex) { Device.Crash(GetType().Name + ".DoInBackground", ex); }
                    Device.RunOnUi(() => OnPostExecute(result));
                }));
            });
            return this;
        }
    }

    public static class Build
    {
        public static readonly string Manufacturer = "AndroidStub";
        public static readonly string Model = "Phone";
        public static readonly string CpuAbi = "x86_64";

        public static class VERSION
        {
            public static readonly string Release = "6.0";
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.M;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21, M = 23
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
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Device.SdCard);
    }
}
