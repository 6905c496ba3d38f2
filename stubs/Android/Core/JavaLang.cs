// Stand-in for Java.Lang (Mono.Android): Object (the managed peer of a Java object, with its JNI handle),
// Class, Runtime, the exception types the callers catch, Runnable; and Java.IO.ISerializable and exceptions.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public partial class Object : IJavaObject, IDisposable
    {
        IntPtr handle;

        public Object()
        {
            // A plain managed object is its own Java side: its handle refers to itself.
            handle = JavaSide.NewHandle(this);
            JavaSide.SetPeer(handle, this);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle != IntPtr.Zero)
                SetHandle(handle, transfer);
        }

        public IntPtr Handle => handle;

        // Made without a Java object (e.g. an app class the device builds through its JNI constructor): it is its own Java side.
        internal void BindSelf()
        {
            if (handle == IntPtr.Zero)
                SetHandle(JavaSide.NewHandle(this), JniHandleOwnership.DoNotTransfer);
        }

        public virtual JniPeerMembers JniPeerMembers => null;

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        protected virtual System.Type ThresholdType => GetType();

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            if (value != IntPtr.Zero)
                JavaSide.SetPeer(value, this);
        }

        /// <summary>
        /// The ownership argument is ignored here, so no local reference is deleted, which the
        /// Mono.Android GetObject does for TransferLocalRef.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return (T)JavaSide.GetPeer(handle, typeof(T));
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        public Class Class => Class.FromType(GetType());

        // Two peers are equal when they stand for the same Java object.
        public override bool Equals(object obj) => ReferenceEquals(this, obj) || (obj is Object o && handle != IntPtr.Zero && o.handle == handle);

        /// <summary>
        /// Hashes the handle value, where Mono.Android asks the Java object's hashCode.
        /// </summary>
        public override int GetHashCode() => handle.GetHashCode();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases nothing here; the Mono.Android Dispose also drops the JNI reference and
        /// detaches the peer from its Java object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator string(Object value) => value?.ToString();
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();
        char CharAt(int index);
    }

    // A java.lang.String (what the implicit conversion from string gives).
    public partial class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value; }

        public int Length() => value.Length;

        public char CharAt(int index) => value[index];

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String s && s.value == value;

        public override int GetHashCode() => value.GetHashCode();
    }

    public partial class Class : Object
    {
        public System.Type Type { get; private set; }

        public static Class FromType(System.Type type) => new Class { Type = type };

        /// <summary>
        /// Gives the .NET type's full name, not the Java class name that java.lang.Class.getName
        /// returns in Mono.Android.
        /// </summary>
        public string Name => Type.FullName;
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public partial class Runnable : Object, IRunnable
    {
        readonly Action action;

        public Runnable(Action action) { this.action = action; }

        public void Run() => action();
    }

    public partial class Runtime : Object
    {
        static readonly Runtime runtime = new Runtime();

        public static Runtime GetRuntime() => runtime;

        // The memory the process may use: what the GC reports as available to it.
        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, System.Exception inner) : base(message, inner) { }
    }

    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public partial class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message) { }
    }

    public partial class ClassCastException : RuntimeException
    {
        public ClassCastException(string message) : base(message) { }
    }

    public partial class NoSuchMethodError : Throwable
    {
        public NoSuchMethodError(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    public partial class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
        public IOException(string message, System.Exception inner) : base(message, inner) { }
    }

    public partial class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    // An open file: here the path of the file it names.
    public sealed partial class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(string path) { Path = path; }

        public string Path { get; }
    }
}
