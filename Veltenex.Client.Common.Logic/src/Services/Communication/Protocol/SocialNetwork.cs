namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    /// <summary>
    /// Social networks
    /// </summary>
    public enum SocialNetwork
    {
		/// <summary>
		/// Social networks VK.com
		/// </summary>
        Vkontakte,

		/// <summary>
		/// Social networks Facebook.com
		/// </summary>
        Facebook,

		/// <summary>
		/// Social networks Twitter.com
		/// </summary>
        Twitter
    }
}
