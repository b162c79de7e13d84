// The host's part (the launcher): not part of the app. It does what the phone does around the app: starts the
// activity marked MainLauncher (after the Application subclass, if any), pumps the UI thread, prints the screen
// as text, and delivers taps, typing, the back key, location fixes, scanned codes and notifications.
// Tests drive the app through this class; Program.cs reads the same commands from standard input.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Launcher
{
	public class Host
	{
		// where the app's settings repository keeps its preferences (006 AndroidSettingsRepository)
		const string SettingsName = "veltenex.settings", ServerUrlKey = "ServerUrl";
		const string StateFile = "saved_state.json";

		readonly Stack<Activity> activities = new Stack<Activity>();
		readonly List<object> numbered = new List<object>();
		readonly Assembly app;
		static readonly Dictionary<int, string> DrawableNames = new Dictionary<int, string>();

		/// <summary>Exceptions thrown by the app on the UI thread (the phone would have shown a crash).</summary>
		public readonly List<Exception> Errors = new List<Exception>();

		public Activity Activity => activities.Count == 0 ? null : activities.Peek();

		public Host(string dataDir, string serverUrl = null, Assembly app = null)
		{
			this.app = app ?? FindApp();
			Device.DataDir = Path.GetFullPath(dataDir);
			// the app's ApplicationData folder, as on the phone: files/.config in its data folder
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(Device.DataDir, "files", ".config")).FullName);
			Directory.CreateDirectory(Device.DataDir);
			Device.UiThreadId = Environment.CurrentManagedThreadId;
			Device.PackageName = this.app.GetName().Name;
			Device.ApplicationLabel = this.app.GetName().Name;
			Device.VersionName = this.app.GetName().Version?.ToString(3) ?? "1.0";
			Device.ActivityStarter = Follow;
			HttpWatch.Start();
			// names of drawable ids (the app's generated Resource.Drawable), to tell image buttons apart
			foreach (var field in this.app.GetTypes().Where(t => t.Name == "Drawable" && t.DeclaringType?.Name == "Resource").SelectMany(t => t.GetFields()))
				if (field.GetValue(null) is int id) DrawableNames.TryAdd(id, field.Name);
			if (serverUrl != null)
				Application.Context.GetSharedPreferences(SettingsName, FileCreationMode.Private).Edit().PutString(ServerUrlKey, serverUrl).Commit();
		}

		static Assembly FindApp()
		{
			var dir = AppContext.BaseDirectory;
			foreach (var file in Directory.GetFiles(dir, "*.dll")) {
				try { Assembly.LoadFrom(file); } catch (BadImageFormatException) { }
			}
			return AppDomain.CurrentDomain.GetAssemblies().First(a => MainActivityType(a) != null);
		}

		static System.Type MainActivityType(Assembly a)
		{
			try {
				return a.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			} catch (ReflectionTypeLoadException) { return null; }
		}

		/// <summary>Starts the app as the launcher icon does; a state saved by Stop is handed to OnCreate.</summary>
		public void Start()
		{
			var appType = app.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
			if (appType != null) {
				var application = (Application)(appType.GetConstructor(System.Type.EmptyTypes) != null
					? Activator.CreateInstance(appType)
					: Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
				Application.Context = application;
				Run(application.OnCreate);
			}
			Bundle saved = null;
			var statePath = Path.Combine(Device.DataDir, StateFile);
			if (File.Exists(statePath)) {
				saved = new Bundle();
				foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(statePath)))
					saved.PutString(pair.Key, pair.Value);
				File.Delete(statePath);
			}
			Launch(MainActivityType(app), new Intent(Intent.ActionMain), saved);
		}

		void Launch(System.Type type, Intent intent, Bundle saved)
		{
			var current = Activity;
			if (current != null) Run(current.PerformPause);
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			activities.Push(activity);
			Run(() => activity.PerformCreate(saved));
			Run(activity.PerformStart);
			Run(activity.PerformResume);
			Pump();
		}

		// An intent that names an activity: a running one of that type gets it as its new intent, else it starts.
		void Follow(Intent intent)
		{
			if (!typeof(Activity).IsAssignableFrom(intent.Component)) return;
			var running = activities.FirstOrDefault(a => a.GetType() == intent.Component);
			if (running == null) { new Handler().Post(() => Launch(intent.Component, intent, null)); return; }
			new Handler().Post(() => {
				while (Activity != running) Finish(Activity);
				Run(running.PerformPause);
				running.Intent = intent;
				Run(() => running.PerformNewIntent(intent));
				Run(running.PerformResume);
			});
		}

		void Finish(Activity activity)
		{
			Run(activity.PerformPause);
			Run(activity.PerformStop);
			Run(activity.PerformDestroy);
			activities.Pop();
			if (Activity != null) Run(Activity.PerformResume);
		}

		void Run(Action action)
		{
			try { action(); } catch (Exception e) { Crash(e); }
		}

		// an exception the app left unhandled on the UI thread: as on the phone, the runtime hands it to the app's
		// AppDomain.UnhandledException handlers (the host then goes on, to show it)
		void Crash(Exception e)
		{
			Errors.Add(e);
			System.Runtime.ExceptionServices.ExceptionHandling.RaiseAppDomainUnhandledExceptionEvent(e);
		}

		/// <summary>Runs the UI work that is due now (and what it posts), as the main looper would.</summary>
		public void Pump()
		{
			while (true) {
				int ran;
				try { ran = Looper.RunPending(); } catch (Exception e) { Crash(e); continue; }
				if (ran == 0) break;
			}
			var top = Activity;
			if (top != null && top.IsFinishing) Finish(top);
		}

		/// <summary>Waits until no request is in flight and the UI thread has had nothing to do for a while.</summary>
		public void Wait(int timeoutMillis = 30000, int quietMillis = 600)
		{
			var clock = Stopwatch.StartNew();
			long lastWork = 0;
			while (clock.ElapsedMilliseconds < timeoutMillis) {
				int ran;
				try { ran = Looper.RunPending(); } catch (Exception e) { Crash(e); ran = 1; }
				if (ran > 0 || HttpWatch.InFlight > 0 || ThreadPool.PendingWorkItemCount > 0) lastWork = clock.ElapsedMilliseconds;
				else if (clock.ElapsedMilliseconds - lastWork >= quietMillis) break;
				Looper.WaitForWork(50);
			}
			Pump();
		}

		// ---- the screen ----

		/// <summary>The screen as text: windows from the top, then the activity; interactive views numbered.</summary>
		public string Screen()
		{
			Pump();
			numbered.Clear();
			var sb = new StringBuilder();
			List<object> windows;
			lock (Device.Windows) windows = Device.Windows.ToList();
			windows.Reverse();
			foreach (var window in windows) {
				if (window is Dialog dialog) {
					sb.AppendLine("== dialog" + (dialog.Title != null ? ": " + dialog.Title : "") + " ==");
					Render(dialog.ContentView, sb, 1);
				} else if (window is PopupWindow popup) {
					sb.AppendLine("== popup ==");
					Render(popup.ContentView, sb, 1);
				}
			}
			if (windows.Count > 0) sb.AppendLine("== screen ==");
			if (Activity == null) sb.AppendLine("(no activity: the app has finished)");
			else Render(Activity.Window.DecorView, sb, 0);
			foreach (var e in Errors)
				sb.AppendLine("error: " + e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", (e.StackTrace ?? "").Split('\n').Take(4)));
			Errors.Clear();
			return sb.ToString();
		}

		int Number(object target)
		{
			numbered.Add(target);
			return numbered.Count;
		}

		void Render(View view, StringBuilder sb, int depth)
		{
			if (view == null || view.Visibility != ViewStates.Visible) return;
			var pad = new string(' ', depth * 2);
			bool row = view.Parent is AdapterView list && list.IsSelectableRow(view);
			if (view is MapView map) {
				sb.AppendLine(pad + "map" + (map.Map.CameraPosition != null ? " at " + map.Map.CameraPosition.Target : ""));
				foreach (var marker in map.Map.Markers)
					sb.AppendLine($"{pad}  [{Number(marker)}] marker \"{marker.Title}\" at {marker.Position}" + (marker.InfoWindowShown ? " (info shown)" : ""));
				for (int i = 0; i < map.ChildCount; i++) Render(map.GetChildAt(i), sb, depth + 1);
				return;
			}
			if (view is ViewGroup group && !(view is Android.Webkit.WebView)) {
				if (row || (view.HasClickHandler && view.Enabled)) {
					sb.AppendLine($"{pad}[{Number(view)}] " + (view is ICheckable c && c.Checked ? "[x] " : "") + Summary(view) + (view.Enabled ? "" : " (disabled)"));
					RenderInteractive(group, sb, depth + 1);
					return;
				}
				if (view is ProgressBar) return;
				for (int i = 0; i < group.ChildCount; i++) {
					var child = group.GetChildAt(i);
					if (group.IsChildShown(child)) Render(child, sb, depth);
				}
				return;
			}
			var line = Describe(view);
			if (line == null) return;
			if (row || IsInteractive(view)) line = $"[{Number(view)}] " + line;
			sb.AppendLine(pad + line);
		}

		// inside a tappable row: only the views that take input of their own
		void RenderInteractive(ViewGroup group, StringBuilder sb, int depth)
		{
			for (int i = 0; i < group.ChildCount; i++) {
				var child = group.GetChildAt(i);
				if (child.Visibility != ViewStates.Visible || !group.IsChildShown(child)) continue;
				if (IsInteractive(child) || child is MapView || child is AdapterView || (child is ViewGroup && child.HasClickHandler)) Render(child, sb, depth);
				else if (child is ViewGroup g) RenderInteractive(g, sb, depth);
			}
		}

		static bool IsInteractive(View view)
		{
			return view.Enabled && (view.HasClickHandler || view is EditText || view is CompoundButton || view is ICheckable || (view is RatingBar r && !r.IsIndicator && (r.HasChangeListener || r.HasTouchHandler)) || HandlesTouch(view));
		}

		// a plain view of the app that reads touches itself (a slider, say): it takes drags
		static bool HandlesTouch(View view)
		{
			return !(view is ViewGroup) && view.GetType().GetMethod("OnTouchEvent").DeclaringType.Assembly != typeof(View).Assembly;
		}

		static string Summary(View view)
		{
			var texts = new List<string>();
			Collect(view, texts);
			return texts.Count == 0 ? "(row)" : string.Join(" | ", texts);
		}

		static void Collect(View view, List<string> texts)
		{
			if (view.Visibility != ViewStates.Visible) return;
			if (view is ViewGroup g) {
				for (int i = 0; i < g.ChildCount; i++) if (g.IsChildShown(g.GetChildAt(i))) Collect(g.GetChildAt(i), texts);
			} else if (!IsInteractive(view)) {
				var d = Describe(view);
				if (d != null && (!d.StartsWith("(") || view is TextView t && !string.IsNullOrEmpty(t.Text) && d.StartsWith(t.Text))) texts.Add(d);
			}
		}

		static string Describe(View view)
		{
			var state = new List<string>();
			string text = null;
			if (view is TextView tv) {
				text = tv.Text;
				if ((tv.InputType & InputTypes.TextVariationPassword) == InputTypes.TextVariationPassword || tv.TransformationMethod is Android.Text.Method.PasswordTransformationMethod)
					text = new string('•', text.Length);
				if (view is EditText) {
					text = "edit \"" + text + "\"";
					if (!string.IsNullOrEmpty(tv.Hint)) state.Add("hint: " + tv.Hint);
				}
				if (!string.IsNullOrEmpty(tv.Error)) state.Add("error: " + tv.Error);
			}
			if (view is ICheckable c) text = (c.Checked ? "[x] " : "[ ] ") + text;
			if (view is RatingBar rb) text = $"rating {rb.Rating}/{rb.NumStars}";
			else if (view is ProgressBar pb) text = pb.Indeterminate ? "(busy)" : $"progress {pb.Progress}/{pb.Max}";
			if (view is ImageView picture && picture.Drawable is Android.Graphics.Drawables.BitmapDrawable bitmap && !(bitmap is Android.Graphics.Drawables.ResourceDrawable) && bitmap.Bitmap != null)
				text = $"image {bitmap.Bitmap.Width}x{bitmap.Bitmap.Height}";
			if (HandlesTouch(view)) text = "(drag area)";
			if (view is ImageView image && view.HasClickHandler)
				text = "(image " + ((image.Drawable ?? view.Background) is Android.Graphics.Drawables.ResourceDrawable r && DrawableNames.TryGetValue(r.Id, out var name) ? name : "button") + ")";
			if (view is Android.Webkit.WebView web) text = "web page " + (web.Url ?? "(html)");
			if (string.IsNullOrEmpty(text)) return IsInteractive(view) ? "(button)" : null;
			if (!view.Enabled) state.Add("disabled");
			if (view.IsFocused) state.Add("focused");
			return text.Replace("\n", " / ") + (state.Count > 0 ? " (" + string.Join(", ", state) + ")" : "");
		}

		// ---- input ----

		object Target(int n)
		{
			if (numbered.Count == 0) Screen();
			if (n < 1 || n > numbered.Count) throw new ArgumentException("no view numbered " + n + " on the screen");
			return numbered[n - 1];
		}

		/// <summary>Taps the view numbered n in the last Screen().</summary>
		public void Tap(int n)
		{
			var target = Target(n);
			if (target is Marker marker) {
				var map = FindMap(marker);
				Run(() => map?.ClickMarker(marker));
			} else {
				var view = (View)target;
				var root = view.RootView;
				// windows are modal: a touch below the top one only tells that one it was touched outside
				object top;
				lock (Device.Windows) top = Device.Windows.LastOrDefault();
				var topRoot = top is Dialog d ? d.ContentView : (top as PopupWindow)?.ContentView;
				if (top != null && topRoot != root) {
					Run(() => { if (top is Dialog dialog) dialog.TouchOutside(); else ((PopupWindow)top).TouchOutside(); });
					Pump();
					return;
				}
				View.TouchTarget = view;
				long now = Android.Views.Animations.AnimationUtils.CurrentAnimationTimeMillis();
				try {
					Run(() => root.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, now, now)));
					Run(() => root.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, now, now + 80)));
				} finally { View.TouchTarget = null; }
			}
			Pump();
		}

		/// <summary>Taps the first numbered view whose line contains the text.</summary>
		public void Tap(string text)
		{
			var screen = Screen().Split('\n');
			var line = screen.FirstOrDefault(l => l.TrimStart().StartsWith("[") && l.Contains(text, StringComparison.OrdinalIgnoreCase));
			if (line == null) throw new ArgumentException("nothing to tap shows \"" + text + "\"");
			var t = line.TrimStart();
			Tap(int.Parse(t.Substring(1, t.IndexOf(']') - 1)));
		}

		GoogleMap FindMap(Marker marker)
		{
			var found = new List<GoogleMap>();
			void Walk(View v)
			{
				if (v is MapView m) found.Add(m.Map);
				if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) Walk(g.GetChildAt(i));
			}
			Walk(Activity.Window.DecorView);
			return found.FirstOrDefault(m => m.Markers.Contains(marker));
		}

		/// <summary>Taps the field numbered n and types the text into it (replacing what it held); a rating bar takes a number.</summary>
		public void Type(int n, string text)
		{
			var target = Target(n);
			if (target is RatingBar bar) { Run(() => bar.SetRating(float.Parse(text, System.Globalization.CultureInfo.InvariantCulture), true)); Pump(); return; }
			if (!(target is TextView field)) throw new ArgumentException("view " + n + " takes no text");
			Tap(n);
			Run(() => field.Text = text);
			if (field is EditText edit) Run(() => edit.SetSelection(text.Length));
			Pump();
		}

		/// <summary>Drags a finger across view n, from one place to another given as parts (0 to 1) of its width.</summary>
		public void Drag(int n, float from, float to)
		{
			if (!(Target(n) is View view)) throw new ArgumentException("view " + n + " takes no drag");
			long now = Android.Views.Animations.AnimationUtils.CurrentAnimationTimeMillis();
			MotionEvent At(MotionEventActions action, float part, long time)
			{
				var e = new MotionEvent(action, now, time);
				e.OffsetLocation(part * view.Width - e.GetX(), 0);
				return e;
			}
			View.TouchTarget = view;
			try {
				Run(() => view.DispatchTouchEvent(At(MotionEventActions.Down, from, now)));
				Run(() => view.DispatchTouchEvent(At(MotionEventActions.Move, (from + to) / 2, now + 50)));
				Run(() => view.DispatchTouchEvent(At(MotionEventActions.Up, to, now + 100)));
			} finally { View.TouchTarget = null; }
			Pump();
		}

		/// <summary>Presses the keyboard's action key (search, done…) in the field numbered n.</summary>
		public void Enter(int n)
		{
			if (!(Target(n) is TextView field)) throw new ArgumentException("view " + n + " takes no text");
			Run(() => field.OnEditorAction(field.ImeOptions));
			Pump();
		}

		/// <summary>The back key: closes the top dialog or popup, else goes to the activity.</summary>
		public void Back()
		{
			object top;
			lock (Device.Windows) top = Device.Windows.LastOrDefault();
			if (top is Dialog dialog) Run(dialog.Cancel);
			else if (top is PopupWindow popup) Run(popup.Dismiss);
			else if (Activity != null) Run(Activity.OnBackPressed);
			Pump();
		}

		/// <summary>A location fix from the device's GPS.</summary>
		public void Location(double latitude, double longitude)
		{
			LocationManager.Deliver(latitude, longitude);
			Pump();
		}

		/// <summary>The camera reads a barcode: the open scanner (if any) gets the code.</summary>
		public bool Scan(string code)
		{
			bool delivered = false;
			Run(() => delivered = ZXing.Mobile.ZXingSurfaceView.DeliverScan(code));
			Pump();
			return delivered;
		}

		public string Notifications()
		{
			lock (Device.Notifications)
				return string.Concat(Device.Notifications.Values.Select((n, i) => $"[{i + 1}] {n.Title}: {n.Text}\n"));
		}

		/// <summary>Opens the n-th posted notification: its intent goes where it points.</summary>
		public void OpenNotification(int n)
		{
			KeyValuePair<int, Notification> entry;
			lock (Device.Notifications) entry = Device.Notifications.ElementAt(n - 1);
			if ((entry.Value.Flags & NotificationFlags.AutoCancel) != 0)
				lock (Device.Notifications) Device.Notifications.Remove(entry.Key);
			Run(() => entry.Value.ContentIntent?.Send());
			Pump();
		}

		/// <summary>The intents the app started or sent (dialled numbers, opened links, activities, services).</summary>
		public string Intents()
		{
			lock (Device.Intents) return string.Concat(Device.Intents.Select(i => i.Key + ": " + i.Value + "\n"));
		}

		/// <summary>The calls the app made into Java (for instance the analytics hits).</summary>
		public string JavaCalls()
		{
			lock (JNIEnv.Calls) return string.Concat(JNIEnv.Calls.Select(c => c + "\n"));
		}

		/// <summary>The analytics hits among those calls: each event or view with the custom dimensions and metrics set
		/// before it (a tracker sends them with the next hit only).</summary>
		public string Analytics()
		{
			var sb = new StringBuilder();
			var custom = new List<string>();
			lock (JNIEnv.Calls)
				foreach (var call in JNIEnv.Calls) {
					var m = System.Text.RegularExpressions.Regex.Match(call, @"^Tracker\.(\w+)\((.*)\)$");
					var args = System.Text.RegularExpressions.Regex.Matches(m.Groups[2].Value, "\"[^\"]*\"|[^, ]+").Select(a => a.Value).ToList();
					switch (m.Groups[1].Value) {
						case "setCustomDimension": case "setCustomMetric": custom.Add(args[0] + "=" + args[1]); continue;
						case "sendEvent": sb.Append($"event: category {args[0]}, action {args[1]}, label {args[2]}"); break;
						case "sendView": sb.Append($"view: screen {args[0]}"); break;
						default: continue;
					}
					sb.AppendLine(custom.Count == 0 ? "" : "; custom " + string.Join(", ", custom));
					custom.Clear();
				}
			return sb.ToString();
		}

		/// <summary>Android stops the app: the state is saved in the data folder for the next Start.</summary>
		public void Stop()
		{
			var activity = Activity;
			if (activity == null) return;
			var state = new Bundle();
			Run(() => activity.PerformSaveInstanceState(state));
			Run(activity.PerformPause);
			Run(activity.PerformStop);
			Run(activity.PerformDestroy);
			activities.Clear();
			var values = state.KeySet().ToDictionary(k => k, k => state.GetString(k));
			File.WriteAllText(Path.Combine(Device.DataDir, StateFile), JsonSerializer.Serialize(values));
		}
	}

	/// <summary>Counts HTTP requests in flight (from the runtime's HTTP diagnostics), so Wait knows the app is busy.</summary>
	sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
	{
		static int inFlight, started;
		public static int InFlight => Volatile.Read(ref inFlight);

		public static void Start()
		{
			if (Interlocked.Exchange(ref started, 1) == 0) DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
		}

		public void OnNext(DiagnosticListener listener)
		{
			if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
		}

		public void OnNext(KeyValuePair<string, object> e)
		{
			if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
			else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
		}

		public void OnCompleted() { }
		public void OnError(Exception error) { }
	}
}
