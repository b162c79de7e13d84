namespace Veltenex.Client.Common.Logic.Services.Logging
{
    using System;
    using Calvalin.Logging;
    using Veltenex.Client.Common.Logic.Repositories.Application;
    using Veltenex.Client.Common.Logic.Repositories.Device;
    using Veltenex.Client.Common.Logic.Repositories.Settings;

    /// <summary>
    /// Service interface for create logs 
    /// </summary>
    public interface ILoggingService
    {
        /// <summary>
        /// Called when log messages
        /// </summary>
        event Action<string> LogUpdated;

        /// <summary>
        /// Current ILog instance
        /// </summary>
        ILog Log { get; }

        /// <summary>
        /// Sets references to repositories for internal use of them
        /// </summary>
        /// <param name="applicationRepository">Repository for obtaining informations about the application.</param>
        /// <param name="deviceRepository">Repository for obtaining informations about device.</param>
        /// <param name="settingsRepository">Repository for application settings.</param>
        void Connect(IApplicationRepository applicationRepository, IDeviceRepository deviceRepository, ISettingsRepository settingsRepository);

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();
    }
}
