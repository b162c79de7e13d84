/*
 * Groups the application's three controllers with the repositories and services they work on,
 * behind one Initialize call. Compared with IPlatformLogic, it adds the controllers and an
 * ILoggingService but lacks the location and push notification services.
 */
using Veltenex.Client.Common.Logic.Controllers.Analytics;
using Veltenex.Client.Common.Logic.Controllers.Communication;
using Veltenex.Client.Common.Logic.Controllers.Logging;

using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;

using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Logging;
using Veltenex.Client.Common.Logic.Services.Social;
using Veltenex.Client.Common.Logic.Services.Rate;

namespace Veltenex.Client.Common.Logic
{
    public interface IApplicationLogic
	{
		#region controllers

		IAnalyticsController AnalyticsController { get; }

		ICommunicationController CommunicationController { get; }

		ILoggingController LoggingController { get; }

		#endregion

		#region repositories

		IApplicationRepository ApplicationRepository { get; }

		IDeviceRepository DeviceRepository { get; }

		ISettingsRepository SettingsRepository { get; }

		#endregion

		#region services

		IAnalyticsService AnalyticsService { get; }

		ICommunicationService CommunicationService { get; }

		ILoggingService LoggingService { get; }
		#endregion

		ISocialService SocialService { get; }

		IRateService RateService { get; }

        /// <summary>
        /// Each controller and repository interface here also declares its own Initialize.
        /// </summary>
        void Initialize();
    }
}
