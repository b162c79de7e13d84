namespace Veltenex.Client.Common.Logic.Repositories.Settings.Types
{
    /// <summary>
    /// Type of application authorization on the server
    /// </summary>
    public enum AuthorizationType
    {
        /// <summary>
        /// The absence of authorization
        /// </summary>
        None,

        /// <summary>
        /// Device authorization
        /// </summary>
        Device,

        /// <summary>
        /// User authorization
        /// </summary>
        User
    }
}
