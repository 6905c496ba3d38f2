// Stand-in for the Java interop of Mono.Android (Android.Runtime and Java.Interop): JNI handles, JNIEnv,
// JniPeerMembers/XAPeerMembers, JniArgumentValue, TypeManager, RegisterAttribute. There is no JVM: a handle
// names a managed object (a string, a Java-side object, or a managed peer that is its own Java side), and
// each JNI call is routed by Java class name and "name.signature" to the handler registered in JavaSide.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Java.Interop;

namespace Java.Interop
{
    // The "Java side": the handle table and the registry of Java methods (what a JVM with the SDK's jar would hold).
    public static class JavaSide
    {
        class Entry
        {
            public object Target;           // strong: a string or a Java-side object
            public WeakReference Weak;      // weak: a managed peer that is its own Java side
            public WeakReference Peer;      // the managed peer bound to this handle
            public bool Local;              // made by NewString / a returned value: freed by DeleteLocalRef
            public string ClassName;        // Java class of an object made by a constructor call
        }

        static readonly object gate = new object();
        static long last;
        static readonly Dictionary<IntPtr, Entry> entries = new Dictionary<IntPtr, Entry>();
        static readonly Dictionary<object, IntPtr> handleOf = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, Dictionary<string, Func<object, object[], object>>> classes = new Dictionary<string, Dictionary<string, Func<object, object[], object>>>();
        static readonly HashSet<Assembly> loaded = new HashSet<Assembly>();

        static JavaSide()
        {
            // The platform's own Java methods reached through JNIEnv by the callers.
            Register("android/graphics/Bitmap", "getByteCount.()I", (self, args) => ((Android.Graphics.Bitmap)self).ByteCount);
        }

        // Registers the Java body of a method: key is "name.signature", constructors are "<init>.signature"
        // (returning the new Java-side object); self is the Java-side object (null for static methods).
        public static void Register(string className, string key, Func<object, object[], object> body)
        {
            lock (gate)
            {
                if (!classes.TryGetValue(className, out var methods))
                    classes[className] = methods = new Dictionary<string, Func<object, object[], object>>();
                methods[key] = body;
            }
        }

        public static void Register(string className, string key, Action<object, object[]> body)
        {
            Register(className, key, (self, args) => { body(self, args); return null; });
        }

        static IntPtr Add(Entry entry)
        {
            lock (gate)
            {
                var handle = new IntPtr(Interlocked.Increment(ref last));
                entries[handle] = entry;
                // Now and then drop the handles of managed objects that are gone.
                if (((long)handle & 0x1FFF) == 0)
                {
                    foreach (var dead in entries.Where(kv => kv.Value.Target == null && kv.Value.Weak != null && !kv.Value.Weak.IsAlive).Select(kv => kv.Key).ToList())
                        entries.Remove(dead);
                }
                return handle;
            }
        }

        // A handle for a Java-side object (the same handle each time for the same object).
        public static IntPtr NewHandle(object target)
        {
            if (target == null)
                return IntPtr.Zero;
            if (target is Java.Lang.Object peer && peer.Handle != IntPtr.Zero)
                return peer.Handle;
            if (target is string s)
                return Add(new Entry { Target = s, Local = true });
            lock (gate)
            {
                if (handleOf.TryGetValue(target, out var known))
                    return known;
                if (target is Java.Lang.Object self)
                    return Add(new Entry { Weak = new WeakReference(self) });
                var handle = Add(new Entry { Target = target });
                handleOf[target] = handle;
                return handle;
            }
        }

        // A handle for a Java-side object of the given Java class (so a peer made for it is of that class's binding).
        public static IntPtr NewHandle(object target, string className)
        {
            var handle = NewHandle(target);
            lock (gate)
            {
                if (entries.TryGetValue(handle, out var e))
                    e.ClassName = className;
            }
            return handle;
        }

        // The object a handle names: a string, a Java-side object or a managed object; null for 0 or a freed handle.
        public static object Resolve(IntPtr handle)
        {
            lock (gate)
            {
                if (handle == IntPtr.Zero || !entries.TryGetValue(handle, out var e))
                    return null;
                return e.Target ?? e.Weak?.Target;
            }
        }

        public static void DeleteLocal(IntPtr handle)
        {
            lock (gate)
            {
                if (entries.TryGetValue(handle, out var e) && e.Local)
                    entries.Remove(handle);
            }
        }

        internal static void SetPeer(IntPtr handle, Java.Lang.Object peer)
        {
            lock (gate)
            {
                if (entries.TryGetValue(handle, out var e))
                {
                    e.Peer = new WeakReference(peer);
                    e.Local = false;
                }
            }
        }

        internal static object GetPeer(IntPtr handle, Type type)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (gate)
            {
                if (entries.TryGetValue(handle, out var e))
                {
                    if (e.Peer?.Target is Java.Lang.Object p)
                        return p;
                    if ((e.Target ?? e.Weak?.Target) is Java.Lang.Object self)
                        return self;
                    if (e.Target is string s)
                        return (Java.Lang.Object)s;
                }
            }
            // A Java object seen by .NET for the first time: wrap it in a new peer of its class's binding
            // (the managed type registered for the Java class), or else of the asked type.
            var bound = BindingOf(ClassOf(handle));
            if (bound != null && type.IsAssignableFrom(bound))
                type = bound;
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { handle, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
        }

        static readonly Dictionary<string, Type> bindings = new Dictionary<string, Type>();

        // The managed type whose [Register] names the Java class (searched in the loaded assemblies).
        static Type BindingOf(string className)
        {
            if (className == null)
                return null;
            lock (bindings)
            {
                if (bindings.TryGetValue(className, out var known))
                    return known;
            }
            Type found = null;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly.GetName().Name.StartsWith("System", StringComparison.Ordinal))
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                {
                    if (t != null && t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name == className)
                        found = t;
                }
                if (found != null)
                    break;
            }
            if (found != null)
            {
                lock (bindings)
                    bindings[className] = found;
            }
            return found;
        }

        internal static string ClassOf(IntPtr handle)
        {
            lock (gate)
                return entries.TryGetValue(handle, out var e) ? e.ClassName : null;
        }

        // Runs a Java method: looked up in the object's own class first, then in the class named by the caller.
        public static object Invoke(string className, string key, IntPtr self, object[] args, Type caller = null)
        {
            var body = Find(ClassOf(self), key) ?? Find(className, key);
            if (body == null && caller != null && LoadClassPath(caller))
                body = Find(ClassOf(self), key) ?? Find(className, key);
            if (body == null)
                throw new Java.Lang.NoSuchMethodError(className + "." + key);
            return body(Resolve(self), args);
        }

        // A constructor call: makes the Java-side object and returns a handle to it.
        internal static IntPtr Create(string className, string signature, object[] args, Type caller)
        {
            var created = Invoke(className, "<init>." + signature, IntPtr.Zero, args, caller);
            var handle = NewHandle(created);
            lock (gate)
                entries[handle].ClassName = className;
            return handle;
        }

        static Func<object, object[], object> Find(string className, string key)
        {
            lock (gate)
                return className != null && classes.TryGetValue(className, out var m) && m.TryGetValue(key, out var body) ? body : null;
        }

        // Like a class loader over the app's class path: the Java sides live in the assemblies that the
        // binding's assembly references; their module initializers register them. True when any was new.
        static bool LoadClassPath(Type caller)
        {
            bool any = false;
            var assembly = caller.Assembly;
            var names = new List<AssemblyName> { assembly.GetName() };
            names.AddRange(assembly.GetReferencedAssemblies());
            foreach (var name in names)
            {
                if (name.Name.StartsWith("System", StringComparison.Ordinal) || name.Name.StartsWith("Microsoft", StringComparison.Ordinal) || name.Name == "netstandard")
                    continue;
                Assembly a;
                try { a = Assembly.Load(name); } catch (System.IO.FileNotFoundException) { continue; }
                lock (gate)
                {
                    if (!loaded.Add(a))
                        continue;
                }
                RuntimeHelpers.RunModuleConstructor(a.ManifestModule.ModuleHandle);
                any = true;
            }
            return any;
        }

        // Parameter count of a JNI method signature such as "(Ljava/lang/String;I[J)V".
        internal static int CountParameters(string signature)
        {
            int count = 0;
            int i = signature.IndexOf('(') + 1;
            while (i < signature.Length && signature[i] != ')')
            {
                while (signature[i] == '[')
                    i++;
                if (signature[i] == 'L')
                    i = signature.IndexOf(';', i);
                i++;
                count++;
            }
            return count;
        }

        internal static unsafe object[] Arguments(string member, JniArgumentValue* parameters)
        {
            int n = CountParameters(member);
            var args = new object[n];
            for (int i = 0; i < n && parameters != null; i++)
                args[i] = parameters[i].ToObject();
            return args;
        }
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) { Handle = handle; }

        public IntPtr Handle { get; }

        public bool IsValid => Handle != IntPtr.Zero;
    }

    public struct JniArgumentValue
    {
        // Kind: 0 handle, 1 int, 2 long, 3 double, 4 bool.
        readonly long value;
        readonly double real;
        readonly byte kind;

        public JniArgumentValue(IntPtr value) { this.value = (long)value; real = 0; kind = 0; }
        public JniArgumentValue(int value) { this.value = value; real = 0; kind = 1; }
        public JniArgumentValue(long value) { this.value = value; real = 0; kind = 2; }
        public JniArgumentValue(double value) { this.value = 0; real = value; kind = 3; }
        public JniArgumentValue(bool value) { this.value = value ? 1 : 0; real = 0; kind = 4; }

        // What the Java side receives: the object a handle names, or the primitive value.
        public object ToObject()
        {
            switch (kind)
            {
                case 0: return JavaSide.Resolve(new IntPtr(value));
                case 1: return (int)value;
                case 2: return value;
                case 3: return real;
                default: return value != 0;
            }
        }
    }

    public class JniType
    {
        public JniType(string name)
        {
            Name = name;
            PeerReference = new JniObjectReference(JNIEnvClasses.Find(name));
        }

        public string Name { get; }

        public JniObjectReference PeerReference { get; }
    }

    static class JNIEnvClasses
    {
        static readonly Dictionary<string, IntPtr> classes = new Dictionary<string, IntPtr>();

        // One handle per Java class, naming its class name.
        public static IntPtr Find(string name)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(name, out var handle))
                    classes[name] = handle = JavaSide.NewHandle(new JavaClassRef(name));
                return handle;
            }
        }
    }

    class JavaClassRef
    {
        public JavaClassRef(string name) { Name = name; }
        public string Name { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
        }

        public string JniPeerTypeName { get; }

        public Type ManagedPeerType { get; }

        public JniType JniPeerType { get; }

        public JniInstanceMethods InstanceMethods { get; }

        public JniStaticMethods StaticMethods { get; }

        internal unsafe object Call(string member, IntPtr self, JniArgumentValue* parameters)
        {
            return JavaSide.Invoke(JniPeerTypeName, member, self, JavaSide.Arguments(member, parameters), ManagedPeerType);
        }
    }

    public sealed class JniInstanceMethods
    {
        readonly JniPeerMembers members;

        internal JniInstanceMethods(JniPeerMembers members) { this.members = members; }

        public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
        {
            var args = JavaSide.Arguments(constructorSignature, parameters);
            return new JniObjectReference(JavaSide.Create(members.JniPeerTypeName, constructorSignature, args, members.ManagedPeerType));
        }

        // The constructor already ran in StartCreateInstance.
        public unsafe void FinishCreateInstance(string constructorSignature, Java.Lang.Object self, JniArgumentValue* parameters)
        {
        }

        public unsafe void InvokeVirtualVoidMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            members.Call(encodedMember, self.Handle, parameters);
        }

        public unsafe int InvokeVirtualInt32Method(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            return Convert.ToInt32(members.Call(encodedMember, self.Handle, parameters));
        }

        public unsafe long InvokeVirtualInt64Method(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            return Convert.ToInt64(members.Call(encodedMember, self.Handle, parameters));
        }

        public unsafe double InvokeVirtualDoubleMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            return Convert.ToDouble(members.Call(encodedMember, self.Handle, parameters));
        }

        public unsafe JniObjectReference InvokeVirtualObjectMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            return new JniObjectReference(JavaSide.NewHandle(members.Call(encodedMember, self.Handle, parameters)));
        }
    }

    public sealed class JniStaticMethods
    {
        readonly JniPeerMembers members;

        internal JniStaticMethods(JniPeerMembers members) { this.members = members; }

        public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters)
        {
            members.Call(encodedMember, IntPtr.Zero, parameters);
        }

        public unsafe bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters)
        {
            return Convert.ToBoolean(members.Call(encodedMember, IntPtr.Zero, parameters));
        }

        public unsafe int InvokeInt32Method(string encodedMember, JniArgumentValue* parameters)
        {
            return Convert.ToInt32(members.Call(encodedMember, IntPtr.Zero, parameters));
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }

        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.ReturnValue | AttributeTargets.Parameter)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    public static class JNIEnv
    {
        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : JavaSide.NewHandle(text);

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            var text = JavaSide.Resolve(value)?.ToString();
            if (transfer == JniHandleOwnership.TransferLocalRef)
                JavaSide.DeleteLocal(value);
            return text;
        }

        public static void DeleteLocalRef(IntPtr handle) => JavaSide.DeleteLocal(handle);

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;

        public static IntPtr FindClass(string className) => new JniType(className).PeerReference.Handle;

        // The class handles FindClass gives are one per class here, held for the whole run.
        public static void DeleteGlobalRef(IntPtr handle) { }

        static readonly Dictionary<string, IntPtr> methodIds = new Dictionary<string, IntPtr>();

        public static IntPtr GetMethodID(IntPtr jclass, string name, string signature)
        {
            var type = (JavaClassRef)JavaSide.Resolve(jclass);
            lock (methodIds)
            {
                var key = type.Name + "." + name + "." + signature;
                if (!methodIds.TryGetValue(key, out var id))
                    methodIds[key] = id = JavaSide.NewHandle(new MethodRef(type.Name, name + "." + signature));
                return id;
            }
        }

        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod)
        {
            var method = (MethodRef)JavaSide.Resolve(jmethod);
            return Convert.ToInt32(JavaSide.Invoke(method.ClassName, method.Key, jobject, new object[0]));
        }

        sealed class MethodRef
        {
            public MethodRef(string className, string key) { ClassName = className; Key = key; }
            public string ClassName { get; }
            public string Key { get; }
        }
    }

    public static class JNINativeWrapper
    {
        // Java never calls back into managed overrides here, so the delegate is used as it is.
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class TypeManager
    {
        static readonly List<string> packages = new List<string>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (TypeManager.packages)
                TypeManager.packages.AddRange(packages);
        }

        // Mappings are "java/class/Name:Managed.Type, Assembly" entries.
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (var mapping in mappings)
            {
                if (mapping.StartsWith(javaType + ":", StringComparison.Ordinal))
                    return mapping.Substring(javaType.Length + 1);
            }
            return null;
        }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            return (TResult)instance;
        }
    }
}
