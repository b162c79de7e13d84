/*
 * Wraps the Android LocationManager for the shared location service. Initialize must run first: it
 * fetches the LocationManager that the other methods use and sets Available from whether the
 * network or GPS provider is enabled. TryUpdateLocation asks the chosen provider for a single fix,
 * which the nested listener turns into a protocol Location and hands to OnLocationUpdated. Region
 * monitoring registers a proximity alert for each store with a location, and keeps the
 * PendingIntents so StopRegionMonitor can remove them; both record the on or off state in
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Client.Common.Logic.Services.LocationService;
using Location = Veltenex.Client.Common.Logic.Services.Communication.Protocol.Location;

namespace Veltenex.Client.Android.Logic.Services.LocationService
{
    public class AndroidLocationService : BaseLocationService
    {
        private LocationManager _locationManager;
        /// <summary>
        /// Null until Initialize runs. This class sets it nowhere else, so a provider turned on or
        /// off later does not change it.
        /// </summary>
        private bool? _available;
        /// <summary>
        /// The same PendingIntent objects that were given to AddProximityAlert, kept so
        /// RemoveProximityAlert can match and unregister them.
        /// </summary>
        private readonly List<PendingIntent> _proximityIntents = new List<PendingIntent>();

        public AndroidLocationService()
        {
        }

        public override bool? Available
        {
            get { return _available; }
        }

        public override void Initialize()
        {
            base.Initialize();

            _locationManager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            _available = GetProvider() != null;
            OnAvailableChanged();
        }

        public override double GetDistance(Location location1, Location location2)
        {
            // DistanceBetween writes the distance in metres into results[0]. One slot is enough
            // because the bearings it can also return are not needed.
            var results = new float[1];
            global::Android.Locations.Location.DistanceBetween(location1.Latitude, location1.Longitude, location2.Latitude, location2.Longitude, results);
            return results[0];
        }

        public override void RequestPermissionIfNeeded()
        {
        }

        public override bool TryUpdateLocation()
        {
            var provider = GetProvider();
            if (provider == null)
            {
                return false;
            }

            // Each request gets its own listener, which is called on the main thread. True only
            // means the request was placed, not that a fix arrived.
            _locationManager.RequestSingleUpdate(provider, new LocationListener(this), Looper.MainLooper);
            return true;
        }

        public override bool CheckRegionMonitorAvailable(bool showAlertOnNotAvailable)
        {
            // Android has no permission prompt to show here: the caller that wants the user told goes on,
            // and StartRegionMonitor's failure brings up its message
            return showAlertOnNotAvailable || _locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
        }

        public override void StartRegionMonitor(IEnumerable<StoreInfo> stores, Action<bool> resultCallback)
        {
            // Clearing first stops a repeated start from leaving alerts for an old store list. It
            // also sets RegionMonitorEnabled to false until this call succeeds.
            StopRegionMonitor();

            if (AndroidRegionMonitorServiceType == null || !CheckRegionMonitorAvailable(false))
            {
                resultCallback(false);
                return;
            }

            // Stores with no location are skipped, so a list with none still marks monitoring
            // enabled and reports true.
            foreach (var store in stores.Where(s => s.Location != null))
            {
                var intent = new Intent(Application.Context, AndroidRegionMonitorServiceType);
                // Store.Id is the request code, which keeps one PendingIntent per store. With
                // UpdateCurrent, stores sharing an Id would share one.
                var proximityIntent = PendingIntent.GetService(Application.Context, store.Id, intent, PendingIntentFlags.UpdateCurrent);
                // An expiration of -1 means the alert never expires. The radius, in metres, comes
                // from settings.
                _locationManager.AddProximityAlert(store.Location.Latitude, store.Location.Longitude, _settingsRepository.RegionMonitorRadius, -1, proximityIntent);
                _proximityIntents.Add(proximityIntent);
            }
            _settingsRepository.RegionMonitorEnabled = true;

            resultCallback(true);
        }

        public override void StopRegionMonitor()
        {
            foreach (var proximityIntent in _proximityIntents)
            {
                _locationManager.RemoveProximityAlert(proximityIntent);
            }
            _proximityIntents.Clear();
            _settingsRepository.RegionMonitorEnabled = false;
        }

        private string GetProvider()
        {
            // The network provider wins when both are enabled. Null means neither is enabled,
            // which makes TryUpdateLocation return false.
            if (_locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
            {
                return LocationManager.NetworkProvider;
            }
            if (_locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                return LocationManager.GpsProvider;
            }
            return null;
        }

        private class LocationListener : Java.Lang.Object, ILocationListener
        {
            private readonly AndroidLocationService _service;

            public LocationListener(AndroidLocationService service)
            {
                _service = service;
            }

            public void OnLocationChanged(global::Android.Locations.Location location)
            {
                _service.OnLocationUpdated(new Location { Latitude = location.Latitude, Longitude = location.Longitude });
            }

            public void OnProviderDisabled(string provider)
            {
            }

            public void OnProviderEnabled(string provider)
            {
            }

            public void OnStatusChanged(string provider, Availability status, Bundle extras)
            {
            }
        }
    }
}
