namespace Veltenex.Client.Common.Logic.Services.Analytics
{
    using Veltenex.Client.Common.Logic.Repositories.Application;
    using Veltenex.Client.Common.Logic.Repositories.Device;
    using Veltenex.Client.Common.Logic.Repositories.Settings;
    using Veltenex.Client.Common.Logic.Services.Analytics.Indices;

    /// <summary>
    /// The interface of the service gathering analytics.
    /// </summary>
    public interface IAnalyticsService
    {
        /// <summary>
        /// Sets the links to the repositories.
        /// </summary>
        /// <param name="applicationRepository">Repository for obtaining informations about the application.</param>
        /// <param name="deviceRepository">Repository for obtaining informations about device.</param>
        /// <param name="settingsRepository">Repository for application settings.</param>
        void Connect(IApplicationRepository applicationRepository, IDeviceRepository deviceRepository, ISettingsRepository settingsRepository);

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();

        /// <summary>
        /// Adds to the current measurement dimension.
        /// </summary>
        /// <param name="index">Dimension index.</param>
        /// <param name="dimension">Dimension.</param>
        void AddDimension(AnalyticsDimensionIndex index, string dimension);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is bool.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, bool metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is sbyte.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, sbyte metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is byte.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, byte metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is short.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, short metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is ushort.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, ushort metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is int.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, int metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is uint.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, uint metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is long.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, long metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is ulong.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, ulong metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is float.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, float metric);

        /// <summary>
        /// Adds to the current measurement metric. The type of it is double.
        /// </summary>
        /// <param name="index">Metrics index.</param>
        /// <param name="metric">Metrics.</param>
        void AddMetric(AnalyticsMetricIndex index, double metric);

        /// <summary>
        /// Generate events.
        /// </summary>
        /// <param name="category">Метка объекта, с которым происходит необходимое взаимодействие (например, видео)</param>
        /// <param name="action">Обозначения типа взаимодействия (например, нажатие на кнопку «Проиграть».</param>
        /// <param name="label">Metka / категория хита, определяется автоматически или обновляется пользователем в настройках модуля.</param>
        void TrackEvent(string category, string action, string label);

        /// <summary>
        /// Generate the Screen views.
        /// </summary>
        /// <param name="screen">Перечень экранов.</param>
        void TrackView(string screen);
    }
}
