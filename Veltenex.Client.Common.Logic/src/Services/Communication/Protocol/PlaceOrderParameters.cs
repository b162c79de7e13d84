/*
 * Holds the settable fields of an order request; only the item list starts filled, and the other
 * reference properties stay null until assigned.
 */
using System.Collections.Generic;
 
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
	public class PlaceOrderParameters
	{
		public int RegionId { get; set; }
		
		public List<OrderItem> Items { get; set; }
		
		public string CouponCode { get; set; }
		
		public string LoyaltyCard { get; set; }
		 
		public ShippingInfo Shipping { get; set; }
		
		public LooseAddress ShippingAddress { get; set; }
		
		public BillingInfo Billing { get; set; }
 
		public PlaceOrderParameters()
		{
			// Lets callers add items at once without creating the list first.
			Items = new List<OrderItem>();
		}
	}
}
