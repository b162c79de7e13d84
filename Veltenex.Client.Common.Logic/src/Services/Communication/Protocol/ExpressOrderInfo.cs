/*
 * Identifies an express order by an integer Id and a separate string IncrementId.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class ExpressOrderInfo
    {
        public int Id { get; set; }

        public string IncrementId { get; set; }
    }
}
