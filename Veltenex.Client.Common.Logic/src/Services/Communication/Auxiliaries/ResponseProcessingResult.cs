namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    /// <summary>
    /// The results of the request processing.
    /// </summary>
    public enum ResponseProcessingResult
    {
        /// <summary>
        /// success
        /// </summary>
        Success,

        /// <summary>
        /// A second attempt to process the request is needed.
        /// </summary>
        Retry,

        /// <summary>
        /// A network error, preventing the successful processing.
        /// </summary>
        NetworkError,

        /// <summary>
        /// Application update is required.
        /// </summary>
        UpdateRequired
    }
}
