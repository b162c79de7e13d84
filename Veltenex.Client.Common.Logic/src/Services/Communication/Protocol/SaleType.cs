namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Service product
    /// </summary>
    public enum SaleType
    {
        /// <summary>
        /// Case of the day
        /// </summary>
        ProductsOfTheDay,

        /// <summary>
        /// Case of the day for mobile application
        /// </summary>
        ProductsOfTheDayMobile,

        /// <summary>
        /// New product
        /// </summary>
        NewProducts,

        /// <summary>
        /// Sale products
        /// </summary>
        ProductsOnSale
    }
}
