// Stands in for Android.Runtime (Mono.Android): JNI handle types and the binding attributes.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership { }

    public interface IJavaObject : IDisposable { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
