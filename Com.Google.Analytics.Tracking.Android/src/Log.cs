/*
 * A static C# facade over a Java logging class, reached through JNI: every public member resolves
 * a static Java method once, caches its method ID and calls it against the Java class handle. The
 * string-taking methods share one sequence: cache the method ID, convert the managed string into a
 * Java local reference, make the call, release the reference and return the Java int unchanged.
 * SetDebug and IsDebugEnabled follow the same lookup-then-call pattern with a boolean instead of a
 * string.
 */
using System;
using Android.Runtime;

namespace Com.Google.Analytics.Tracking.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']"
	[global::Android.Runtime.RegisterAttribute("com/google/analytics/tracking/android/Log", DoNotGenerateAcw=true)]
	public class Log : global::Java.Lang.Object {
		/// <summary>
		/// Cached handle for the Java class, zero until class_ref first resolves it; shared by
		/// every member below.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass takes the field by ref, so the class lookup happens on first use and
				// later calls reuse the stored handle.
				return JNIEnv.FindClass ("com/google/analytics/tracking/android/Log", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java.Lang.Object base reads this to learn which Java class this binding stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Paired with ThresholdClass so the base type can tell this exact managed type from a
		/// managed subclass.
		/// </summary>
		protected override Type ThresholdType {
			get { return typeof (Log); }
		}

		/// <summary>
		/// Wraps an existing Java reference; transfer tells the base whether this wrapper takes
		/// ownership of that handle or must make its own.
		/// </summary>
		protected Log (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID cache for isDebugEnabled; IntPtr.Zero means the lookup has not run yet.
		/// </summary>
		static IntPtr id_isDebugEnabled;
		public static bool IsDebugEnabled {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='isDebugEnabled' and count(parameter)=0]"
			[Register ("isDebugEnabled", "()Z", "GetIsDebugEnabledHandler")]
			get {
				// The JNI signature "()Z" means no arguments and a Java boolean result, which must
				// match the Java method exactly or the lookup fails.
				if (id_isDebugEnabled == IntPtr.Zero)
					id_isDebugEnabled = JNIEnv.GetStaticMethodID (class_ref, "isDebugEnabled", "()Z");
				// The Java boolean comes back as a C# bool, so the value is read on each get and
				// is not cached on the managed side.
				return JNIEnv.CallStaticBooleanMethod (class_ref, id_isDebugEnabled);
			}
		}

		/// <summary>
		/// Each Java method gets its own ID field; reusing one field across methods would call the
		/// wrong Java method.
		/// </summary>
		static IntPtr id_d_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='d' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("d", "(Ljava/lang/String;)I", "")]
		public static int D (string p0)
		{
			// "(Ljava/lang/String;)I" is one String argument returning int; the lookup runs only
			// on the first call.
			if (id_d_Ljava_lang_String_ == IntPtr.Zero)
				id_d_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "d", "(Ljava/lang/String;)I");
			// The managed string is copied into a new Java string that exists only as a JNI local
			// reference.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// JValue wraps the reference as the single jobject argument; the int result is kept so
			// the reference can be freed before returning.
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_d_Ljava_lang_String_, new JValue (native_p0));
			// Released straight after the call: a managed loop that calls this without returning
			// to Java would otherwise keep adding entries to the limited JNI local reference
			// table.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Same call sequence as D; only the Java method name differs, so the two must keep
		/// separate ID caches.
		/// </summary>
		static IntPtr id_dDebug_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='dDebug' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("dDebug", "(Ljava/lang/String;)I", "")]
		public static int DDebug (string p0)
		{
			if (id_dDebug_Ljava_lang_String_ == IntPtr.Zero)
				id_dDebug_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "dDebug", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_dDebug_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Cache for e; it follows the same string-in, int-out path as D.
		/// </summary>
		static IntPtr id_e_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='e' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("e", "(Ljava/lang/String;)I", "")]
		public static int E (string p0)
		{
			if (id_e_Ljava_lang_String_ == IntPtr.Zero)
				id_e_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "e", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_e_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_eDebug_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='eDebug' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("eDebug", "(Ljava/lang/String;)I", "")]
		public static int EDebug (string p0)
		{
			// As with every method here, the name and signature passed to GetStaticMethodID must
			// match the Register attribute above.
			if (id_eDebug_Ljava_lang_String_ == IntPtr.Zero)
				id_eDebug_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "eDebug", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_eDebug_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_i_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='i' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("i", "(Ljava/lang/String;)I", "")]
		public static int I (string p0)
		{
			if (id_i_Ljava_lang_String_ == IntPtr.Zero)
				id_i_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "i", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_i_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_iDebug_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='iDebug' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("iDebug", "(Ljava/lang/String;)I", "")]
		public static int IDebug (string p0)
		{
			if (id_iDebug_Ljava_lang_String_ == IntPtr.Zero)
				id_iDebug_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "iDebug", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_iDebug_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Cache for setDebug, keyed to the boolean signature rather than a String one.
		/// </summary>
		static IntPtr id_setDebug_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='setDebug' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setDebug", "(Z)V", "")]
		public static void SetDebug (bool p0)
		{
			// "(Z)V" is one Java boolean argument and no result.
			if (id_setDebug_Z == IntPtr.Zero)
				id_setDebug_Z = JNIEnv.GetStaticMethodID (class_ref, "setDebug", "(Z)V");
			// A bool goes into JValue directly, so no Java object is created and there is no local
			// reference to release.
			JNIEnv.CallStaticVoidMethod (class_ref, id_setDebug_Z, new JValue (p0));
		}

		static IntPtr id_v_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='v' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("v", "(Ljava/lang/String;)I", "")]
		public static int V (string p0)
		{
			if (id_v_Ljava_lang_String_ == IntPtr.Zero)
				id_v_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "v", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_v_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_vDebug_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='vDebug' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("vDebug", "(Ljava/lang/String;)I", "")]
		public static int VDebug (string p0)
		{
			if (id_vDebug_Ljava_lang_String_ == IntPtr.Zero)
				id_vDebug_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "vDebug", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// The int from Java is passed back unchanged; this wrapper does not interpret it.
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_vDebug_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_w_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='w' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("w", "(Ljava/lang/String;)I", "")]
		public static int W (string p0)
		{
			if (id_w_Ljava_lang_String_ == IntPtr.Zero)
				id_w_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "w", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_w_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		static IntPtr id_wDebug_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='Log']/method[@name='wDebug' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("wDebug", "(Ljava/lang/String;)I", "")]
		public static int WDebug (string p0)
		{
			// The last of the string wrappers; any new one needs its own ID field, lookup,
			// NewString and DeleteLocalRef in this order.
			if (id_wDebug_Ljava_lang_String_ == IntPtr.Zero)
				id_wDebug_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "wDebug", "(Ljava/lang/String;)I");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			int __ret = JNIEnv.CallStaticIntMethod (class_ref, id_wDebug_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

	}
}
