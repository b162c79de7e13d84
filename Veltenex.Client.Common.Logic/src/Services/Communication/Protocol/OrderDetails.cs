/*
 * Full view of one placed order: identifiers, region, placement time, express flag, status texts,
 * item lines, decimal money amounts, and shipping and billing details.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;
    using System.Collections.Generic;

    public class OrderDetails
    {
        public int Id { get; set; }

        public string IncrementId { get; set; }

        public int RegionId { get; set; }

        public DateTime PlacedAt { get; set; }

        public bool Express { get; set; }

        public string Status { get; set; }

        public string StatusCode { get; set; }

        public List<OrderDetailsItem> Items { get; set; }

        public decimal Subtotal { get; set; }

        public decimal Discount { get; set; }

        public ShippingInfo Shipping { get; set; }

        public LooseAddress ShippingAddress { get; set; }

        public decimal ShippingCost { get; set; }

        /// <summary>
        /// Obsolete with the error flag set, so any code that refers to PickupCode fails to
        /// compile; the message says the server side does not support it.
        /// </summary>
        [Obsolete("Not supported by server side.", true)]
        public string PickupCode { get; set; }

        public BillingInfo Billing { get; set; }

        public decimal GrandTotal { get; set; }
    }
}
