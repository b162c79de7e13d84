/*
 * Declares the tracking calls the client makes for analytics: Connect takes an IAnalyticsService,
 * Initialize takes no arguments, and each remaining Track method records one screen view or one
 * user action.
 */
using Veltenex.Client.Common.Logic.Services.Analytics;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Controllers.Analytics
{
    public interface IAnalyticsController
    { 
		void Connect(IAnalyticsService analyticsService);

		void Initialize();

		void TrackDebugEvent();

		void TrackDebugViewEvent();

		/// <summary>
		/// Screen calls that take a nullable userId can be made before a user is known, while other
		/// screen calls take no user at all.
		/// </summary>
		void TrackCitySelectScreen(int? userId);

		void TrackFirstLaunch();

		void TrackFirstSetup();

		void TrackLaunch();

		void TrackSidebarScreen(int? userId);

		void TrackSalesScreen();

		void TrackLoginSelectScreen();

		void TrackRegistration();

		void TrackRegistrationScreen();

		void TrackLogin();

		void TrackLoginScreen();

		/// <summary>
		/// Products, auctions and actions are passed here as strings, not as int ids.
		/// </summary>
		void TrackProductInfoScreen(int? userId, string product, string action);

		void TrackAuctionScreen(int? userId, string product, string auction);

		void TrackProductSetScreen(int? userId, string productSet);

		void TrackBetScreen(int? userId);
		void TrackBet(int? userId, string product, string auction);

		void TrackFastBuyScreen(int? userId);
		/// <summary>
		/// Price and count are strings here and in the order, cancel, retry and share calls, so
		/// callers must convert numbers to strings before tracking.
		/// </summary>
		void TrackFastBuy(string product, string action, string price, string count);

		void TrackBuyScreen(int? userId);
		/// <summary>
		/// This is the only tracking call that takes a structured type: the same LooseAddress the
		/// communication controller uses for addresses.
		/// </summary>
		void TrackPlaceOrder(string productName, string price, string count, string shippingMethod, string billingMethod, LooseAddress address);
		void TrackOrderInfoScreen(int? userId);

		void TrackCancelOrder(string product, string price, string count, string discount, string city);
		void TrackRetryOrder(string product, string price, string count, string discount, string city);

		void TrackMyOrdersScreen(int? userId);
		void TrackShopsScreen(int? userId);

		void TrackSelectDeliveryScreen(int? userId);
		void TrackSelectBillingScreen(int? userId);

		void TrackNewAddressScreen(int? userId);

		void TrackSocialScreen(int? userId);
		void TrackShare(string product, string action, string price, string discount, string city, string socialNetwork);
		
		void TrackAuctionRulesScreen();
		void TrackCatalogScreen();
		void TrackCategoriesScreen();
		void TrackProductListScreen();

		void TrackAddReviewScreen();
		void TrackReviewsScreen();

		void TrackSpecificationsScreen();

		void TrackSearchScreen();
		void TrackSearchCodeScreen();

		void TrackSettingScreen();

		void TrackCompareScreen();
    }
}
