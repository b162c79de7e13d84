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
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veltenex.Client.Android.Logic;
using Veltenex.Client.Common.Logic;
using Veltenex.Client.Common.Logic.Repositories.Settings.Types;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;
using Veltenex.Stubs.Shop;
using Xunit;
using Assert = Xunit.Assert;
using Location = Veltenex.Client.Common.Logic.Services.Communication.Protocol.Location;

namespace Veltenex.Tests
{
	[Collection("Android")]
	public class AndroidLogicTests : IDisposable
	{
		private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

		public AndroidLogicTests()
		{
			Device.DataDir = Path.Combine(Path.GetTempPath(), "android-logic-" + Guid.NewGuid().ToString("N"));
		}

		public void Dispose()
		{
			if (Directory.Exists(Device.DataDir))
				Directory.Delete(Device.DataDir, true);
		}

		private static ApplicationLogic StartLogic(string serverUrl = null)
		{
			var logic = new ApplicationLogic(new AndroidPlatformLogic());
			logic.Initialize();
			if (serverUrl != null)
				logic.SettingsRepository.ServerUrl = serverUrl;
			return logic;
		}

		[Fact]
		public void Start_AgainstTheShopServer_ObtainsADeviceSession()
		{
			var server = new ShopServer { Log = TextWriter.Null };
			server.Start();
			try
			{
				var logic = StartLogic(server.Url);
				var userInfo = new ManualResetEvent(false);
				logic.UserInfoUdated += () => userInfo.Set();

				logic.FinishRunning();

				Assert.True(userInfo.WaitOne(Wait));
				Assert.NotNull(logic.SettingsRepository.SessionKey);
				Assert.Equal(AuthorizationType.Device, logic.AuthStatus);
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void Requests_GetDeviceSession_RenewItOnAccessDenied_AndCanBeAborted()
		{
			var gate = new ManualResetEvent(false);
			var sessions = 0;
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

				logic.FinishRunning();

				Assert.True(userInfo.WaitOne(Wait));
				Assert.Equal("K1", logic.SettingsRepository.SessionKey);
				Assert.Equal(new[] { "GetSessionForDevice", "GetUserInfo" }, server.Methods());
				Assert.Equal("TI[Live]", (string)server.Requests[0]["ApplicationId"]);
				Assert.Equal(Device.AndroidId, (string)server.Requests[0]["Params"]["DeviceId"]);

				var regions = Call<RegionList>(callback => logic.CommunicationController.GetRegions(callback));
				Assert.Null(regions.Error);
				Assert.Equal("Москва", regions.Result.Regions.Single().Name);
				Assert.Equal(new[] { "K1", "K2" }, server.Requests.Where(r => (string)r["Method"] == "GetRegions").Select(r => (string)r["SessionKey"]));
				Assert.Equal("K2", logic.SettingsRepository.SessionKey);

				Assert.Equal("NetworkError", Call<StoreList>(callback => logic.CommunicationController.GetStores(2, callback)).Error);

				var answered = new ManualResetEvent(false);
				var handle = logic.CommunicationController.TestRequest("Value", (r, s) => answered.Set());
				SpinWait.SpinUntil(() => server.Methods().Contains("TestRequest"), Wait);
				handle.Abort();
				gate.Set();
				Assert.False(answered.WaitOne(TimeSpan.FromSeconds(1)));
			}
		}

		[Fact]
		public void Location_DistanceInMetres_AndFixGivesNearestRegion()
		{
			var logic = StartLogic();
			var moscow = new RegionInfo { Id = 2, Name = "Москва", Location = new Location { Latitude = 55.7558, Longitude = 37.6173 } };
			var petersburg = new RegionInfo { Id = 3, Name = "Санкт-Петербург", Location = new Location { Latitude = 59.9343, Longitude = 30.3351 } };
			logic.UpdateRegionList(new List<RegionInfo> { moscow, petersburg });

			Assert.InRange(logic.LocationService.GetDistance(moscow.Location, petersburg.Location), 630000, 640000);

			int? detected = null;
			logic.RegionDetected += id => detected = id;
			logic.BeginDetectCity();
			LocationManager.Deliver(59.95, 30.3);
			Looper.RunPending();

			Assert.Equal(3, detected);
		}

		[Fact]
		public void RegionMonitor_StartsTheServiceTypeOnEnteringAStore()
		{
			var logic = StartLogic();
			logic.LocationService.AndroidRegionMonitorServiceType = typeof(MonitorService);
			var store = new StoreInfo { Id = 5, Location = new Location { Latitude = 55.75, Longitude = 37.62 } };
			bool? started = null;

			logic.LocationService.StartRegionMonitor(new[] { store }, result => started = result);
			LocationManager.Deliver(55.7530, 37.62);
			Looper.RunPending();

			Assert.True(started);
			Assert.True(logic.SettingsRepository.RegionMonitorEnabled);
			Assert.True(MonitorService.Entered);

			MonitorService.Entered = false;
			LocationManager.Deliver(55.80, 37.62);
			logic.LocationService.StopRegionMonitor();
			LocationManager.Deliver(55.7530, 37.62);
			Looper.RunPending();

			Assert.False(MonitorService.Entered);
			Assert.False(logic.SettingsRepository.RegionMonitorEnabled);
		}

		[Fact]
		public void Analytics_HitsReachTheTrackerWithTheirDimensions()
		{
			var logic = StartLogic();
			lock (JNIEnv.Calls)
				JNIEnv.Calls.Clear();

			logic.AnalyticsController.TrackProductInfoScreen(7, "Телефон", "Акция");

			Assert.Equal(new[]
				{
					"Tracker.setCustomDimension(3, \"7\")",
					"Tracker.setCustomDimension(4, \"Телефон\")",
					"Tracker.setCustomDimension(5, \"Акция\")",
					"Tracker.sendEvent(\"Стандартная категория\", \"Форма №10.3 Товара\", \"Стандартный ярлык\", null)",
					"Tracker.sendView(\"Форма №10.3 Товара\")"
				}, JNIEnv.Calls.Where(c => c.StartsWith("Tracker.")));
		}

		private static Response<T> Call<T>(Func<RequestCallback<T>, IRequestAsyncHandle> send)
		{
			Response<T> response = null;
			var done = new ManualResetEvent(false);
			send((r, s) => { response = r; done.Set(); });
			Assert.True(done.WaitOne(Wait));
			return response;
		}

		public class MonitorService : Service
		{
			public static bool Entered;

			public override IBinder OnBind(Intent intent)
			{
				return null;
			}

			public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
			{
				Entered |= intent.GetBooleanExtra(LocationManager.KeyProximityEntering, false);
				return StartCommandResult.NotSticky;
			}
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
