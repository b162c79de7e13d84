/*
 * Carries one message: its integer id, its text, its creation time kept as an unparsed string, and
 * an IsYours flag.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class LcMessage
	{
		public int Id
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}

		public string CreatedAt
		{
			get;
			set;
		}

		public bool IsYours
		{
			get;
			set;
		}
	}
}
