// Stand-in for Mono.Android (the Android platform), not the real thing: Application, Activity, Service, dialogs,
// PendingIntent, notifications and location. What the phone would show or start (windows, intents, services,
// notifications) is recorded in Device so the host (the launcher) can print and follow it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>The device as the host sets it up and watches it: storage, fixed values, what was shown and started.</summary>
	public static partial class Device
	{
		public static string DataDir { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data");
		public static string PackageName { get; set; } = "app";
		public static string ApplicationLabel { get; set; } = "app";
		public static string VersionName { get; set; } = "1.0";
		/// <summary>
		/// A fixed string here, returned by both Settings.Secure.GetString and
		/// TelephonyManager.DeviceId; on a real device the Android ID differs from device to
		/// device.
		/// </summary>
		public static string AndroidId { get; set; } = "9774d56d682e549c";

		/// <summary>Open dialogs and popups, in the order shown (the last is on top).</summary>
		public static readonly List<object> Windows = new List<object>();
		/// <summary>Every intent the app started or sent, with its kind (activity, service, broadcast, ...).</summary>
		public static readonly List<KeyValuePair<string, Intent>> Intents = new List<KeyValuePair<string, Intent>>();
		/// <summary>Notifications currently posted, by id.</summary>
		public static readonly SortedDictionary<int, Notification> Notifications = new SortedDictionary<int, Notification>();
		static readonly Dictionary<Type, Service> RunningServices = new Dictionary<Type, Service>();

		/// <summary>Called for an intent that starts an activity, so the host can follow it.</summary>
		public static Action<Intent> ActivityStarter;

		public static void Record(string kind, Intent intent)
		{
			lock (Intents) Intents.Add(new KeyValuePair<string, Intent>(kind, intent));
			if (kind == "activity" && intent.Component != null) ActivityStarter?.Invoke(intent);
		}

		internal static void StartService(Context context, Intent intent)
		{
			Record("service", intent);
			if (intent.Component == null || !typeof(Service).IsAssignableFrom(intent.Component)) return;
			if (!RunningServices.TryGetValue(intent.Component, out var service)) {
				service = (Service)Activator.CreateInstance(intent.Component);
				RunningServices[intent.Component] = service;
				service.OnCreate();
			}
			// The flags are always 0 and the start id is the count of recorded intents. The
			// StartCommandResult is ignored, whereas Android uses it to decide whether a killed
			// service is restarted.
			service.OnStartCommand(intent, 0, Intents.Count);
		}

		internal static bool StopService(Intent intent)
		{
			if (intent.Component == null || !RunningServices.TryGetValue(intent.Component, out var service)) return false;
			RunningServices.Remove(intent.Component);
			service.OnDestroy();
			return true;
		}
	}

	public partial class Application : ContextWrapper
	{
		static Context context;
		public Application() { }
		public Application(IntPtr handle, JniHandleOwnership transfer) : base() { }

		/// <summary>The application context; the host sets it to the app's Application subclass when there is one.</summary>
		public static Context Context { get => context ?? (context = new Application()); set => context = value; }

		public virtual void OnCreate() { }
		public virtual void OnLowMemory() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Label { get; set; }
		public string Icon { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ServiceAttribute : Attribute { public bool Exported { get; set; } }

	public partial class Activity : ContextThemeWrapper
	{
		readonly PhoneWindow window = new PhoneWindow();

		public virtual Intent Intent { get; set; } = new Intent();
		public virtual Window Window => window;
		public virtual View CurrentFocus => window.CurrentFocus;
		public virtual IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
		public bool IsFinishing { get; private set; }
		public Application Application => Application.Context as Application;

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnNewIntent(Intent intent) { }
		public virtual void OnLowMemory() { }
		public virtual void OnBackPressed() { Finish(); }

		/// <summary>
		/// Only sets the flag. Unlike Android, no OnPause, OnStop or OnDestroy follows, so the host
		/// must call the Perform methods itself.
		/// </summary>
		public virtual void Finish() { IsFinishing = true; }
		public virtual void SetContentView(View view) { window.SetContent(view); }
		/// <summary>
		/// Only records the intent. Unlike Android, no result ever comes back to the activity.
		/// </summary>
		public virtual void StartActivityForResult(Intent intent, int requestCode) { Device.Record("activity-for-result", intent); }
		public View FindViewById(int id) { return window.Content?.FindViewById(id); }

		public void RunOnUiThread(Action action)
		{
			if (Device.IsUiThread) action(); else Looper.Enqueue(action, 0);
		}

		// Lifecycle entry points for the host (the platform side calls the protected callbacks through these).
		public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		public void PerformStart() { OnStart(); }
		public void PerformResume() { OnResume(); }
		public void PerformPause() { OnPause(); }
		public void PerformStop() { OnStop(); }
		public void PerformDestroy() { OnDestroy(); window.SetContent(null); }
		public void PerformSaveInstanceState(Bundle outState) { OnSaveInstanceState(outState); }
		public void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
	}

	public static partial class Device
	{
		/// <summary>The thread that pumps the main looper (the host's thread).</summary>
		public static int UiThreadId { get; set; } = Environment.CurrentManagedThreadId;
		internal static bool IsUiThread => Environment.CurrentManagedThreadId == UiThreadId;
	}

	public abstract partial class Service : ContextWrapper
	{
		public virtual void OnCreate() { }
		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) { return StartCommandResult.NotSticky; }
		public abstract IBinder OnBind(Intent intent);
		public virtual void OnDestroy() { }
		public void StopSelf() { Device.StopService(new Intent(this, GetType())); }
		/// <summary>
		/// The start id is ignored and the service stops at once; Android stops it only when the id
		/// matches the most recent start.
		/// </summary>
		public void StopSelf(int startId) { StopSelf(); }
	}

	public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }
	[Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }
	[Flags] public enum PendingIntentFlags { CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000, OneShot = 0x40000000 }

	public sealed partial class PendingIntent : Java.Lang.Object
	{
		readonly Context context;
		readonly string kind;
		public Intent Intent { get; }
		PendingIntent(Context context, string kind, Intent intent) { this.context = context; this.kind = kind; Intent = intent; }

		/// <summary>
		/// The request code and flags are ignored, and each call gives a new object. Android
		/// instead matches an existing equal PendingIntent and applies UpdateCurrent or
		/// CancelCurrent to it.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(context, "activity", intent); }
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(context, "service", intent); }

		public void Send()
		{
			if (kind == "service") Device.StartService(context, Intent);
			else Device.Record(kind, Intent);
		}
	}

	public partial class Notification : Java.Lang.Object
	{
		public Notification() { }
		public int Icon { get; set; }
		public string Title { get; set; }
		public string Text { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public NotificationFlags Flags { get; set; }

		public partial class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification();
			public Builder(Context context) { }
			public Builder SetContentTitle(string title) { n.Title = title; return this; }
			public Builder SetContentText(string text) { n.Text = text; return this; }
			public Builder SetSmallIcon(int icon) { n.Icon = icon; return this; }
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
			/// <summary>
			/// Passing false leaves an AutoCancel flag that is already set, whereas Android clears
			/// it.
			/// </summary>
			public Builder SetAutoCancel(bool autoCancel) { if (autoCancel) n.Flags |= NotificationFlags.AutoCancel; return this; }
			public Notification Build() { return n; }
		}
	}

	[Flags] public enum NotificationFlags { AutoCancel = 16 }

	public partial class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification) { lock (Device.Notifications) Device.Notifications[id] = notification; }
		public void Cancel(int id) { lock (Device.Notifications) Device.Notifications.Remove(id); }
	}

	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

	public partial class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	/// <summary>A window over the activity: shown dialogs are in Device.Windows until dismissed.</summary>
	public partial class Dialog : Java.Lang.Object
	{
		readonly PhoneWindow window = new PhoneWindow();
		internal bool Cancelable = true;
		public string Title { get; private set; }

		public Dialog(Context context) : this(context, 0) { }
		public Dialog(Context context, int theme) { Context = context; }

		public Context Context { get; }
		public virtual Window Window => window;
		public virtual bool IsShowing { get; private set; }
		public event EventHandler CancelEvent, DismissEvent, ShowEvent;

		/// <summary>The view the dialog shows (its content view, or what an AlertDialog builds).</summary>
		public View ContentView => window.Content;

		protected virtual View BuildContent() { return window.Content; }

		public virtual void SetContentView(View view) { window.SetContent(view); }
		public virtual void SetTitle(string title) { Title = title; }
		public virtual void SetCancelable(bool flag) { Cancelable = flag; }
		public virtual void SetCanceledOnTouchOutside(bool cancel) { CanceledOnTouchOutside = cancel; }
		internal bool CanceledOnTouchOutside;

		/// <summary>A touch outside the dialog: it is modal, and cancels when so set.</summary>
		public void TouchOutside() { if (CanceledOnTouchOutside) Cancel(); }

		public virtual void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			window.SetContent(BuildContent());
			lock (Device.Windows) Device.Windows.Add(this);
			ShowEvent?.Invoke(this, EventArgs.Empty);
		}

		public virtual void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			lock (Device.Windows) Device.Windows.Remove(this);
			window.Detach();
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>What the back key does on a shown dialog.</summary>
		public virtual void Cancel()
		{
			// On Android, Cancel still cancels a dialog set not cancelable, since that setting
			// only blocks the back key. Here a non-cancelable dialog ignores Cancel, and
			// TouchOutside too.
			if (!Cancelable) return;
			CancelEvent?.Invoke(this, EventArgs.Empty);
			Dismiss();
		}
	}

	public partial class AlertDialog : Dialog
	{
		readonly Dictionary<int, Button> buttons = new Dictionary<int, Button>();
		View customView;
		string message;
		internal IListAdapter Adapter;
		internal EventHandler<DialogClickEventArgs> AdapterClick;

		public AlertDialog(Context context) : this(context, 0) { }
		public AlertDialog(Context context, int theme) : base(context, theme)
		{
			foreach (DialogButtonType which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
				buttons[(int)which] = new Button(context) { Visibility = ViewStates.Gone };
		}

		public virtual Button GetButton(int whichButton) { return buttons.TryGetValue(whichButton, out var b) ? b : null; }
		public virtual void SetMessage(string message) { this.message = message; }
		public virtual void SetIcon(int iconId) { }
		public virtual void SetView(View view) { customView = view; }
		public virtual void SetButton(string text, EventHandler<DialogClickEventArgs> handler) { SetButton((int)DialogButtonType.Positive, text, handler); }

		public virtual void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			var button = buttons[whichButton];
			button.Text = text;
			button.Visibility = ViewStates.Visible;
			button.DefaultClick = () => { handler?.Invoke(this, new DialogClickEventArgs(whichButton)); Dismiss(); };
		}

		protected override View BuildContent()
		{
			if (ContentView != null && customView == null && message == null && Adapter == null) return ContentView;
			var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
			if (Title != null) root.AddView(new TextView(Context) { Text = Title });
			if (message != null) root.AddView(new TextView(Context) { Text = message });
			if (customView != null) { (customView.Parent as ViewGroup)?.RemoveView(customView); root.AddView(customView); }
			if (Adapter != null) {
				var list = new ListView(Context);
				list.Adapter = Adapter;
				list.ItemClick += (s, e) => { AdapterClick?.Invoke(this, new DialogClickEventArgs(e.Position)); Dismiss(); };
				root.AddView(list);
			}
			foreach (var b in buttons.Values) { (b.Parent as ViewGroup)?.RemoveView(b); root.AddView(b); }
			return root;
		}

		public partial class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;
			public Builder(Context context) : this(context, 0) { }
			public Builder(Context context, int theme) { dialog = new AlertDialog(context, theme); }

			public virtual Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
			public virtual Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
			public virtual Builder SetView(View view) { dialog.SetView(view); return this; }
			/// <summary>
			/// The icon is ignored, as in the dialog's SetIcon, while Android shows it in the
			/// title.
			/// </summary>
			public virtual Builder SetIcon(int iconId) { return this; }
			public virtual Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
			public virtual Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) { dialog.Adapter = adapter; dialog.AdapterClick = handler; return this; }

			/// <summary>
			/// Every call returns the same dialog, whereas Android's Create builds a new one each
			/// time.
			/// </summary>
			public virtual AlertDialog Create() { return dialog; }
			public virtual AlertDialog Show() { dialog.Show(); return dialog; }
		}
	}

	public partial class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context) { }
		public ProgressDialog(Context context, int theme) : base(context, theme) { }
		public bool Indeterminate { get; set; }

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate = true)
		{
			var dialog = new ProgressDialog(context) { Indeterminate = indeterminate };
			dialog.SetTitle(title);
			dialog.SetMessage(message);
			dialog.Show();
			return dialog;
		}
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}

namespace Android.Locations
{
	public partial class Location : Java.Lang.Object
	{
		/// <summary>
		/// The fix time starts at the current time, while a Location made this way on Android has
		/// time 0 until it is set.
		/// </summary>
		public Location(string provider) { Provider = provider; Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
		public string Provider { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public long Time { get; set; }

		public float DistanceTo(Location dest) { return (float)Distance(Latitude, Longitude, dest.Latitude, dest.Longitude); }

		public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
		{
			// Only the distance is written; Android also fills in the bearings when the array has
			// room for them.
			results[0] = (float)Distance(startLatitude, startLongitude, endLatitude, endLongitude);
		}

		// great-circle distance in metres
		static double Distance(double lat1, double lon1, double lat2, double lon2)
		{
			double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
			double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
			// Works on a sphere of radius 6371 km, while Android computes on the WGS84 ellipsoid,
			// so distances differ slightly.
			return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		}
	}

	public enum Availability { OutOfService = 0, TemporarilyUnavailable = 1, Available = 2 }

	public partial interface ILocationListener : IJavaObject
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	/// <summary>Providers and fixes come from the host (Deliver); proximity alerts fire when a fix enters their radius.</summary>
	public partial class LocationManager : Java.Lang.Object
	{
		public const string GpsProvider = "gps";
		public const string NetworkProvider = "network";
		public const string KeyProximityEntering = "entering";

		sealed class Alert { public double Lat, Lon; public float Radius; public PendingIntent Intent; public bool Inside; }
		static readonly List<Alert> Alerts = new List<Alert>();
		static readonly List<KeyValuePair<string, ILocationListener>> Listeners = new List<KeyValuePair<string, ILocationListener>>();
		static readonly HashSet<ILocationListener> Single = new HashSet<ILocationListener>();
		static Location last;

		/// <summary>Providers the device has switched on.</summary>
		public static readonly HashSet<string> EnabledProviders = new HashSet<string> { GpsProvider, NetworkProvider };

		public bool IsProviderEnabled(string provider) { return EnabledProviders.Contains(provider); }

		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			// The provider, minimum time and minimum distance are ignored, so every host fix
			// reaches every listener. Registering a listener again adds it twice, where Android
			// replaces the earlier request.
			lock (Listeners) Listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
		}

		public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper)
		{
			lock (Listeners) Single.Add(listener);
			RequestLocationUpdates(provider, 0, 0, listener);
		}

		public void AddProximityAlert(double latitude, double longitude, float radius, long expiration, PendingIntent intent)
		{
			// The expiration is ignored, so an alert lasts until it is removed, unlike Android.
			lock (Alerts) Alerts.Add(new Alert { Lat = latitude, Lon = longitude, Radius = radius, Intent = intent });
		}

		/// <summary>
		/// Matches by reference, so only the same PendingIntent instance that was added removes the
		/// alert, unlike Android's equality match.
		/// </summary>
		public void RemoveProximityAlert(PendingIntent intent) { lock (Alerts) Alerts.RemoveAll(a => a.Intent == intent); }

		/// <summary>The host's fix: listeners hear it on the UI thread, proximity alerts fire on entering or leaving.</summary>
		public static void Deliver(double latitude, double longitude)
		{
			var fix = last = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude };
			List<KeyValuePair<string, ILocationListener>> listeners;
			lock (Listeners) {
				listeners = Listeners.ToList();
				Listeners.RemoveAll(l => Single.Remove(l.Value));
			}
			foreach (var l in listeners) Looper.Enqueue(() => l.Value.OnLocationChanged(fix), 0);
			List<Alert> alerts;
			lock (Alerts) alerts = Alerts.ToList();
			foreach (var a in alerts) {
				bool inside = fix.DistanceTo(new Location(GpsProvider) { Latitude = a.Lat, Longitude = a.Lon }) <= a.Radius;
				if (inside == a.Inside) continue;
				a.Inside = inside;
				a.Intent.Intent.PutExtra(KeyProximityEntering, inside);
				Looper.Enqueue(a.Intent.Send, 0);
			}
		}
	}
}
