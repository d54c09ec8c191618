// Stands in for Java.Lang (Mono.Android): Object with its value conversions, Class, Integer, exceptions.
using System;
using System.Linq;
using Android.Runtime;
using AndroidStub;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        // Set when the object wraps a .NET value (implicit conversions, adapter items).
        internal object Value;

        public Object() { }
        /// <summary>
        /// The handle and ownership are ignored here; in Mono.Android this constructor attaches the
        /// wrapper to an existing Java object.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        internal Object(object value) { Value = value; }

        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }

        public override string ToString() => Value != null ? Value.ToString() : base.ToString();
        public override bool Equals(object obj) =>
            Value != null && obj is Object o && o.Value != null ? Value.Equals(o.Value) : ReferenceEquals(this, obj);
        public override int GetHashCode() => Value != null ? Value.GetHashCode() : base.GetHashCode();

        internal static Object Wrap(object value) => value == null ? null : value as Object ?? new Object(value);

        public static implicit operator Object(int value) => new Integer(value);
        /// <summary>
        /// A string is wrapped in a plain Object here, where Mono.Android converts it to a
        /// Java.Lang.String.
        /// </summary>
        public static implicit operator Object(string value) => value == null ? null : new Object(value);
    }

    public interface ICharSequence : IJavaObject { }

    internal sealed class CharSequence : Object, ICharSequence
    {
        public CharSequence(string s) : base(s) { }
    }

    public sealed class Integer : Object
    {
        public Integer(int value) : base(value) { }
    }

    public sealed class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
        public string Name => Java.Names.JavaName(Type);

        // "me.lanrovia.tether.SongIdSearch" or an [Activity(Name=...)] name to the type in the app or the stand-ins.
        public static Class ForName(string className)
        {
            Type type = Java.Names.Find(className);
            if (type == null) throw new ClassNotFoundException(className);
            return new Class(type);
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }
    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }
    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, System.Exception inner) : base(message, inner) { }
    }
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message) { }
    }
}

namespace Java
{
    // Maps Java class names to the .NET types of the app and the stand-ins.
    static class Names
    {
        public static string JavaName(Type type)
        {
            var attr = type.GetCustomAttributes(false).OfType<Android.App.ActivityAttribute>().FirstOrDefault();
            return attr?.Name ?? type.FullName?.Replace('+', '$');
        }

        public static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            name = name.Replace('$', '+');
            var all = AppDomain.CurrentDomain.GetAssemblies()
                .OrderBy(a => a == Device.AppAssembly ? 0 : 1)
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .ToList();
            return all.FirstOrDefault(t => t.FullName == name)
                ?? all.FirstOrDefault(t => string.Equals(JavaName(t), name, StringComparison.OrdinalIgnoreCase))
                ?? all.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                ?? all.FirstOrDefault(t => typeof(Android.App.Activity).IsAssignableFrom(t)
                                           && name.EndsWith("." + t.Name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
