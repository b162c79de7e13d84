/*
 * Exception for a failed protocol call; its message joins the method and error text, e.g. "Method:
 * M, Error: E".
 */
using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    public class ProtocolErrorException : Exception
    {
        private const string MessageFormat = "Method: {0}, Error: {1}";

        public ProtocolErrorException(ProtocolMethod method, string error)
            : base(string.Format(MessageFormat, method, error))
        {
        }
    }
}
