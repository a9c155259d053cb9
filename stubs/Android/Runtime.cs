// Stand-in for Mono.Android's Android.Runtime and Java.Interop plumbing (JNI bridge, Register
// attribute, peer registry). No Java VM runs here: every JNIEnv call reaches nothing and answers
// the default value (IntPtr.Zero, 0, false, null).
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Runtime
{
    /// <summary>Names the Java type or member a managed type or member binds to.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor
        | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; private set; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    /// <summary>A managed object that stands for a Java object.</summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>One JNI call argument.</summary>
    public struct JValue
    {
        readonly long value;
        readonly IntPtr handle;

        public JValue(bool value) : this((long)(value ? 1 : 0)) { }
        public JValue(int value) : this((long)value) { }
        public JValue(double value) : this(BitConverter.DoubleToInt64Bits(value)) { }
        public JValue(long value) { this.value = value; handle = IntPtr.Zero; }
        public JValue(IntPtr value) { this.value = 0; handle = value; }
        public JValue(IJavaObject value) : this(value == null ? IntPtr.Zero : value.Handle) { }

        public long Value { get { return value; } }
        public IntPtr Handle { get { return handle; } }
    }

    /// <summary>Wraps a managed method so Java may call it; without a VM the wrapper is the method itself.</summary>
    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg)
        {
            if (dlg == null)
                throw new ArgumentNullException("dlg");
            return dlg;
        }
    }

    /// <summary>
    /// The JNI entry points the bindings call. With no Java VM behind them, lookups give
    /// IntPtr.Zero, calls give the default value and stores go nowhere.
    /// </summary>
    public static class JNIEnv
    {
        public static IntPtr FindClass(string classname) { return IntPtr.Zero; }
        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature) { return IntPtr.Zero; }
        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature) { return IntPtr.Zero; }
        public static IntPtr GetFieldID(IntPtr kls, string name, string signature) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature) { return IntPtr.Zero; }

        public static IntPtr NewObject(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }
        public static IntPtr CreateInstance(Type type, string signature, params JValue[] constructorParameters) { return IntPtr.Zero; }
        public static IntPtr CreateInstance(string jniClassName, string signature, params JValue[] constructorParameters) { return IntPtr.Zero; }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { }
        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return false; }
        public static int CallIntMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static long CallLongMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }

        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }
        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return false; }
        public static int CallNonvirtualIntMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static long CallNonvirtualLongMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return 0; }
        public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }

        public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { }
        public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return false; }
        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return IntPtr.Zero; }

        public static bool GetBooleanField(IntPtr jobject, IntPtr jfieldID) { return false; }
        public static IntPtr GetObjectField(IntPtr jobject, IntPtr jfieldID) { return IntPtr.Zero; }
        public static int GetStaticIntField(IntPtr jclass, IntPtr jfieldID) { return 0; }
        public static IntPtr GetStaticObjectField(IntPtr jclass, IntPtr jfieldID) { return IntPtr.Zero; }

        public static void SetField(IntPtr jobject, IntPtr jfieldID, bool val) { }
        public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val) { }
        public static void SetStaticField(IntPtr jclass, IntPtr jfieldID, IntPtr val) { }

        public static IntPtr NewString(string text) { return IntPtr.Zero; }
        public static string GetString(IntPtr value, JniHandleOwnership transfer) { return null; }

        public static IntPtr ToLocalJniHandle(IJavaObject value) { return value == null ? IntPtr.Zero : value.Handle; }
        /// <summary>
        /// Returns the handle it was given, unlike JNI, where NewGlobalRef creates a new global
        /// reference whose value generally differs from the local one it came from.
        /// </summary>
        public static IntPtr NewGlobalRef(IntPtr jobject) { return jobject; }
        public static void DeleteLocalRef(IntPtr jobject) { }
        public static void DeleteGlobalRef(IntPtr jobject) { }

        public static IntPtr GetObjectClass(IntPtr jobject) { return IntPtr.Zero; }
        public static bool IsInstanceOf(IntPtr jobject, IntPtr jclass) { return false; }
        public static string GetClassNameFromInstance(IntPtr jobject) { return null; }

        /// <summary>The JNI name of a bound type, from its Register attribute.</summary>
        public static string GetJniName(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            var attrs = type.GetCustomAttributes(typeof(RegisterAttribute), false);
            if (attrs.Length > 0)
                return ((RegisterAttribute)attrs[0]).Name;
            return type.FullName.Replace('.', '/');
        }

        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            // A nonzero handle gives an empty array of the element type (object when none is
            // given), unlike Mono.Android, which copies the Java array's elements into the managed
            // array.
            return array_ptr == IntPtr.Zero ? null : Array.CreateInstance(element_type ?? typeof(object), 0);
        }
        public static IntPtr NewArray<T>(T[] array) { return IntPtr.Zero; }
        public static void CopyArray<T>(T[] src, IntPtr dest) { }
        public static void CopyArray<T>(IntPtr src, T[] dest) { }
    }

    /// <summary>java.util.List seen as a managed list.</summary>
    public class JavaList<T> : List<T>, IJavaObject
    {
        /// <summary>
        /// Always IntPtr.Zero, so a JavaList passed as a JValue or to JNIEnv.ToLocalJniHandle
        /// reaches Java as a null reference; in Mono.Android a JavaList holds the handle of a real
        /// java.util.List.
        /// </summary>
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public void Dispose() { }

        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            // A nonzero handle gives a new empty list, unlike Mono.Android, whose JavaList wraps
            // the Java list behind the handle and shows its elements.
            return handle == IntPtr.Zero ? null : new JavaList<T>();
        }

        public static IntPtr ToLocalJniHandle(IList<T> items) { return IntPtr.Zero; }
    }

    /// <summary>A Java array seen as a managed list.</summary>
    public class JavaArray<T> : List<T>
    {
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            // A nonzero handle gives a new empty list, unlike Mono.Android, which shows the
            // elements of the Java array behind the handle.
            return handle == IntPtr.Zero ? null : new JavaArray<T>();
        }

        public static IntPtr ToLocalJniHandle(IList<T> value) { return IntPtr.Zero; }
    }

    /// <summary>java.io.InputStream seen as a managed Stream.</summary>
    public static class InputStreamInvoker
    {
        public static Stream FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
        {
            // A nonzero handle gives Stream.Null, which reads as empty, unlike Mono.Android, which
            // reads the bytes of the Java InputStream behind the handle.
            return handle == IntPtr.Zero ? null : Stream.Null;
        }
    }

    /// <summary>A managed Stream handed to Java as an InputStream.</summary>
    public static class InputStreamAdapter
    {
        public static IntPtr ToLocalJniHandle(Stream value) { return IntPtr.Zero; }
    }
}

namespace Java.Interop
{
    using Android.Runtime;

    /// <summary>Maps Java class names to managed types for the registered packages.</summary>
    public static class TypeManager
    {
        static readonly Dictionary<string, Converter<string, Type>> packages = new Dictionary<string, Converter<string, Type>>();

        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
            lock (TypeManager.packages)
            {
                for (int i = 0; i < packages.Length; i++)
                    TypeManager.packages[packages[i]] = lookups[i];
            }
        }

        /// <summary>Each mapping is "javaName:ManagedType".</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            string key = javaType + ":";
            foreach (string m in mappings)
            {
                if (m.StartsWith(key, StringComparison.Ordinal))
                    return m.Substring(key.Length);
            }
            return null;
        }
    }

    /// <summary>Adds and removes event handlers on a listener implementor shared by several events.</summary>
    public static class EventHelper
    {
        public static void AddEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor> creator,
            Action<TInterface> setListener, Action<TImplementor> add)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = null;
            if (implementor == null || (impl = implementor.Target as TImplementor) == null)
            {
                impl = creator();
                implementor = new WeakReference(impl, true);
                setListener(impl);
            }
            add(impl);
        }

        public static void RemoveEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor, bool> empty,
            Action<TInterface> unsetListener, Action<TImplementor> remove)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = null;
            if (implementor == null || (impl = implementor.Target as TImplementor) == null)
                return;
            remove(impl);
            if (empty(impl))
            {
                unsetListener(default(TInterface));
                impl.Dispose();
                implementor = null;
            }
        }
    }

    public static class JavaObjectExtensions
    {
        /// <summary>Hands a managed collection to Java; without a VM it stays the managed collection.</summary>
        public static JavaList<T> ToInteroperableCollection<T>(this ICollection<T> instance)
        {
            if (instance == null)
                return null;
            var list = instance as JavaList<T>;
            if (list == null)
            {
                list = new JavaList<T>();
                list.AddRange(instance);
            }
            return list;
        }
    }
}
