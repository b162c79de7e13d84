namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Filter product search
    /// </summary>
    public enum ProductsOrderingType
    {
        /// <summary>
        /// by price
        /// </summary>
        Price,

        /// <summary>
        /// The popularity of
        /// </summary>
        Popular,

        /// <summary>
        /// The remainder in the stock
        /// </summary>
        Count,

        /// <summary>
        /// Grading
        /// </summary>
        Rating
    }
}
