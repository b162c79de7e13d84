/*
 * Outcome for a single billing method, carried as one error string.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class BillingMethodResult
    {
        public string Error { get; set; }
    }
}
