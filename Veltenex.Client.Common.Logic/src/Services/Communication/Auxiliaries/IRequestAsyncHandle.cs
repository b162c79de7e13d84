namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    /// <summary>
    /// Interface of asynchronous request for data sent to the server.
    /// </summary>
    public interface IRequestAsyncHandle
    {
        /// <summary>
        /// The interruption of the asynchronous call of the transmitted data.
        /// </summary>
        void Abort();
    }
}
