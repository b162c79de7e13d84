namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Types of products in the promotion
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// Case of the day
        /// </summary>
        ProductsOfTheDay,

        /// <summary>
        /// Sale products
        /// </summary>
        ProductsOnSale
    }
}
