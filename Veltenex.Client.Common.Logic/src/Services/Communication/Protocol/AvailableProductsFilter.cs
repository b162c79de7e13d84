/*
 * Describes one product filter group by type and title, with the list of values that can be chosen
 * in it.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System.Collections.Generic;

    public class AvailableProductsFilter
    {
        public string Type { get; set; }

        public string Title { get; set; }

        public List<AvailableProductsFilterValue> Values { get; set; }
    }
}
