namespace Veltenex.Client.Common.Logic.Services.Communication
{
    using Veltenex.Client.Common.Logic.Repositories.Application;
    using Veltenex.Client.Common.Logic.Repositories.Device;
    using Veltenex.Client.Common.Logic.Repositories.Settings;
    using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;

    /// <summary>
    /// Communication service interface
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Sets references to repositories for internal use of them
        /// </summary>
        /// <param name="applicationRepository">Application info repository</param>
        /// <param name="deviceRepository">Device info repository</param>
        /// <param name="settingsRepository">Settings repository</param>
        void Connect(
            IApplicationRepository applicationRepository,
            IDeviceRepository deviceRepository,
            ISettingsRepository settingsRepository);

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();

        /// <summary>
        /// Sends an request to the server using the specified method.
        /// </summary>
        /// <typeparam name="T">Expected type of the data in response</typeparam>
        /// <param name="callback">Callback method to handle the response from the server</param>
        /// <param name="state">Request state</param>
        /// <param name="needSessionKey">Specifies whether to use a session key at the request. If true, then session key will obtain from settings repository</param>
        /// <param name="values">An array of settings for processing a request</param>
        IRequestAsyncHandle SendRequest<T>(RequestCallback<T> callback, object state, bool needSessionKey, params object[] values);

        /// <summary>
        /// Sends an request to the server using the specified method.
        /// </summary>
        /// <typeparam name="T">Expected type of the data in response</typeparam>
        /// <param name="callback">Callback method to handle the response from the server</param>
        /// <param name="state">Request state</param>
        /// <param name="needSessionKey">Specifies whether to use a session key at the request. If true, then session key will obtain from settings repository</param>
        /// <param name="method">Server API method</param>
        /// <param name="parameters">Parameters of the selected method. Must have the correct format of JSON</param>
        IRequestAsyncHandle SendRequest<T>(RequestCallback<T> callback, object state, bool needSessionKey, ProtocolMethod method, string parameters);
    }
}
