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
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        string text = "";
        public virtual string Text
        {
            get => text;
            set
            {
                string before = text;
                text = value ?? "";
                if (before == text) return;
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before.Length, text.Length));
                foreach (var w in watchers) w.OnTextChanged(new Java.Lang.CharSequence(text), 0, before.Length, text.Length);
                var editable = new Editable(text);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
                foreach (var w in watchers) w.AfterTextChanged(editable);
            }
        }
        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.CharSequence(Text); set => Text = value?.ToString(); }
        public void SetText(string value) => Text = value;
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => Text = value?.ToString();
        public void Append(string value) => Text += value;
        public int Length() => Text.Length;
        public string Hint { get; set; }
        public void SetHint(int resid) => Hint = Context.GetString(resid);
        public string Error { get; set; }
        public void SetError(string error, Drawable icon) => Error = error;
        public float TextSize { get; set; } = 28;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetHintTextColor(Color color) { }
        public void SetLinkTextColor(Color color) { }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public void SetSingleLine(bool singleLine) { }
        public void SetMaxLines(int maxlines) { }
        public void SetLines(int lines) { }
        public void SetMaxWidth(int maxpixels) { }
        public void SetTextAppearance(Context context, int resId) { }
        public void SetTextIsSelectable(bool selectable) { }
        public void SetAllCaps(bool allCaps) { }
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        IOnEditorActionListener editorListener;
        EventHandler<EditorActionEventArgs> editorAction;
        public event EventHandler<EditorActionEventArgs> EditorAction
        {
            add { editorListener = null; editorAction += value; }
            remove { editorAction -= value; }
        }
        public void SetOnEditorActionListener(IOnEditorActionListener l) { editorAction = null; editorListener = l; }
        public void OnEditorAction(ImeAction actionCode)
        {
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
        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Clickable = true; Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : this(context) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public void SetSelection(int index) { }
        public void SetSelection(int start, int stop) { }
        public void SelectAll() { }
        public int SelectionStart => Text.Length;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : this(context) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Clickable = true; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // What the view shows: "@drawable/name", a file path or URL, or "bitmap".
        public string Source { get; set; }
        public Drawable Drawable { get; private set; }
        public void SetImageResource(int resId) { Source = "@drawable/" + Res.DrawableName(resId); Drawable = new Drawable { Source = Source }; }
        public void SetImageBitmap(Bitmap bm) { Source = bm == null ? null : bm.Source ?? "bitmap"; Drawable = bm == null ? null : new BitmapDrawable(bm); }
        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; Source = drawable?.Source; }
        public void SetImageURI(Android.Net.Uri uri) { Source = uri?.ToString(); Drawable = new Drawable { Source = Source }; }
        public void SetScaleType(ScaleType scaleType) { }
        public void SetAdjustViewBounds(bool adjustViewBounds) { }
        public void SetColorFilter(ColorFilter cf) { }
        public void SetColorFilter(Color color) { }
        public void ClearColorFilter() { }
        public void SetAlpha(int alpha) { }
        public int ImageAlpha { get; set; } = 255;
        public void SetImageLevel(int level) { }

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType() { }
            public static readonly ScaleType Matrix = new ScaleType(), FitXy = new ScaleType(), FitStart = new ScaleType(),
                FitCenter = new ScaleType(), FitEnd = new ScaleType(), Center = new ScaleType(),
                CenterCrop = new ScaleType(), CenterInside = new ScaleType();
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : this(context) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        bool isChecked;
        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                checkedListener?.OnCheckedChanged(this, value);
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
        IOnCheckedChangeListener checkedListener;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => checkedListener = listener;
        public void SetButtonDrawable(int resId) { }

        public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        // A radio button only checks itself; its group unchecks the others.
        public override void Toggle() { if (!Checked) Checked = true; }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; } = "ON";
        public string TextOff { get; set; } = "OFF";
        public override string Text { get => Checked ? TextOn : TextOff; set { } }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = NoId;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void Check(int id) => FindViewById<RadioButton>(id)?.Toggle();
        public void ClearCheck()
        {
            foreach (var c in Children) if (c is RadioButton r) r.Checked = false;
            CheckedRadioButtonId = NoId;
        }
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
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        int progress;
        public virtual int Progress
        {
            get => progress;
            set { progress = Math.Max(0, Math.Min(value, Max)); OnProgressSet(false); }
        }
        internal virtual void OnProgressSet(bool fromUser) { }
        public int Max { get; set; } = 100;
        public int SecondaryProgress { get; set; }
        public bool Indeterminate { get; set; }
        public void IncrementProgressBy(int diff) => Progress += diff;
        public Drawable ProgressDrawable { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { Clickable = true; }
        public SeekBar(Context context, IAttributeSet attrs) : this(context) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        IOnSeekBarChangeListener listener;
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;

        bool fromUser;
        internal override void OnProgressSet(bool _)
        {
            listener?.OnProgressChanged(this, Progress, fromUser);
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
        }

        // The device's "seek ID N": the user drags the thumb to N.
        internal void UserSeek(int value)
        {
            listener?.OnStartTrackingTouch(this);
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            fromUser = true;
            try { Progress = value; } finally { fromUser = false; }
            listener?.OnStopTrackingTouch(this);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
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
        public static Toast MakeText(Context context, int resId, [GeneratedEnum] ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, [GeneratedEnum] ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        public void SetText(string s) => text = s;
        public void SetText(int resId) => text = Android.App.Application.Context.GetString(resId);
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => Device.AddLog("toast: " + (text ?? (View as TextView)?.Text));
        public void Cancel() { }
    }

    // A shown popup menu is part of the device's top window; "menu ITEM-ID" clicks an item.
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context context;
        public PopupMenu(Context context, View anchor) { this.context = context; Anchor = anchor; }
        public PopupMenu(Context context, View anchor, GravityFlags gravity) : this(context, anchor) { }
        internal View Anchor { get; }
        public IMenu Menu { get; } = new Views.Menu();
        public MenuInflater MenuInflater => new MenuInflater(context);
        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, Menu);
        internal bool IsShowing { get; private set; }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        IOnMenuItemClickListener listener;
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener l) => listener = l;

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
            if (listener != null) listener.OnMenuItemClick(item);
            else MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(true, item));
            Dismiss();
        }

        public interface IOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }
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
