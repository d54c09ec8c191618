// Stands in for Android.Views.View (Mono.Android): id, visibility, tag, clicks and listeners, drag and drop, tree search.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using AndroidStub;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        public View(Context context) { Context = context; }
        /// <summary>
        /// The attribute set and style are ignored here, unlike Android, where the constructor
        /// reads id, padding, visibility and the like from them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; private set; }
        public virtual int Id { get; set; } = NoId;
        public IViewParent Parent { get; internal set; }
        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Clickable { get; set; }
        public virtual bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool Selected { get; set; }
        /// <summary>
        /// A visible view with no parent counts as shown here, whereas Android also requires the
        /// view to be attached to a window.
        /// </summary>
        public bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View p) || p.IsShown);
        public Java.Lang.Object Tag { get; set; }
        // The adapter position when this view is a row of an adapter view.
        internal int RowPosition = -1;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public float Alpha { get; set; } = 1;
        public string ContentDescription { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

        // There is no real layout: sizes come from the layout parameters, else a phone-like default.
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width
            : LayoutParameters != null && LayoutParameters.Width == ViewGroup.LayoutParams.MatchParent ? Device.ScreenWidth : 200;
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 120;
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        float x, y;
        public float GetX() => x;
        public float GetY() => y;
        public void SetX(float value) => x = value;
        public void SetY(float value) => y = value;
        public void GetDrawingRect(Rect outRect) { outRect.Set(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height); }
        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }
        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
        public void SetBackgroundDrawable(Drawable d) { Background = d; }
        /// <summary>
        /// Does nothing here, whereas Android moves the view to the top of its parent's children.
        /// </summary>
        public virtual void BringToFront() { }
        /// <summary>
        /// Always true here, and focus does not change, whatever Focusable says.
        /// </summary>
        public bool RequestFocus() => true;

        // Finds this view or a descendant with the id (ViewGroup searches its children).
        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => Id == id && id != NoId ? this : null;

        // Clicks: the Click event and SetOnClickListener replace each other, as in Xamarin.Android.
        IOnClickListener clickListener;
        EventHandler click;
        public event EventHandler Click
        {
            add { clickListener = null; click += value; Clickable = true; }
            remove { click -= value; }
        }
        public void SetOnClickListener(IOnClickListener l)
        {
            click = null;
            clickListener = l;
            if (l != null) Clickable = true;
        }
        internal bool HasClickHandler => clickListener != null || click != null;

        public virtual bool PerformClick()
        {
            if (clickListener != null) { clickListener.OnClick(this); return true; }
            if (click != null) { click(this, EventArgs.Empty); return true; }
            return false;
        }

        IOnLongClickListener longClickListener;
        EventHandler<LongClickEventArgs> longClick;
        public void SetOnLongClickListener(IOnLongClickListener l)
        {
            longClick = null;
            longClickListener = l;
            if (l != null) LongClickable = true;
        }
        internal bool HasLongClickHandler => longClickListener != null || longClick != null;

        public virtual bool PerformLongClick()
        {
            if (longClickListener != null) return longClickListener.OnLongClick(this);
            if (longClick != null)
            {
                var e = new LongClickEventArgs(true);
                longClick(this, e);
                return e.Handled;
            }
            return false;
        }

        // Drag and drop: StartDrag records the drag; the device's "drag" command delivers the events.
        IOnDragListener dragListener;
        EventHandler<DragEventArgs> drag;
        public event EventHandler<DragEventArgs> Drag
        {
            add { dragListener = null; drag += value; }
            remove { drag -= value; }
        }
        internal bool HasDragHandler => dragListener != null || drag != null;
        internal bool DispatchDrag(DragEvent e)
        {
            if (dragListener != null) return dragListener.OnDrag(this, e);
            if (drag == null) return false;
            var args = new DragEventArgs(true, e);
            drag(this, args);
            return args.Handled;
        }
        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            // The shadow builder and flags are ignored and the result is always true, whereas
            // Android returns false when the drag cannot start.
            Device.CurrentDrag = new DragEvent(DragAction.Started, 0, 0, data, myLocalState);
            return true;
        }

        public interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
        public interface IOnDragListener : IJavaObject { bool OnDrag(View v, DragEvent e); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }
        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(bool handled, DragEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public DragEvent Event { get; }
        }
        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view) { View = view; }
            public View View { get; }
        }
    }

    public interface IViewParent : IJavaObject { }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum DragAction { Started = 1, Location = 2, Drop = 3, Ended = 4, Entered = 5, Exited = 6 }

    public class DragEvent : Java.Lang.Object
    {
        readonly float x, y;
        internal DragEvent(DragAction action, float x, float y, ClipData data, Java.Lang.Object localState)
        {
            Action = action; this.x = x; this.y = y; ClipData = data; LocalState = localState;
        }
        public DragAction Action { get; }
        public ClipData ClipData { get; }
        public Java.Lang.Object LocalState { get; }
        public float GetX() => x;
        public float GetY() => y;
    }

    public class KeyEvent : Java.Lang.Object
    {
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        /// <summary>
        /// No listener is kept here, so OnScrollChanged is never called.
        /// </summary>
        public void AddOnScrollChangedListener(IOnScrollChangedListener listener) { }
        public interface IOnScrollChangedListener : IJavaObject { void OnScrollChanged(); }
    }
}
