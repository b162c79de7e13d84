/*
 * Pairs an express order's identifiers with a message string that comes with it.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class ExpressOrder
    {
        public ExpressOrderInfo Order { get; set; }

        public string Message { get; set; }
    }
}
