/*
 * Carries one auction's state as settable properties: an id, an active flag, start, end, step and
 * last prices as decimals, a float time interval, start and end dates, and the product on offer.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System;

    [Serializable]
    public class AuctionInfo
    {
        public int Id { get; set; }

        public bool IsActive { get; set; }

        public decimal StartPrice { get; set; }

        public decimal EndPrice { get; set; }

        public decimal PriceStep { get; set; }

        public decimal LastPrice { get; set; }

        public float TimeInterval { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public ProductInfo Product { get; set; }
    }
}
