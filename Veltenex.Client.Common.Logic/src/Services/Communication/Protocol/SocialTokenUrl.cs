/*
 * Holds StartFrom and EndOn strings plus a ShouldSend flag, all plain settable properties.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class SocialTokenUrl
	{
		public string StartFrom
		{
			get;
			set;
		}

		public string EndOn
		{
			get;
			set;
		}

		public bool ShouldSend
		{
			get;
			set;
		}
	}
}
