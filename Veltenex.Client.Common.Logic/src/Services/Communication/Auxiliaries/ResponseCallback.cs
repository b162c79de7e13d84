namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    /// <summary>
    /// The processing of the response callback from the server
    /// </summary>
    public delegate void RequestCallback<T>(Response<T> response, object state);
}
