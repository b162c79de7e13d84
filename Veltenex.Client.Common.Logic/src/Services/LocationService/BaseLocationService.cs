/*
 * An abstract location service: subclasses supply distance, permission, location updates and
 * region monitoring. The base keeps the settings repository, raises LocationUpdated and
 * AvailableChanged, finds the nearest configured region, and offers a one-shot update callback
 * built on the abstract TryUpdateLocation. Connect must run before GetNearestRegion.
 */
using System;
using System.Collections.Generic;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Services.LocationService
{
    public abstract class BaseLocationService : ILocationService
    {
        protected ISettingsRepository _settingsRepository;

        public event LocationUpdated LocationUpdated;

        public event Action AvailableChanged;

        public abstract Boolean? Available { get; }

        public Type AndroidRegionMonitorServiceType { get; set; }

        public void Connect(ISettingsRepository settingsRepository)
        {
            _settingsRepository = settingsRepository;
        }

        public RegionInfo GetNearestRegion(Location location)
        {
            RegionInfo nearestRegion = null;
            // A strict comparison means that on equal distances the earlier region wins. An empty
            // Regions list returns null.
            double minDistance = Double.MaxValue;
            foreach (var region in _settingsRepository.Regions) {
                var currentDistance = GetDistance(region.Location, location);
                if (minDistance > currentDistance) {
                    minDistance = currentDistance;
                    nearestRegion = region;
                }
            }
            return nearestRegion;
        }

        public abstract double GetDistance(Location location1, Location location2);

        public abstract void RequestPermissionIfNeeded();

        public abstract bool TryUpdateLocation();

        public abstract bool CheckRegionMonitorAvailable(bool showAlertOnNotAvailable);

        public abstract void StartRegionMonitor(IEnumerable<StoreInfo> stores, Action<bool> resultCallback);

        public abstract void StopRegionMonitor();

        public virtual void Initialize()
        {
        }
			
		/// <summary>
		/// Raising this event also fires, and thereby removes, any one-shot handlers added by
		/// TryUpdateLocation(onUpdate).
		/// </summary>
		protected void OnLocationUpdated(Location location)
		{
			if (LocationUpdated != null)
			{
				LocationUpdated.Invoke(location);
			}
		}

        protected void OnAvailableChanged()
        {
            if (AvailableChanged != null) {
                AvailableChanged.Invoke();
            }
        }

        public void TryUpdateLocation(LocationUpdated onUpdate)
        {
            // The handler starts as null so the lambda can refer to itself and unsubscribe before
            // calling onUpdate. This means onUpdate runs at most once per call.
            LocationUpdated handler = null;
            handler = (location) => {
                LocationUpdated -= handler;
                onUpdate(location);
            };
            LocationUpdated += handler;
            // If the update cannot start, the handler is removed and onUpdate is never called.
            if (!TryUpdateLocation()) {
                LocationUpdated -= handler;
            }
        }
    }
}
