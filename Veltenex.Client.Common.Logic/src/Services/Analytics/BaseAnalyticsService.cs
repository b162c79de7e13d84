/*
 * Sets out the common shape of an analytics back end, while a platform subclass does the actual
 * sending. Callers attach custom dimensions and metrics by index, then send events and screen
 * views. AddMetric is overloaded for every built-in numeric type and bool, so callers pass a value
 * without casting, and each subclass decides how to convert it. Connect hands over the
 * application, device and settings repositories, which subclasses read from the protected fields,
 * for example to fill dimensions or to get the tracking id. Initialize is an empty hook for
 * subclasses.
 */
using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Analytics.Indices;

namespace Veltenex.Client.Common.Logic.Services.Analytics
{
    /// <summary>
    /// Базовый сервис аналитики.
    /// </summary>
    public abstract class BaseAnalyticsService : IAnalyticsService
    {
        #region Fields (Protected)

        /// <summary>
        /// Null until Connect runs. A subclass that reads these in Initialize or while tracking
        /// depends on Connect having been called first.
        /// </summary>
        protected IApplicationRepository _applicationRepository;
        /// <summary>
        /// Gives DeviceId and the other device details. In BaseDeviceRepository, reading DeviceId
        /// throws when no interface named en0 exists, so a subclass reading it while tracking can
        /// fail there.
        /// </summary>
        protected IDeviceRepository _deviceRepository;
        /// <summary>
        /// Source of per-app configuration such as AnalyticsTrackingId and
        /// ApplicationNameForLogging. BaseSettingsRepository returns these from constants rather
        /// than from storage.
        /// </summary>
        protected ISettingsRepository _settingsRepository;

        #endregion

        #region Methods (Public)

        /// <summary>
        /// Добавляет размерность.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="dimension">Размерность.</param>
        public abstract void AddDimension(AnalyticsDimensionIndex index, string dimension);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, bool metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, sbyte metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, byte metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, short metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, ushort metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, int metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, uint metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, long metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, ulong metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, float metric);

        /// <summary>
        /// Добавляет метрику.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="metric">Метрика.</param>
        public abstract void AddMetric(AnalyticsMetricIndex index, double metric);

        /// <summary>
        /// Подключает репозитории сервиса аналитики.
        /// </summary>
        /// <param name="applicationRepository">Репозиторий для хранения данных приложения.</param>
        /// <param name="deviceRepository">Репозиторий для хранения данных устройства.</param>
        /// <param name="settingsRepository">Репозиторий для хранения данных настроек приложения.</param>
        public void Connect(IApplicationRepository applicationRepository, IDeviceRepository deviceRepository,
            ISettingsRepository settingsRepository)
        {
            // Plain assignments with no null check, so passing null stores null. Calling Connect
            // again replaces all three repositories together.
            _applicationRepository = applicationRepository;
            _deviceRepository = deviceRepository;
            _settingsRepository = settingsRepository;
        }

        /// <summary>
        /// Инициализирует сервис аналитики.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Отправляет событие пользователя.
        /// </summary>
        /// <param name="category">Категория события.</param>
        /// <param name="action">Действие события.</param>
        /// <param name="label">Название события.</param>
        public abstract void TrackEvent(string category, string action, string label);

        /// <summary>
        /// Отправляет просмотр экрана.
        /// </summary>
        /// <param name="screen">Название экрана.</param>
        public abstract void TrackView(string screen);

        #endregion
    }
}
