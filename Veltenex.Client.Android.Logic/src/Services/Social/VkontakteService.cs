using Xamarin.Social;

namespace Veltenex.Client.Android.Logic.Services.Social
{
	/// <summary>
	/// VKontakte network: OAuth 2.0 sign-in and sharing through the Xamarin.Social service
	/// </summary>
	public class VkontakteService : OAuth2Service
	{
		public VkontakteService()
			: base("ВКонтакте")
		{
		}
	}
}
