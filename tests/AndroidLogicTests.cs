// Tests of the Android services (006), joined as the app joins them: ApplicationLogic over AndroidPlatformLogic,
// on the Android stand-in, against a local JSON listener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Android.App;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Common.Logic;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Xunit;
using Assert = Xunit.Assert;

namespace Veltenex.Tests
{
	/// <summary>
	/// Tests in the "Android" collection run one after another, never side by side, which matters
	/// here because the constructor sets the static Device.DataDir that every logic instance reads.
	/// </summary>
	[Collection("Android")]
	public class AndroidLogicTests : IDisposable
	{
		private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

		public AndroidLogicTests()
		{
			// Each test gets an empty, uniquely named data folder, so a session key or server
			// address saved by one test is never seen by the next; Dispose deletes the folder and
			// everything in it.
			Device.DataDir = Path.Combine(Path.GetTempPath(), "android-logic-" + Guid.NewGuid().ToString("N"));
		}

		public void Dispose()
		{
			if (Directory.Exists(Device.DataDir))
				Directory.Delete(Device.DataDir, true);
		}

		/// <summary>
		/// Initialize runs before the address is set, so the address goes into an already started
		/// logic's settings; the requests the test triggers afterwards, starting with
		/// FinishRunning, go to the given listener.
		/// </summary>
		private static ApplicationLogic StartLogic(string serverUrl = null)
		{
			var logic = new ApplicationLogic(new AndroidPlatformLogic());
			logic.Initialize();
			if (serverUrl != null)
				logic.SettingsRepository.ServerUrl = serverUrl;
			return logic;
		}

		[Fact]
		public void Requests_GetDeviceSession_RenewItOnAccessDenied_AndCanBeAborted()
		{
			var gate = new ManualResetEvent(false);
			var sessions = 0;
			// The listener answers by method: each GetSessionForDevice hands out the next key (K1,
			// then K2), GetRegions refuses K1 with AccessDenied, GetStores replies with text that
			// is not JSON, and TestRequest holds its reply until the gate opens or Wait runs out.
			using (var server = new JsonListener(request =>
				{
					var key = (string)request["SessionKey"];
					switch ((string)request["Method"])
					{
						case "GetSessionForDevice":
							return new { Error = (string)null, Result = new Session { SessionKey = "K" + Interlocked.Increment(ref sessions) } };
						case "GetRegions":
							if (key == "K1")
								return new { Error = "AccessDenied" };
							return new { Error = (string)null, Result = new { Regions = new[] { new { Id = 2, Name = "Москва" } } } };
						case "GetStores":
							return "не JSON";
						case "TestRequest":
							gate.WaitOne(Wait);
							return new { Error = (string)null };
						default:
							return new { Error = (string)null, Result = (object)null };
					}
				}))
			{
				var logic = StartLogic(server.Url);
				var userInfo = new ManualResetEvent(false);
				logic.UserInfoUdated += () => userInfo.Set();

				// FinishRunning sends the device-session request and then the user-info request;
				// the test waits for UserInfoUdated and then checks that both went out in that
				// order and that the session key was stored.
				logic.FinishRunning();

				Assert.True(userInfo.WaitOne(Wait));
				Assert.Equal("K1", logic.SettingsRepository.SessionKey);
				Assert.Equal(new[] { "GetSessionForDevice", "GetUserInfo" }, server.Methods());
				Assert.Equal("TI[Live]", (string)server.Requests[0]["ApplicationId"]);
				Assert.Equal(Device.AndroidId, (string)server.Requests[0]["Params"]["DeviceId"]);

				// The first GetRegions carries K1 and is refused; the controller fetches a new
				// device session (K2), stores it and repeats the call, which succeeds, so two
				// GetRegions requests arrive, with keys K1 and K2.
				var regions = Call<RegionList>(callback => logic.CommunicationController.GetRegions(callback));
				Assert.Null(regions.Error);
				Assert.Equal("Москва", regions.Result.Regions.Single().Name);
				Assert.Equal(new[] { "K1", "K2" }, server.Requests.Where(r => (string)r["Method"] == "GetRegions").Select(r => (string)r["SessionKey"]));
				Assert.Equal("K2", logic.SettingsRepository.SessionKey);

				// A reply that cannot be parsed as JSON reaches the callback as the "NetworkError"
				// error, not as an exception.
				Assert.Equal("NetworkError", Call<StoreList>(callback => logic.CommunicationController.GetStores(2, callback)).Error);

				var answered = new ManualResetEvent(false);
				var handle = logic.CommunicationController.TestRequest("Value", (r, s) => answered.Set());
				// The abort comes only once the listener has received TestRequest, so the request
				// is in flight; opening the gate then lets the reply go out, and the callback must
				// stay silent for a second.
				SpinWait.SpinUntil(() => server.Methods().Contains("TestRequest"), Wait);
				handle.Abort();
				gate.Set();
				Assert.False(answered.WaitOne(TimeSpan.FromSeconds(1)));
			}
		}

		/// <summary>
		/// Turns a callback-style request into a blocking call: it sends, waits up to Wait for the
		/// callback, fails the test on timeout, and returns the response the callback stored.
		/// </summary>
		private static Response<T> Call<T>(Func<RequestCallback<T>, IRequestAsyncHandle> send)
		{
			Response<T> response = null;
			var done = new ManualResetEvent(false);
			send((r, s) => { response = r; done.Set(); });
			Assert.True(done.WaitOne(Wait));
			return response;
		}

		/// <summary>Answers each JSON request posted to it, on its own thread, with what the test gives for it.</summary>
		private sealed class JsonListener : IDisposable
		{
			private readonly HttpListener _listener = new HttpListener();
			private readonly Func<JObject, object> _answer;
			public readonly List<JObject> Requests = new List<JObject>();
			public readonly string Url;

			public JsonListener(Func<JObject, object> answer)
			{
				_answer = answer;
				// A TcpListener on port 0 lets the OS pick a free port; it is stopped at once and
				// that port is handed to HttpListener, which cannot pick one itself.
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
				_listener.Prefixes.Add(Url);
				_listener.Start();
				new Thread(Listen) { IsBackground = true }.Start();
			}

			public string[] Methods()
			{
				lock (Requests)
					return Requests.Select(r => (string)r["Method"]).ToArray();
			}

			/// <summary>
			/// Accepts requests until Dispose closes the listener, which makes GetContext throw;
			/// each request is answered on a thread-pool thread, so a held TestRequest does not
			/// block the others.
			/// </summary>
			private void Listen()
			{
				try
				{
					while (true)
					{
						var context = _listener.GetContext();
						ThreadPool.QueueUserWorkItem(_ => Answer(context));
					}
				}
				catch (HttpListenerException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}

			private void Answer(HttpListenerContext context)
			{
				var request = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
				lock (Requests)
					Requests.Add(request);
				var reply = _answer(request);
				// A string reply is sent as it is, which lets a test send text that is not JSON;
				// anything else is serialized to JSON. A failed write, as after the client
				// aborted, is ignored.
				var bytes = Encoding.UTF8.GetBytes(reply as string ?? JsonConvert.SerializeObject(reply));
				try
				{
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
				catch (Exception)
				{
				}
			}

			public void Dispose()
			{
				_listener.Close();
			}
		}
	}
}
