/*
 * Supplies the app's logger through a controller that borrows it from a logging service. Connect
 * stores the service, and Log reads that service's logger on every access, so Connect must run
 * before Log is first read.
 */
using Veltenex.Client.Common.Logic.Services.Logging;
using Calvalin.Logging;

namespace Veltenex.Client.Common.Logic.Controllers.Logging
{
    /// <summary>
    /// Базовый контроллер для работы с логами.
    /// </summary>
    public abstract class BaseLoggingController : ILoggingController
    {
        /// <summary>
        /// Сервис для работы с логами.
        /// </summary>
        protected ILoggingService _loggingService;

        /// <summary>
        /// Логгер приложения.
        /// </summary>
        public ILog Log
        {
            // Not cached, so a service passed to a later Connect takes effect at once. Before
            // Connect the field is null, and reading Log throws NullReferenceException.
            get { return _loggingService.Log; }
        }

        /// <summary>
        /// Подключение сервиса для работы с логами.
        /// </summary>
        /// <param name="loggingService">Сервис для работы с логами.</param>
        public void Connect(ILoggingService loggingService)
        {
            _loggingService = loggingService;
        }

        /// <summary>
        /// Инициализирует логгер приложения.
        /// </summary>
        public virtual void Initialize()
        {
        }
    }
}
