// Stands in for Android.App.Activity, ActionBar and Application (Mono.Android); the device runs the lifecycle and back stack.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        public Activity() { Content = new FrameLayout(this) { Id = Android.Resource.Id.Content }; ActionBar = new ActionBar(this); FragmentManager = new FragmentManager(this); }

        // The window's content: a frame holding what SetContentView gives.
        internal readonly FrameLayout Content;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Destroyed;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public IWindowManager WindowManager { get; } = new WindowManager();
        public ActionBar ActionBar { get; }
        public FragmentManager FragmentManager { get; }
        public bool IsFinishing { get; internal set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public string Title { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // For the device: the lifecycle callbacks are protected.
        internal void Create(Bundle b) => OnCreate(b);
        internal void Start() => OnStart();
        internal void Restart() => OnRestart();
        internal bool Resumed;
        internal void Resume() { Resumed = true; OnResume(); OnPostResume(); }
        internal void Pause() { Resumed = false; OnPause(); }
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            Inflater.Inflate(this, layoutResID, Content, true);
        }

        public View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)Content.FindViewById(id);

        public override void StartActivity(Intent intent) => Device.RunOnUi(() => Device.Launch(this, intent, -1));
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.RunOnUi(() => Device.Launch(this, intent, requestCode));

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Device.RunOnUi(() => Device.FinishActivity(this));
        }
        public void SetResult([GeneratedEnum] Result resultCode) { ResultCode = resultCode; ResultData = null; }

        public void RunOnUiThread(Action action) => Device.Ui(action);
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Activity activity) { this.activity = activity; }
        readonly Activity activity;

        public bool IsShowing { get; private set; } = true;
        public string Title { get; set; }
        public View CustomView { get; private set; }
        internal bool ShowCustom;

        public void Hide() => IsShowing = false;
        public void Show() => IsShowing = true;
        public void SetCustomView(int resId) => CustomView = Inflater.Inflate(activity, resId, null, false);
        public void SetDisplayShowCustomEnabled(bool showCustom) => ShowCustom = showCustom;
        /// <summary>
        /// This and SetDisplayShowTitleEnabled ignore their flag, unlike Android, where they change
        /// the action bar's display options.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
    }

    public class Application : ContextWrapper
    {
        public Application() { }
        // The application context of the running app.
        public static Context Context => Device.App;
        // Posts onto the UI queue, as Xamarin.Android's main-looper context does.
        public static System.Threading.SynchronizationContext SynchronizationContext => Device.UiSynchronizationContext;
    }

    public enum Result { Canceled = 0, Ok = -1 }
}
