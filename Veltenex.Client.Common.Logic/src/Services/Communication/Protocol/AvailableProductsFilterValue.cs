/*
 * One choosable filter option with a string id, a display title and an integer count.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class AvailableProductsFilterValue
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public int Count { get; set; }
    }
}
