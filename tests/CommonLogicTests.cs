using System;
using System.Collections.Generic;
using System.Linq;
using Veltenex.Client.Common.Logic.Controllers.Communication;
using Veltenex.Client.Common.Logic.Repositories.Application;
using Veltenex.Client.Common.Logic.Repositories.Device;
using Veltenex.Client.Common.Logic.Repositories.Settings;
using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
using Veltenex.Client.Common.Logic.Services.Communication;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Xunit;

namespace Veltenex.Tests
{
	public class CommonLogicTests
	{
		// Settings kept in memory, as a platform would keep them in its preferences.
		class MemorySettings : BaseSettingsRepository
		{
			public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
			/// <summary>
			/// An absent key yields default(T), so an unset bool reads false, an int 0 and a string
			/// null; a stored value of another type makes the cast throw.
			/// </summary>
			T Get<T>(string key) { object value; return Values.TryGetValue(key, out value) ? (T)value : default(T); }
			protected override bool GetBoolValue(string key) { return Get<bool>(key); }
			protected override void SetBoolValue(string key, bool value) { Values[key] = value; }
			protected override int GetIntValue(string key) { return Get<int>(key); }
			protected override void SetIntValue(string key, int value) { Values[key] = value; }
			protected override string GetStringValue(string key) { return Get<string>(key); }
			protected override void SetStringValue(string key, string value) { Values[key] = value; }
			protected override T GetObjectValue<T>(string key) { return Get<T>(key); }
			protected override void SetObjectValue(string key, object value) { Values[key] = value; }
			protected override void ClearValues() { Values.Clear(); }
			protected override void RemoveValue(string key) { Values.Remove(key); }
		}

		/// <summary>
		/// One object serves as both repositories. Its fixed DeviceId and ApplicationVersion are
		/// the values the first test finds in the sent requests.
		/// </summary>
		class Phone : IApplicationRepository, IDeviceRepository
		{
			public string ApplicationId { get { return "app"; } }
			public string ApplicationName { get { return "Veltenex"; } }
			public string ApplicationVersion { get { return "1.0"; } }
			public string DeviceId { get { return "device-1"; } }
			public string DeviceModel { get { return "Phone"; } }
			public string SystemName { get { return "Android"; } }
			public string SystemVersion { get { return "4.4"; } }
			public void Initialize() { }
		}

		// Sends nothing over the network: records each request and answers it at once with Answer's result.
		class ScriptedService : BaseCommunicationService
		{
			public readonly List<Request> Sent = new List<Request>();
			/// <summary>
			/// By default every request is answered with null; tests replace this before triggering
			/// requests whose answer matters.
			/// </summary>
			public Func<Request, object> Answer = request => null;
			public int AccessDeniedCalls;
			public string ServerUrl;

			/// <summary>
			/// Runs the callback synchronously, so by the time a caller returns, every request it
			/// caused is already in Sent; the returned handle's action therefore has nothing to
			/// cancel.
			/// </summary>
			protected override IRequestAsyncHandle ExecuteRequest<T>(object request, RequestCallback<T> callback, object state, int retryCount = 0)
			{
				var sent = (Request)request;
				Sent.Add(sent);
				var result = Answer(sent);
				// A result that is not a T, null included, becomes default(T) instead of failing
				// the cast. A Session answer therefore reaches only callbacks expecting a Session.
				callback(new Response<T> { RequestId = sent.RequestId, Result = result is T ? (T)result : default(T) }, state);
				return new RequestAsyncHandle(() => { });
			}

			public ResponseProcessingResult Process(string error, int retryCount = 0)
			{
				// The string "no response" stands for a missing response and is passed on as null,
				// reaching ProcessResponse's no-response branch. Any other string, null included,
				// becomes the Error of an otherwise empty response.
				return ProcessResponse(error == "no response" ? null : new Response<object> { Error = error }, retryCount);
			}

			protected override void OnAccessDenied() { AccessDeniedCalls++; }

			protected override void OnServerUrlChanged(string serverUrl) { ServerUrl = serverUrl; }
		}

		static ScriptedService Connect(MemorySettings settings)
		{
			var service = new ScriptedService();
			service.Connect(new Phone(), new Phone(), settings);
			service.Initialize();
			return service;
		}

		[Fact]
		public void KeyedRequestWaitsForADeviceSessionAndCarriesMethodAndCapitalisedParameters()
		{
			var settings = new MemorySettings();
			var service = Connect(settings);
			// Only the session request gets a session back; the order is answered with null, which
			// its empty callback ignores.
			service.Answer = request => request.Method == "GetSessionForDevice" ? new Session { SessionKey = "k1" } : null;
			var controller = new UniversalCommunicationController();
			controller.Connect(service);
			controller.PlaceExpressOrder(7, new ExpressOrderItem(), new CustomerInfo(), (response, state) => { });

			// No session key was stored, so the controller asked for a device session before
			// sending the order. That request carries no key and identifies the device by its
			// DeviceId.
			Assert.Equal(new[] { "GetSessionForDevice", "PlaceExpressOrder" }, service.Sent.Select(r => r.Method));
			Assert.Null(service.Sent[0].SessionKey);
			Assert.Equal("device-1", service.Sent[0].Params["DeviceId"]);
			var order = service.Sent[1];
			Assert.Equal("k1", order.SessionKey);
			// The parameter names are capitalised and kept in argument order, and the order
			// request carries the key from the session answer.
			Assert.Equal(new[] { "RegionId", "Item", "Customer" }, order.Params.Keys);
			Assert.Equal(7, order.Params["RegionId"]);
			Assert.Equal("1.0", order.ApplicationVersion);
		}

		[Fact]
		public void ProcessResponseRenewsADeniedSessionOnceAndMapsProtocolErrors()
		{
			var settings = new MemorySettings();
			var service = Connect(settings);
			// A stored user session; after the denial it must be replaced by a device session,
			// which the checks below confirm.
			settings.SessionKey = "old";
			settings.AuthorizationType = AuthorizationType.User;
			service.Answer = request => new Session { SessionKey = "renewed" };

			// At retryCount 0 a denial calls OnAccessDenied once, fetches a new device session
			// through ExecuteRequest, stores its key, and asks the caller to retry.
			Assert.Equal(ResponseProcessingResult.Retry, service.Process("AccessDenied"));
			Assert.Equal(1, service.AccessDeniedCalls);
			Assert.Equal("renewed", settings.SessionKey);
			Assert.Equal(AuthorizationType.Device, settings.AuthorizationType);
			Assert.Equal("GetSessionForDevice", service.Sent.Single().Method);

			// A second denial at retryCount 1 is not renewed again: it reports NetworkError
			// without sending anything, as the final Single check confirms.
			Assert.Equal(ResponseProcessingResult.NetworkError, service.Process("AccessDenied", 1));
			Assert.Equal(ResponseProcessingResult.UpdateRequired, service.Process("UpdateRequired"));
			Assert.Equal(ResponseProcessingResult.NetworkError, service.Process("SyntaxError"));
			Assert.Equal(ResponseProcessingResult.NetworkError, service.Process("no response"));
			Assert.Equal(ResponseProcessingResult.Success, service.Process(null));
			// An error that ProcessResponse does not map, such as this one, counts as Success and
			// is left to the caller.
			Assert.Equal(ResponseProcessingResult.Success, service.Process("WrongPassword"));
			Assert.Single(service.Sent);
		}

		[Fact]
		public void ServerUrlFallsBackToStoredThenDefaultAndAChangeResetsTheStore()
		{
			var stored = new MemorySettings();
			stored.Values["ServerUrl"] = "http://127.0.0.1:8080/";
			Assert.Equal("http://127.0.0.1:8080/", stored.ServerUrl);

			var settings = new MemorySettings();
			var service = Connect(settings);
			// Reading the URL with nothing stored returns the default without writing it, so the
			// store stays empty.
			Assert.Equal("http://api.store.example/", settings.ServerUrl);
			Assert.Empty(settings.Values);

			var events = new List<string>();
			settings.SessionKeyChanged += () => events.Add("session " + settings.SessionKey);
			settings.ServerUrlChanged += () => events.Add("url " + settings.ServerUrl);
			settings.SessionKey = "k1";
			settings.ServerUrl = "http://127.0.0.1:9/";

			// The events fire in the order of the setters, and each handler already reads the new
			// value.
			Assert.Equal(new[] { "session k1", "url http://127.0.0.1:9/" }, events);
			Assert.Equal("http://127.0.0.1:9/", service.ServerUrl);
			// Setting the URL clears the store, so the session key set just before is gone, and
			// then saves only ServerUrl; the service learns of it through OnServerUrlChanged.
			Assert.Equal(new[] { "ServerUrl" }, settings.Values.Keys);
		}
	}
}
