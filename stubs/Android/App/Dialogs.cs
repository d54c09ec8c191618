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
        internal bool Cancelable = true;
        bool created;

        public Dialog(Context context) : this(context, 0) { }
        /// <summary>
        /// themeResId is ignored in this stub, unlike Android, where it sets the theme the dialog
        /// is drawn with.
        /// </summary>
        public Dialog(Context context, int themeResId) { Context = context; Content = new FrameLayout(context); }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        public void SetContentView(View view) { Content.RemoveAllViews(); Content.AddView(view); }
        public T FindViewById<T>(int id) where T : View => (T)Content.FindViewById(id);
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Does nothing in this stub; in Android, passing true makes a touch outside the dialog
        /// window cancel it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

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
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        // Buttons by which (DialogButtonType) in the order they show: positive, neutral, negative.
        internal readonly SortedDictionary<int, (string Text, Action<int> Click)> Buttons = new SortedDictionary<int, (string, Action<int>)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));
        internal string MessageText;

        protected AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) => MessageText = message;
        public void SetView(View view) => SetContentView(view);
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton((int)DialogButtonType.Positive, text, handler);
        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) =>
            Buttons[whichButton] = (text, which => handler?.Invoke(this, new DialogClickEventArgs(which)));

        // Logged as an alert unless a subclass (progress, date picker) says otherwise.
        internal virtual bool LogsAsAlert => true;
        public override void Show()
        {
            bool was = IsShowing;
            base.Show();
            if (!was && LogsAsAlert) Device.AddLog("alert: " + MessageText);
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
            return false;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly List<Action<AlertDialog>> steps = new List<Action<AlertDialog>>();
            public Builder(Context context) { this.context = context; }

            Builder Add(Action<AlertDialog> step) { steps.Add(step); return this; }
            public Builder SetMessage(string message) => Add(d => d.SetMessage(message));
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Add(d => d.SetButton((int)DialogButtonType.Positive, text, handler));

            public AlertDialog Create()
            {
                var d = new AlertDialog(context);
                foreach (var s in steps) s(d);
                return d;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        internal override bool LogsAsAlert => false;
        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style is ignored in this stub, unlike Android, where it chooses between a spinner
        /// and a horizontal progress bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public enum ProgressDialogStyle { Spinner = 0 }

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
        public Activity Activity { get; internal set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnAttach(Activity activity) { }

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
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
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
            // In this stub the whole lifecycle, from OnAttach to showing the dialog, runs
            // synchronously inside Show. In Android, Show commits a fragment transaction and these
            // steps happen later.
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(Activity activity) { Activity = activity; }
        internal Activity Activity { get; }
        readonly List<Fragment> fragments = new List<Fragment>();
        internal void Add(Fragment f) { if (!fragments.Contains(f)) fragments.Add(f); }

        public Fragment FindFragmentById(int id) => fragments.FindLast(f => f.Id == id);
        public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;
    }
}
