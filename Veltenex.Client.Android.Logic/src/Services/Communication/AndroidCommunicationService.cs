/*
 * Sends each request as a JSON POST through RestSharp to the configured server. After the base
 * class's ProcessResponse has classified the reply, it passes the parsed Response<T> to the
 * callback. A retry resends the same body with the current session key and swaps the new request
 * into the handle first returned, so aborting that handle stops whichever request is live. The
 * RestClient is first created in Initialize and replaced on every server url change, so requests
 * need Initialize to have run.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using Veltenex.Client.Android.Helpers;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;

namespace Veltenex.Client.Android.Logic.Services.Communication
{
    public class AndroidCommunicationService : BaseCommunicationService
    {
        /// <summary>
        /// User-facing alert texts, in Russian, shown when the session is rejected and when the
        /// server asks for an app update.
        /// </summary>
        private const string AccessDeniedMessage = "Сессия пользователя завершена, войдите в личный кабинет снова.";
        private const string UpdateRequiredMessage = "Необходимо обновить приложение.";

        private RestClient _client;

        public AndroidCommunicationService()
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            OnServerUrlChanged(_settingsRepository.ServerUrl);
        }

        protected override IRequestAsyncHandle ExecuteRequest<T>(object request, RequestCallback<T> callback, object state, int retryCount = 0)
        {
            // A string is sent unchanged, which is how a retry passes its already serialized body;
            // anything else is serialized to JSON.
            var body = request as string ?? JsonConvert.SerializeObject(request);
            var restRequest = new RestRequest(Method.POST);
            restRequest.AddParameter("application/json", body, ParameterType.RequestBody);

            // Declared before the abort closure so that the closure sees the handle once
            // ExecuteAsync has returned; if abort comes earlier, the closure finds null and skips
            // the abort call.
            RestRequestAsyncHandle restHandle = null;
            var handle = new RequestAsyncHandle(() =>
                {
                    if (restHandle != null)
                    {
                        try
                        {
                            restHandle.Abort();
                        }
                        catch (NullReferenceException)
                        {
                            // .NET's HttpWebRequest throws when aborted before it has started; the callback drops the answer
                        }
                    }
                });
            var answered = false;
            restHandle = _client.ExecuteAsync(restRequest, restResponse =>
                {
                    // RestSharp calls again, with an error, when the callback throws
                    if (answered)
                    {
                        return;
                    }
                    answered = true;

                    // ProcessResponse runs before the abort check, so it also sees aborted
                    // responses.
                    var response = ReadResponse<T>(restResponse);
                    var result = ProcessResponse(response, retryCount);
                    // Aborted requests never reach the callback.
                    if (handle.Aborted || restResponse.ResponseStatus == ResponseStatus.Aborted)
                    {
                        return;
                    }

                    switch (result)
                    {
                        case ResponseProcessingResult.Retry:
                            // The body must parse as a JSON object. Its SessionKey is replaced
                            // with the current one, and retryCount grows by one.
                            var retried = JObject.Parse(body);
                            retried["SessionKey"] = _settingsRepository.SessionKey;
                            handle.UpdateHandle((RequestAsyncHandle)ExecuteRequest(retried.ToString(Formatting.None), callback, state, retryCount + 1));
                            return;

                        case ResponseProcessingResult.UpdateRequired:
                            AlertHelper.ShowAlertOnUiThread(UpdateRequiredMessage);
                            break;

                        case ResponseProcessingResult.NetworkError:
                            if (response == null)
                            {
                                // In this case a missing or unreadable response gets an Error of
                                // "NetworkError", so the callback does not receive null.
                                response = new Response<T> { Error = ResponseProcessingResult.NetworkError.ToString() };
                            }
                            break;
                    }

                    callback(response, state);
                });

            return handle;
        }

        private static Response<T> ReadResponse<T>(IRestResponse restResponse)
        {
            // Anything but a completed transfer, or a body that is not valid JSON for Response<T>,
            // yields null.
            if (restResponse.ResponseStatus != ResponseStatus.Completed)
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<Response<T>>(restResponse.Content);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        protected override void OnAccessDenied()
        {
            AlertHelper.ShowAlertOnUiThread(AccessDeniedMessage);
        }

        protected override void OnServerUrlChanged(string serverUrl)
        {
            _client = new RestClient(serverUrl) { Timeout = _settingsRepository.NetworkTimeout };
        }
    }
}
