/*
 * A set of found products with total, limit and offset integers; it has the same fields as
 * CategoryProducts.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System.Collections.Generic;

    public class FoundProducts
    {
        public int Total { get; set; }

        public int Limit { get; set; }

        public int Offset { get; set; }

        public List<ProductInfo> Products { get; set; }
    }
}
