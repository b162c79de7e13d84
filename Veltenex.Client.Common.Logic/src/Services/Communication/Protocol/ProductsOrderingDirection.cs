namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Products ordering direction
    /// </summary>
    public enum ProductsOrderingDirection
    {
        /// <summary>
        /// Ascending
        /// </summary>
        ASC,

        /// <summary>
        /// Descending
        /// </summary>
        DESC
    }
}
