// Stand-in for Mono.Android (the Android platform), not the real thing: the Java interop part.
// There is no Java VM here. JNIEnv hands out handles for objects and strings, makes managed peers through
// their (IntPtr, JniHandleOwnership) constructor, and records every call into "Java" so the host can print it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	public partial class Object : IJavaObject
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { SetHandle(handle, transfer); }

		public IntPtr Handle { get; private set; }
		protected virtual IntPtr ThresholdClass => IntPtr.Zero;
		protected virtual Type ThresholdType => GetType();

		/// <summary>
		/// The ownership argument is ignored. The handle is kept in the table as is, unlike
		/// Xamarin, which turns it into a global reference and releases the local one as the
		/// ownership asks.
		/// </summary>
		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
			JNIEnv.Bind(value, this);
		}

		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return JNIEnv.GetPeer(handle, transfer, typeof(T)) as T;
		}

		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
	}

	public partial interface ICharSequence : IJavaObject { }

	public sealed partial class Long : Object
	{
		readonly long value;
		public Long(long value) { this.value = value; }
		public override string ToString() { return value.ToString(); }
	}

	public partial class Throwable : System.Exception, IJavaObject
	{
		public Throwable() { }
		public Throwable(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }
		public IntPtr Handle { get; private set; }
		public void Dispose() { }
	}
}

namespace Java.Util
{
	/// <summary>Placeholder: 004 imports the namespace.</summary>
	public partial class Locale : Java.Lang.Object { }
}

namespace Java.Interop
{
	public static partial class TypeManager
	{
		public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups) { }
		public static string LookupTypeMapping(string[] mappings, string javaType) { return null; }
	}
}

namespace Android.Runtime
{
	public partial interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed partial class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public static partial class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}

	public static partial class JNINativeWrapper
	{
		/// <summary>
		/// Returns the same delegate, unlike Xamarin, which wraps it to carry exceptions across to
		/// Java.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg) { return dlg; }
	}

	public unsafe partial struct JValue
	{
		// 0 = number, 1 = handle
		long value; byte kind;
		public JValue(bool value) { this.value = value ? 1 : 0; kind = 0; }
		public JValue(int value) { this.value = value; kind = 0; }
		public JValue(long value) { this.value = value; kind = 0; }
		public JValue(float value) { this.value = (long)value; kind = 0; }
		public JValue(double value) { this.value = (long)value; kind = 0; }
		public JValue(IntPtr value) { this.value = (long)value; kind = 1; }
		public JValue(IJavaObject value) { this.value = (long)(value == null ? IntPtr.Zero : JNIEnv.ToLocalJniHandle(value)); kind = 1; }

		internal string Describe()
		{
			if (kind == 0) return value.ToString();
			object o = JNIEnv.Lookup((IntPtr)value);
			if (o is string s) return "\"" + s + "\"";
			if (o is System.Collections.IDictionary d) return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + "=" + d[k])) + "}";
			return o == null ? "null" : o is Java.Lang.Long ? o.ToString() : o.GetType().Name;
		}
	}

	/// <summary>The Java VM, played by a handle table: objects and strings get handles, calls are recorded.</summary>
	public static unsafe partial class JNIEnv
	{
		static readonly object Sync = new object();
		static readonly Dictionary<IntPtr, object> Objects = new Dictionary<IntPtr, object>();
		static readonly Dictionary<string, IntPtr> Classes = new Dictionary<string, IntPtr>();
		static long lastHandle = 0x1000;

		/// <summary>Every call into Java, as "class.method(args)", in order.</summary>
		public static readonly List<string> Calls = new List<string>();

		sealed class MethodRef { public string Class, Name; }
		sealed class ClassRef { public string Name; }

		internal static IntPtr NewHandle(object target)
		{
			lock (Sync) {
				var handle = (IntPtr)(++lastHandle);
				Objects[handle] = target;
				return handle;
			}
		}

		internal static void Bind(IntPtr handle, object peer)
		{
			if (handle == IntPtr.Zero) return;
			lock (Sync) Objects[handle] = peer;
		}

		internal static object Lookup(IntPtr handle)
		{
			lock (Sync) return Objects.TryGetValue(handle, out var o) ? o : null;
		}

		internal static object GetPeer(IntPtr handle, JniHandleOwnership transfer, Type type)
		{
			if (handle == IntPtr.Zero) return null;
			var existing = Lookup(handle);
			if (existing != null && type.IsInstanceOfType(existing)) return existing;
			var peerType = type;
			if (type.IsInterface || type.IsAbstract)
				peerType = type.Assembly.GetType(type.FullName + "Invoker") ?? type;
			var peer = Activator.CreateInstance(peerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
				null, new object[] { handle, transfer }, null);
			Bind(handle, peer);
			return peer;
		}

		static IntPtr Record(IntPtr self, IntPtr method, JValue* args, int count)
		{
			var m = Lookup(method) as MethodRef;
			var text = new List<string>();
			for (int i = 0; i < count; i++) text.Add(args[i].Describe());
			lock (Sync) Calls.Add((m == null ? "?" : m.Class + "." + m.Name) + "(" + string.Join(", ", text) + ")");
			return IntPtr.Zero;
		}

		static IntPtr Record(IntPtr self, IntPtr method, JValue[] args)
		{
			args = args ?? new JValue[0];
			fixed (JValue* p = args) return Record(self, method, p, args.Length);
		}

		static IntPtr RecordObject(IntPtr self, IntPtr method, JValue[] args)
		{
			Record(self, method, args);
			return NewHandle(new object());
		}

		/// <summary>
		/// Any name succeeds and gets a handle, unlike JNI, which throws when the class does not
		/// exist.
		/// </summary>
		public static IntPtr FindClass(string name)
		{
			lock (Sync) {
				if (!Classes.TryGetValue(name, out var handle)) {
					handle = (IntPtr)(++lastHandle);
					Objects[handle] = new ClassRef { Name = name };
					Classes[name] = handle;
				}
				return handle;
			}
		}

		public static IntPtr FindClass(string name, ref IntPtr cached)
		{
			if (cached == IntPtr.Zero) cached = FindClass(name);
			return cached;
		}

		static IntPtr MethodId(IntPtr klass, string name)
		{
			var c = Lookup(klass) as ClassRef;
			return NewHandle(new MethodRef { Class = c == null ? "?" : c.Name.Substring(c.Name.LastIndexOf('/') + 1), Name = name });
		}

		/// <summary>
		/// The signature is ignored and each call makes a new handle, unlike JNI, which gives one
		/// id per method and throws when no such method exists.
		/// </summary>
		public static IntPtr GetMethodID(IntPtr klass, string name, string signature) { return MethodId(klass, name); }
		public static IntPtr GetStaticMethodID(IntPtr klass, string name, string signature) { return MethodId(klass, name); }
		/// <summary>
		/// The class name comes from the managed object's RegisterAttribute and otherwise falls
		/// back to java/lang/Object.
		/// </summary>
		public static IntPtr GetObjectClass(IntPtr handle) { return FindClass(GetClassNameFromInstance(handle)); }

		public static string GetClassNameFromInstance(IntPtr handle)
		{
			var o = Lookup(handle);
			var register = o?.GetType().GetCustomAttribute<RegisterAttribute>();
			return register != null ? register.Name : "java/lang/Object";
		}

		/// <summary>
		/// Always true here, unlike JNI, which checks the object's class.
		/// </summary>
		public static bool IsInstanceOf(IntPtr handle, IntPtr klass) { return true; }
		/// <summary>
		/// Returns the same handle and creates no new reference, unlike JNI.
		/// </summary>
		public static IntPtr NewGlobalRef(IntPtr handle) { return handle; }
		public static void DeleteGlobalRef(IntPtr handle) { }
		public static void DeleteLocalRef(IntPtr handle) { }

		public static IntPtr NewString(string text) { return text == null ? IntPtr.Zero : NewHandle(text); }

		public static string GetString(IntPtr handle, JniHandleOwnership transfer) { return Lookup(handle) as string; }

		public static IntPtr ToLocalJniHandle(IJavaObject value)
		{
			if (value == null) return IntPtr.Zero;
			if (value.Handle != IntPtr.Zero) return value.Handle;
			return NewHandle(value);
		}

		/// <summary>
		/// No Java constructor runs and nothing is recorded. The result is a new handle to an empty
		/// object.
		/// </summary>
		public static IntPtr CreateInstance(Type type, string signature, params JValue[] args) { return NewHandle(new object()); }
		public static IntPtr NewObject(IntPtr klass, IntPtr ctor, params JValue[] args) { return NewHandle(new object()); }

		public static void CallVoidMethod(IntPtr self, IntPtr method) { Record(self, method, null); }
		/// <summary>
		/// Only the first argument behind the pointer is recorded, unlike JNI, which reads as many
		/// arguments as the method's signature takes.
		/// </summary>
		public static void CallVoidMethod(IntPtr self, IntPtr method, JValue* args) { Record(self, method, args, 1); }
		public static void CallVoidMethod(IntPtr self, IntPtr method, params JValue[] args) { Record(self, method, args); }
		public static void CallNonvirtualVoidMethod(IntPtr self, IntPtr klass, IntPtr method) { Record(self, method, null); }
		public static void CallNonvirtualVoidMethod(IntPtr self, IntPtr klass, IntPtr method, JValue* args) { Record(self, method, args, 1); }
		public static void CallNonvirtualVoidMethod(IntPtr self, IntPtr klass, IntPtr method, params JValue[] args) { Record(self, method, args); }
		public static void CallStaticVoidMethod(IntPtr klass, IntPtr method, params JValue[] args) { Record(klass, method, args); }
		/// <summary>
		/// Java's result is never used here: boolean calls give false, and int and long calls give
		/// 0.
		/// </summary>
		public static bool CallBooleanMethod(IntPtr self, IntPtr method) { Record(self, method, null); return false; }
		public static bool CallNonvirtualBooleanMethod(IntPtr self, IntPtr klass, IntPtr method) { Record(self, method, null); return false; }
		public static bool CallStaticBooleanMethod(IntPtr klass, IntPtr method) { Record(klass, method, null); return false; }
		public static int CallStaticIntMethod(IntPtr klass, IntPtr method, params JValue[] args) { Record(klass, method, args); return 0; }
		public static long CallLongMethod(IntPtr self, IntPtr method) { Record(self, method, null); return 0; }
		/// <summary>
		/// A new handle to an empty object is returned in place of the method's actual result, so
		/// the result is never null.
		/// </summary>
		public static IntPtr CallObjectMethod(IntPtr self, IntPtr method) { return RecordObject(self, method, null); }
		public static IntPtr CallObjectMethod(IntPtr self, IntPtr method, params JValue[] args) { return RecordObject(self, method, args); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr self, IntPtr klass, IntPtr method) { return RecordObject(self, method, null); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr self, IntPtr klass, IntPtr method, params JValue[] args) { return RecordObject(self, method, args); }
		public static IntPtr CallStaticObjectMethod(IntPtr klass, IntPtr method) { return RecordObject(klass, method, null); }
		public static IntPtr CallStaticObjectMethod(IntPtr klass, IntPtr method, params JValue[] args) { return RecordObject(klass, method, args); }
	}

	public partial class JavaDictionary<K, V> : Dictionary<K, V>
	{
		public static IDictionary<K, V> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			// An unknown non-zero handle gives a new empty dictionary rather than the contents of
			// a Java map.
			return JNIEnv.Lookup(handle) as IDictionary<K, V> ?? (handle == IntPtr.Zero ? null : new JavaDictionary<K, V>());
		}

		public static IntPtr ToLocalJniHandle(IDictionary<K, V> dictionary)
		{
			return dictionary == null ? IntPtr.Zero : JNIEnv.NewHandle(dictionary);
		}
	}

	public partial class JavaList<T> : List<T>
	{
		public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return JNIEnv.Lookup(handle) as IList<T> ?? (handle == IntPtr.Zero ? null : new JavaList<T>());
		}
	}
}
