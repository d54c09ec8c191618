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
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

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
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed => Destroyed;
        public ScreenOrientation RequestedOrientation { get; set; }
        public string Title { get; set; }
        public Activity Parent => null;
        public Application Application => (Application)Application.Context;
        public View CurrentFocus => null;
        public string LocalClassName => GetType().Name;
        public ComponentName ComponentName => new ComponentName(PackageName, GetType().FullName);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;
        public virtual void OnLowMemory() { }

        // For the device: the lifecycle callbacks are protected.
        internal void Create(Bundle b) => OnCreate(b);
        internal void Start() => OnStart();
        internal void Restart() => OnRestart();
        internal bool Resumed;
        internal void Resume() { Resumed = true; OnResume(); OnPostResume(); }
        internal void Pause() { Resumed = false; OnPause(); }
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();
        internal void NewIntent(Intent i) => OnNewIntent(i);
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            Inflater.Inflate(this, layoutResID, Content, true);
        }
        public virtual void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            Content.RemoveAllViews();
            Content.AddView(view, @params);
        }
        public void AddContentView(View view, ViewGroup.LayoutParams @params) => Content.AddView(view, @params);

        public View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)Content.FindViewById(id);

        public override void StartActivity(Intent intent) => Device.RunOnUi(() => Device.Launch(this, intent, -1));
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Device.RunOnUi(() => Device.Launch(this, intent, requestCode));
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Device.RunOnUi(() => Device.FinishActivity(this));
        }
        public void FinishAffinity()
        {
            Device.RunOnUi(Device.KillApp);
        }
        public void SetResult([GeneratedEnum] Result resultCode) { ResultCode = resultCode; ResultData = null; }
        public void SetResult([GeneratedEnum] Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }

        public void RunOnUiThread(Action action) => Device.Ui(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => Device.Ui(action.Run);

        public void ShowDialog(int id) { }
        public bool MoveTaskToBack(bool nonRoot) => true;
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public void SetTheme(int resid) { }
        public void SetTitle(int titleId) { Title = GetString(titleId); }
        public void InvalidateOptionsMenu() { }
        public void OpenOptionsMenu() { }
        public Java.Lang.Object LastNonConfigurationInstance => null;
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        protected ContextThemeWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Activity activity) { this.activity = activity; }
        readonly Activity activity;

        public bool IsShowing { get; private set; } = true;
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public View CustomView { get; private set; }
        internal bool ShowCustom;
        public int Height => 112;
        public ActionBarDisplayOptions DisplayOptions { get; set; }
        public ActionBarNavigationMode NavigationMode { get; set; }

        public void Hide() => IsShowing = false;
        public void Show() => IsShowing = true;
        public void SetCustomView(int resId) => CustomView = Inflater.Inflate(activity, resId, null, false);
        public void SetCustomView(View view) => CustomView = view;
        public void SetCustomView(View view, ViewGroup.LayoutParams layoutParams) { CustomView = view; view.LayoutParameters = layoutParams; }
        public void SetDisplayShowCustomEnabled(bool showCustom) => ShowCustom = showCustom;
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetDisplayUseLogoEnabled(bool useLogo) { }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetIcon(int resId) { }
        public void SetLogo(int resId) { }
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
        public void SetTitle(int resId) => Title = activity.GetString(resId);
        public void SetDisplayOptions(ActionBarDisplayOptions options) => DisplayOptions = options;
        public void SetDisplayOptions(ActionBarDisplayOptions options, ActionBarDisplayOptions mask) => DisplayOptions = options;
    }

    [Flags]
    public enum ActionBarDisplayOptions { UseLogo = 1, ShowHome = 2, HomeAsUp = 4, ShowTitle = 8, ShowCustom = 16 }
    public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        // The application context of the running app.
        public static Context Context => Device.App;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }
}
