namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

	/// <summary>
	/// Server request methods
	/// </summary>
	public enum ProtocolMethod
	{
		/// <summary>
		/// Create a session for the device
		/// </summary>
        GetSessionForDevice,

		/// <summary>
		/// Сreate authorized session
		/// </summary>
        GetSessionForUser,

		/// <summary>
		/// Сreate an authorized session using your social network.
		/// </summary>
        GetSocialSession,

		/// <summary>
		/// Сreate a temporary session *that can be converted to an authorized session using the RegisterUser or GetSocialSession methods
		/// </summary>
        DropSession,

		/// <summary>
		/// Сreate an session with a registered user using a social network
		/// </summary>
        RegisterUser,

		/// <summary>
		/// Start the process of changing the user's password via SMS token
		/// </summary>
        InitiatePasswordResetByPhone,

		/// <summary>
		/// Make login by token obtained via SMS for reset the user's password
		/// </summary>
        LoginWithPasswordResetCode,

		/// <summary>
		/// Get personal data of the user registered
		/// </summary>
        GetUserInfo,

		/// <summary>
		/// Change the personal data of registered user
		/// </summary>
        SetUserInfo,

		/// <summary>
		/// Set a new password for the user via a token obtained via SMS
		/// </summary>
        SetUserPasswordByToken,

		/// <summary>
		/// Get addresses from the user's address book
		/// </summary>
        GetAddressBook,

		/// <summary>
		/// Update existing or create new record in the user's address book
		/// </summary>
        UpsertUserAddress,

		/// <summary>
		/// Verify the existence of the address
		/// </summary>
        ValidateUserAddress,

		/// <summary>
		/// Get all social and social URL to work with movies and channels
		/// </summary>
        GetSocialEntryPoint,

		/// <summary>
		/// Get the regions of covered by network stores
		/// </summary>
        GetRegions,

		/// <summary>
		/// Get the shops of covered by network stores
		/// </summary>
        GetStores,

		/// <summary>
		/// Get a catalog of trees goods(only ids)
		/// </summary>
        GetCategoriesTree,

		/// <summary>
		/// Get the products in the catalog section
		/// </summary>
        GetCategoryProducts,

		/// <summary>
		/// Get detailed information on the products
		/// </summary>
        GetProductDetails,

		/// <summary>
		/// Search engine
		/// </summary>
        SearchProducts,

		/// <summary>
		/// Получить отзывы о товаре
		/// </summary>
        GetProductReviews,

		/// <summary>
		/// Create new comment for product
		/// </summary>
        PlaceProductReview,

		/// <summary>
		/// Get info about product sales
		/// </summary>
        GetSales,

		/// <summary>
		/// Get list of product ids belonging to a specific type
		/// </summary>
        GetSaleProducts,

		/// <summary>
		/// Get the auctions for the product
		/// </summary>
        GetActionProducts,

		/// <summary>
		/// Get a list of auction bids for the product
		/// </summary>
        GetAuctionBets,

		/// <summary>
		/// Increase the rate at auctions
		/// </summary>
        RaiseAuctionBet,

		/// <summary>
		/// Get the product with a push event
		/// </summary>
        GetPushedProducts,

		/// <summary>
		/// Get a list of products that are similar, recommended, etc.
		/// </summary>
        GetRecommendations,

		/// <summary>
		/// Create an order for merchandise in the cart
		/// </summary>
        PlaceOrder,

		/// <summary>
		/// Create an order for the product is not put into the cart
		/// </summary>
        PlaceExpressOrder,

		/// <summary>
		/// Get the history of the user's orders
		/// </summary>
        GetOrdersHistory,

		/// <summary>
		/// Cancel registered user's order
		/// </summary>
        CancelOrder,

		/// <summary>
		/// View detailed information about the user's order
		/// </summary>
        GetOrderDetails,

		/// <summary>
		/// Get user notifications
		/// </summary>
        GetNotificationsSettings,

		/// <summary>
		/// Change user notifications
		/// </summary>
        SetNotificationsSettings,

		/// <summary>
		/// Create a new chat topic
		/// </summary>
        LcCreateTopic,

		/// <summary>
		/// Create a new message on a topic or an existing topic
		/// </summary>
        LcCreateMessage,

		/// <summary>
		/// Get all available topics
		/// </summary>
        LcGetTopics,

		/// <summary>
		/// View topic messages
		/// </summary>
        LcGetMessages,

		/// <summary>
		/// Create a URL for login to social network
		/// </summary>
        GetSocialTokenUrl,

		/// <summary>
		/// Post to the user's social networks.
		/// </summary>
        SocialShare
	}
}
