// Stands in for Android.Views.ViewGroup and its LayoutParams (Mono.Android): children kept in order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class ViewGroup : View, IViewParent, IViewManager
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => ChildList.Count;
        public View GetChildAt(int index) => index >= 0 && index < ChildList.Count ? ChildList[index] : null;
        public int IndexOfChild(View child) => ChildList.IndexOf(child);
        // Adapter views list their rendered rows here.
        internal virtual List<View> ChildList => Children;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent is ViewGroup old) old.Children.Remove(child);
            child.LayoutParameters = @params;
            child.Parent = this;
            if (index < 0 || index > Children.Count) Children.Add(child); else Children.Insert(index, child);
        }
        public virtual void RemoveView(View view) { if (Children.Remove(view)) view.Parent = null; }
        public void RemoveViewAt(int index) => RemoveView(Children[index]);
        public virtual void RemoveAllViews()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }
        public void RemoveAllViewsInLayout() => RemoveAllViews();
        public void UpdateViewLayout(View view, LayoutParams @params) { view.LayoutParameters = @params; }
        public override void BringToFront() { }
        public bool ClipChildren { get; set; }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id && id != NoId) return this;
            foreach (var c in ChildList.ToArray())
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = AndroidStub.Res.Dimension(attrs?.GetAttributeValue(AndroidStub.Res.AndroidNs, "layout_width"), WrapContent);
                Height = AndroidStub.Res.Dimension(attrs?.GetAttributeValue(AndroidStub.Res.AndroidNs, "layout_height"), WrapContent);
            }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public interface IViewManager : IJavaObject { }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17,
        Top = 48, Bottom = 80, FillVertical = 112, FillHorizontal = 7, Fill = 119,
        Start = 8388611, End = 8388613
    }
}
