/*
 * Managed wrappers over the Java GoogleAnalytics class and two of its Java interfaces, carrying
 * each call across JNI in both directions. Going out, every instance member looks up and caches a
 * Java method ID on first use. It then converts its arguments to JNI values, invokes the Java
 * method on the wrapped Handle, and wraps or frees any local references it got back. Coming in,
 * each overridable member has a lazily built delegate that the runtime binds to the matching Java
 * native method, so a Java call on a managed subclass lands in an n_ function that finds the
 * managed peer and calls the C# member. The two invoker classes wrap Java objects that implement
 * AppOptOutCallback or ExceptionParser, and each holds a global reference to the object's runtime
 * class for its method lookups.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;
using System.Runtime.CompilerServices;
using Android.Content;

namespace Com.Google.Analytics.Tracking.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']"
	[Register ("com/google/analytics/tracking/android/GoogleAnalytics", DoNotGenerateAcw=true)]
	public class GoogleAnalytics : Java.Lang.Object, global::Android.Runtime.IJavaObject, global::Com.Google.Analytics.Tracking.Android.ITrackerHandler {

		/// <summary>
		/// Cache for the Java class handle. It is zero until class_ref first runs; after that,
		/// FindClass reuses the stored handle instead of looking the class up again.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every method ID lookup and every static call goes through this property, so the class is
		/// resolved when a member is first used, not when the type loads.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/analytics/tracking/android/GoogleAnalytics", ref java_class_handle);
			}
		}

		/// <summary>
		/// Used as the class for the non-virtual calls below. When the instance is a managed
		/// subclass, members call this exact class's Java implementation, so a subclass override
		/// that calls base does not bounce back into itself through Java's virtual dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each member compares this with GetType(). Equality means no managed subclass is
		/// involved, so an ordinary virtual JNI call is enough.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (GoogleAnalytics); }
		}

		/// <summary>
		/// The runtime uses this to wrap an existing Java object; transfer tells the base whether
		/// the wrapper takes over the given reference or leaves it with the caller.
		/// </summary>
		protected GoogleAnalytics (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Connector delegate for Java-to-managed calls of getDefaultTracker, built once by the
		/// handler below. The handler's name is the third argument of the getter's Register
		/// attribute, which is how the runtime finds it.
		/// </summary>
		static Delegate cb_getDefaultTracker;
#pragma warning disable 0169
		/// <summary>
		/// Named only inside a Register attribute string, so no C# code calls it directly. It
		/// creates the delegate on the first request and returns that same instance afterwards.
		/// </summary>
		static Delegate GetGetDefaultTrackerHandler ()
		{
			if (cb_getDefaultTracker == null)
				cb_getDefaultTracker = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDefaultTracker);
			return cb_getDefaultTracker;
		}

		/// <summary>
		/// Entry point when Java calls getDefaultTracker on a managed subclass. It finds the
		/// managed peer without taking ownership of the caller's reference, reads the property, and
		/// hands back a fresh local reference for the Java side.
		/// </summary>
		static IntPtr n_GetDefaultTracker (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.DefaultTracker);
		}
#pragma warning restore 0169

		static Delegate cb_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_;
#pragma warning disable 0169
		static Delegate GetSetDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_Handler ()
		{
			if (cb_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_ == null)
				cb_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_);
			return cb_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_;
		}

		/// <summary>
		/// Both handles belong to the Java caller, hence DoNotTransfer. The Tracker argument is
		/// wrapped as a managed peer before the managed setter runs.
		/// </summary>
		static void n_SetDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Analytics.Tracking.Android.Tracker p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Tracker> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.DefaultTracker = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Method IDs start at zero and are looked up on first use. The getter and setter keep
		/// separate IDs because they bind two different Java methods.
		/// </summary>
		static IntPtr id_getDefaultTracker;
		static IntPtr id_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_;
		public unsafe virtual global::Com.Google.Analytics.Tracking.Android.Tracker DefaultTracker {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='getDefaultTracker' and count(parameter)=0]"
			[Register ("getDefaultTracker", "()Lcom/google/analytics/tracking/android/Tracker;", "GetGetDefaultTrackerHandler")]
			get {
				if (id_getDefaultTracker == IntPtr.Zero)
					id_getDefaultTracker = JNIEnv.GetMethodID (class_ref, "getDefaultTracker", "()Lcom/google/analytics/tracking/android/Tracker;");
				// Exact type gets a normal virtual call; a subclass gets a non-virtual call
				// against ThresholdClass. TransferLocalRef lets GetObject take over the local
				// reference the call returned.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Tracker> (JNIEnv.CallObjectMethod  (Handle, id_getDefaultTracker), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Tracker> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getDefaultTracker), JniHandleOwnership.TransferLocalRef);
			}
			[Register ("setDefaultTracker", "(Lcom/google/analytics/tracking/android/Tracker;)V", "GetSetDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_Handler")]
			set {
				if (id_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_ == IntPtr.Zero)
					id_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_ = JNIEnv.GetMethodID (class_ref, "setDefaultTracker", "(Lcom/google/analytics/tracking/android/Tracker;)V");
				// value is wrapped in a JValue, which passes its Java handle as the single object
				// argument of the (Tracker)V signature.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_, new JValue (value));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDefaultTracker_Lcom_google_analytics_tracking_android_Tracker_, new JValue (value));
			}
		}

		static Delegate cb_isDebugEnabled;
#pragma warning disable 0169
		static Delegate GetIsDebugEnabledHandler ()
		{
			if (cb_isDebugEnabled == null)
				cb_isDebugEnabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDebugEnabled);
			return cb_isDebugEnabled;
		}

		/// <summary>
		/// The bool returned here crosses JNI as a Java boolean, matching the ()Z signature.
		/// </summary>
		static bool n_IsDebugEnabled (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsDebugEnabled;
		}
#pragma warning restore 0169

		static IntPtr id_isDebugEnabled;
		/// <summary>
		/// Read-only here, because only isDebugEnabled is bound for reading; the flag is changed
		/// through SetDebug.
		/// </summary>
		public unsafe virtual bool IsDebugEnabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='isDebugEnabled' and count(parameter)=0]"
			[Register ("isDebugEnabled", "()Z", "GetIsDebugEnabledHandler")]
			get {
				if (id_isDebugEnabled == IntPtr.Zero)
					id_isDebugEnabled = JNIEnv.GetMethodID (class_ref, "isDebugEnabled", "()Z");
				// Same dispatch choice as DefaultTracker. The Z return maps straight to a C# bool,
				// so there is no reference to release.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod (Handle, id_isDebugEnabled);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_isDebugEnabled);
			}
		}

		static Delegate cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_;
#pragma warning disable 0169
		static Delegate GetCloseTracker_Lcom_google_analytics_tracking_android_Tracker_Handler ()
		{
			if (cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ == null)
				cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_CloseTracker_Lcom_google_analytics_tracking_android_Tracker_);
			return cb_closeTracker_Lcom_google_analytics_tracking_android_Tracker_;
		}

		/// <summary>
		/// Lets Java's closeTracker reach a managed override of CloseTracker, wrapping both handles
		/// without taking ownership of them.
		/// </summary>
		static void n_CloseTracker_Lcom_google_analytics_tracking_android_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Analytics.Tracking.Android.Tracker p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Tracker> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.CloseTracker (p0);
		}
#pragma warning restore 0169

		static IntPtr id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='closeTracker' and count(parameter)=1 and parameter[1][@type='com.google.analytics.tracking.android.Tracker']]"
		[Register ("closeTracker", "(Lcom/google/analytics/tracking/android/Tracker;)V", "GetCloseTracker_Lcom_google_analytics_tracking_android_Tracker_Handler")]
		public unsafe virtual void CloseTracker (global::Com.Google.Analytics.Tracking.Android.Tracker p0)
		{
			// The ID is fetched from class_ref, the GoogleAnalytics class itself, so it names
			// GoogleAnalytics.closeTracker even when the instance is a subclass.
			if (id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ == IntPtr.Zero)
				id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_ = JNIEnv.GetMethodID (class_ref, "closeTracker", "(Lcom/google/analytics/tracking/android/Tracker;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_closeTracker_Lcom_google_analytics_tracking_android_Tracker_, new JValue (p0));
		}

		/// <summary>
		/// The only static member. It has an empty handler in its Register attribute and no
		/// virtual/non-virtual split, because static Java methods cannot be overridden from C#.
		/// </summary>
		static IntPtr id_getInstance_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lcom/google/analytics/tracking/android/GoogleAnalytics;", "")]
		public unsafe static global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics GetInstance (global::Android.Content.Context p0)
		{
			// Uses GetStaticMethodID rather than GetMethodID; a static ID is only valid with the
			// static call form used below.
			if (id_getInstance_Landroid_content_Context_ == IntPtr.Zero)
				id_getInstance_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "(Landroid/content/Context;)Lcom/google/analytics/tracking/android/GoogleAnalytics;");
			// GetObject receives the returned local reference with TransferLocalRef, so the
			// wrapper owns it. The Context argument is passed by its Java handle.
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __ret = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getInstance_Landroid_content_Context_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

		static Delegate cb_getTracker_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetGetTracker_Ljava_lang_String_Handler ()
		{
			if (cb_getTracker_Ljava_lang_String_ == null)
				cb_getTracker_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetTracker_Ljava_lang_String_);
			return cb_getTracker_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts the incoming Java string to a C# string without freeing it, since the caller
		/// owns it. It then calls the managed GetTracker and returns the result as a new local
		/// reference.
		/// </summary>
		static IntPtr n_GetTracker_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetTracker (p0));
			return __ret;
		}
#pragma warning restore 0169

		static IntPtr id_getTracker_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='getTracker' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getTracker", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Tracker;", "GetGetTracker_Ljava_lang_String_Handler")]
		public unsafe virtual global::Com.Google.Analytics.Tracking.Android.Tracker GetTracker (string p0)
		{
			if (id_getTracker_Ljava_lang_String_ == IntPtr.Zero)
				id_getTracker_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getTracker", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Tracker;");
			// A C# string has no Java handle, so a local Java string is created for the call. It
			// is freed at the end, once the result has been wrapped.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Google.Analytics.Tracking.Android.Tracker __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Tracker> (JNIEnv.CallObjectMethod  (Handle, id_getTracker_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Tracker> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, id_getTracker_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// Runs after either branch, so the temporary string is released whichever dispatch
			// path was taken.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static Delegate cb_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_;
#pragma warning disable 0169
		static Delegate GetRequestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_Handler ()
		{
			if (cb_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_ == null)
				cb_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RequestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_);
			return cb_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_;
		}

		static void n_RequestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			// The callback handle is wrapped as an IAppOptOutCallback. For a Java-side
			// implementation, the interface's Register attribute names IAppOptOutCallbackInvoker
			// as the type that can front it.
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RequestAppOptOut (p0);
		}
#pragma warning restore 0169

		static IntPtr id_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='requestAppOptOut' and count(parameter)=1 and parameter[1][@type='com.google.analytics.tracking.android.GoogleAnalytics.AppOptOutCallback']]"
		[Register ("requestAppOptOut", "(Lcom/google/analytics/tracking/android/GoogleAnalytics$AppOptOutCallback;)V", "GetRequestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_Handler")]
		public unsafe virtual void RequestAppOptOut (global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback p0)
		{
			// The callback is passed to Java by its handle. IAppOptOutCallback extends
			// IJavaObject, which is what gives every implementation a Handle to pass.
			if (id_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_ == IntPtr.Zero)
				id_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_ = JNIEnv.GetMethodID (class_ref, "requestAppOptOut", "(Lcom/google/analytics/tracking/android/GoogleAnalytics$AppOptOutCallback;)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_requestAppOptOut_Lcom_google_analytics_tracking_android_GoogleAnalytics_AppOptOutCallback_, new JValue (p0));
		}

		static Delegate cb_sendHit_Ljava_util_Map_;
#pragma warning disable 0169
		static Delegate GetSendHit_Ljava_util_Map_Handler ()
		{
			if (cb_sendHit_Ljava_util_Map_ == null)
				cb_sendHit_Ljava_util_Map_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SendHit_Ljava_util_Map_);
			return cb_sendHit_Ljava_util_Map_;
		}

		static void n_SendHit_Ljava_util_Map_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			// The incoming java.util.Map is exposed as an IDictionary<string, string> through
			// JavaDictionary, without taking ownership of the caller's reference.
			global::System.Collections.Generic.IDictionary<string, string> p0 = JavaDictionary<string, string>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SendHit (p0);
		}
#pragma warning restore 0169

		static IntPtr id_sendHit_Ljava_util_Map_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='sendHit' and count(parameter)=1 and parameter[1][@type='java.util.Map<java.lang.String, java.lang.String>']]"
		[Register ("sendHit", "(Ljava/util/Map;)V", "GetSendHit_Ljava_util_Map_Handler")]
		public unsafe virtual void SendHit (global::System.Collections.Generic.IDictionary<string, string> p0)
		{
			if (id_sendHit_Ljava_util_Map_ == IntPtr.Zero)
				id_sendHit_Ljava_util_Map_ = JNIEnv.GetMethodID (class_ref, "sendHit", "(Ljava/util/Map;)V");
			// Turns the dictionary into a local Java Map reference for the call; the reference is
			// deleted once the call returns.
			IntPtr native_p0 = JavaDictionary<string, string>.ToLocalJniHandle (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_sendHit_Ljava_util_Map_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_sendHit_Ljava_util_Map_, new JValue (native_p0));
			// Released after whichever branch ran, since the Java method has already returned by
			// this point.
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_setAppOptOut_Z;
#pragma warning disable 0169
		static Delegate GetSetAppOptOut_ZHandler ()
		{
			if (cb_setAppOptOut_Z == null)
				cb_setAppOptOut_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetAppOptOut_Z);
			return cb_setAppOptOut_Z;
		}

		/// <summary>
		/// Boolean arguments cross JNI by value, so unlike the object parameters above there is
		/// nothing to wrap or release.
		/// </summary>
		static void n_SetAppOptOut_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetAppOptOut (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setAppOptOut_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='setAppOptOut' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setAppOptOut", "(Z)V", "GetSetAppOptOut_ZHandler")]
		public unsafe virtual void SetAppOptOut (bool p0)
		{
			if (id_setAppOptOut_Z == IntPtr.Zero)
				id_setAppOptOut_Z = JNIEnv.GetMethodID (class_ref, "setAppOptOut", "(Z)V");
			// Same exact-type test as every other instance member: virtual call for
			// GoogleAnalytics itself, non-virtual for a managed subclass.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setAppOptOut_Z, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setAppOptOut_Z, new JValue (p0));
		}

		static Delegate cb_setDebug_Z;
#pragma warning disable 0169
		static Delegate GetSetDebug_ZHandler ()
		{
			if (cb_setDebug_Z == null)
				cb_setDebug_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDebug_Z);
			return cb_setDebug_Z;
		}

		static void n_SetDebug_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics> (native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards a Java setDebug call on a managed subclass to its C# SetDebug override.
			__this.SetDebug (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setDebug_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/method[@name='setDebug' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setDebug", "(Z)V", "GetSetDebug_ZHandler")]
		public unsafe virtual void SetDebug (bool p0)
		{
			if (id_setDebug_Z == IntPtr.Zero)
				id_setDebug_Z = JNIEnv.GetMethodID (class_ref, "setDebug", "(Z)V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_setDebug_Z, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_setDebug_Z, new JValue (p0));
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/interface[@name='GoogleAnalytics.AppOptOutCallback']"
		[Register ("com/google/analytics/tracking/android/GoogleAnalytics$AppOptOutCallback", "", "Com.Google.Analytics.Tracking.Android.GoogleAnalytics/IAppOptOutCallbackInvoker")]
		public interface IAppOptOutCallback : global::Android.Runtime.IJavaObject, IDisposable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='GoogleAnalytics']/interface[@name='GoogleAnalytics.AppOptOutCallback']/method[@name='reportAppOptOut' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("reportAppOptOut", "(Z)V", "GetReportAppOptOut_ZHandler:Com.Google.Analytics.Tracking.Android.GoogleAnalytics/IAppOptOutCallbackInvoker, GoogleAnalytics.MonoDroid")]
			void ReportAppOptOut (bool p0);

		}

		/// <summary>
		/// Wraps a Java object that implements AppOptOutCallback so C# can call it through
		/// IAppOptOutCallback. DoNotGenerateAcw means no Java class is produced for this type; it
		/// only fronts existing Java objects.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/analytics/tracking/android/GoogleAnalytics$AppOptOutCallback", DoNotGenerateAcw=true)]
		internal class IAppOptOutCallbackInvoker : global::Java.Lang.Object, global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback {

			/// <summary>
			/// The interface class, resolved once at type initialization and used only by Validate
			/// for the instance-of test.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/google/analytics/tracking/android/GoogleAnalytics$AppOptOutCallback");
			/// <summary>
			/// Global reference to the wrapped object's own runtime class. The constructor sets it,
			/// Dispose releases it, and method IDs are resolved against it.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// Resolves the handle through the runtime's GetObject, with transfer stating who owns
			/// the handle.
			/// </summary>
			public static global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback> (handle, transfer);
			}

			/// <summary>
			/// Runs as the base-constructor argument, before any wrapper state exists. A handle of
			/// the wrong Java type therefore throws InvalidCastException naming both types instead
			/// of producing a wrapper.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.google.analytics.tracking.android.GoogleAnalytics.AppOptOutCallback"));
				return handle;
			}

			/// <summary>
			/// Releases the global class reference and zeroes the field, so a second Dispose skips
			/// the delete, then runs the base Dispose.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IAppOptOutCallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass gives a local reference that does not outlive the current native
				// frame. It is promoted to a global reference for the wrapper's lifetime, and the
				// local one is freed at once.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Points at the wrapped object's actual class rather than at the interface.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return this.class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IAppOptOutCallbackInvoker); }
			}

			static Delegate cb_reportAppOptOut_Z;
#pragma warning disable 0169
			static Delegate GetReportAppOptOut_ZHandler ()
			{
				if (cb_reportAppOptOut_Z == null)
					cb_reportAppOptOut_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_ReportAppOptOut_Z);
				return cb_reportAppOptOut_Z;
			}

			/// <summary>
			/// Java-to-managed path for managed implementations of the interface. The interface's
			/// Register attribute names GetReportAppOptOut_ZHandler on this class, so Java calls to
			/// reportAppOptOut on such objects arrive here and go on to the C# implementation.
			/// </summary>
			static void n_ReportAppOptOut_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.GoogleAnalytics.IAppOptOutCallback> (native__this, JniHandleOwnership.DoNotTransfer);
				__this.ReportAppOptOut (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// An instance field, not static, because it is resolved against this instance's
			/// class_ref, which can differ between wrapped objects.
			/// </summary>
			IntPtr id_reportAppOptOut_Z;
			public unsafe void ReportAppOptOut (bool p0)
			{
				if (id_reportAppOptOut_Z == IntPtr.Zero)
					id_reportAppOptOut_Z = JNIEnv.GetMethodID (class_ref, "reportAppOptOut", "(Z)V");
				// Always a plain virtual call: the wrapped object is a Java implementation, so
				// there is no managed override to bypass.
				JNIEnv.CallVoidMethod  (Handle, id_reportAppOptOut_Z, new JValue (p0));
			}

		}

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.google.analytics.tracking.android']/interface[@name='ExceptionParser']"
	[Register ("com/google/analytics/tracking/android/ExceptionParser", DoNotGenerateAcw=true)]
	internal class IExceptionParserInvoker : global::Java.Lang.Object, global::Com.Google.Analytics.Tracking.Android.IExceptionParser {

		/// <summary>
		/// Class handle for ExceptionParser, used by Validate to reject handles whose objects do
		/// not implement the interface.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/google/analytics/tracking/android/ExceptionParser");
		IntPtr class_ref;

		public static global::Com.Google.Analytics.Tracking.Android.IExceptionParser GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.IExceptionParser> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			// A failed check throws before the base constructor runs, reporting the object's
			// actual Java class name.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.google.analytics.tracking.android.ExceptionParser"));
			return handle;
		}

		/// <summary>
		/// Same order as the callback invoker: the global class reference is released first, then
		/// the base Dispose runs.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IExceptionParserInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// Holds the object's runtime class as a global reference, so the per-instance method
			// ID below can be looked up later from any call.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IExceptionParserInvoker); }
		}

		static Delegate cb_getDescription_Ljava_lang_String_Ljava_lang_Throwable_;
#pragma warning disable 0169
		static Delegate GetGetDescription_Ljava_lang_String_Ljava_lang_Throwable_Handler ()
		{
			if (cb_getDescription_Ljava_lang_String_Ljava_lang_Throwable_ == null)
				cb_getDescription_Ljava_lang_String_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_GetDescription_Ljava_lang_String_Ljava_lang_Throwable_);
			return cb_getDescription_Ljava_lang_String_Ljava_lang_Throwable_;
		}

		/// <summary>
		/// Both arguments are borrowed from the Java caller. The managed GetDescription result is
		/// returned as a new local Java string, which becomes the Java method's return value.
		/// </summary>
		static IntPtr n_GetDescription_Ljava_lang_String_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Google.Analytics.Tracking.Android.IExceptionParser __this = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.IExceptionParser> (native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Throwable p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p1, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.NewString (__this.GetDescription (p0, p1));
			return __ret;
		}
#pragma warning restore 0169

		IntPtr id_getDescription_Ljava_lang_String_Ljava_lang_Throwable_;
		public unsafe string GetDescription (string p0, global::Java.Lang.Throwable p1)
		{
			// Looked up on the object's own class, using the full (String, Throwable) to String
			// signature.
			if (id_getDescription_Ljava_lang_String_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_getDescription_Ljava_lang_String_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "getDescription", "(Ljava/lang/String;Ljava/lang/Throwable;)Ljava/lang/String;");
			// Only the string needs a temporary Java copy; the Throwable is already a Java object
			// and goes by its handle.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// GetString with TransferLocalRef converts the returned Java string and frees its
			// local reference in one step.
			string __ret = JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getDescription_Ljava_lang_String_Ljava_lang_Throwable_, new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			// The temporary argument string is freed only after the result has been read.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	}
}
