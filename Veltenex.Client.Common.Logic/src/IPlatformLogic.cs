/*
 * Lists what a platform supplies: application, device and settings repositories, plus analytics,
 * communication, location, push notification, social and rate services, all as read-only
 * properties.
 */
using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;

using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.LocationService;
using Veltenex.Client.Common.Logic.Services.PushNotification;
using Veltenex.Client.Common.Logic.Services.Social;
using Veltenex.Client.Common.Logic.Services.Rate;

namespace Veltenex.Client.Common.Logic
{
    public interface IPlatformLogic
	{
		#region repositories

		IApplicationRepository ApplicationRepository { get; }

		IDeviceRepository DeviceRepository { get; }

		ISettingsRepository SettingsRepository { get; }

		#endregion

		#region services

		IAnalyticsService AnalyticsService { get; }

		ICommunicationService CommunicationService { get; }

		/// <summary>
		/// LocationService and PushNotificationService appear only here, not in IApplicationLogic.
		/// </summary>
		ILocationService LocationService { get; }

		IPushNotificationService PushNotificationService { get; }
		#endregion

		ISocialService SocialService { get; }

		IRateService RateService { get; }
	}
}
