// Stands in for Android.Widget text, button, image and compound widgets (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidStub;

namespace Android.Widget
{
    /// <summary>
    /// Widgets keep their state in properties and raise their events synchronously when it changes.
    /// Text changes go to handlers and watchers, compound buttons tell their radio group, seek bars
    /// report progress, and toasts and popup menus go to the device.
    /// </summary>
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        string text = "";
        public virtual string Text
        {
            get => text;
            set
            {
                string before = text;
                text = value ?? "";
                // Setting equal text fires nothing here, and no before-change callback is ever
                // sent; Android sends all three callbacks on every setText.
                if (before == text) return;
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before.Length, text.Length));
                foreach (var w in watchers) w.OnTextChanged(new Java.Lang.CharSequence(text), 0, before.Length, text.Length);
                var editable = new Editable(text);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
                foreach (var w in watchers) w.AfterTextChanged(editable);
            }
        }
        public string Hint { get; set; }
        public float TextSize { get; set; } = 28;
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        IOnEditorActionListener editorListener;
        EventHandler<EditorActionEventArgs> editorAction;
        public void SetOnEditorActionListener(IOnEditorActionListener l) { editorAction = null; editorListener = l; }
        public void OnEditorAction(ImeAction actionCode)
        {
            // Only calls the listener; Android also runs the IME action's default, such as moving
            // focus, when no listener handles it.
            if (editorListener != null) editorListener.OnEditorAction(this, actionCode, null);
            else editorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode, null));
        }
        internal bool HasEditorAction => editorListener != null || editorAction != null;

        public interface IOnEditorActionListener : IJavaObject
        {
            bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e);
        }
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Clickable = true; Focusable = true; }
        /// <summary>
        /// The attributes are ignored here, unlike Android, which reads them from the XML.
        /// </summary>
        public EditText(Context context, IAttributeSet attrs) : this(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        /// <summary>
        /// The attributes are ignored here too.
        /// </summary>
        public Button(Context context, IAttributeSet attrs) : this(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // What the view shows: "@drawable/name", a file path or URL, or "bitmap".
        public string Source { get; set; }
        public Drawable Drawable { get; private set; }
        public void SetImageResource(int resId) { Source = "@drawable/" + Res.DrawableName(resId); Drawable = new Drawable { Source = Source }; }
        public void SetImageBitmap(Bitmap bm) { Source = bm == null ? null : bm.Source ?? "bitmap"; Drawable = bm == null ? null : new BitmapDrawable(bm); }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; Source = drawable?.Source; }
        /// <summary>
        /// Both are empty in this stub; Android applies the scale type and the color filter when
        /// drawing.
        /// </summary>
        public void SetScaleType(ScaleType scaleType) { }
        public void SetColorFilter(ColorFilter cf) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType() { }
            public static readonly ScaleType Matrix = new ScaleType();
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        /// <summary>
        /// The attributes are ignored here too.
        /// </summary>
        public ImageButton(Context context, IAttributeSet attrs) : this(context) { }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context) { }

        bool isChecked;
        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                (Parent as RadioGroup)?.ChildChecked(this);
            }
        }
        public virtual void Toggle() => Checked = !Checked;
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        // A radio button only checks itself; its group unchecks the others.
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = NoId;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        internal void ChildChecked(CompoundButton button)
        {
            if (!button.Checked) { if (CheckedRadioButtonId == button.Id) CheckedRadioButtonId = NoId; return; }
            CheckedRadioButtonId = button.Id;
            foreach (var c in Children) if (c is RadioButton r && r != button) r.Checked = false;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        int progress;
        public virtual int Progress
        {
            get => progress;
            set { progress = Math.Max(0, Math.Min(value, Max)); OnProgressSet(false); }
        }
        internal virtual void OnProgressSet(bool fromUser) { }
        /// <summary>
        /// Changing Max leaves Progress as it is here; Android lowers Progress to a smaller new
        /// Max.
        /// </summary>
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { Clickable = true; }
        /// <summary>
        /// The attributes are ignored here too.
        /// </summary>
        public SeekBar(Context context, IAttributeSet attrs) : this(context) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        bool fromUser;
        /// <summary>
        /// Fires on every assignment, even of the current value; Android reports only real changes.
        /// </summary>
        internal override void OnProgressSet(bool _) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));

        // The device's "seek ID N": the user drags the thumb to N.
        internal void UserSeek(int value)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            fromUser = true;
            try { Progress = value; } finally { fromUser = false; }
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
        public class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
        public class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    // A shown toast goes to the device log.
    public class Toast : Java.Lang.Object
    {
        string text;
        public Toast(Context context) { }
        public static Toast MakeText(Context context, string text, [GeneratedEnum] ToastLength duration) => new Toast(context) { text = text, Duration = duration };
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public void Show() => Device.AddLog("toast: " + (text ?? (View as TextView)?.Text));
    }

    // A shown popup menu is part of the device's top window; "menu ITEM-ID" clicks an item.
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        public PopupMenu(Context context, View anchor) { this.context = context; Anchor = anchor; }
        internal View Anchor { get; }
        public IMenu Menu { get; } = new Views.Menu();
        public MenuInflater MenuInflater => new MenuInflater(context);
        internal bool IsShowing { get; private set; }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            Device.ShowWindow(this);
        }
        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Device.HideWindow(this);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        internal void Click(IMenuItem item)
        {
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
            Dismiss();
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }
}
