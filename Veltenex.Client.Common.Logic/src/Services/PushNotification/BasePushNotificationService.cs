/*
 * An abstract push-notification base that stores the settings repository given to Connect. Its
 * Initialize does nothing unless a subclass overrides it, and Connect should run first so
 * subclasses see the repository.
 */
using Veltenex.Client.Common.Logic.Repositories.Settings;

namespace Veltenex.Client.Common.Logic.Services.PushNotification
{
    public abstract class BasePushNotificationService : IPushNotificationService
    {
        protected ISettingsRepository _settingsRepository;

        public void Connect(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public virtual void Initialize()
        {
        }
    }
}
