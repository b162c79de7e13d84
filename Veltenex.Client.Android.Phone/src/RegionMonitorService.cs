using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;

namespace Veltenex.Client.Android.Phone
{
	/// <summary>
	/// Started by the location service's proximity alert for a monitored store. On entering the region
	/// it shows the saved product of the day as a notification, at most once per radar interval and only
	/// within the radar hours; opening the notification starts RootActivity with the product id.
	/// </summary>
	[Service]
	public class RegionMonitorService : Service
	{
		private const int NotificationId = 1;

		private const string NotificationTitle = "Товар дня";

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			if (intent != null && intent.GetBooleanExtra(LocationManager.KeyProximityEntering, false)) {
				NotifyProductOfTheDay();
			}

			StopSelf(startId);
			return StartCommandResult.NotSticky;
		}

		void NotifyProductOfTheDay()
		{
			VeltenexApplication.Initialize();

			var settings = VeltenexApplication.Logic.SettingsRepository;
			var product = settings.LastProductOfTheDay;
			var hour = DateTime.Now.Hour;

			if (product == null || hour < settings.RadarNotifyMinimalHour || hour > settings.RadarNotifyMaximalHour
				|| (DateTime.UtcNow - settings.LastRadarNotifyTime.ToUniversalTime()).TotalMinutes < settings.RadarNotifyMinimalInterval) {
				return;
			}

			settings.LastRadarNotifyTime = DateTime.UtcNow;

			var intent = new Intent(this, typeof(RootActivity));
			intent.AddFlags(ActivityFlags.NewTask);
			intent.PutExtra(RootActivity.NotifyKey, product.Id);

			var notification = new Notification.Builder(this)
				.SetSmallIcon(Resource.Drawable.Icon)
				.SetContentTitle(NotificationTitle)
				.SetContentText(product.Name)
				.SetAutoCancel(true)
				.SetContentIntent(PendingIntent.GetActivity(this, product.Id, intent, PendingIntentFlags.UpdateCurrent))
				.Build();

			var manager = (NotificationManager)GetSystemService(NotificationService);
			manager.Notify(NotificationId, notification);
		}
	}
}
