namespace Veltenex.Client.Common.Logic.Services.Social
{
    using Veltenex.Client.Common.Logic.Repositories.Settings;
    using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

    /// <summary>
    /// The interface for social network sharing module
    /// </summary>
    public interface ISocialService
    {
        /// <summary>
        /// Sets the links to the repositories.
        /// </summary>
        /// <param name="settingsRepository">Repository for application settings.</param>
        void Connect(ISettingsRepository settingsRepository);

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();

        /// <summary>
        /// Share to social networks.
        /// </summary>
        /// <param name="text">The text for message.</param>
        /// <param name="url">Url adress</param>
        /// <param name="network">Social network.</param>
        void PresentShare(string text, string url, SocialNetwork network);
    }
}
