// Stands in for PullToRefresharp (bduncavage/PullToRefresharp): its ListView and the wrapper it sits in, as the app's layouts use them.
using System;
using Android.Content;
using Android.Util;

namespace PullToRefresharp.Android.Widget
{
    public class ListView : global::Android.Widget.ListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler RefreshActivated;

        public void OnRefreshCompleted() { }
    }
}
