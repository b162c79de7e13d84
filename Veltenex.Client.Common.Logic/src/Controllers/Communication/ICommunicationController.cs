/*
 * Declares the client's server calls, and each one returns an IRequestAsyncHandle and reports its
 * typed result through a RequestCallback, with an optional state object that defaults to null.
 * Calls marked with the ProtocolMethod attribute cover sessions, user data and addresses, regions
 * and catalog, sales, auctions, orders, notifications, Lc topics and messages, and social sharing.
 * Connect takes the ICommunicationService, and Initialize takes no arguments. The two unmarked
 * overloads take one bundled object in place of the long parameter lists of their marked twins.
 */
using System.Collections.Generic;

using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Controllers.Communication
{
    public interface ICommunicationController
    {
		#region setup methods

		void Connect(ICommunicationService communicationService);

		void Initialize();

		#endregion

		/// <summary>
		/// Both debug methods work from a ProtocolMethod value and a raw parameter string instead
		/// of typed arguments. ExecuteDebugRequest reports back through a plain
		/// Action&lt;object&gt;, not a RequestCallback.
		/// </summary>
		string GetRequestParametersTemplate( ProtocolMethod method );
		IRequestAsyncHandle ExecuteDebugRequest( ProtocolMethod method, string parameters, System.Action<object> callback );

		#region session methods
        
		#region nonauthorized

		[ProtocolMethod]
        IRequestAsyncHandle TestRequest( string parameter, RequestCallback<object> callback, object state = null );

        /// <summary>
        /// GetSessionForDevice, GetSessionForUser and GetSocialSession each yield a Session through
        /// the callback, from a device id, from an email and password, or from a token.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle GetSessionForDevice( string deviceId, RequestCallback<Session> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetSessionForUser( string email, string password, RequestCallback<Session> callback, object state = null );

		[ProtocolMethod]
        IRequestAsyncHandle GetSocialSession( string token, RequestCallback<Session> callback, object state = null );
		#endregion

		#region authorized
		[ProtocolMethod]
		IRequestAsyncHandle DropSession( RequestCallback<object> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle RegisterUser( string email, string password, RequestCallback<Session> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle InitiatePasswordResetByPhone( string email, RequestCallback<object> callback, object state = null );

        /// <summary>
        /// Unlike the other session calls, this one yields a SessionWithToken, and the reset code
        /// is an int rather than a string.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle LoginWithPasswordResetCode( string email, int code, RequestCallback<SessionWithToken> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetUserInfo( RequestCallback<UserInfo> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle SetUserInfo( string email, string firstName, string middleName, string lastName, string displayName, string phoneNumber, RequestCallback<object> callback, object state = null );

        /// <summary>
        /// This overload has no ProtocolMethod attribute and takes a whole UserInfo instead of the
        /// six separate strings of the marked overload above.
        /// </summary>
        IRequestAsyncHandle SetUserInfo(UserInfo userInfo, RequestCallback<object> callback, object state = null);

        [ProtocolMethod]
        IRequestAsyncHandle SetUserPasswordByToken( string token, string newPassword, RequestCallback<object> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetAddressBook( RequestCallback<AddressBook> callback, object state = null );

        /// <summary>
        /// UpsertUserAddress yields an AddressIdentifier. ValidateUserAddress below takes the same
        /// LooseAddress type and yields a ValidateUserAddressResult instead.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle UpsertUserAddress( LooseAddress address, RequestCallback<AddressIdentifier> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle ValidateUserAddress( LooseAddress address, RequestCallback<ValidateUserAddressResult> callback, object state = null );

		[ProtocolMethod]
		IRequestAsyncHandle GetSocialEntryPoint( string network, RequestCallback<SocialEntryPoint> callback, object state = null );
		#endregion

		#endregion

		#region actions

		#region regionalized information

		/// <summary>
		/// GetRegions takes no region id. GetStores and most calls below take an int regionId
		/// first, while the review, auction, order history, cancel and order detail calls take only
		/// their own ids.
		/// </summary>
		[ProtocolMethod]
        IRequestAsyncHandle GetRegions( RequestCallback<RegionList> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetStores( int regionId, RequestCallback<StoreList> callback, object state = null );

        /// <summary>
        /// parentId and levels are nullable and may be passed as null. The same holds for limit and
        /// offset in the list calls that follow.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle GetCategoriesTree( int regionId, int? parentId, int? levels, RequestCallback<Categories> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetCategoryProducts( int regionId, int categoryId, int? limit, int? offset, ProductsOrdering order, ProductsFilter[] filters, RequestCallback<CategoryProducts> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetProductDetails( int regionId, int productId, RequestCallback<ProductDetails> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle SearchProducts( int regionId, string term, ProductsOrdering order, int? limit, int? offset, RequestCallback<FoundProducts> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetProductReviews( int productId, int? limit, int? offset, RequestCallback<ProductReviewList> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle PlaceProductReview( int productId, string displayName, string email, string text, int rating, RequestCallback<object> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetSales( int regionId, SaleTypes saleTypes, RequestCallback<Sales> callback, object state = null );

        /// <summary>
        /// GetSales takes a SaleTypes value, while GetSaleProducts takes a single SaleType.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle GetSaleProducts( int regionId, SaleType saleType, ProductsOrdering order, int? limit, int? offset, RequestCallback<ProductList> callback, object state = null );
		
        [ProtocolMethod]
        IRequestAsyncHandle GetActionProducts( int regionId, int actionId, ProductsOrdering order, int? limit, int? offset, RequestCallback<ProductList> callback, object state = null );

        #region auctions

        [ProtocolMethod]
        IRequestAsyncHandle GetAuctionBets( int auctionId, RequestCallback<AuctionBetList> callback, object state = null );

        /// <summary>
        /// The bet is a decimal, and the call yields only an object result.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle RaiseAuctionBet( int auctionId, decimal betValue, RequestCallback<object> callback, object state = null );

        #endregion
        #region product boxes
        
        [ProtocolMethod]
        IRequestAsyncHandle GetPushedProducts( int regionId, ProductType productType, RequestCallback<ProductsList> callback, object state = null );

        /// <summary>
        /// Unlike the other list calls, limit here is a required int, and the products are chosen
        /// from an IEnumerable&lt;int&gt; of item ids and a RecommendationType.
        /// </summary>
        [ProtocolMethod]
        IRequestAsyncHandle GetRecommendations( int regionId, IEnumerable<int> itemsIds, RecommendationType type, int limit, RequestCallback<ProductsList> callback, object state = null );
        
		#endregion

		#region orders

        [ProtocolMethod]
        IRequestAsyncHandle PlaceOrder(int regionId, IEnumerable<OrderItem> items, string couponCode, string loyaltyCard, ShippingInfo shipping, LooseAddress shippingAddress, BillingInfo billing, RequestCallback<OrderResultInfo> callback, object state = null );

        /// <summary>
        /// This overload has no ProtocolMethod attribute and takes every order field bundled in one
        /// PlaceOrderParameters object.
        /// </summary>
        IRequestAsyncHandle PlaceOrder(PlaceOrderParameters placeOrderParameters, RequestCallback<OrderResultInfo> callback, object state = null);


		/// <summary>
		/// Takes one ExpressOrderItem and a CustomerInfo rather than an item list with shipping and
		/// billing, and yields an ExpressOrder instead of OrderResultInfo.
		/// </summary>
		[ProtocolMethod]
		IRequestAsyncHandle PlaceExpressOrder( int regionId, ExpressOrderItem item, CustomerInfo customer, RequestCallback<ExpressOrder> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle GetOrdersHistory( int? limit, int? offset, RequestCallback<OrderList> callback, object state = null );

        [ProtocolMethod]
        IRequestAsyncHandle CancelOrder( int orderId, RequestCallback<object> callback, object state = null );
        
		[ProtocolMethod]
        IRequestAsyncHandle GetOrderDetails( int orderId, RequestCallback<OrderDetails> callback, object state = null );

		#endregion

		#endregion

		#endregion

		#region notifications

		[ProtocolMethod]
		IRequestAsyncHandle GetNotificationsSettings( RequestCallback<NotificationSettings> callback, object state = null );

		[ProtocolMethod]
		IRequestAsyncHandle SetNotificationsSettings( NotificationSettings notificationSettings, RequestCallback<object> callback, object state = null );

		/// <summary>
		/// LcCreateTopic ties a new topic to a productId and yields a CreatedTopic. LcCreateMessage
		/// and LcGetMessages then take a topicId.
		/// </summary>
		[ProtocolMethod]
		IRequestAsyncHandle LcCreateTopic( int productId, string message, RequestCallback<CreatedTopic> callback, object state = null );

		[ProtocolMethod]
		IRequestAsyncHandle LcCreateMessage( int topicId, string message, RequestCallback<CreatedMessage> callback, object state = null );

		[ProtocolMethod]
		IRequestAsyncHandle LcGetTopics( int? limit, int? offset, RequestCallback<TopicList> callback, object state = null );

		[ProtocolMethod]
		IRequestAsyncHandle LcGetMessages( int topicId, int? limit, int? offset, RequestCallback<MessageList> callback, object state = null );
		#endregion

		#region social
		
		/// <summary>
		/// Takes a SocialNetwork value, while GetSocialEntryPoint and SocialShare take the network
		/// as a string.
		/// </summary>
		[ProtocolMethod]
		IRequestAsyncHandle GetSocialTokenUrl( SocialNetwork network, RequestCallback<SocialTokenUrl> callback, object state = null );
		#endregion

		#region social share
		[ProtocolMethod]
		IRequestAsyncHandle SocialShare( string network, string text, string url, string title, string picture, string token, RequestCallback<object> callback, object state = null );
		#endregion

    }
}
