// Stands in for Android.Widget layouts, scroll views, VideoView and DatePicker (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidStub;

namespace Android.Widget
{
    /// <summary>
    /// Layouts only keep their layout params and children. Scroll views store offsets, the video
    /// view times playback without playing, and the date picker starts at today.
    /// </summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Orientation Orientation { get; set; }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
        }
    }

    public enum Orientation { Vertical = 1 }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public void AddRule([GeneratedEnum] LayoutRules verb) => rules[verb] = -1;
            public void AddRule([GeneratedEnum] LayoutRules verb, int subject) => rules[verb] = subject;
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3,
        AlignParentLeft = 9,
        AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class TableRow : LinearLayout
    {
        public TableRow(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Stores the offsets as given, with no clamping to the content's width as Android does.
        /// </summary>
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        /// <summary>
        /// Jumps at once; Android animates the scroll.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    // Plays nothing: it counts time while playing and completes on the device's "ended" command.
    public class VideoView : SurfaceView
    {
        readonly MediaClock clock = new MediaClock();
        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal string VideoSource { get; private set; }
        public event EventHandler Completion;
        public event EventHandler Prepared;

        public void SetVideoURI(Android.Net.Uri uri) => SetVideoPath(uri?.ToString());
        public void SetVideoPath(string path)
        {
            VideoSource = path;
            clock.Load(path);
            Device.AddLog("video: " + path);
            Device.RunOnUi(() => Prepared?.Invoke(this, EventArgs.Empty));
        }
        public void Start() => clock.Start(Ended);
        public void Pause() => clock.Pause();
        public void SeekTo(int msec) => clock.SeekTo(msec);
        public bool IsPlaying => clock.IsPlaying;
        public int Duration => clock.Duration;
        public int CurrentPosition => clock.Position;

        void Ended() => Completion?.Invoke(this, EventArgs.Empty);
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { UpdateDate(DateTime.Today.Year, DateTime.Today.Month - 1, DateTime.Today.Day); }
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }
}

namespace Android.Views
{
    public class SurfaceView : View
    {
        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
