/*
 * Holds the repositories and platform services that the ApplicationLogic constructor reads. The
 * setters are protected, so a derived platform class must assign every property before
 * ApplicationLogic is built from it.
 */
#region Using Directives

using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.LocationService;
using Veltenex.Client.Common.Logic.Services.PushNotification;
using Veltenex.Client.Common.Logic.Services.Rate;
using Veltenex.Client.Common.Logic.Services.Social;

#endregion

namespace Veltenex.Client.Common.Logic
{
    public class PlatformLogic : IPlatformLogic
    {
        #region Public Properties

        public IApplicationRepository ApplicationRepository { get; protected set; }
        public IDeviceRepository DeviceRepository { get; protected set; }
        public ISettingsRepository SettingsRepository { get; protected set; }

        /// <summary>
        /// Logging, cart and comparison services are absent here, because ApplicationLogic creates
        /// those itself.
        /// </summary>
        public IAnalyticsService AnalyticsService { get; protected set; }
        public ICommunicationService CommunicationService { get; protected set; }
        public ILocationService LocationService { get; protected set; }
        public IPushNotificationService PushNotificationService { get; protected set; }
        public ISocialService SocialService { get; protected set; }
        public IRateService RateService { get; protected set; }

        #endregion
    }
}
