/*
 * Reports analytics through the Google Analytics Android Tracker. Initialize must run before
 * anything else, because it creates the tracker from the settings' tracking id and every other
 * method calls it. Every numeric metric overload ends in the long overload, which wraps the value
 * in a Java Long. Dimension and metric indices are the enum values cast to int.
 */
using System;
using Android.App;
using Com.Google.Analytics.Tracking.Android;
using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Analytics.Indices;

namespace Veltenex.Client.Android.Logic.Services.Analytics
{
    public class AndroidAnalyticsService : BaseAnalyticsService
    {
        private Tracker _tracker;

        public AndroidAnalyticsService()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            _tracker = GoogleAnalytics.GetInstance(Application.Context).GetTracker(_settingsRepository.AnalyticsTrackingId);
        }

        public override void AddDimension(AnalyticsDimensionIndex index, string dimension)
        {
            _tracker.SetCustomDimension((int)index, dimension);
        }

        public override void AddMetric(AnalyticsMetricIndex index, bool metric)
        {
            // true is sent as 1 and false as 0.
            AddMetric(index, metric ? 1L : 0L);
        }

        public override void AddMetric(AnalyticsMetricIndex index, sbyte metric)
        {
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, byte metric)
        {
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, short metric)
        {
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, ushort metric)
        {
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, int metric)
        {
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, uint metric)
        {
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, long metric)
        {
            _tracker.SetCustomMetric((int)index, new Java.Lang.Long(metric));
        }

        public override void AddMetric(AnalyticsMetricIndex index, ulong metric)
        {
            // Values above long.MaxValue wrap to negative in the default unchecked context:
            // 9223372036854775808 becomes -9223372036854775808.
            AddMetric(index, (long)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, float metric)
        {
            // float is widened to double first, so it gets the same rounding.
            AddMetric(index, (double)metric);
        }

        public override void AddMetric(AnalyticsMetricIndex index, double metric)
        {
            // Math.Round rounds halves to even by default, so 2.5 sends 2, 3.5 sends 4 and 2.6
            // sends 3.
            AddMetric(index, (long)Math.Round(metric));
        }

        public override void TrackEvent(string category, string action, string label)
        {
            // The event's numeric value is passed as null.
            _tracker.SendEvent(category, action, label, null);
        }

        public override void TrackView(string screen)
        {
            _tracker.SendView(screen);
        }
    }
}
