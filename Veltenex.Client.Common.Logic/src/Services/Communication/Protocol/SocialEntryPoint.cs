/*
 * Wraps a single settable URL string, with no format check.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class SocialEntryPoint
	{
		public string URL
		{
			get;
			set;
		}
	}
}
