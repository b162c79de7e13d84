/*
 * Pairs a Total count with a list of ProductInfo entries, both freely settable.
 */
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class ProductsList
	{
		public int Total
		{
			get;
			set;
		}

		public List<ProductInfo> Products
		{
			get;
			set;
		}
	}
}
