namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Types of recommendations
    /// </summary>
    public enum RecommendationType
    {
        /// <summary>
        /// Similar items
        /// </summary>
        Similar,

        /// <summary>
        /// Recommend
        /// </summary>
        Recommend,

        /// <summary>
        /// Semantic types of needs
        /// </summary>
        Basket,

        /// <summary>
        /// Available for the order
        /// </summary>
        Ordered
    }
}
