/*
 * Fills every repository and service slot of the shared PlatformLogic with its Android
 * implementation when constructed.
 */
using Veltenex.Client.Android.Logic.Repositories.Application;
using Veltenex.Client.Android.Logic.Repositories.Device;
using Veltenex.Client.Android.Logic.Repositories.Settings;
using Veltenex.Client.Android.Logic.Services.Analytics;
using Veltenex.Client.Android.Logic.Services.Communication;
using Veltenex.Client.Android.Logic.Services.LocationService;
using Veltenex.Client.Android.Logic.Services.PushNotification;
using Veltenex.Client.Android.Logic.Services.Rate;
using Veltenex.Client.Android.Logic.Services.Social;
using Veltenex.Client.Common.Logic;

namespace Veltenex.Client.Android.Logic
{
    public class AndroidPlatformLogic : PlatformLogic
    {
        public AndroidPlatformLogic()
        {
            ApplicationRepository = new AndroidApplicationRepository();
            DeviceRepository = new AndroidDeviceRepository();
            SettingsRepository = new AndroidSettingsRepository();

            // The services are only constructed here. The analytics and communication services
            // create their tracker and RestClient in Initialize, so those fields stay null until
            // Initialize runs.
            AnalyticsService = new AndroidAnalyticsService();
            CommunicationService = new AndroidCommunicationService();
            LocationService = new AndroidLocationService();
            PushNotificationService = new AndroidPushNotificationService();
            SocialService = new AndroidSocialService();
            RateService = new AndroidRateService();
        }
    }
}
