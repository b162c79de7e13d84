/*
 * Describes a topic by its id, its linked ProductInfo, its creation and update times as strings,
 * and its first and last LcMessage.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class TopicInfo
	{
		public int Id
		{
			get;
			set;
		}

		public ProductInfo Product
		{
			get;
			set;
		}

		public string CreatedAt
		{
			get;
			set;
		}

		public string UpdatedAt
		{
			get;
			set;
		}

		public LcMessage FirstMessage
		{
			get;
			set;
		}

		public LcMessage LastMessage
		{
			get;
			set;
		}
	}
}
