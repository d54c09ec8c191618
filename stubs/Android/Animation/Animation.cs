// Stands in for Android.Animation and Android.Views.Animations (Mono.Android): animators that run no frames.
using System;
using Android.Views;

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public long StartDelay { get; set; }
        public bool IsRunning { get; protected set; }
        public virtual void Start() => IsRunning = true;
        public virtual void Cancel() => IsRunning = false;
        public event EventHandler AnimationRepeat;
    }

    public class ValueAnimator : Animator
    {
        public int RepeatCount { get; set; }
        public long Duration { get; private set; }
        /// <summary>
        /// Ignores the values, unlike Android, which animates between them.
        /// </summary>
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator();
        public virtual ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public class AnimatorUpdateEventArgs : EventArgs
        {
        }
    }
}

namespace Android.Views.Animations { internal static class ImportedOnly { } }
