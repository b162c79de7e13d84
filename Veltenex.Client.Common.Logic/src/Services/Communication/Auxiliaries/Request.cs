/*
 * Holds the fields of one protocol call: protocol and application identification, a per-call
 * request id, the session key, the method name and its named parameters. BaseCommunicationService
 * fills one in per call and passes it to ExecuteRequest as the request object.
 */
using System.Collections.Generic;

namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    public class Request
    {
        private string _applicationId;
        private string _applicationVersion;
        private string _method;
        /// <summary>
        /// Maps parameter names to argument values. Each name is the calling method's parameter
        /// name with its first letter upper-cased, so deviceId becomes DeviceId.
        /// </summary>
        private Dictionary<string, object> _params;
        private int _protocolVersion;
        private int _requestId;
        private string _sessionKey;

        public string ApplicationId
        {
            get { return _applicationId; }
            set { _applicationId = value; }
        }

        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set { _applicationVersion = value; }
        }

        public string Method
        {
            get { return _method; }
            set { _method = value; }
        }

        public Dictionary<string, object> Params
        {
            get { return _params; }
            set { _params = value; }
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

        public string SessionKey
        {
            get { return _sessionKey; }
            set { _sessionKey = value; }
        }
    }
}
