namespace Veltenex.Client.Common.Logic.Services.LocationService {
    using System;
    using System.Collections.Generic;
	using Veltenex.Client.Common.Logic.Repositories.Settings;
    using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

    /// <summary>
    /// Delegate function to update location
    /// </summary>
    public delegate void LocationUpdated(Location location);

    /// <summary>
    /// Service interface for getting current location 
    /// </summary>
    public interface ILocationService {
        /// <summary>
        /// Called when location updated
        /// </summary>
        event LocationUpdated LocationUpdated;

        /// <summary>
        /// Called when updating of availability of locating
        /// </summary>
        event Action AvailableChanged;

        /// <summary>
        /// The availability of locating
        /// </summary>
        bool? Available
        {
            get;
        }

	    /// <summary>
	    /// Service class specified for RegionMonitor
	    /// </summary>
        Type AndroidRegionMonitorServiceType 
		{
			get;
			set;
		}

        /// <summary>
        /// Sets references to repositories for internal use of them
        /// </summary>
        /// <param name="settingsRepository">Settings repository</param>
        void Connect(ISettingsRepository settingsRepository);

        /// <summary>
        /// Calculates distance between two points
        /// </summary>
        double GetDistance(Location location1, Location location2);

        /// <summary>
        /// Get nearest region for location if exists
        /// </summary>
        /// <param name="location">Location</param>
        RegionInfo GetNearestRegion(Location location);

        /// <summary>
        /// All initialization actions must be defined here
        /// </summary>
        void Initialize();

        /// <summary>
        /// Start request authorization at first start
        /// </summary>
        void RequestPermissionIfNeeded();

        /// <summary>
        /// Trying to update the location with using of delegate OnLocationUpdated
        /// </summary>
        /// <returns>success of the attempt to determine the location</returns>
        bool TryUpdateLocation();

        /// <summary>
        /// Trying to update the location
        /// </summary>
        /// <param name="onUpdate">Delegate function to monitor the update of the location</param>
        void TryUpdateLocation(LocationUpdated onUpdate);

		/// <summary>
		/// Check availability location monitoring
		/// </summary>
		/// <param name="showAlertOnNotAvailable">Need to show message with offer to enable perission on iOS</param>
		/// <returns>true if monitor available, false if monitor unavailable</returns>
		bool CheckRegionMonitorAvailable(bool showAlertOnNotAvailable);

		/// <summary>
		/// Start location monitoring
		/// </summary>
		/// <param name="stores">List of stores</param>
		/// <param name="resultCallback">Callback with success start result</param>
		void StartRegionMonitor(IEnumerable<StoreInfo> stores, Action<bool> resultCallback);

		/// <summary>
		/// Stop location monitoring
		/// </summary>
		void StopRegionMonitor();
    }
}
