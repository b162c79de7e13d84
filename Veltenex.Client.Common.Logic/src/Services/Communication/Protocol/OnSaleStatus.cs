namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Status of the action on the product
    /// </summary>
    public enum OnSaleStatus
    {
        /// <summary>
        /// The effective product in the promotion
        /// </summary>
        ValidOnSale,

        /// <summary>
        /// The action has expired
        /// </summary>
        ExpiredAction,

        /// <summary>
        /// Promotion inactive
        /// </summary>
        NullOnSale
    }
}
