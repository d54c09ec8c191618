// Stands in for PullToRefresharp (bduncavage/PullToRefresharp): its ListView and the wrapper it sits in, as the app's layouts use them.
using System;
using Android.Content;
using Android.Util;

namespace PullToRefresharp.Android.Widget
{
    public class ListView : global::Android.Widget.ListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler RefreshActivated;

        // What the pull-down gesture does.
        public void OnRefreshActivated() => RefreshActivated?.Invoke(this, EventArgs.Empty);

        public void OnRefreshCompleted() { }
    }
}

namespace PullToRefresharp.Android.Views
{
    public class ViewWrapper : global::Android.Widget.FrameLayout
    {
        public ViewWrapper(Context context) : base(context) { }
        public ViewWrapper(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
