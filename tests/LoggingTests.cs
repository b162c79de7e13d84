using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Calvalin.Logging;
using Xunit;

namespace Veltenex.Tests
{
	// in the Android collection: it swaps the process's web proxy, which the app tests also use
	[Collection("Android")]
	public class LoggingTests
	{
		// A plain HTTP proxy on 127.0.0.1 that records each request line and body and answers 200.
		static IPEndPoint StartRecordingProxy(List<string> requests)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			new Thread(() => {
				while (true) {
					using (var client = listener.AcceptTcpClient())
					using (var stream = client.GetStream()) {
						var head = new StringBuilder();
						while (!head.ToString().EndsWith("\r\n\r\n")) {
							head.Append((char)stream.ReadByte());
						}
						var lines = head.ToString().Split("\r\n");
						var length = 0;
						foreach (var line in lines) {
							if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15));
							if (line.StartsWith("Expect:", StringComparison.OrdinalIgnoreCase)) stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
						}
						var body = new byte[length];
						stream.ReadExactly(body, 0, length);
						lock (requests) requests.Add(lines[0] + "\n" + Encoding.UTF8.GetString(body));
						stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
					}
				}
			}) { IsBackground = true }.Start();
			return (IPEndPoint)listener.LocalEndpoint;
		}

		[Fact]
		public void NetOutputPostsOnlyFatalItemsAsJson()
		{
			var requests = new List<string>();
			var systemProxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = new WebProxy("http://" + StartRecordingProxy(requests), true);
			var log = new Logger(new LogSettings { AppName = "Veltenex", DeviceModel = "Phone", LogOutput = new SimpleNetOutput() });

			log.Trace();
			log.Debug("debug {0}", 1);
			log.Error("error");
			log.Fatal(new InvalidOperationException("bad \"value\"\nsecond line"));
			WebRequest.DefaultWebProxy = systemProxy;

			var request = Assert.Single(requests).Split('\n', 2);
			Assert.Equal("POST http://bugs.example/Error/Add-Json HTTP/1.1", request[0]);
			var item = JsonDocument.Parse(request[1]).RootElement;
			Assert.Equal("Fatal", item.GetProperty("Level").GetString());
			Assert.Equal("InvalidOperationException", item.GetProperty("Tag").GetString());
			Assert.Contains("bad \"value\"\nsecond line", item.GetProperty("Text").GetString());
			Assert.Equal("Phone", item.GetProperty("DeviceModel").GetString());
			Assert.Equal("NetOutputPostsOnlyFatalItemsAsJson", item.GetProperty("MethodName").GetString());
		}
	}
}
