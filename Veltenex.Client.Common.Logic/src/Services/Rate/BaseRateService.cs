/*
 * A rate service base that stores the settings repository given to Connect. The class is not
 * abstract, and its Initialize and DropCount do nothing unless a subclass overrides them.
 */
using Veltenex.Client.Common.Logic.Repositories.Settings;

namespace Veltenex.Client.Common.Logic.Services.Rate
{
    public class BaseRateService : IRateService
    {
        protected ISettingsRepository _settingsRepository;

        public void Connect(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public virtual void Initialize()
        {
        }

        public virtual void DropCount()
        {
        }
    }
}
