/*
 * Configures Calvalin.Logging with a network output and with this service as a second output.
 * Every log item is appended to an in-memory text, and LogUpdated is raised with the whole text.
 * Connect must run before Initialize, because CreateLogSettings reads all three repositories. Log
 * stays null until Initialize has run.
 */
using System.Collections.Generic;
using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Calvalin.Logging;
using Calvalin.Logging.LogOutputs;

namespace Veltenex.Client.Common.Logic.Services.Logging
{
    public abstract class BaseLoggingService : ILoggingService, ILogOutput
    {
        protected IApplicationRepository _applicationRepository;
        protected IDeviceRepository _deviceRepository;
        protected ISettingsRepository _settingsRepository;
        /// <summary>
        /// Starts as null and is never trimmed, so it grows with every written item.
        /// </summary>
        private string _log;
        /// <summary>
        /// K appends the time zone offset. The trailing space separates the stamp from the item
        /// text.
        /// </summary>
        private const string LogDateTimeFormat = "yyyy.MM.dd HH:mm:ss K ";
        
        public event System.Action<string> LogUpdated;

        public ILog Log { get; private set; }

        public void Connect(IApplicationRepository applicationRepository, IDeviceRepository deviceRepository, ISettingsRepository settingsRepository)
        {
            _applicationRepository = applicationRepository;
            _deviceRepository = deviceRepository;
            _settingsRepository = settingsRepository;
        }

        public virtual void Initialize()
        {
            LogManager.InitWith(CreateLogSettings());
            UnhandledExceptions.AutoLog();
            Log = LogManager.Create();
        }

        public void Write(LogItem logItem)
        {
            // Locking on this instance serializes appends and event raises. LogUpdated handlers
            // run while the lock is held.
            lock (this)
            {
                // Concatenation treats the initial null _log as empty, so the first item needs no
                // special case.
                _log += System.DateTime.Now.ToString(LogDateTimeFormat) + logItem + System.Environment.NewLine;
                OnLogUpdated(_log);
            }
        }

        protected virtual void OnLogUpdated(string log)
        {
            // Copying the delegate to a local keeps an unsubscribe between the check and the call
            // from nulling it.
            var handler = LogUpdated;
            if (handler != null) {
                handler(log);
            }
        }

        private LogSettings CreateLogSettings()
        {
            var outputs = new List<ILogOutput>();
            outputs.Add(new SimpleNetOutput(null, "http://bugs.example/Error/Add-Json"));
            outputs.Add(this);
            // LogLevel.All passes every level. OSVersion joins name and version with a space, so
            // "Android" and "10" give "Android 10".
            return new LogSettings {
                AppName = _settingsRepository.ApplicationNameForLogging,
                AppVersion = _applicationRepository.ApplicationVersion,
                DeviceId = _deviceRepository.DeviceId,
                LogLevel = LogLevel.All,
                LogOutput = new MultipleLogOutput(outputs.ToArray()),
                DeviceModel = _deviceRepository.DeviceModel,
                OSName = _deviceRepository.SystemName,
                OSVersion = _deviceRepository.SystemName + ' ' + _deviceRepository.SystemVersion,
            };
        }
    }
}
