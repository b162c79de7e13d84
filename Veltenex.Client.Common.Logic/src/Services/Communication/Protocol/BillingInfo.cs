/*
 * Pairs a billing method name with its options object, which holds a card number.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class BillingInfo
    {
        public string Method { get; set; }

        public BillingMethodOptions Options { get; set; }
    }
}
