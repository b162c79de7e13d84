/*
 * One line of an order: an item id, a name, a decimal price, a quantity and any additional
 * services attached to it.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System.Collections.Generic;

    public class OrderDetailsItem
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public decimal Price { get; set; }

        /// <summary>
        /// Nullable, so a missing discount stays apart from a discount of zero.
        /// </summary>
        public decimal? Discount { get; set; }

        public int Qty { get; set; }

        public List<AdditionalServiceDetails> Services { get; set; }
    }
}
