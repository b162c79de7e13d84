// Stand-in for Mono.Android (the Android platform), not the real thing: Context, Intent, SharedPreferences,
// package/resources, OS (Bundle, Handler, Looper, Build), settings, telephony, location and data-set observers.
// Preferences persist as files in the data folder the host chooses; device values are fixed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Views.InputMethods;

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string InputMethodService = "input_method";
		public const string TelephonyService = "phone";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string WindowService = "window";

		public abstract AssetManager Assets { get; }
		public abstract ContentResolver ContentResolver { get; }
		public abstract PackageManager PackageManager { get; }
		public abstract Resources Resources { get; }
		public abstract string PackageName { get; }
		public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);
		public abstract Java.Lang.Object GetSystemService(string name);
		public abstract void SetTheme(int resid);
		public abstract void StartActivity(Intent intent);
	}

	public partial class ContextWrapper : Context
	{
		static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>();

		public override AssetManager Assets => new AssetManager();
		public override ContentResolver ContentResolver => new ContentResolver();
		public override PackageManager PackageManager => new DevicePackageManager();
		public override Resources Resources => new Resources();
		public override string PackageName => Device.PackageName;
		public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return new SharedPreferences(name); }
		public override void SetTheme(int resid) { }

		public override Java.Lang.Object GetSystemService(string name)
		{
			lock (Services) {
				if (!Services.TryGetValue(name, out var service)) {
					switch (name) {
						case InputMethodService: service = new InputMethodManager(); break;
						case TelephonyService: service = new TelephonyManager(); break;
						case LocationService: service = new Android.Locations.LocationManager(); break;
						case NotificationService: service = new NotificationManager(); break;
						case WindowService: service = new Android.Views.WindowManager(); break;
					}
					Services[name] = service;
				}
				return service;
			}
		}

		/// <summary>
		/// Only records the intent. Android throws when a non-Activity context starts an activity
		/// without the NewTask flag, and no such check is made here.
		/// </summary>
		public override void StartActivity(Intent intent) { Device.Record("activity", intent); }
	}

	public partial class ComponentName : Java.Lang.Object { }
	public partial class ContentResolver : Java.Lang.Object { }

	public enum FileCreationMode { Private = 0 }

	public partial interface ISharedPreferences : IJavaObject
	{
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		int GetInt(string key, int defValue);
		string GetString(string key, string defValue);
		bool Contains(string key);
	}

	public partial interface ISharedPreferencesEditor : IJavaObject
	{
		ISharedPreferencesEditor Clear();
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
	}

	/// <summary>Preferences kept as one JSON file per name in the data folder: values are stored as "type:text".</summary>
	sealed partial class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
	{
		static readonly object Sync = new object();
		readonly string path;
		readonly List<Action<Dictionary<string, string>>> edits = new List<Action<Dictionary<string, string>>>();

		public SharedPreferences(string name) { path = System.IO.Path.Combine(Device.DataDir, "shared_prefs", name + ".json"); }

		Dictionary<string, string> Load()
		{
			lock (Sync) return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		string Get(string key, char type)
		{
			// A value stored under another type gives null and so the default, whereas Android
			// throws ClassCastException.
			return Load().TryGetValue(key, out var v) && v[0] == type ? v.Substring(2) : null;
		}

		public ISharedPreferencesEditor Edit() { return new SharedPreferences(System.IO.Path.GetFileNameWithoutExtension(path)); }
		public bool Contains(string key) { return Load().ContainsKey(key); }
		public bool GetBoolean(string key, bool defValue) { var v = Get(key, 'b'); return v == null ? defValue : bool.Parse(v); }
		public int GetInt(string key, int defValue) { var v = Get(key, 'i'); return v == null ? defValue : int.Parse(v); }
		public string GetString(string key, string defValue) { return Get(key, 's') ?? defValue; }

		ISharedPreferencesEditor Put(string key, char type, string value)
		{
			edits.Add(d => d[key] = type + ":" + value);
			return this;
		}

		public ISharedPreferencesEditor Clear() { edits.Add(d => d.Clear()); return this; }
		public ISharedPreferencesEditor Remove(string key) { edits.Add(d => d.Remove(key)); return this; }
		public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, 'b', value.ToString()); }
		public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, 'i', value.ToString()); }
		public ISharedPreferencesEditor PutString(string key, string value) { return value == null ? Remove(key) : Put(key, 's', value); }

		public bool Commit()
		{
			lock (Sync) {
				var values = Load();
				// Edits run in the order they were made, so a Clear after a Put wipes that Put.
				// Android runs Clear first, before the other edits of the same editor.
				foreach (var edit in edits) edit(values);
				edits.Clear();
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
				File.WriteAllText(path, JsonSerializer.Serialize(values));
			}
			return true;
		}
	}

	public partial class Intent : Java.Lang.Object
	{
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionMain = "android.intent.action.MAIN";
		readonly Dictionary<string, object> extras = new Dictionary<string, object>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = type; }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public Type Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public IDictionary<string, object> Extras => extras;

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, long value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, double value) { extras[name] = value; return this; }
		public void RemoveExtra(string name) { extras.Remove(name); }

		T Extra<T>(string name, T defaultValue) { return extras.TryGetValue(name, out var v) && v is T t ? t : defaultValue; }
		public virtual int GetIntExtra(string name, int defaultValue) { return Extra(name, defaultValue); }
		public virtual bool GetBooleanExtra(string name, bool defaultValue) { return Extra(name, defaultValue); }

		public override string ToString()
		{
			var what = Action ?? Component?.Name ?? "intent";
			if (Data != null) what += " " + Data;
			if (extras.Count > 0) what += " {" + string.Join(", ", extras.Select(e => e.Key + "=" + e.Value)) + "}";
			return what;
		}
	}

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, SingleTop = 0x20000000 }
}

namespace Android.Content.PM
{
	[Flags] public enum ConfigChanges { Orientation = 0x80, KeyboardHidden = 0x20, Keyboard = 0x10, ScreenSize = 0x400 }
	[Flags] public enum PackageInfoFlags { MetaData = 0x80 }
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

	public partial class ApplicationInfo : Java.Lang.Object { }

	public partial class PackageInfo : Java.Lang.Object
	{
		public ApplicationInfo ApplicationInfo { get; set; } = new ApplicationInfo();
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	public abstract partial class PackageManager : Java.Lang.Object
	{
		public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);
		public abstract string GetApplicationLabel(ApplicationInfo info);
	}

	sealed class DevicePackageManager : PackageManager
	{
		/// <summary>
		/// Any package name gets the host's version with version code 1, whereas Android throws
		/// NameNotFoundException for an unknown package.
		/// </summary>
		public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) { return new PackageInfo { VersionName = Device.VersionName, VersionCode = 1 }; }
		public override string GetApplicationLabel(ApplicationInfo info) { return Device.ApplicationLabel; }
	}
}

namespace Android.Content.Res
{
	public sealed partial class AssetManager : Java.Lang.Object { }

	/// <summary>Resolves any id with no resource file.</summary>
	public partial class Resources : Java.Lang.Object
	{
		public virtual Color GetColor(int id) { return Color.Black; }
		public virtual Drawable GetDrawable(int id) { return new ResourceDrawable(id); }
		/// <summary>
		/// Every id resolves here: colours are black and a string is "@" plus the id, where Android
		/// throws NotFoundException for an id with no resource.
		/// </summary>
		public virtual string GetString(int id) { return "@" + id; }
		public virtual Android.Util.DisplayMetrics DisplayMetrics => new Android.Util.DisplayMetrics();
	}
}

namespace Android.Net
{
	public abstract partial class Uri : Java.Lang.Object
	{
		public static Uri Parse(string uriString) { return new StringUri { Text = uriString }; }
		sealed class StringUri : Uri { public string Text; public override string ToString() { return Text; } }
	}
}

namespace Android.OS
{
	public partial class Build : Java.Lang.Object
	{
		public static string Model => "Stand-in phone";

		public partial class VERSION : Java.Lang.Object
		{
			/// <summary>
			/// The SDK level is fixed at 18, whatever the host runs on.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.JellyBeanMr2;
			public static string Release => "4.3";
		}
	}

	public enum BuildVersionCodes { HoneycombMr2 = 13, IceCreamSandwich = 14, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18 }

	public sealed partial class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();
		public string GetString(string key) { return Values.TryGetValue(key, out var v) ? v : null; }
		public void PutString(string key, string value) { Values[key] = value; }
		public ICollection<string> KeySet() { return Values.Keys; }
	}

	public partial interface IBinder : IJavaObject { }

	/// <summary>The one UI thread's queue: work posted from any thread runs, in order of due time, when the host pumps it.</summary>
	public partial class Looper : Java.Lang.Object
	{
		sealed class Item { public long Due, Seq; public Action Action; }
		static readonly List<Item> Queue = new List<Item>();
		static long seq;
		static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();

		public static Looper MainLooper { get; } = new Looper();

		internal static long Now => Clock.ElapsedMilliseconds;

		internal static bool Enqueue(Action action, long delayMillis)
		{
			lock (Queue) {
				Queue.Add(new Item { Due = Now + Math.Max(0, delayMillis), Seq = ++seq, Action = action });
				Monitor.PulseAll(Queue);
			}
			return true;
		}

		internal static void Remove(Action action)
		{
			lock (Queue) Queue.RemoveAll(i => i.Action == action);
		}

		/// <summary>Runs everything that is due now, in order; returns how many items ran.</summary>
		public static int RunPending()
		{
			int count = 0;
			while (true) {
				Item next;
				lock (Queue) {
					next = Queue.Where(i => i.Due <= Now).OrderBy(i => i.Due).ThenBy(i => i.Seq).FirstOrDefault();
					if (next == null) return count;
					Queue.Remove(next);
				}
				next.Action();
				count++;
			}
		}

		/// <summary>Blocks up to the given time until an item is queued or due.</summary>
		public static void WaitForWork(int millis)
		{
			lock (Queue) {
				long due = Queue.Count == 0 ? millis : Math.Max(0, Queue.Min(i => i.Due) - Now);
				if (due > 0) Monitor.Wait(Queue, (int)Math.Min(due, millis));
			}
		}
	}

	public partial class Handler : Java.Lang.Object
	{
		public Handler() { }
		/// <summary>
		/// The looper is ignored, and every handler posts to the single queue the host pumps,
		/// instead of to its looper's thread.
		/// </summary>
		public Handler(Looper looper) { }
		public bool Post(Action action) { return Looper.Enqueue(action, 0); }
		public bool PostDelayed(Action action, long delayMillis) { return Looper.Enqueue(action, delayMillis); }
		public void RemoveCallbacks(Action action) { Looper.Remove(action); }
	}

	public static partial class Process
	{
		public static int MyPid() { return Environment.ProcessId; }
		/// <summary>
		/// Only records the call, and the process keeps running, unlike Android.
		/// </summary>
		public static void KillProcess(int pid) { Device.Record("kill-process", new Android.Content.Intent("kill " + pid)); }
	}
}

namespace Android.Provider
{
	public sealed partial class Settings : Java.Lang.Object
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

		public sealed partial class Secure : Java.Lang.Object
		{
			public const string AndroidId = "android_id";
			public static string GetString(Android.Content.ContentResolver resolver, string name) { return name == AndroidId ? Device.AndroidId : null; }
		}
	}
}

namespace Android.Telephony
{
	public enum PhoneType { None = 0, Gsm = 1, Cdma = 2, Sip = 3 }

	public partial class TelephonyManager : Java.Lang.Object
	{
		public virtual PhoneType PhoneType => PhoneType.Gsm;
		/// <summary>
		/// Returns the Android ID, whereas a real GSM phone reports its IMEI here.
		/// </summary>
		public virtual string DeviceId => Device.AndroidId;
	}
}

namespace Android.Database
{
	public abstract partial class Observable : Java.Lang.Object
	{
		protected readonly List<Java.Lang.Object> Observers = new List<Java.Lang.Object>();
		/// <summary>
		/// A null or already registered observer is silently ignored, where Android throws for
		/// both. Unregistering an unknown observer also throws on Android, but does nothing here.
		/// </summary>
		public virtual void RegisterObserver(Java.Lang.Object observer) { if (observer != null && !Observers.Contains(observer)) Observers.Add(observer); }
		public virtual void UnregisterObserver(Java.Lang.Object observer) { Observers.Remove(observer); }
	}

	public partial class DataSetObservable : Observable
	{
		public virtual void NotifyChanged() { foreach (DataSetObserver o in Observers.ToArray()) o.OnChanged(); }
	}

	public abstract partial class DataSetObserver : Java.Lang.Object
	{
		public virtual void OnChanged() { }
	}
}
