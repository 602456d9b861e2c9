// Stand-in for the Android platform (Java.Lang, Android.Runtime): the Java object root, boxed primitives, strings, exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
    public enum JniHandleOwnership { DoNotTransfer = 0 }
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)] public sealed class GeneratedEnumAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute { public RegisterAttribute(string name) { Name = name; } public RegisterAttribute(string name, string signature, string connector) { Name = name; } public string Name { get; } }
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute { public ResourceDesignerAttribute(string fullName) { FullName = fullName; } public string FullName { get; } public bool IsApplication { get; set; } }
    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => instance == null ? null : instance as T ?? throw new InvalidCastException($"{instance.GetType().FullName} is not a {typeof(T).FullName}");
    }
}

namespace Java.Interop
{
    /// <summary>Marks a method exported to Java by name (a WebView JavaScript interface method).</summary>
    [AttributeUsage(AttributeTargets.Method)] public sealed class ExportAttribute : Attribute { public ExportAttribute() { } public ExportAttribute(string name) { Name = name; } public string Name { get; } }
}

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        internal object boxed;
        public Object() { }
        public Object(IntPtr javaReference, JniHandleOwnership transfer) { }
        /// <summary>
        /// Always zero here, whereas a bound Java object on Android has a nonzero JNI handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public Class Class => new Class(GetType());
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
        public override string ToString() => boxed != null ? boxed.ToString() : GetType().FullName;
        public override bool Equals(object obj) => boxed != null ? obj is Object o && Equals(boxed, o.boxed) : base.Equals(obj);
        public override int GetHashCode() => boxed != null ? boxed.GetHashCode() : base.GetHashCode();
        internal static Object Box(object v) => v == null ? null : v as Object ?? (v is string s ? new String(s) : new Object { boxed = v });
        internal static object Unbox(Object o) => o is String s ? s.ToString() : o?.boxed ?? o;
        public static implicit operator Object(bool v) => Box(v);
        public static implicit operator Object(int v) => Box(v);
        public static implicit operator Object(long v) => Box(v);
        public static implicit operator Object(float v) => Box(v);
        public static implicit operator Object(double v) => Box(v);
        public static implicit operator Object(string v) => Box(v);
        public static implicit operator Object(Object[] v) => Box(v);
        public static explicit operator bool(Object o) => Convert.ToBoolean(Unbox(o));
        public static explicit operator int(Object o) => Convert.ToInt32(Unbox(o));
        public static explicit operator long(Object o) => Convert.ToInt64(Unbox(o));
        public static explicit operator float(Object o) => Convert.ToSingle(Unbox(o));
        public static explicit operator double(Object o) => Convert.ToDouble(Unbox(o));
        public static explicit operator string(Object o) => o?.ToString();
    }

    public interface ICharSequence : IJavaObject { int Length(); string ToString(); }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public static implicit operator String(string s) => s == null ? null : new String(s);
    }


    public class Class : Object
    {
        internal readonly Type type;
        internal Class(Type t) { type = t; }
        public string Name => type.FullName;
        public Class Superclass => type.BaseType == null ? null : new Class(type.BaseType);
        /// <summary>
        /// Always throws here, even for a field the type declares, whereas Java returns that field.
        /// </summary>
        public Reflect.Field GetDeclaredField(string name) => throw new NoSuchFieldException(name);
    }
    public class ClassLoader : Object { }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }
    public class Exception : Throwable { public Exception() { } public Exception(string message) : base(message) { } }
    public class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string message) : base(message) { } }
    public class ReflectiveOperationException : Exception { public ReflectiveOperationException(string message) : base(message) { } }
    public class NoSuchFieldException : ReflectiveOperationException { public NoSuchFieldException(string message) : base(message) { } }
    public class IllegalAccessException : ReflectiveOperationException { public IllegalAccessException(string message) : base(message) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException(string message) : base(message) { } }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        public bool Accessible { get; set; }
        /// <summary>
        /// Always null here, whereas Java returns the field's value.
        /// </summary>
        public Java.Lang.Object Get(Java.Lang.Object obj) => null;
    }
}
