/*
 * Launcher activity that hosts the navigation controller and passes its own lifecycle, back
 * presses and saved state on to it. The static flag makes app setup run once per process, so a
 * saved state string is read from the bundle only when the process starts fresh. That string is
 * applied once in OnResume, after the controller has been given this activity. Dialogs are
 * dismissed on pause and restored on resume.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Veltenex.Client.Common.Helpers;
using Veltenex.Client.Android.Helpers;
using Android.Views.Animations;
using Android.Graphics;
using Veltenex.Client.Android.Phone.Screens.Catalog;

namespace Veltenex.Client.Android.Phone
{
	[Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = (ConfigChanges.KeyboardHidden | ConfigChanges.Orientation))]
	public class RootActivity : Activity
	{
		private const string StateKey = "app_state";

		public const string NotifyKey = "from_notify";

		private static bool _initialized;

		private string _restoringData = null;

		public static bool IsRunning { get; private set; }

		protected override void OnCreate(Bundle bundle)
		{
			// The theme is set before base.OnCreate so that views created from here on use it.
			SetTheme(Resource.Style.Theme_Veltenex);
			base.OnCreate(bundle);
			UiHelper.CurrentActivity = this;

			if (!_initialized && bundle != null) {
				_restoringData = bundle.GetString(StateKey);
			}

			if (!_initialized) {
				Initialize();
			}
		}

		void Initialize()
		{
			_initialized = true;

			Application.Context.SetTheme(Resource.Style.Theme_Veltenex);

			AlertHelper.ThemeId = Resource.Style.Theme_Veltenex_AlertDialog;

			VeltenexApplication.Initialize();
			VeltenexApplication.NavigationController.Initialize();
			VeltenexApplication.Logic.LocationService.AndroidRegionMonitorServiceType = typeof(RegionMonitorService);

			VeltenexApplication.Logic.FinishRunning();
		}

		protected override void OnResume()
		{
			base.OnResume();

			UiHelper.CurrentActivity = this;

			VeltenexApplication.NavigationController.UpdateActivity(this);

			if (_restoringData != null) {
				VeltenexApplication.NavigationController.SetState(_restoringData);
				_restoringData = null;
			}

			VeltenexApplication.NavigationController.OnResume();
			AlertHelper.RestoreDialogs();

			IsRunning = true;

			// A non-zero product id from the notification extra opens that product; the extra is
			// removed so a later resume does not push the view again.
			int productId = Intent.GetIntExtra(NotifyKey, 0);
			Intent.RemoveExtra(NotifyKey);

			if (productId != 0) {
				var view = new ProductInfoView("Товар дня", productId);
				VeltenexApplication.NavigationController.PushView(view, false);
			}
		}

		protected override void OnPause()
		{
			IsRunning = false;
			// Cleared while paused, so code reading it finds no activity until the next OnResume.
			UiHelper.CurrentActivity = null;

			AlertHelper.DismissDialogs();
			VeltenexApplication.NavigationController.OnPause();

			base.OnPause();
		}

		protected override void OnDestroy()
		{
			VeltenexApplication.NavigationController.OnDestroy();
			base.OnDestroy();
		}

		public override void OnLowMemory()
		{
			VeltenexApplication.NavigationController.OnLowMemory();
			base.OnLowMemory();
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutString(StateKey, VeltenexApplication.NavigationController.GetState());
			base.OnSaveInstanceState(outState);
		}

		public override void OnBackPressed()
		{
			// Only when the controller does not handle the press does the default back handling
			// run.
			if (!VeltenexApplication.NavigationController.OnBackPressed()) {
				base.OnBackPressed();
			}
		}
	}
}
