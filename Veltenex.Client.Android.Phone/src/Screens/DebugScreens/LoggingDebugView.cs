/*
 * A debug screen for trying out logging. Its buttons write test entries at debug, error and fatal
 * levels, and one throws an unhandled exception from its click handler. Below them, a scrollable
 * text view shows the whole log text each time the logging service raises its update event. The
 * private constructor runs once for the shared static instance, so it builds the layout and
 * subscribes once.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Text;
using Android.Views;
using Android.Text.Method;

using Veltenex.Client.Android.Helpers;

namespace Veltenex.Client.Android.Phone.Screens.DebugScreens
{
	public class LoggingDebugView : CustomScreenView
	{
		/// <summary>
		/// The constructor is private, so this field holds the only instance.
		/// </summary>
		public static LoggingDebugView Instance = new LoggingDebugView ();
		const string ScreenTitle = "LoggingDebug";

		const string DebugButtonTitle = "Debug";
		const string ErrorButtonTitle = "Error";
		const string ExceptionButtonTitle = "Exception";
		const string CrashButtonTitle = "Crash";

		const string TestDebugLogText = "Test debug log.";
		const string TestErrorLogText = "Test error log.";
		const string TestExceptionMessage = "Test exception.";
		const string TestCrashExceptionMessage = "Test crash.";

		TextView _logTextView;

		LoggingDebugView () : base (CustomScreenView.LeftButtonTypes.Cancel, false)
		{
			Title = ScreenTitle;

			LinearLayout linearLayout = new LinearLayout (Context);
			ContentView.AddView (linearLayout);

			var debugButton = new Button (Context);
			debugButton.Text = DebugButtonTitle;
			debugButton.Click += (object sender, EventArgs e) => {
				VeltenexApplication.Logic.LoggingController.Log.Debug (TestDebugLogText);
			};
			linearLayout.AddView (debugButton);

			var errorButton = new Button (Context);
			errorButton.Text = ErrorButtonTitle;
			errorButton.Click += (object sender, EventArgs e) => {
				VeltenexApplication.Logic.LoggingController.Log.Error (TestErrorLogText);
			};
			linearLayout.AddView (errorButton);

			var exceptionButton = new Button (Context);
			exceptionButton.Text = ExceptionButtonTitle;
			exceptionButton.Click += (object sender, EventArgs e) => {
				// Fatal takes an Exception object here rather than a message string.
				VeltenexApplication.Logic.LoggingController.Log.Fatal (new Exception (TestExceptionMessage));
			};
			linearLayout.AddView (exceptionButton);

			var crashButton = new Button (Context);
			crashButton.Text = CrashButtonTitle;
			crashButton.Click += (object sender, EventArgs e) => {
				// Nothing in this handler catches this, so the exception leaves the click
				// callback.
				throw new Exception(TestCrashExceptionMessage);
			};
			linearLayout.AddView (crashButton);


			_logTextView = new TextView (Context);
			_logTextView.VerticalScrollBarEnabled = true;
			// Without a movement method, the vertical scroll bar alone does not let the TextView
			// scroll text taller than its height.
			_logTextView.MovementMethod = new ScrollingMovementMethod ();
			ContentView.AddViewWithMarginsInDp (_logTextView, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent, 10, 0);


			VeltenexApplication.Logic.LoggingService.LogUpdated += HandleLogUpdated;

		}

		void HandleLogUpdated (string log)
		{
			// Post queues the update onto the view's UI thread, so the event may be raised from
			// any thread.
			Post (() => {
				_logTextView.Text = log;
			});
		}

		protected override void OnLeftButtonClick ()
		{
			base.OnLeftButtonClick ();

			NavigateBack ();
		}

		public override void OnBackPressed ()
		{
			base.OnBackPressed ();

			NavigateBack ();
		}
	}
}
