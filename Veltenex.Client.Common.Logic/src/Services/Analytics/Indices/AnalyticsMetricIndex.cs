namespace Veltenex.Client.Common.Logic.Services.Analytics.Indices
{
    /// <summary>
    /// The collection of custom metric indexes for analytics (1-based slots, as the dimensions are).
    /// No metric is sent yet, so no slot is named.
    /// </summary>
    public enum AnalyticsMetricIndex
    {
    }
}
