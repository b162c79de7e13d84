/*
 * Reports a billing outcome: an overall error string, the result for one method, and a list of
 * method names as plain strings.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    using System.Collections.Generic;

    public class BillingResult
    {
        public string Error
        {
            get; set;
        }

        public BillingMethodResult Method
        {
            get; set;
        }

        public List<string> Methods
        {
            get; set;
        }
    }
}
