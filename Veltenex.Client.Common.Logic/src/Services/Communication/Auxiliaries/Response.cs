/*
 * Reply to one protocol call, pairing the typed Result with the request id and protocol version. A
 * null Error means success; ProcessResponse in BaseCommunicationService parses a non-null Error as
 * a ProtocolError to decide on retry, update or failure.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    public class Response<T>
    {
        private string _error;
        private int _protocolVersion;
        private int _requestId;
        private T _result;

        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public int ProtocolVersion
        {
            get { return _protocolVersion; }
            set { _protocolVersion = value; }
        }

        public int RequestId
        {
            get { return _requestId; }
            set { _requestId = value; }
        }

        public T Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
}
