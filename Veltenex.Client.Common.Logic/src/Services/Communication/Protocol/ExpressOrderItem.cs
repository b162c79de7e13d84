/*
 * One line of an express order: a product id and an integer quantity.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class ExpressOrderItem
    {
        public int ProductId { get; set; }

        public int Qty { get; set; }
    }
}
