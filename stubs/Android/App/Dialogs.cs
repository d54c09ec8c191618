// Stands in for Android.App dialogs and fragments (Mono.Android): a shown dialog is part of the device's top window.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidStub;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly FrameLayout Content;
        internal string TitleText;
        internal bool Cancelable = true;
        bool created;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId) { Context = context; Content = new FrameLayout(context); }
        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context, 0) { Cancelable = cancelable; }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public Activity OwnerActivity { get; set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnCancelListener cancelListener;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        public void SetContentView(int layoutResID) { Content.RemoveAllViews(); Inflater.Inflate(Context, layoutResID, Content, true); }
        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public void SetContentView(View view, ViewGroup.LayoutParams @params) { Content.RemoveAllViews(); Content.AddView(view, @params); }
        public View FindViewById(int id) => Content.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)Content.FindViewById(id);
        public virtual void SetTitle(string title) => TitleText = title;
        public void SetTitle(int titleId) => SetTitle(Context.GetString(titleId));
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public bool RequestWindowFeature(int featureId) => true;

        public virtual void Show()
        {
            if (!created) { created = true; OnCreate(null); }
            if (IsShowing) return;
            IsShowing = true;
            Device.ShowWindow(this);
            OnStart();
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }
        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Device.HideWindow(this);
            OnStop();
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public void Hide() => Dismiss();
        public virtual void Cancel()
        {
            cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        // Buttons by which (DialogButtonType) in the order they show: positive, neutral, negative.
        internal readonly SortedDictionary<int, (string Text, Action<int> Click)> Buttons = new SortedDictionary<int, (string, Action<int>)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));
        internal string MessageText;
        internal string[] Items;
        internal Action<int> ItemClick;

        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }

        public void SetMessage(string message) => MessageText = message;
        public void SetView(View view) => SetContentView(view);
        public void SetIcon(int resId) { }
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Negative, text, handler);
        public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Neutral, text, handler);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) =>
            Buttons[whichButton] = (text, which => handler?.Invoke(this, new DialogClickEventArgs(which)));
        public void SetButton(int whichButton, string text, IDialogInterfaceOnClickListener listener) =>
            Buttons[whichButton] = (text, which => listener?.OnClick(this, which));
        public Button GetButton(int whichButton) => new Button(Context) { Text = Buttons.TryGetValue(whichButton, out var b) ? b.Text : "" };

        // Logged as an alert unless a subclass (progress, date picker) says otherwise.
        internal virtual bool LogsAsAlert => true;
        public override void Show()
        {
            bool was = IsShowing;
            base.Show();
            if (!was && LogsAsAlert) Device.AddLog("alert: " + (TitleText != null ? TitleText + " - " : "") + MessageText);
        }

        // The device's "button TEXT": the button's handler, then the dialog closes.
        internal bool ClickButton(string text)
        {
            foreach (var b in Buttons)
                if (string.Equals(b.Value.Text, text, StringComparison.OrdinalIgnoreCase))
                {
                    b.Value.Click(b.Key);
                    Dismiss();
                    return true;
                }
            int item = Items == null ? -1 : Array.FindIndex(Items, i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
            if (item < 0) return false;
            ItemClick?.Invoke(item);
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            public Builder(Context context) { this.context = context; }
            public Builder(Context context, int themeResId) : this(context) { }
            public Context Context => context;

            Builder Add(Action<AlertDialog> step) { steps.Add(step); return this; }
            public Builder SetTitle(string title) => Add(d => d.SetTitle(title));
            public Builder SetTitle(int titleId) => SetTitle(context.GetString(titleId));
            public Builder SetMessage(string message) => Add(d => d.SetMessage(message));
            public Builder SetMessage(int messageId) => SetMessage(context.GetString(messageId));
            public Builder SetView(View view) => Add(d => d.SetView(view));
            public Builder SetView(int layoutResId) => Add(d => d.SetContentView(layoutResId));
            public Builder SetIcon(int iconId) => this;
            public Builder SetCancelable(bool cancelable) => Add(d => d.SetCancelable(cancelable));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Add(d => d.SetButton((int)DialogButtonType.Positive, text, handler));
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Add(d => d.SetButton((int)DialogButtonType.Negative, text, handler));
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Add(d => d.SetButton((int)DialogButtonType.Neutral, text, handler));
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(context.GetString(textId), handler);
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(context.GetString(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Add(d => d.SetButton((int)DialogButtonType.Positive, text, listener));
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => Add(d => d.SetButton((int)DialogButtonType.Negative, text, listener));
            public Builder SetNeutralButton(string text, IDialogInterfaceOnClickListener listener) => Add(d => d.SetButton((int)DialogButtonType.Neutral, text, listener));
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) =>
                Add(d => { d.Items = items; d.ItemClick = i => handler?.Invoke(d, new DialogClickEventArgs(i)); });
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => Add(d => d.SetOnCancelListener(listener));
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => Add(d => d.SetOnDismissListener(listener));

            public AlertDialog Create()
            {
                var d = new AlertDialog(context);
                foreach (var s in steps) s(d);
                return d;
            }
            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
        internal override bool LogsAsAlert => false;
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public void SetMessage(Java.Lang.ICharSequence message) => SetMessage(message?.ToString());
        public static ProgressDialog Show(Context context, string title, string message) => Show(context, title, message, false);
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var d = new ProgressDialog(context) { Indeterminate = indeterminate };
            d.SetTitle(title);
            d.SetMessage(message);
            d.Show();
            return d;
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class DatePickerDialog : AlertDialog
    {
        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int monthOfYear, int dayOfMonth)
            : this(context, (EventHandler<DateSetEventArgs>)null, year, monthOfYear, dayOfMonth)
        {
            this.listener = listener;
        }
        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            DatePicker = new DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            DateSet += callBack;
            SetView(DatePicker);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) =>
            {
                listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
                DateSet?.Invoke(this, new DateSetEventArgs(DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth));
            });
            SetButton((int)DialogButtonType.Negative, "Cancel", (s, e) => { });
        }
        IOnDateSetListener listener;
        internal override bool LogsAsAlert => false;
        public DatePicker DatePicker { get; }
        public event EventHandler<DateSetEventArgs> DateSet;
        public void UpdateDate(int year, int month, int dayOfMonth) => DatePicker.UpdateDate(year, month, dayOfMonth);

        public interface IOnDateSetListener : IJavaObject { void OnDateSet(DatePicker view, int year, int month, int dayOfMonth); }
        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(int year, int monthOfYear, int dayOfMonth) { Date = new DateTime(year, monthOfYear + 1, dayOfMonth); }
            public DateTime Date { get; }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Activity Activity { get; internal set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public FragmentManager FragmentManager => Activity?.FragmentManager;
        public bool IsAdded => Activity != null;
        public bool RetainInstance { get; set; }
        public Android.Content.Res.Resources Resources => Activity?.Resources;
        public string GetString(int resId) => Activity?.GetString(resId);
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnAttach(Activity activity) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDetach() { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        internal View Attach(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(null);
            View = OnCreateView(LayoutInflater.From(activity), container, null);
            OnActivityCreated(null);
            return View;
        }
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public void Show(FragmentManager manager, string tag)
        {
            Tag = tag;
            Activity = manager.Activity;
            manager.Add(this);
            OnAttach(Activity);
            OnCreate(null);
            Dialog = OnCreateDialog(null);
            if (Dialog == null) return;
            Dialog.SetCancelable(Cancelable);
            Dialog.Show();
        }
        public void Dismiss() => Dialog?.Dismiss();
        public void DismissAllowingStateLoss() => Dismiss();
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }
        readonly List<Fragment> fragments = new List<Fragment>();
        internal void Add(Fragment f) { if (!fragments.Contains(f)) fragments.Add(f); }

        public Fragment FindFragmentById(int id) => fragments.FindLast(f => f.Id == id);
        public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;
        public Fragment FindFragmentByTag(string tag) => fragments.FindLast(f => f.Tag == tag);
        public T FindFragmentByTag<T>(string tag) where T : Fragment => FindFragmentByTag(tag) as T;
    }
}
