/*
 * Holds the integer id of a created topic in one plain settable property.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class CreatedTopic
	{
		public int TopicId
		{
			get;
			set;
		}
	}
}
