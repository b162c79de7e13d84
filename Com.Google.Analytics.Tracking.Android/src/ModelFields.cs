/*
 * String keys mirrored from static fields of a Java class, exposed as C# constants so managed code
 * can use them without any JNI call. Each Register attribute names the Java field a constant
 * corresponds to, and the constant holds that field's string value. Because these are C# const
 * fields, their values are compiled into any assembly that reads them, so changing one takes
 * effect there only after that code is rebuilt. The class itself only wraps Java instances handed
 * to it by the runtime, since its single constructor is internal and it is sealed.
 */
using System;
using Android.Runtime;

namespace Com.Google.Analytics.Tracking.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.analytics.tracking.android']/class[@name='ModelFields']"
	[global::Android.Runtime.RegisterAttribute ("com/google/analytics/tracking/android/ModelFields", DoNotGenerateAcw = true)]
	public sealed class ModelFields : Java.Lang.Object {
		/// <summary>
		/// Register ties each constant to its Java field name, while the C# name uses Pascal case;
		/// the string value is what callers actually get. This value starts with capitals unlike
		/// most others, and ordinary C# string comparison is case-sensitive, so "appuid" would not
		/// match it.
		/// </summary>
		[global::Android.Runtime.Register ("ANDROID_APP_UID")]
		public const string AndroidAppUid = "AppUID";

		[global::Android.Runtime.Register ("ANONYMIZE_IP")]
		public const string AnonymizeIp = "anonymizeIp";

		[global::Android.Runtime.Register ("API_VERSION")]
		public const string ApiVersion = "apiVersion";

		[global::Android.Runtime.Register ("APP_ID")]
		public const string AppId = "appId";

		[global::Android.Runtime.Register ("APP_INSTALLER_ID")]
		public const string AppInstallerId = "appInstallerId";

		[global::Android.Runtime.Register ("APP_NAME")]
		public const string AppName = "appName";

		/// <summary>
		/// AppScreen holds the same string as Description, so any map keyed by these constants
		/// treats the two as one entry and a value stored under one is read back under the other.
		/// </summary>
		[global::Android.Runtime.Register ("APP_SCREEN")]
		public const string AppScreen = "description";

		[global::Android.Runtime.Register ("APP_VERSION")]
		public const string AppVersion = "appVersion";

		/// <summary>
		/// The value here is all lower case, unlike AppVersion's camel case, so the two differ by
		/// more than their suffix.
		/// </summary>
		[global::Android.Runtime.Register ("APP_VIEW")]
		public const string AppView = "appview";

		/// <summary>
		/// Several values are much shorter than their names, such as this one and QueueTime; keep
		/// them exactly as written, since the key is the value, not the C# name.
		/// </summary>
		[global::Android.Runtime.Register ("CACHE_BUSTER")]
		public const string CacheBuster = "z";

		[global::Android.Runtime.Register ("CAMPAIGN")]
		public const string Campaign = "campaign";

		[global::Android.Runtime.Register ("CAMPAIGN_CONTENT")]
		public const string CampaignContent = "campaignContent";

		[global::Android.Runtime.Register ("CAMPAIGN_ID")]
		public const string CampaignId = "campaignId";

		[global::Android.Runtime.Register ("CAMPAIGN_KEYWORD")]
		public const string CampaignKeyword = "campaignKeyword";

		[global::Android.Runtime.Register ("CAMPAIGN_MEDIUM")]
		public const string CampaignMedium = "campaignMedium";

		[global::Android.Runtime.Register ("CAMPAIGN_NAME")]
		public const string CampaignName = "campaignName";

		[global::Android.Runtime.Register ("CAMPAIGN_SOURCE")]
		public const string CampaignSource = "campaignSource";

		[global::Android.Runtime.Register ("CLIENT_ID")]
		public const string ClientId = "clientId";

		[global::Android.Runtime.Register ("CONTENT_GROUPING")]
		public const string ContentGrouping = "contentGrouping";

		[global::Android.Runtime.Register ("CUSTOM_DIMENSION")]
		public const string CustomDimension = "customDimension";

		[global::Android.Runtime.Register ("CUSTOM_METRIC")]
		public const string CustomMetric = "customMetric";

		[global::Android.Runtime.Register ("DCLID")]
		public const string Dclid = "dclid";

		/// <summary>
		/// Same value as AppScreen; see the note there before giving either a distinct value.
		/// </summary>
		[global::Android.Runtime.Register ("DESCRIPTION")]
		public const string Description = "description";

		[global::Android.Runtime.Register ("ENCODING")]
		public const string Encoding = "encoding";

		[global::Android.Runtime.Register ("EVENT")]
		public const string Event = "event";

		[global::Android.Runtime.Register ("EVENT_ACTION")]
		public const string EventAction = "eventAction";

		[global::Android.Runtime.Register ("EVENT_CATEGORY")]
		public const string EventCategory = "eventCategory";

		[global::Android.Runtime.Register ("EVENT_LABEL")]
		public const string EventLabel = "eventLabel";

		[global::Android.Runtime.Register ("EVENT_VALUE")]
		public const string EventValue = "eventValue";

		/// <summary>
		/// The C# name Exception shadows System.Exception inside this class, so code written here
		/// must qualify the System type to mean it.
		/// </summary>
		[global::Android.Runtime.Register ("EXCEPTION")]
		public const string Exception = "exception";

		[global::Android.Runtime.Register ("EXCEPTION_THREAD_NAME")]
		public const string ExceptionThreadName = "exceptionThreadName";

		[global::Android.Runtime.Register ("EX_DESCRIPTION")]
		public const string ExDescription = "exDescription";

		[global::Android.Runtime.Register ("EX_FATAL")]
		public const string ExFatal = "exFatal";

		[global::Android.Runtime.Register ("FLASH_VERSION")]
		public const string FlashVersion = "flashVersion";

		[global::Android.Runtime.Register ("GCLID")]
		public const string Gclid = "gclid";

		/// <summary>
		/// This value contains an underscore while its neighbours use camel case, so it cannot be
		/// rebuilt from the C# name.
		/// </summary>
		[global::Android.Runtime.Register ("GMOB_T")]
		public const string GmobT = "gmob_t";

		[global::Android.Runtime.Register ("HIT_TYPE")]
		public const string HitType = "hitType";

		[global::Android.Runtime.Register ("ITEM")]
		public const string Item = "item";

		[global::Android.Runtime.Register ("ITEM_CATEGORY")]
		public const string ItemCategory = "itemCategory";

		[global::Android.Runtime.Register ("ITEM_CODE")]
		public const string ItemCode = "itemCode";

		[global::Android.Runtime.Register ("ITEM_NAME")]
		public const string ItemName = "itemName";

		[global::Android.Runtime.Register ("ITEM_PRICE")]
		public const string ItemPrice = "itemPrice";

		[global::Android.Runtime.Register ("ITEM_QUANTITY")]
		public const string ItemQuantity = "itemQuantity";

		[global::Android.Runtime.Register ("JAVA_ENABLED")]
		public const string JavaEnabled = "javaEnabled";

		[global::Android.Runtime.Register ("LANGUAGE")]
		public const string Language = "language";

		[global::Android.Runtime.Register ("NON_INTERACTION")]
		public const string NonInteraction = "nonInteraction";

		[global::Android.Runtime.Register ("PAGE")]
		public const string Page = "page";

		[global::Android.Runtime.Register ("QUEUE_TIME")]
		public const string QueueTime = "qt";

		[global::Android.Runtime.Register ("RAW_EXCEPTION")]
		public const string RawException = "rawException";

		[global::Android.Runtime.Register ("REFERRER")]
		public const string Referrer = "referrer";

		[global::Android.Runtime.Register ("SAMPLE_RATE")]
		public const string SampleRate = "sampleRate";

		[global::Android.Runtime.Register ("SCREEN_COLORS")]
		public const string ScreenColors = "screenColors";

		[global::Android.Runtime.Register ("SCREEN_RESOLUTION")]
		public const string ScreenResolution = "screenResolution";

		[global::Android.Runtime.Register ("SESSION_CONTROL")]
		public const string SessionControl = "sessionControl";

		[global::Android.Runtime.Register ("SOCIAL")]
		public const string Social = "social";

		[global::Android.Runtime.Register ("SOCIAL_ACTION")]
		public const string SocialAction = "socialAction";

		[global::Android.Runtime.Register ("SOCIAL_NETWORK")]
		public const string SocialNetwork = "socialNetwork";

		[global::Android.Runtime.Register ("SOCIAL_TARGET")]
		public const string SocialTarget = "socialTarget";

		[global::Android.Runtime.Register ("TIMING")]
		public const string Timing = "timing";

		[global::Android.Runtime.Register ("TIMING_CATEGORY")]
		public const string TimingCategory = "timingCategory";

		[global::Android.Runtime.Register ("TIMING_LABEL")]
		public const string TimingLabel = "timingLabel";

		[global::Android.Runtime.Register ("TIMING_VALUE")]
		public const string TimingValue = "timingValue";

		[global::Android.Runtime.Register ("TIMING_VAR")]
		public const string TimingVar = "timingVar";

		[global::Android.Runtime.Register ("TITLE")]
		public const string Title = "title";

		[global::Android.Runtime.Register ("TRACKING_ID")]
		public const string TrackingId = "trackingId";

		/// <summary>
		/// The value is an abbreviation rather than the camel-case form of the name, unlike the
		/// other Transaction keys below it.
		/// </summary>
		[global::Android.Runtime.Register ("TRANSACTION")]
		public const string Transaction = "tran";

		[global::Android.Runtime.Register ("TRANSACTION_AFFILIATION")]
		public const string TransactionAffiliation = "transactionAffiliation";

		[global::Android.Runtime.Register ("TRANSACTION_ID")]
		public const string TransactionId = "transactionId";

		[global::Android.Runtime.Register ("TRANSACTION_SHIPPING")]
		public const string TransactionShipping = "transactionShipping";

		[global::Android.Runtime.Register ("TRANSACTION_TAX")]
		public const string TransactionTax = "transactionTax";

		[global::Android.Runtime.Register ("TRANSACTION_TOTAL")]
		public const string TransactionTotal = "transactionTotal";

		[global::Android.Runtime.Register ("USE_SECURE")]
		public const string UseSecure = "useSecure";

		[global::Android.Runtime.Register ("VIEWPORT_SIZE")]
		public const string ViewportSize = "viewportSize";

		/// <summary>
		/// Cached JNI class handle for ModelFields, zero until class_ref first resolves it;
		/// declared new so this class has its own field and does not share one with a base type.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				// FindClass fills java_class_handle on first use by ref and returns the stored
				// handle afterwards.
				return JNIEnv.FindClass ("com/google/analytics/tracking/android/ModelFields", ref java_class_handle);
			}
		}

		/// <summary>
		/// Tells the Java.Lang.Object base which Java class this wrapper represents.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Reported together with ThresholdClass so the base type can recognise instances of
		/// exactly this managed type.
		/// </summary>
		protected override Type ThresholdType {
			get { return typeof (ModelFields); }
		}

		/// <summary>
		/// Internal, so code outside this assembly cannot construct the wrapper; transfer decides
		/// whether the wrapper takes ownership of javaReference.
		/// </summary>
		internal ModelFields (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
