/*
 * Binds the Java TrackerHandler interface, which closes a Tracker and sends a hit given as a
 * string map. ITrackerHandler declares both methods with their JNI names and signatures.
 * ITrackerHandlerInvoker implements them over a Java object reached by handle: it resolves each
 * method id on first call against the object's class and calls it through JNI. Calls from Java
 * enter through the static Get...Handler delegates named in the Register attributes. These turn
 * raw references into a managed handler, a Tracker wrapper or a dictionary before calling the
 * managed method.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Util;

namespace Com.Google.Analytics.Tracking.Android {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='TrackerHandler']"
	[Register ("com/google/analytics/tracking/android/TrackerHandler", "", "Com.Google.Analytics.Tracking.Android.ITrackerHandlerInvoker")]
	public interface ITrackerHandler : IJavaObject {


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='TrackerHandler']/method[@name='closeTracker' and count(parameter)=1 and parameter[1][@type='com.google.analytics.tracking.android.Tracker']]"
		[Register ("closeTracker", "(Lcom/google/analytics/tracking/android/Tracker;)V", "GetCloseTracker_Lcom_google_analytics_tracking_android_Tracker_Handler:Com.Google.Analytics.Tracking.Android.ITrackerHandlerInvoker, GoogleAnalytics.MonoDroid")]
		void CloseTracker (Com.Google.Analytics.Tracking.Android.Tracker p0);


		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='TrackerHandler']/method[@name='sendHit' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register ("sendHit", "(Ljava/util/Map;)V", "GetSendHit_Ljava_util_Map_Handler:Com.Google.Analytics.Tracking.Android.ITrackerHandlerInvoker, GoogleAnalytics.MonoDroid")]
		void SendHit (System.Collections.Generic.IDictionary<string, string> p0);

	}

	/// <summary>
	/// DoNotGenerateAcw stops a Java wrapper class from being generated, because this type only
	/// wraps existing Java objects.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute("com/google/analytics/tracking/android/TrackerHandler", DoNotGenerateAcw=true)]
	class ITrackerHandlerInvoker : Java.Lang.Object, global::Android.Runtime.IJavaObject, ITrackerHandler {
		/// <summary>
		/// Global reference to the wrapped object's runtime class. Method ids are resolved on it,
		/// and Dispose deletes it.
		/// </summary>
		IntPtr class_ref;

		static Delegate cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_;

		IntPtr id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_;

		static Delegate cb_sendHit_Ljava_util_Map_;

		IntPtr id_sendHit_Ljava_util_Map_;

		/// <summary>
		/// Validate runs before the base constructor, so a handle that is not a TrackerHandler
		/// throws InvalidCastException. The class reference is promoted to global because local
		/// references die with the current JNI frame.
		/// </summary>
		public ITrackerHandlerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (
		    Validate(handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Used only by the instance-of check in Validate.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/google/analytics/tracking/android/TrackerHandler");

		public static ITrackerHandler GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<ITrackerHandler> (handle, transfer);
		}

		private static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
				            JNIEnv.GetClassNameFromInstance (handle), "com.google.analytics.tracking.android.TrackerHandler"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			// Cleared after deletion so Dispose never frees the same reference twice.
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (ITrackerHandlerInvoker); }
		}




		/// <summary>
		/// Built on the first request and reused for every later one.
		/// </summary>
		private static Delegate GetCloseTracker_Lcom_google_analytics_tracking_android_Tracker_Handler ()
		{
			if (cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ == null)
				cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_CloseTracker_Lcom_google_analytics_tracking_android_Tracker_);
			return cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_;
		}

		private static void n_CloseTracker_Lcom_google_analytics_tracking_android_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Google.Analytics.Tracking.Android.ITrackerHandler __this = global::Java.Lang.Object.GetObject<Com.Google.Analytics.Tracking.Android.ITrackerHandler> (native__this, JniHandleOwnership.DoNotTransfer);
			// Both the handler and its Tracker argument are wrapped with DoNotTransfer, since
			// those references belong to the Java caller.
			Com.Google.Analytics.Tracking.Android.Tracker p0 = global::Java.Lang.Object.GetObject<Com.Google.Analytics.Tracking.Android.Tracker> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.CloseTracker (p0);
		}

		public void CloseTracker (Com.Google.Analytics.Tracking.Android.Tracker p0)
		{
			if (id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ == IntPtr.Zero)
				id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ = JNIEnv.GetMethodID (class_ref, "closeTracker", "(Lcom/google/analytics/tracking/android/Tracker;)V");
			// The Tracker goes over as a JValue of its Java reference, matching the single object
			// parameter in the signature.
			JNIEnv.CallVoidMethod  (Handle, id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_, new JValue (p0));
		}

		private static Delegate GetSendHit_Ljava_util_Map_Handler ()
		{
			if (cb_sendHit_Ljava_util_Map_ == null)
				cb_sendHit_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SendHit_Ljava_util_Map_);
			return cb_sendHit_Ljava_util_Map_;
		}

		private static void n_SendHit_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Google.Analytics.Tracking.Android.ITrackerHandler __this = global::Java.Lang.Object.GetObject<Com.Google.Analytics.Tracking.Android.ITrackerHandler> (native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming java.util.Map is presented to the managed method as an
			// IDictionary<string, string>.
			System.Collections.Generic.IDictionary<string, string> p0 = global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SendHit (p0);
		}

		public void SendHit (System.Collections.Generic.IDictionary<string, string> p0)
		{
			if (id_sendHit_Ljava_util_Map_ == IntPtr.Zero)
				id_sendHit_Ljava_util_Map_ = JNIEnv.GetMethodID (class_ref, "sendHit", "(Ljava/util/Map;)V");
			// ToLocalJniHandle gives a local reference to a Java Map for the dictionary, which is
			// deleted right after the call so such references do not build up.
			IntPtr native_p0 = global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (p0);
			JNIEnv.CallVoidMethod  (Handle, id_sendHit_Ljava_util_Map_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
		}

	}

}
