/*
 * Debug screen with two buttons that send test analytics calls, one as an event and one as a view,
 * through the application's analytics controller. The Cancel button and the back key both leave
 * the screen.
 */
namespace Veltenex.Client.Android.Phone.Screens.DebugScreens
{
	using global::Android.Widget;

	public class AnalyticsDebugView : CustomScreenView
	{
		#region Fields

		/// <summary>
		/// Built once when the type is first used, and the constructor is private, so every visit
		/// shows the same view with the same buttons.
		/// </summary>
		public static AnalyticsDebugView Instance = new AnalyticsDebugView();

		private const string ScreenTitle = "AnalyticsDebug";

		#endregion

		#region .ctor

		private AnalyticsDebugView()
			: base(LeftButtonTypes.Cancel, false)
		{
			Title = ScreenTitle;

			var trackEventButton = new Button(Context);
			trackEventButton.Text = "TrackEvent";
			trackEventButton.Click += (sender, e) => { VeltenexApplication.Logic.AnalyticsController.TrackDebugEvent(); };
			ContentView.AddView(trackEventButton);

			var trackViewButton = new Button(Context);
			trackViewButton.Text = "TrackView";
			trackViewButton.Click += (sender, e) => { VeltenexApplication.Logic.AnalyticsController.TrackDebugViewEvent(); };
			ContentView.AddView(trackViewButton);
		}

		#endregion

		#region CustomScreenView handlers

		protected override void OnLeftButtonClick()
		{
			base.OnLeftButtonClick();
			NavigateBack();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
			NavigateBack();
		}

		#endregion
	}
}
