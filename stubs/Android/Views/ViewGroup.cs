// Stands in for Android.Views.ViewGroup and its LayoutParams (Mono.Android): children kept in order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Keeps children in list order, letting adapter views swap in their rendered rows.
    /// </summary>
    public class ViewGroup : View, IViewParent, IViewManager
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => ChildList.Count;
        public View GetChildAt(int index) => index >= 0 && index < ChildList.Count ? ChildList[index] : null;
        // Adapter views list their rendered rows here.
        internal virtual List<View> ChildList => Children;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            // A child that already has a parent is moved here, whereas Android throws instead.
            if (child.Parent is ViewGroup old) old.Children.Remove(child);
            child.LayoutParameters = @params;
            child.Parent = this;
            if (index < 0 || index > Children.Count) Children.Add(child); else Children.Insert(index, child);
        }
        public virtual void RemoveAllViews()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }
        /// <summary>
        /// Does nothing in this stub; on Android the view moves to the end of its parent's child
        /// order.
        /// </summary>
        public override void BringToFront() { }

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
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                // A missing width or height gives WrapContent here, where Android throws.
                Width = AndroidStub.Res.Dimension(attrs?.GetAttributeValue(AndroidStub.Res.AndroidNs, "layout_width"), WrapContent);
                Height = AndroidStub.Res.Dimension(attrs?.GetAttributeValue(AndroidStub.Res.AndroidNs, "layout_height"), WrapContent);
            }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// XML margins stay zero in this stub; Android reads them from the attributes.
            /// </summary>
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }
    }

    public interface IViewManager : IJavaObject { }

    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1
    }
}
