/*
 * Builds protocol requests and holds back those that need a session key, while subclasses do the
 * sending through ExecuteRequest. Connect must supply the repositories before Initialize
 * subscribes to their events and before any request is built. A request that needs a key while
 * none is stored is parked as a WaitRequestAsyncHandle, and a device-session request is started.
 * When the settings raise SessionKeyChanged, HandleSessionKeyChanged sends every parked request.
 * ProcessResponse turns a reply into a success, retry, update or error decision, and renews the
 * session once on access denial.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Client.Common.Logic.Services.Communication
{
    public abstract class BaseCommunicationService : ICommunicationService
    {
        protected IApplicationRepository _applicationRepository;
        protected IDeviceRepository _deviceRepository;
        protected ISettingsRepository _settingsRepository;
        /// <summary>
        /// Shared counter for RequestId. Interlocked.Increment makes the first id 1 and keeps ids
        /// distinct across threads.
        /// </summary>
        private int _currentRequestId = 0;
        /// <summary>
        /// Stays set while a session fetch started by SendRequest is outstanding, so later parked
        /// requests do not start another; the fetch's callback clears it.
        /// </summary>
        private bool _automaticallyRetrievingSessionKey = false;
        /// <summary>
        /// Requests parked until a session key arrives. Every add, remove and clear runs under a
        /// lock on this list.
        /// </summary>
        private List<WaitRequestAsyncHandle> _waitedRequests = new List<WaitRequestAsyncHandle>();
        private ManualResetEvent _waitSession = new ManualResetEvent(false);

        protected BaseCommunicationService()
        {
        }

        /// <summary>
        /// Must run before Initialize and before any SendRequest, since both read these
        /// repositories.
        /// </summary>
        public virtual void Connect(IApplicationRepository applicationRepository,
                                    IDeviceRepository deviceRepository,
                                    ISettingsRepository settingsRepository)
        {
            _applicationRepository = applicationRepository;
            _deviceRepository = deviceRepository;
            _settingsRepository = settingsRepository;
        }

        public virtual void Initialize()
        {
            _settingsRepository.ServerUrlChanged += HandleServerUrlChanged;
            // This subscription is what releases parked requests; without Initialize they would
            // stay queued.
            _settingsRepository.SessionKeyChanged += HandleSessionKeyChanged;
        }

        /// <summary>
        /// Reflective overload. The method name and parameter names come from the nearest stack
        /// frame marked [ProtocolMethod], and values are matched to that method's parameters by
        /// position. For example, GetSessionForDevice(deviceId) yields Method "GetSessionForDevice"
        /// and Params {"DeviceId": deviceId}.
        /// </summary>
        public IRequestAsyncHandle SendRequest<T>(RequestCallback<T> callback, object state, bool needSessionKey, params object[] values)
        {
            var methodInfo = MethodInfo();

            var parameters = methodInfo.GetParameters();
            var @params = new Dictionary<string, object>();

            for (var i = 0; i < values.Length; i++)
            {
                var parameterName = parameters[i].Name;
                // Upper-cases only the first letter: deviceId becomes DeviceId.
                parameterName = Char.ToUpper(parameterName[0]) + parameterName.Substring(1);
                @params.Add(parameterName, values[i]);
            }

            var request = new Request
                              {
                                  ProtocolVersion = _settingsRepository.ProtocolVersion,
                                  ApplicationId = _settingsRepository.ApplicationIdForNetwork,
                                  ApplicationVersion = _applicationRepository.ApplicationVersion,
                                  RequestId = Interlocked.Increment(ref _currentRequestId),
                                  SessionKey = _settingsRepository.SessionKey,
                                  Method = methodInfo.Name,
                                  Params = @params
                              };

            // Parking path, taken only when no key is stored and the caller needs one. With
            // needSessionKey false the request is sent at once, which is how GetSessionForDevice
            // gets the key without waiting for one.
            if (_settingsRepository.SessionKey == null && needSessionKey)
            {
                var handle = new WaitRequestAsyncHandle(
                    (h) => { lock (_waitedRequests) { _waitedRequests.Remove(h); } },
                    () =>
                        {
                            // Replaces the key captured when the request was built, which was
                            // null, with the key now stored.
                            request.SessionKey = _settingsRepository.SessionKey;
                            return ExecuteRequest(request, callback, state);
                        });
                lock (_waitedRequests)
                {
                    _waitedRequests.Add(handle);
                }
                // The first parked request starts the fetch. Its callback stores the new key in
                // the settings repository, whose SessionKeyChanged event is handled by
                // HandleSessionKeyChanged.
                if (!_automaticallyRetrievingSessionKey)
                {
                    _automaticallyRetrievingSessionKey = true;
                    GetSessionForDevice(_deviceRepository.DeviceId, (r, s) =>
                                                                        {
                                                                            _settingsRepository.SessionKey = r.Result.SessionKey;
                                                                            _automaticallyRetrievingSessionKey = false;
                                                                        });
                }

                return handle;
            }

            return ExecuteRequest(request, callback, state);
        }

        /// <summary>
        /// String overload. The caller supplies the method and its Params as ready-made JSON text,
        /// and CreateStringRequest builds the whole envelope at send time.
        /// </summary>
        public IRequestAsyncHandle SendRequest<T>(RequestCallback<T> callback, object state, bool needSessionKey, ProtocolMethod method, string parameters)
        {
            if (_settingsRepository.SessionKey == null && needSessionKey)
            {
                var handle = new WaitRequestAsyncHandle(
                    (h) => { lock (_waitedRequests) { _waitedRequests.Remove(h); } },
                    () =>
                        {
                            // Building the text here, after the key arrives, puts the new session
                            // key and a fresh RequestId into the envelope.
                            return ExecuteRequest(CreateStringRequest(method, parameters), callback, state);
                        });
                lock (_waitedRequests)
                {
                    _waitedRequests.Add(handle);
                }
                if (!_automaticallyRetrievingSessionKey)
                {
                    _automaticallyRetrievingSessionKey = true;
                    GetSessionForDevice(_deviceRepository.DeviceId, (r, s) =>
                                                                        {
                                                                            _settingsRepository.SessionKey = r.Result.SessionKey;
                                                                            _automaticallyRetrievingSessionKey = false;
                                                                        });
                }

                return handle;
            }

            return ExecuteRequest(CreateStringRequest(method, parameters), callback, state);
        }

        /// <summary>
        /// Builds the JSON envelope by concatenation. parameters must be a complete JSON value and
        /// is inserted verbatim, e.g. {"Id":5} gives ..."Params":{"Id":5}}.
        /// </summary>
        private string CreateStringRequest(ProtocolMethod method, string parameters)
        {
            var sb = new StringBuilder();
            sb.Append("{");
            sb.Append(@"""ProtocolVersion"":" + _settingsRepository.ProtocolVersion + ",");
            sb.Append(@"""ApplicationId"":""" + _settingsRepository.ApplicationIdForNetwork + @""",");
            sb.Append(@"""ApplicationVersion"":""" + _applicationRepository.ApplicationVersion + @""",");
            sb.Append(@"""RequestId"":" + Interlocked.Increment(ref _currentRequestId) + ",");
            // Writes a JSON null, not an empty string, when no key is stored.
            if (_settingsRepository.SessionKey == null)
            {
                sb.Append(@"""SessionKey"":null,");
            }
            else
            {
                sb.Append(@"""SessionKey"":""" + _settingsRepository.SessionKey + @""",");
            }
            // The enum member's name becomes the method string, e.g. a member X gives
            // "Method":"X".
            sb.Append(@"""Method"":""" + method + @""",");
            sb.Append(@"""Params"":" + parameters);
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Transport hook. request is either a Request or the JSON string from CreateStringRequest.
        /// retryCount is the count ProcessResponse checks so that the session is renewed only on
        /// the first attempt.
        /// </summary>
        protected abstract IRequestAsyncHandle ExecuteRequest<T>(object request, RequestCallback<T> callback, object state, int retryCount = 0);

        /// <summary>
        /// Marked so MethodInfo finds this frame. It passes needSessionKey false because this is
        /// the call that obtains the key.
        /// </summary>
        [ProtocolMethod]
        private IRequestAsyncHandle GetSessionForDevice(string deviceId, RequestCallback<Session> callback)
        {
            return SendRequest<Session>(callback, null, false, deviceId);
        }

        /// <summary>
        /// Needs a session. With no values, Params is an empty dictionary.
        /// </summary>
        [ProtocolMethod]
        private IRequestAsyncHandle DropSession(RequestCallback<object> callback)
        {
            return SendRequest(callback, null, true);
        }

        private void HandleServerUrlChanged()
        {
            OnServerUrlChanged(_settingsRepository.ServerUrl);
        }

        /// <summary>
        /// Signals _waitSession, then sends every parked request through EndWait and empties the
        /// list. Both steps run under the list lock, so no request is added or removed midway.
        /// </summary>
        private void HandleSessionKeyChanged()
        {
            _waitSession.Set();
            lock (_waitedRequests)
            {
                foreach (var handle in _waitedRequests)
                {
                    handle.EndWait();
                }
                _waitedRequests.Clear();
            }
        }

        /// <summary>
        /// Walks the stack from the innermost frame outward and returns the first method carrying
        /// ProtocolMethodAttribute, or null if no frame has it.
        /// </summary>
        private MethodBase MethodInfo()
        {
            var stackTrace = new StackTrace();
            for (var i = 0; i < stackTrace.FrameCount; i++)
            {
                var methodInfo = stackTrace.GetFrame(i).GetMethod();
                if (methodInfo.GetCustomAttributes(typeof(ProtocolMethodAttribute), false).Length > 0)
                {
                    return methodInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Null reply gives NetworkError and a null Error gives Success. An Error string that does
        /// not parse as a ProtocolError name is also treated as Success.
        /// </summary>
        protected ResponseProcessingResult ProcessResponse<T>(Response<T> response, int retryCount)
        {
            if (response == null)
            {
                return ResponseProcessingResult.NetworkError;
            }

            if (response.Error == null)
            {
                return ResponseProcessingResult.Success;
            }

            ProtocolError error;
            if (!Enum.TryParse(response.Error, out error))
            {
                return ResponseProcessingResult.Success;
            }

            switch (error)
            {
                case ProtocolError.AccessDenied:
                    // Only the first attempt renews the session. A repeated AccessDenied with
                    // retryCount 1 or more gives NetworkError, which stops endless renewals.
                    if (retryCount == 0)
                    {
                        // Under User authorization the subclass is notified before the code falls
                        // back to a device session.
                        if (_settingsRepository.AuthorizationType == AuthorizationType.User)
                        {
                            OnAccessDenied();
                        }

                        // Blocks this thread until the device session arrives, so that when Retry
                        // is returned the caller can resend with the new key.
                        using (var waitEvent = new AutoResetEvent(false))
                        {
                            // Clears the rejected key, then requests a fresh device session.
                            // GetSessionForDevice passes needSessionKey false, so that request is
                            // not parked.
                            _settingsRepository.SessionKey = null;
                            GetSessionForDevice(_deviceRepository.DeviceId,
                                                (r, s) =>
                                                    {
                                                        // Authorization becomes Device, whatever it was
                                                        // before.
                                                        _settingsRepository.AuthorizationType = AuthorizationType.Device;
                                                        _settingsRepository.SessionKey = r.Result.SessionKey;
                                                        waitEvent.Set();
                                                    });
                            waitEvent.WaitOne();
                        }
                        return ResponseProcessingResult.Retry;
                    }
                    return ResponseProcessingResult.NetworkError;

                case ProtocolError.UpdateRequired:
                    return ResponseProcessingResult.UpdateRequired;

                // Retrying does not help with these errors, so they are all reported as
                // NetworkError.
                case ProtocolError.UnknownMethod:
                case ProtocolError.UnknownError:
                case ProtocolError.UnknownApplicationId:
                case ProtocolError.UnknownProtocolVersion:
                case ProtocolError.SyntaxError:
                case ProtocolError.ProtocolViolation:
                    return ResponseProcessingResult.NetworkError;

                // Any other ProtocolError member counts as success.
                default:
                    return ResponseProcessingResult.Success;
            }
        }

        protected abstract void OnAccessDenied();

        protected abstract void OnServerUrlChanged(string serverUrl);
    }
}
