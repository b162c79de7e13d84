/*
 * Holds the integer id of a created message in one plain settable property.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class CreatedMessage
	{
		public int MessageId
		{
			get;
			set;
		}
	}
}
