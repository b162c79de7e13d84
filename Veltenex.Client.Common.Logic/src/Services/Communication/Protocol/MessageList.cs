/*
 * Holds one page of LcMessage items with Total, Limit and Offset counts. Nothing here checks the
 * counts against the list.
 */
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class MessageList
	{
		public int Total
		{
			get;
			set;
		}

		public int Limit
		{
			get;
			set;
		}

		public int Offset
		{
			get;
			set;
		}

		public List<LcMessage> Messages
		{
			get;
			set;
		}
	}
}
