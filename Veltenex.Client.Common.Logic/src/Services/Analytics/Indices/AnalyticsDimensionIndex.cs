namespace Veltenex.Client.Common.Logic.Services.Analytics.Indices
{
    /// <summary>
    /// The collection of additional indexes for analytics.
    /// </summary>
    public enum AnalyticsDimensionIndex
    {
        /// <summary>
        /// Name of phone model.
        /// </summary>
        DeviceModel = 1,

        /// <summary>
        /// Unique device Id.
        /// </summary>
        DeviceId = 2,

        /// <summary>
        /// Unique user Id.
        /// </summary>
        UserId = 3,

        /// <summary>
        /// The name of the product;
        /// </summary>
        ProductName = 4,

        /// <summary>
        /// Action (purchase, add in the cart).
        /// </summary>
        Action = 5,

        /// <summary>
        /// Type of product (action product, sale brand).
        /// </summary>
        Auction = 6,
        
        /// <summary>
        /// Price.
        /// </summary>
        Price = 7,

        /// <summary>
        /// Number of items.
        /// </summary>
        ProductCount = 8,
        
        /// <summary>
        /// The method of delivery.
        /// </summary>
        ShippingMethod = 9,

        /// <summary>
        /// Billing method.
        /// </summary>
        BillingMethod = 10,

        /// <summary>
        /// The city of delivery.
        /// </summary>
        ShippingCity = 11,

        /// <summary>
        /// Delivery address (street).
        /// </summary>
        ShippingStreet = 12,

        /// <summary>
        /// Delivery address (house).
        /// </summary>
        ShippingHouse = 13,

        /// <summary>
        /// Delivery address (flat).
        /// </summary>
        ShippingFlat = 14,

        /// <summary>
        /// Discount.
        /// </summary>
        Discount = 15,

        /// <summary>
        /// City.
        /// </summary>
        OrderCity = 16,

        /// <summary>
        /// The social networks.
        /// </summary>
        SocialName = 17,

        /// <summary>
        /// The names of the section settings.
        /// </summary>
        Settings = 18,

        /// <summary>
        /// The beginning of the application.
        /// </summary>
        ApplicationStart = 19,

        /// <summary>
        /// The index of the specific page.
        /// </summary>
        PageCode = 20
    }
}
