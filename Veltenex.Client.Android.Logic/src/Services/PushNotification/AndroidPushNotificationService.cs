/*
 * Android version of the push notification service, adding nothing to the shared base class.
 */
using Veltenex.Client.Common.Logic.Services.PushNotification;

namespace Veltenex.Client.Android.Logic.Services.PushNotification
{
    public class AndroidPushNotificationService : BasePushNotificationService
    {
        public AndroidPushNotificationService()
        {
        }
    }
}
