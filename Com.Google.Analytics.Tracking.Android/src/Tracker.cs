/*
 * Binds the Java Tracker class so C# can send events and screen views and set custom dimensions
 * and metrics. Every method resolves its Java method id once into a static field and turns C#
 * string arguments into new Java strings. It then calls the Java method on Handle and deletes
 * those string references afterwards. For a plain Tracker the call is virtual. For a C# subclass
 * it calls Tracker's own Java implementation non-virtually, so a subclass calling base does not
 * dispatch back into its own override.
 */
using System;
using Android.Runtime;

namespace Com.Google.Analytics.Tracking.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Tracker']"
	[Register ("com/google/analytics/tracking/android/Tracker", DoNotGenerateAcw=true)]
	public class Tracker : Java.Lang.Object {

		/// <summary>
		/// Cache for the Java class handle: FindClass with ref fills it on first use, so later
		/// reads of class_ref skip the lookup.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/analytics/tracking/android/Tracker", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Tracker); }
		}

		/// <summary>
		/// Protected and taking an existing JNI reference, so a Tracker is created only by wrapping
		/// an object that already exists in Java.
		/// </summary>
		protected Tracker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Static because it is resolved on the Tracker class itself and is the same for every
		/// instance.
		/// </summary>
		static IntPtr id_sendEvent_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Long_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Tracker']/method[@name='sendEvent' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.Long']]"
		[Register ("sendEvent", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/Long;)V", "")]
		public unsafe virtual void SendEvent (string p0, string p1, string p2, global::Java.Lang.Long p3)
		{
			if (id_sendEvent_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Long_ == IntPtr.Zero)
				id_sendEvent_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Long_ = JNIEnv.GetMethodID (class_ref, "sendEvent", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/Long;)V");
			// Each NewString creates a JNI local reference, which is freed at the end of the
			// method.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			// GetType() equals ThresholdType only for a plain Tracker; any subclass takes the
			// non-virtual branch.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_sendEvent_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Long_, new JValue (native_p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_sendEvent_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Long_, new JValue (native_p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3));
			// Local references are deleted right away instead of piling up until control returns
			// to Java.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p2);
		}

		static IntPtr id_sendView_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Tracker']/method[@name='sendView' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("sendView", "(Ljava/lang/String;)V", "")]
		public unsafe virtual void SendView (string p0)
		{
			if (id_sendView_Ljava_lang_String_ == IntPtr.Zero)
				id_sendView_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "sendView", "(Ljava/lang/String;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_sendView_Ljava_lang_String_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_sendView_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static IntPtr id_setCustomDimension_ILjava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Tracker']/method[@name='setCustomDimension' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("setCustomDimension", "(ILjava/lang/String;)V", "")]
		public unsafe virtual void SetCustomDimension (int p0, string p1)
		{
			if (id_setCustomDimension_ILjava_lang_String_ == IntPtr.Zero)
				id_setCustomDimension_ILjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setCustomDimension", "(ILjava/lang/String;)V");
			// Only the string argument needs converting; the int goes straight into a JValue.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setCustomDimension_ILjava_lang_String_, new JValue (p0), new JValue (native_p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setCustomDimension_ILjava_lang_String_, new JValue (p0), new JValue (native_p1));
			JNIEnv.DeleteLocalRef (native_p1);
		}

		static IntPtr id_setCustomMetric_ILjava_lang_Long_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Tracker']/method[@name='setCustomMetric' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.Long']]"
		[Register ("setCustomMetric", "(ILjava/lang/Long;)V", "")]
		public unsafe virtual void SetCustomMetric (int p0, global::Java.Lang.Long p1)
		{
			if (id_setCustomMetric_ILjava_lang_Long_ == IntPtr.Zero)
				id_setCustomMetric_ILjava_lang_Long_ = JNIEnv.GetMethodID (class_ref, "setCustomMetric", "(ILjava/lang/Long;)V");
			// There are no strings here, so nothing needs deleting; the metric is passed as a Java
			// Long object reference.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setCustomMetric_ILjava_lang_Long_, new JValue (p0), new JValue (p1));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setCustomMetric_ILjava_lang_Long_, new JValue (p0), new JValue (p1));
		}
	}
}
