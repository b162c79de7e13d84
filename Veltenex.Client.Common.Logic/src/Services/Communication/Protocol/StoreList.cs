/*
 * Wraps the list of StoreInfo entries in one settable property.
 */
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class StoreList
	{
		public List<StoreInfo> Stores
		{
			get;
			set;
		}
	}
}
