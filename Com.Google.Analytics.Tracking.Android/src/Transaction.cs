/*
 * Binds the Java Transaction class and its nested Builder, Item and Item.Builder classes so C# can
 * read and build transactions through JNI. Each getter or method looks up its Java method ID once,
 * caches it in a static field, and then calls into Java on the wrapped Handle. Java strings passed
 * in are created as local references and deleted after the call. Results come back as local
 * references that the conversion helpers take over. A Transaction or Item is made by constructing
 * a builder, calling its setters and then Build, which wraps the returned Java object in a managed
 * peer; items are attached with AddItem.
 */
using System;
using Android.Runtime;

namespace Com.Google.Analytics.Tracking.Android {
	[global::Android.Runtime.Register ("com/google/analytics/tracking/android/Transaction", DoNotGenerateAcw=true)]
	public sealed class Transaction : Java.Lang.Object {
		/// <summary>
		/// Holds the Java class reference; class_ref fills it through JNIEnv.FindClass on first
		/// use, and later reads reuse the cached value.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Lets GetObject wrap an existing Java Transaction reference, as Builder.Build does;
		/// transfer says whether this peer takes over that reference.
		/// </summary>
		internal Transaction (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/analytics/tracking/android/Transaction", ref java_class_handle);
			}
		}
		/// <summary>
		/// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
		/// managed type this binding stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Transaction); }
		}

		/// <summary>
		/// Method ID for getAffiliation, zero until the first read. Every getter and method in
		/// these classes follows this fetch-once-then-call pattern, so each ID is looked up once
		/// per class rather than once per instance.
		/// </summary>
		static IntPtr id_getAffiliation;
		public string Affiliation {
			[global::Android.Runtime.Register ("getAffiliation", "()Ljava/lang/String;", "GetGetAffiliationHandler")]
			get {
				if (id_getAffiliation == IntPtr.Zero)
					id_getAffiliation = JNIEnv.GetMethodID (class_ref, "getAffiliation", "()Ljava/lang/String;");
				// CallObjectMethod returns a local reference to a java.lang.String.
				// TransferLocalRef lets GetString convert it and release that reference, so
				// repeated reads don't pile up local references.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle,  id_getAffiliation), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getCurrencyCode;
		public string CurrencyCode {
			[global::Android.Runtime.Register ("getCurrencyCode", "()Ljava/lang/String;", "GetGetCurrencyCodeHandler")]
			get {
				if (id_getCurrencyCode == IntPtr.Zero)
					id_getCurrencyCode = JNIEnv.GetMethodID (class_ref, "getCurrencyCode", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle,  id_getCurrencyCode), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getItems;
		/// <summary>
		/// Wraps the returned java.util.List as an IList of Item peers. The signature
		/// ()Ljava/util/List; carries no element type, so the Item type argument is what decides
		/// how elements are wrapped.
		/// </summary>
		public global::System.Collections.Generic.IList<global::Com.Google.Analytics.Tracking.Android.Transaction.Item> Items {
			[global::Android.Runtime.Register ("getItems", "()Ljava/util/List;", "GetGetItemsHandler")]
			get {
				if (id_getItems == IntPtr.Zero)
					id_getItems = JNIEnv.GetMethodID (class_ref, "getItems", "()Ljava/util/List;");
				return global::Android.Runtime.JavaList<global::Com.Google.Analytics.Tracking.Android.Transaction.Item>.FromJniHandle (JNIEnv.CallObjectMethod (Handle,  id_getItems), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_getShippingCostInMicros;
		public long ShippingCostInMicros {
			[global::Android.Runtime.Register ("getShippingCostInMicros", "()J", "GetGetShippingCostInMicrosHandler")]
			get {
				if (id_getShippingCostInMicros == IntPtr.Zero)
					id_getShippingCostInMicros = JNIEnv.GetMethodID (class_ref, "getShippingCostInMicros", "()J");
				// The signature ()J means no arguments and a Java long result, which
				// CallLongMethod returns directly as a C# long with no reference to release.
				return JNIEnv.CallLongMethod (Handle,  id_getShippingCostInMicros);
			}
		}

		static IntPtr id_getTotalCostInMicros;
		public long TotalCostInMicros {
			[global::Android.Runtime.Register ("getTotalCostInMicros", "()J", "GetGetTotalCostInMicrosHandler")]
			get {
				if (id_getTotalCostInMicros == IntPtr.Zero)
					id_getTotalCostInMicros = JNIEnv.GetMethodID (class_ref, "getTotalCostInMicros", "()J");
				return JNIEnv.CallLongMethod (Handle,  id_getTotalCostInMicros);
			}
		}

		static IntPtr id_getTotalTaxInMicros;
		public long TotalTaxInMicros {
			[global::Android.Runtime.Register ("getTotalTaxInMicros", "()J", "GetGetTotalTaxInMicrosHandler")]
			get {
				if (id_getTotalTaxInMicros == IntPtr.Zero)
					id_getTotalTaxInMicros = JNIEnv.GetMethodID (class_ref, "getTotalTaxInMicros", "()J");
				return JNIEnv.CallLongMethod (Handle,  id_getTotalTaxInMicros);
			}
		}

		static IntPtr id_getTransactionId;
		public string TransactionId {
			[global::Android.Runtime.Register ("getTransactionId", "()Ljava/lang/String;", "GetGetTransactionIdHandler")]
			get {
				if (id_getTransactionId == IntPtr.Zero)
					id_getTransactionId = JNIEnv.GetMethodID (class_ref, "getTransactionId", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle,  id_getTransactionId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static IntPtr id_addItem_Lcom_google_analytics_tracking_android_Transaction_Item_;
		/// <summary>
		/// In the JNI descriptor, Transaction$Item is the Java name of the nested Item class, and
		/// (L...;)V reads as one object argument with a void result.
		/// </summary>
		[global::Android.Runtime.Register ("addItem", "(Lcom/google/analytics/tracking/android/Transaction$Item;)V", "")]
		public void AddItem (global::Com.Google.Analytics.Tracking.Android.Transaction.Item p0)
		{
			if (id_addItem_Lcom_google_analytics_tracking_android_Transaction_Item_ == IntPtr.Zero)
				id_addItem_Lcom_google_analytics_tracking_android_Transaction_Item_ = JNIEnv.GetMethodID (class_ref, "addItem", "(Lcom/google/analytics/tracking/android/Transaction$Item;)V");
			// The item's Java object is passed through its handle in a JValue. Because the result
			// is void, nothing comes back and no reference needs releasing.
			JNIEnv.CallVoidMethod (Handle,  id_addItem_Lcom_google_analytics_tracking_android_Transaction_Item_, new JValue (p0));
		}

		/// <summary>
		/// Peer for the Java Transaction.Builder. It is created with two required values, then
		/// configured by setters that return a builder, and finished with Build.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/analytics/tracking/android/Transaction$Builder", DoNotGenerateAcw=true)]
		public sealed class Builder : Java.Lang.Object {
			internal static IntPtr java_class_handle;
			internal Builder (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/google/analytics/tracking/android/Transaction$Builder", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Builder); }
			}

			/// <summary>
			/// Signature (Ljava/lang/String;J)V decodes as a String and then a long, returning
			/// void, matching p0 and p1 in that order.
			/// </summary>
			static IntPtr id_ctor_Ljava_lang_String_J;
			[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;J)V", "")]
			public Builder (string p0, long p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A handle that is already present means a Java object is already bound to this
				// peer, so no second Java object is created.
				if (Handle != IntPtr.Zero)
					return;

				// The managed string becomes a Java local reference that must be deleted on every
				// way out, and both paths below delete it after their call.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				if (GetType () != typeof (Builder)) {
					SetHandle (
							JNIEnv.CreateInstance (GetType (), "(Ljava/lang/String;J)V", new JValue (native_p0), new JValue (p1)),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.DeleteLocalRef (native_p0);
					return;
				}

				// Looks up the <init> constructor ID once and creates the Java object with
				// NewObject. SetHandle with TransferLocalRef makes this peer the owner of the new
				// reference.
				if (id_ctor_Ljava_lang_String_J == IntPtr.Zero)
					id_ctor_Ljava_lang_String_J = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;J)V");
				SetHandle (
						JNIEnv.NewObject (class_ref, id_ctor_Ljava_lang_String_J, new JValue (native_p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				// Deleted only after NewObject returns, because the constructor still needs the
				// string. Deleting this local reference does not affect what the new Java object
				// holds.
				JNIEnv.DeleteLocalRef (native_p0);
			}

			static IntPtr id_build;
			[global::Android.Runtime.Register ("build", "()Lcom/google/analytics/tracking/android/Transaction;", "")]
			public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction Build ()
			{
				if (id_build == IntPtr.Zero)
					id_build = JNIEnv.GetMethodID (class_ref, "build", "()Lcom/google/analytics/tracking/android/Transaction;");
				// GetObject wraps the returned Java Transaction, or matches it to an existing
				// peer, and takes ownership of the local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction> (JNIEnv.CallObjectMethod (Handle, id_build), JniHandleOwnership.TransferLocalRef);
			}

			static IntPtr id_setAffiliation_Ljava_lang_String_;
			[global::Android.Runtime.Register ("setAffiliation", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Transaction$Builder;", "")]
			public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction.Builder SetAffiliation (string p0)
			{
				if (id_setAffiliation_Ljava_lang_String_ == IntPtr.Zero)
					id_setAffiliation_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setAffiliation", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Transaction$Builder;");
				IntPtr native_p0 = JNIEnv.NewString (p0);
				// Returns the builder that Java hands back, wrapped by GetObject, so calls can be
				// chained, e.g. new Builder(id,
				// cost).SetAffiliation(a).SetCurrencyCode(c).Build().
				global::Com.Google.Analytics.Tracking.Android.Transaction.Builder __ret = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction.Builder> (JNIEnv.CallObjectMethod (Handle, id_setAffiliation_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				// The argument string is released only after the call has returned and its result
				// has been wrapped, so Java never sees a deleted reference.
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			static IntPtr id_setCurrencyCode_Ljava_lang_String_;
			[global::Android.Runtime.Register ("setCurrencyCode", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Transaction$Builder;", "")]
			public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction.Builder SetCurrencyCode (string p0)
			{
				if (id_setCurrencyCode_Ljava_lang_String_ == IntPtr.Zero)
					id_setCurrencyCode_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setCurrencyCode", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Transaction$Builder;");
				// Same steps as SetAffiliation: convert, call, wrap the returned builder, then
				// delete the argument's local reference.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				global::Com.Google.Analytics.Tracking.Android.Transaction.Builder __ret = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction.Builder> (JNIEnv.CallObjectMethod (Handle, id_setCurrencyCode_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			static IntPtr id_setShippingCostInMicros_J;
			[global::Android.Runtime.Register ("setShippingCostInMicros", "(J)Lcom/google/analytics/tracking/android/Transaction$Builder;", "")]
			public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction.Builder SetShippingCostInMicros (long p0)
			{
				if (id_setShippingCostInMicros_J == IntPtr.Zero)
					id_setShippingCostInMicros_J = JNIEnv.GetMethodID (class_ref, "setShippingCostInMicros", "(J)Lcom/google/analytics/tracking/android/Transaction$Builder;");
				// A long argument needs no local reference, so unlike the string setters there is
				// nothing to delete after the call.
				return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction.Builder> (JNIEnv.CallObjectMethod (Handle, id_setShippingCostInMicros_J, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			}

			static IntPtr id_setTotalTaxInMicros_J;
			[global::Android.Runtime.Register ("setTotalTaxInMicros", "(J)Lcom/google/analytics/tracking/android/Transaction$Builder;", "")]
			public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction.Builder SetTotalTaxInMicros (long p0)
			{
				if (id_setTotalTaxInMicros_J == IntPtr.Zero)
					id_setTotalTaxInMicros_J = JNIEnv.GetMethodID (class_ref, "setTotalTaxInMicros", "(J)Lcom/google/analytics/tracking/android/Transaction$Builder;");
				// Sets the tax value with the same long-argument path as SetShippingCostInMicros
				// and returns the builder for chaining.
				return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction.Builder> (JNIEnv.CallObjectMethod (Handle, id_setTotalTaxInMicros_J, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Peer for the Java Transaction.Item, exposing read-only getters. Instances come from
		/// Item.Builder.Build or from the Transaction's Items list.
		/// </summary>
		[global::Android.Runtime.Register ("com/google/analytics/tracking/android/Transaction$Item", DoNotGenerateAcw=true)]
		public sealed class Item : Java.Lang.Object {
			internal static IntPtr java_class_handle;
			internal Item (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/google/analytics/tracking/android/Transaction$Item", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Item); }
			}

			static IntPtr id_getCategory;
			public string Category {
				[global::Android.Runtime.Register ("getCategory", "()Ljava/lang/String;", "GetGetCategoryHandler")]
				get {
					if (id_getCategory == IntPtr.Zero)
						id_getCategory = JNIEnv.GetMethodID (class_ref, "getCategory", "()Ljava/lang/String;");
					// Same string-getter path as Transaction.Affiliation, but the method ID is
					// cached separately because it belongs to the Item class.
					return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle,  id_getCategory), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr id_getName;
			public string Name {
				[global::Android.Runtime.Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
				get {
					if (id_getName == IntPtr.Zero)
						id_getName = JNIEnv.GetMethodID (class_ref, "getName", "()Ljava/lang/String;");
					return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle,  id_getName), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr id_getPriceInMicros;
			/// <summary>
			/// Read as a Java long through the ()J path; the value is passed through unchanged, as
			/// Quantity below is.
			/// </summary>
			public long PriceInMicros {
				[global::Android.Runtime.Register ("getPriceInMicros", "()J", "GetGetPriceInMicrosHandler")]
				get {
					if (id_getPriceInMicros == IntPtr.Zero)
						id_getPriceInMicros = JNIEnv.GetMethodID (class_ref, "getPriceInMicros", "()J");
					return JNIEnv.CallLongMethod (Handle,  id_getPriceInMicros);
				}
			}

			static IntPtr id_getQuantity;
			public long Quantity {
				[global::Android.Runtime.Register ("getQuantity", "()J", "GetGetQuantityHandler")]
				get {
					if (id_getQuantity == IntPtr.Zero)
						id_getQuantity = JNIEnv.GetMethodID (class_ref, "getQuantity", "()J");
					return JNIEnv.CallLongMethod (Handle,  id_getQuantity);
				}
			}

			static IntPtr id_getSKU;
			/// <summary>
			/// Reads the Java getSKU result through the same string-getter path used by Category
			/// and Name.
			/// </summary>
			public string SKU {
				[global::Android.Runtime.Register ("getSKU", "()Ljava/lang/String;", "GetGetSKUHandler")]
				get {
					if (id_getSKU == IntPtr.Zero)
						id_getSKU = JNIEnv.GetMethodID (class_ref, "getSKU", "()Ljava/lang/String;");
					return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle,  id_getSKU), JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Builds an Item from two strings and two longs, with SetProductCategory as its only
			/// optional setter.
			/// </summary>
			[global::Android.Runtime.Register ("com/google/analytics/tracking/android/Transaction$Item$Builder", DoNotGenerateAcw=true)]
			public sealed class Builder : Java.Lang.Object {
				internal static IntPtr java_class_handle;
				internal Builder (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
				{
				}
				/// <summary>
				/// Signature (Ljava/lang/String;Ljava/lang/String;JJ)V reads as two Strings and
				/// then two longs, matching p0 to p3 in order.
				/// </summary>
				static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_String_JJ;
				[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;JJ)V", "")]
				public Builder (string p0, string p1, long p2, long p3) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
				{
					if (Handle != IntPtr.Zero)
						return;

					// Both strings are converted before the branch, so each exit path below must
					// delete both local references, and each does.
					IntPtr native_p0 = JNIEnv.NewString (p0);
					IntPtr native_p1 = JNIEnv.NewString (p1);
					if (GetType () != typeof (Builder)) {
						SetHandle (
								JNIEnv.CreateInstance (GetType (), "(Ljava/lang/String;Ljava/lang/String;JJ)V", new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)),
								JniHandleOwnership.TransferLocalRef);
						JNIEnv.DeleteLocalRef (native_p0);
						JNIEnv.DeleteLocalRef (native_p1);
						return;
					}

					if (id_ctor_Ljava_lang_String_Ljava_lang_String_JJ == IntPtr.Zero)
						id_ctor_Ljava_lang_String_Ljava_lang_String_JJ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Ljava/lang/String;JJ)V");
					// Creates the Java Item.Builder directly from the cached constructor ID, and
					// this peer takes ownership of the result.
					SetHandle (
							JNIEnv.NewObject (class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_JJ, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)),
							JniHandleOwnership.TransferLocalRef);
					// Released after NewObject returns. The long arguments p2 and p3 were passed
					// by value and need no cleanup.
					JNIEnv.DeleteLocalRef (native_p0);
					JNIEnv.DeleteLocalRef (native_p1);
				}

				/// <summary>
				/// Declared after the constructor, but because it is a lazily filled static
				/// property, the constructor's use of it works regardless of declaration order.
				/// </summary>
				internal static IntPtr class_ref {
					get {
						return JNIEnv.FindClass ("com/google/analytics/tracking/android/Transaction$Item$Builder", ref java_class_handle);
					}
				}

				protected override IntPtr ThresholdClass {
					get { return class_ref; }
				}

				protected override global::System.Type ThresholdType {
					get { return typeof (Builder); }
				}

				static IntPtr id_build;
				[global::Android.Runtime.Register ("build", "()Lcom/google/analytics/tracking/android/Transaction$Item;", "")]
				public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction.Item Build ()
				{
					if (id_build == IntPtr.Zero)
						id_build = JNIEnv.GetMethodID (class_ref, "build", "()Lcom/google/analytics/tracking/android/Transaction$Item;");
					// Returns the built Item as a managed peer, ready to pass to
					// Transaction.AddItem.
					return global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction.Item> (JNIEnv.CallObjectMethod (Handle, id_build), JniHandleOwnership.TransferLocalRef);
				}

				static IntPtr id_setProductCategory_Ljava_lang_String_;
				[global::Android.Runtime.Register ("setProductCategory", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Transaction$Item$Builder;", "")]
				public unsafe global::Com.Google.Analytics.Tracking.Android.Transaction.Item.Builder SetProductCategory (string p0)
				{
					if (id_setProductCategory_Ljava_lang_String_ == IntPtr.Zero)
						id_setProductCategory_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setProductCategory", "(Ljava/lang/String;)Lcom/google/analytics/tracking/android/Transaction$Item$Builder;");
					IntPtr native_p0 = JNIEnv.NewString (p0);
					// Wraps the builder that Java returns so that setting the category can be
					// chained before Build.
					global::Com.Google.Analytics.Tracking.Android.Transaction.Item.Builder __ret = global::Java.Lang.Object.GetObject<global::Com.Google.Analytics.Tracking.Android.Transaction.Item.Builder> (JNIEnv.CallObjectMethod (Handle, id_setProductCategory_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
					// Deleted after the call and the wrapping, matching the release order in the
					// Transaction.Builder setters.
					JNIEnv.DeleteLocalRef (native_p0);
					return __ret;
				}
			}
		}
	}
}
