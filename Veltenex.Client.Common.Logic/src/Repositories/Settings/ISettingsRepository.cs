namespace Veltenex.Client.Common.Logic.Repositories.Settings
{
    using System;
    using System.Collections.Generic;
    using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
    using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

    /// <summary>
    /// Repository interface for a <see cref="SettingsRepository"/>
    /// </summary>
    public interface ISettingsRepository
    {
		#region Events


	 	event Action LastLocationChanged;

	 	event Action ServerUrlChanged;

	 	event Action SessionKeyChanged;

		#endregion

		/// <summary>
		/// Tracking id for Google Analytics
		/// </summary>
		string AnalyticsTrackingId
		{
			get;
		}

		/// <summary>
		/// Application identifier for the network
		/// </summary>
		string ApplicationIdForNetwork
		{
			get;
		}

		/// <summary>
		/// The name of the application for logging purposes
		/// </summary>
		string ApplicationNameForLogging
		{
			get;
		}

		/// <summary>
		/// Type of application authorization on the server
		/// </summary>
		AuthorizationType AuthorizationType
		{
			get;
			set;
		}

		/// <summary>
		/// Last location
		/// </summary>
		Location LastLocation
		{
			get;
			set;
		}

		/// <summary>
		/// List of all supported regions.
		/// </summary>
		List<RegionInfo> Regions
		{
			get;
			set;
		}

		/// <summary>
		/// User-defined region
		/// </summary>
		int? UserRegionId
		{
			get;
			set;
		}

		/// <summary>
		/// Maximum response waiting time
		/// </summary>
		int NetworkTimeout
		{
			get;
		}

		/// <summary>
		/// URL protocol handler
		/// </summary>
		string ServerUrl
		{
			get;
			set;
		}

		/// <summary>
		/// Used protocol version
		/// </summary>
		int ProtocolVersion
		{
			get;
		}

		/// <summary>
		/// Session key for the user or device
		/// </summary>
		string SessionKey
		{
			get;
			set;
		}

		/// <summary>
		/// Device token for push notifications
		/// </summary>
		string PushNotificationToken
		{
			get;
			set;
		}

		/// <summary>
		/// Client ID for Facebook
		/// </summary>
		string FacebookClientId
		{
			get;
		}

		/// <summary>
		/// Client ID for VK
		/// </summary>
		string VkontakteClientId
		{
			get;
		}

		/// <summary>
		/// Client Secret for VK
		/// </summary>
		string VkontakteClientSecret
		{
			get;
		}

		/// <summary>
		/// Scope of access for VK
		/// </summary>
		string VkontakteScope
		{
			get;
		}

		/// <summary>
		/// Key of consumer for Twitter
		/// </summary>
		string TwitterConsumerKey
		{
			get;
		}

		/// <summary>
		/// Secret for Twitter
		/// </summary>
		string TwitterConsumerSecret
		{
			get;
		}

		/// <summary>
		/// Callback URL for Twitter
		/// </summary>
		string TwitterCallbackUrl
		{
			get;
		}

		/// <summary>
		/// Shopping cart
		/// </summary>
		Dictionary<int, int> ShoppingCart
		{
			get;
			set;
		}

		/// <summary>
		/// List of products for comparison
		/// </summary>
		HashSet<int> ComparingProducts
		{
			get;
			set;
		}

		/// <summary>
		/// Search history
		/// </summary>
		List<string> SearchRequests
		{
			get;
		}

		/// <summary>
		/// The date after the launch of the query for the rating.
		/// </summary>
		uint DaysUntilRate
		{
			get;
		}

		/// <summary>
		/// Launch count for invitation to rate the app
		/// </summary>
		uint UsesUntilRate
		{
			get;
		}

		/// <summary>
		/// For how long to ask us again and again for a reminder to appraise(in minutes)
		/// </summary>
		uint RateRemindPeriod
		{
			get;
		}

		/// <summary>
		/// Name of a buyer
		/// </summary>
		string Customer
		{
			get;
			set;
		}

		/// <summary>
		/// The cell number of the buyer
		/// </summary>
		string PhoneNumber
		{
			get;
			set;
		}

		/// <summary>
		/// The email of a buyer
		/// </summary>
		string Email
		{
			get;
			set;
		}

		/// <summary>
		/// Maximum number of products per request
		/// </summary>
		int MaxProductCount
		{
			get;
		}

		/// <summary>
		/// The radius of the store location for notification 
		/// </summary>
		int RegionMonitorRadius
		{
			get;
		}

		/// <summary>
		/// Shops are currently being monitored
		/// </summary>
		string MonitoringShops 
		{ 
			get; 
			set; 
		}

		/// <summary>
		/// location monitoring is allowed
		/// </summary>
		bool RegionMonitorEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Product of the day
		/// </summary>
		ProductInfo LastProductOfTheDay
		{
			get;
			set;
		}

		/// <summary>
		/// The time of the last regional notification 
		/// </summary>
		DateTime LastRadarNotifyTime
		{
			get;
			set;
		}

		/// <summary>
		/// The minimum interval between notification of regional notifications(in minutes)
		/// </summary>
		double RadarNotifyMinimalInterval
		{
			get;
		}
		/// <summary>
		/// The minimum hour during which the info shows
		/// </summary>
		int RadarNotifyMinimalHour
		{
			get;
		}

		/// <summary>
		/// The maximum hour during which the info shows
		/// </summary>
		int RadarNotifyMaximalHour
		{
			get;
		}

		/// <summary>
		/// Cart
		/// </summary>
		List<ProductDetails> Basket
		{
			get;
			set;
		}


		/// <summary>
		/// Add a request to the search history
		/// </summary>
		/// <param name="request">Request for a searching</param>
		void AddSearchRequest(string request);

		/// <summary>
		/// Drop search history
		/// </summary>
		void ClearSearchRequests();

        /// <summary>
        /// Initialization of modules
        /// </summary>
        void Initialize();
	}
}
