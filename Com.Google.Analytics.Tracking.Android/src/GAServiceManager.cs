/*
 * Gives C# code access to a Java service manager object: the static Instance property fetches the
 * Java singleton through getInstance, and Dispatch, SetDispatchPeriod and UpdateConnectivityStatus
 * forward their calls to Java through JNI. The class handle and each method ID are looked up on
 * first use and then cached in static fields. The n_ methods and their Get…Handler factories carry
 * calls the other way, from Java into the managed virtual methods. A C# subclass can therefore
 * override these methods and still reach the Java behaviour.
 */
using System;
using Android.Runtime;

namespace Com.Google.Analytics.Tracking.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GAServiceManager']"
	[global::Android.Runtime.Register("com/google/analytics/tracking/android/GAServiceManager", DoNotGenerateAcw=true)]
	public class GAServiceManager : global::Java.Lang.Object, global::Android.Runtime.IJavaObject, global::Com.Google.Analytics.Tracking.Android.IServiceManager
	{
		/// <summary>
		/// Cached JNI class handle, filled by FindClass the first time class_ref is read and reused
		/// by every method-ID lookup below.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/analytics/tracking/android/GAServiceManager", ref java_class_handle);
			}
		}

		/// <summary>
		/// Together with ThresholdType, this marks the exact bound class, which the public methods
		/// test against to choose between a virtual and a nonvirtual Java call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (GAServiceManager); }
		}

		/// <summary>
		/// Static method ID for getInstance; IntPtr.Zero means it has not been resolved yet, so the
		/// lookup happens once per process.
		/// </summary>
		static IntPtr id_getInstance;
		public static unsafe global::Com.Google.Analytics.Tracking.Android.GAServiceManager Instance {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GAServiceManager']/method[@name='getInstance' and count(parameter)=0]"
			[Register ("getInstance", "()Lcom/google/analytics/tracking/android/GAServiceManager;", "GetGetInstanceHandler")]
			get {
				if (id_getInstance == IntPtr.Zero)
					id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "()Lcom/google/analytics/tracking/android/GAServiceManager;");
				// TransferLocalRef hands the local reference returned by the static call to the
				// wrapper, so the reference is not leaked.
				return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GAServiceManager> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getInstance), JniHandleOwnership.TransferLocalRef);
			}
		}
		static Delegate cb_dispatch;
#pragma warning disable 0169
		/// <summary>
		/// The delegate is built once and held in a static field, so the callback given to Java
		/// stays reachable for the life of the process.
		/// </summary>
		static Delegate GetDispatchHandler ()
		{
			if (cb_dispatch == null)
				cb_dispatch = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Dispatch);
			return cb_dispatch;
		}

		static void n_Dispatch (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the Java caller still owns the reference to its own
			// object.
			global::Com.Google.Analytics.Tracking.Android.GAServiceManager __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GAServiceManager> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.Dispatch ();
		}
#pragma warning restore 0169

		static IntPtr id_dispatch;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GAServiceManager']/method[@name='dispatch' and count(parameter)=0]"
		[Register ("dispatch", "()V", "GetDispatchHandler")]
		public virtual unsafe void Dispatch ()
		{
			if (id_dispatch == IntPtr.Zero)
				id_dispatch = JNIEnv.GetMethodID (class_ref, "dispatch", "()V");
			try {

				// An exact type match calls dispatch virtually. For a C# subclass, a nonvirtual
				// call runs the Java implementation directly, so a managed override that calls
				// base does not loop back into itself through n_Dispatch.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_dispatch);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_dispatch);
			} finally {
			}
		}

		static Delegate cb_setDispatchPeriod_I;
#pragma warning disable 0169
		static Delegate GetSetDispatchPeriod_IHandler ()
		{
			if (cb_setDispatchPeriod_I == null)
				cb_setDispatchPeriod_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDispatchPeriod_I);
			return cb_setDispatchPeriod_I;
		}

		static void n_SetDispatchPeriod_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GAServiceManager __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GAServiceManager> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDispatchPeriod (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setDispatchPeriod_I;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GAServiceManager']/method[@name='setDispatchPeriod' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setDispatchPeriod", "(I)V", "GetSetDispatchPeriod_IHandler")]
		public virtual unsafe void SetDispatchPeriod (int p0)
		{
			if (id_setDispatchPeriod_I == IntPtr.Zero)
				id_setDispatchPeriod_I = JNIEnv.GetMethodID (class_ref, "setDispatchPeriod", "(I)V");
			try {
				// One stack slot for the single int argument. It lives only for this call, which
				// is why the method is unsafe.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);

				// This uses the same exact-type check as Dispatch, with the argument array passed
				// along.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setDispatchPeriod_I, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDispatchPeriod_I, __args);
			} finally {
			}
		}

		static Delegate cb_updateConnectivityStatus_Z;
#pragma warning disable 0169
		static Delegate GetUpdateConnectivityStatus_ZHandler ()
		{
			if (cb_updateConnectivityStatus_Z == null)
				cb_updateConnectivityStatus_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_UpdateConnectivityStatus_Z);
			return cb_updateConnectivityStatus_Z;
		}

		static void n_UpdateConnectivityStatus_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GAServiceManager __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GAServiceManager> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.UpdateConnectivityStatus (p0);
		}
#pragma warning restore 0169

		static IntPtr id_updateConnectivityStatus_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GAServiceManager']/method[@name='updateConnectivityStatus' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("updateConnectivityStatus", "(Z)V", "GetUpdateConnectivityStatus_ZHandler")]
		public virtual unsafe void UpdateConnectivityStatus (bool p0)
		{
			if (id_updateConnectivityStatus_Z == IntPtr.Zero)
				id_updateConnectivityStatus_Z = JNIEnv.GetMethodID (class_ref, "updateConnectivityStatus", "(Z)V");
			try {
				// The bool is packed as a JValue to match the Z parameter in the "(Z)V" signature.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_updateConnectivityStatus_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_updateConnectivityStatus_Z, __args);
			} finally {
			}
		}

		/// <summary>
		/// Used when wrapping an existing Java object. The transfer value decides whether the
		/// wrapper takes ownership of javaReference.
		/// </summary>
		protected GAServiceManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

	}
}
