/*
 * Binds the Java ServiceManager interface of the analytics library. IServiceManager declares its
 * three methods with their JNI names and signatures, and IServiceManagerInvoker implements it over
 * a Java object reached by handle. Calls from C# resolve each Java method id on first use, keep it
 * in an instance field, and call it on Handle through JNI. Calls from Java come in through the
 * static Get...Handler methods named in the Register attributes. Their delegates look up the
 * managed object for the Java this pointer and call its method.
 */
using System;
using Android.Runtime;
using Java.Util;

namespace Com.Google.Analytics.Tracking.Android {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='ServiceManager']"
	[Register ("com/google/analytics/tracking/android/ServiceManager", "", "Com.Google.Analytics.Tracking.Android.IServiceManagerInvoker")]
	public interface IServiceManager : IJavaObject {


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='ServiceManager']/method[@name='dispatch' and count(parameter)=0]"
		[Register ("dispatch", "()V", "GetDispatchHandler:Com.Google.Analytics.Tracking.Android.IServiceManagerInvoker, GoogleAnalytics.MonoDroid")]
		void Dispatch ();


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='ServiceManager']/method[@name='setDispatchPeriod' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setDispatchPeriod", "(I)V", "GetSetDispatchPeriod_IHandler:Com.Google.Analytics.Tracking.Android.IServiceManagerInvoker, GoogleAnalytics.MonoDroid")]
		void SetDispatchPeriod (int p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='ServiceManager']/method[@name='updateConnectivityStatus' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("updateConnectivityStatus", "(Z)V", "GetUpdateConnectivityStatus_ZHandler:Com.Google.Analytics.Tracking.Android.IServiceManagerInvoker, GoogleAnalytics.MonoDroid")]
		void UpdateConnectivityStatus (bool p0);

	}

	/// <summary>
	/// DoNotGenerateAcw stops a Java wrapper class from being generated for this type, since it
	/// only wraps objects that already exist in Java.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute("com/google/analytics/tracking/android/ServiceManager", DoNotGenerateAcw=true)]
	class IServiceManagerInvoker : Java.Lang.Object, global::Android.Runtime.IJavaObject, IServiceManager {
		/// <summary>
		/// Global reference to the wrapped object's runtime class. Every method id lookup uses it,
		/// and Dispose releases it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// The callback delegates are static and built once for all instances. The method ids are
		/// per instance, because they are resolved on each instance's class_ref.
		/// </summary>
		static Delegate cb_dispatch;

		IntPtr id_dispatch;

		static Delegate cb_setDispatchPeriod_I;

		IntPtr id_setDispatchPeriod_I;

		static Delegate cb_updateConnectivityStatus_Z;

		IntPtr id_updateConnectivityStatus_Z;

		/// <summary>
		/// Validate runs before the base constructor takes the handle, so a handle of another Java
		/// type throws InvalidCastException first. The local class reference is made global so it
		/// outlives the current JNI frame, and then the local one is freed.
		/// </summary>
		public IServiceManagerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (
		    Validate(handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Resolved once for the type and used only for the instance-of check in Validate.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/google/analytics/tracking/android/ServiceManager");

		public static IServiceManager GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IServiceManager> (handle, transfer);
		}

		private static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
				            JNIEnv.GetClassNameFromInstance (handle), "com.google.analytics.tracking.android.ServiceManager"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			// Zeroing class_ref after deleting it keeps a second Dispose from deleting the same
			// global reference twice.
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (IServiceManagerInvoker); }
		}




		/// <summary>
		/// The delegate is built on the first request and returned again on every later one.
		/// </summary>
		private static Delegate GetDispatchHandler ()
		{
			if (cb_dispatch == null)
				cb_dispatch = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Dispatch);
			return cb_dispatch;
		}

		private static void n_Dispatch (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer leaves the Java this reference owned by the JNI caller.
			Com.Google.Analytics.Tracking.Android.IServiceManager __this = global::Java.Lang.Object.GetObject<Com.Google.Analytics.Tracking.Android.IServiceManager> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.Dispatch ();
		}

		public void Dispatch ()
		{
			// "()V" is the JNI signature for no arguments and a void result; the id is looked up
			// once and then cached.
			if (id_dispatch == IntPtr.Zero)
				id_dispatch = JNIEnv.GetMethodID (class_ref, "dispatch", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_dispatch);
		}

		private static Delegate GetSetDispatchPeriod_IHandler ()
		{
			if (cb_setDispatchPeriod_I == null)
				cb_setDispatchPeriod_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetDispatchPeriod_I);
			return cb_setDispatchPeriod_I;
		}

		private static void n_SetDispatchPeriod_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			Com.Google.Analytics.Tracking.Android.IServiceManager __this = global::Java.Lang.Object.GetObject<Com.Google.Analytics.Tracking.Android.IServiceManager> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDispatchPeriod (p0);
		}

		public void SetDispatchPeriod (int p0)
		{
			if (id_setDispatchPeriod_I == IntPtr.Zero)
				id_setDispatchPeriod_I = JNIEnv.GetMethodID (class_ref, "setDispatchPeriod", "(I)V");
			// "(I)V" takes one int, passed wrapped in a JValue.
			JNIEnv.CallVoidMethod  (Handle, id_setDispatchPeriod_I, new JValue (p0));
		}

		private static Delegate GetUpdateConnectivityStatus_ZHandler ()
		{
			if (cb_updateConnectivityStatus_Z == null)
				cb_updateConnectivityStatus_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_UpdateConnectivityStatus_Z);
			return cb_updateConnectivityStatus_Z;
		}

		private static void n_UpdateConnectivityStatus_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			Com.Google.Analytics.Tracking.Android.IServiceManager __this = global::Java.Lang.Object.GetObject<Com.Google.Analytics.Tracking.Android.IServiceManager> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.UpdateConnectivityStatus (p0);
		}

		public void UpdateConnectivityStatus (bool p0)
		{
			if (id_updateConnectivityStatus_Z == IntPtr.Zero)
				id_updateConnectivityStatus_Z = JNIEnv.GetMethodID (class_ref, "updateConnectivityStatus", "(Z)V");
			// "(Z)V" takes one Java boolean.
			JNIEnv.CallVoidMethod  (Handle, id_updateConnectivityStatus_Z, new JValue (p0));
		}

	}

}
