/*
 * Options for a billing method; the only option shown is a card number string.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class BillingMethodOptions
    {
        public string CardNumber { get; set; }
    }
}
