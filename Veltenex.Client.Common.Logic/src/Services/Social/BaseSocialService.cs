/*
 * An abstract social base that stores the settings repository given to Connect and has an empty
 * virtual Initialize. Subclasses must implement PresentShare, which receives the text, the url and
 * the target SocialNetwork.
 */
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Services.Social
{
    public abstract class BaseSocialService : ISocialService
    {
        protected ISettingsRepository _settingsRepository;

        public void Connect(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public abstract void PresentShare(string text, string url, SocialNetwork network);

        public virtual void Initialize()
        {
        }
    }
}
