/*
 * Replacement shop server: a small working stand-in for the shop's own server, which cannot be had here.
 * It listens on 127.0.0.1 and answers the app's JSON protocol (one POST endpoint, the method name in the body),
 * serialised with the 008 Request/Response<T> and protocol classes as the client reads them. All state lives in memory,
 * seeded from seed.json. Besides the API it serves a blank PNG for every image URL it hands out, the social sign-in
 * page that leads to ".../blank.html#social=<token>", and prints any other request it receives, also absolute-URI
 * proxy requests for other hosts (the crash reports of 002's SimpleNetOutput reach it through http_proxy).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries;

namespace Veltenex.Stubs.Shop
{
	/// <summary>
	/// The server. Tests start it in-process: <c>var s = new ShopServer(); s.Start(); ... s.Url ...; s.Stop();</c>
	/// (port 0 = a free loopback port). What an outside service would have sent (SMS codes) and every request
	/// outside the API are written to <see cref="Log"/>.
	/// </summary>
	public sealed partial class ShopServer
	{
		const string ApplicationId = "TI[Live]";
		const int ProtocolVersion = 1;

		// Methods that the client sends without a session key (008 BaseCommunicationController.NeedSessionKey).
		static readonly HashSet<string> KeyFreeMethods = new HashSet<string> {
			"TestRequest", "GetSessionForDevice", "GetSessionForUser", "GetSocialSession", "RegisterUser",
			"InitiatePasswordResetByPhone", "LoginWithPasswordResetCode", "GetSocialEntryPoint"
		};

		static readonly JsonSerializerSettings OutputSettings = new JsonSerializerSettings { ContractResolver = new SettableOnlyResolver() };
		static readonly JsonSerializerSettings InputSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		readonly object _sync = new object();
		readonly int _requestedPort;
		readonly Dictionary<string, Func<Call, object>> _methods;
		readonly List<TcpClient> _clients = new List<TcpClient>();
		readonly byte[] _placeholderPng = MakePng(16);
		TcpListener _listener;

		public ShopServer(int port = 0, string seedPath = null)
		{
			_requestedPort = port;
			LoadSeed(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
			_methods = new Dictionary<string, Func<Call, object>> {
				{"TestRequest", c => c.Arg<string>("Parameter")},
				{"GetSessionForDevice", GetSessionForDevice}, {"GetSessionForUser", GetSessionForUser},
				{"GetSocialSession", GetSocialSession}, {"DropSession", DropSession}, {"RegisterUser", RegisterUser},
				{"InitiatePasswordResetByPhone", InitiatePasswordResetByPhone},
				{"LoginWithPasswordResetCode", LoginWithPasswordResetCode}, {"GetUserInfo", GetUserInfo},
				{"SetUserInfo", SetUserInfo}, {"SetUserPasswordByToken", SetUserPasswordByToken},
				{"GetAddressBook", GetAddressBook}, {"UpsertUserAddress", UpsertUserAddress},
				{"ValidateUserAddress", ValidateUserAddress}, {"GetSocialEntryPoint", GetSocialEntryPoint},
				{"GetRegions", GetRegions}, {"GetStores", GetStores}, {"GetCategoriesTree", GetCategoriesTree},
				{"GetCategoryProducts", GetCategoryProducts}, {"GetProductDetails", GetProductDetails},
				{"SearchProducts", SearchProducts}, {"GetProductReviews", GetProductReviews},
				{"PlaceProductReview", PlaceProductReview}, {"GetSales", GetSales}, {"GetSaleProducts", GetSaleProducts},
				{"GetActionProducts", GetActionProducts},
				{"GetAuctionBets", GetAuctionBets}, {"RaiseAuctionBet", RaiseAuctionBet},
				{"GetPushedProducts", GetPushedProducts}, {"GetRecommendations", GetRecommendations},
				{"GetNotificationsSettings", GetNotificationsSettings}, {"SetNotificationsSettings", SetNotificationsSettings},
				{"LcCreateTopic", LcCreateTopic}, {"LcCreateMessage", LcCreateMessage}, {"LcGetTopics", LcGetTopics},
				{"LcGetMessages", LcGetMessages}, {"GetSocialTokenUrl", GetSocialTokenUrl}, {"SocialShare", SocialShare},
				{"PlaceOrder", PlaceOrder}, {"PlaceExpressOrder", PlaceExpressOrder},
				{"GetOrdersHistory", GetOrdersHistory}, {"GetOrderDetails", GetOrderDetails}, {"CancelOrder", CancelOrder}
			};
		}

		/// <summary>The API address, e.g. "http://127.0.0.1:8085/"; set by <see cref="Start"/>.</summary>
		public string Url { get; private set; }

		public int Port { get; private set; }

		/// <summary>Where the server prints SMS texts, orders and requests outside the API.</summary>
		public TextWriter Log { get; set; } = Console.Out;

		public void Start()
		{
			_listener = new TcpListener(IPAddress.Loopback, _requestedPort);
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			Url = "http://127.0.0.1:" + Port + "/";
			new Thread(AcceptLoop) { IsBackground = true, Name = "ShopServer" }.Start();
		}

		public void Stop()
		{
			_listener?.Stop();
			lock (_clients)
			{
				foreach (var client in _clients)
					client.Close();
				_clients.Clear();
			}
		}

		void Print(string text)
		{
			lock (Log)
				Log.WriteLine(text);
		}

		#region HTTP

		sealed class Reply
		{
			public int Status = 200;
			public string ContentType = "text/plain; charset=utf-8";
			public byte[] Body = new byte[0];
			public string Location;
		}

		void AcceptLoop()
		{
			var listener = _listener;
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (SocketException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; } // stopped before it listened
				lock (_clients)
					_clients.Add(client);
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		}

		// One connection: requests in turn while the client keeps it alive.
		void Serve(TcpClient client)
		{
			try
			{
				var stream = new BufferedStream(client.GetStream());
				string requestLine;
				while (!string.IsNullOrEmpty(requestLine = ReadLine(stream)))
				{
					var parts = requestLine.Split(' ');
					if (parts.Length < 3)
						return;
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					string line;
					while (!string.IsNullOrEmpty(line = ReadLine(stream)))
					{
						int colon = line.IndexOf(':');
						if (colon > 0)
							headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
					}
					if (Header(headers, "Expect").Equals("100-continue", StringComparison.OrdinalIgnoreCase))
					{
						WriteAscii(stream, "HTTP/1.1 100 Continue\r\n\r\n");
						stream.Flush();
					}
					var reply = Handle(parts[0], parts[1], headers, ReadBody(stream, headers));
					bool close = parts[2] == "HTTP/1.0" || Header(headers, "Connection").Equals("close", StringComparison.OrdinalIgnoreCase);
					WriteAscii(stream, "HTTP/1.1 " + reply.Status + (reply.Status == 200 ? " OK" : reply.Status == 302 ? " Found" : " Not Found") + "\r\n"
						+ "Content-Type: " + reply.ContentType + "\r\nContent-Length: " + reply.Body.Length + "\r\n"
						+ (reply.Location != null ? "Location: " + reply.Location + "\r\n" : "")
						+ "Connection: " + (close ? "close" : "keep-alive") + "\r\n\r\n");
					if (parts[0] != "HEAD")
						stream.Write(reply.Body, 0, reply.Body.Length);
					stream.Flush();
					if (close)
						return;
				}
			}
			catch (Exception)
			{
				// The client went away or sent something that is not HTTP: drop the connection.
			}
			finally
			{
				lock (_clients)
					_clients.Remove(client);
				client.Close();
			}
		}

		static string Header(Dictionary<string, string> headers, string name)
		{
			string value;
			return headers.TryGetValue(name, out value) ? value : "";
		}

		static string ReadLine(Stream stream)
		{
			var bytes = new List<byte>();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n')
				bytes.Add((byte)b);
			if (b == -1 && bytes.Count == 0)
				return null;
			return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
		}

		static byte[] ReadBody(Stream stream, Dictionary<string, string> headers)
		{
			var body = new MemoryStream();
			if (Header(headers, "Transfer-Encoding").Equals("chunked", StringComparison.OrdinalIgnoreCase))
			{
				int size;
				while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0)
				{
					Copy(stream, body, size);
					ReadLine(stream);
				}
				while (!string.IsNullOrEmpty(ReadLine(stream))) { }
			}
			else if (Header(headers, "Content-Length") != "")
				Copy(stream, body, int.Parse(Header(headers, "Content-Length")));
			return body.ToArray();
		}

		static void Copy(Stream from, Stream to, int count)
		{
			var buffer = new byte[8192];
			while (count > 0)
			{
				int read = from.Read(buffer, 0, Math.Min(count, buffer.Length));
				if (read <= 0)
					throw new IOException("connection closed");
				to.Write(buffer, 0, read);
				count -= read;
			}
		}

		static void WriteAscii(Stream stream, string text)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		Reply Handle(string verb, string target, Dictionary<string, string> headers, byte[] body)
		{
			string host = Header(headers, "Host"), path = target;
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
			{
				var uri = new Uri(target);
				host = uri.Authority;
				path = uri.PathAndQuery;
			}
			bool ownHost = host == "127.0.0.1:" + Port || host == "localhost:" + Port;
			string text = Encoding.UTF8.GetString(body);

			if (verb == "POST")
			{
				JObject json = null;
				try { json = JsonConvert.DeserializeObject<JObject>(text, InputSettings); }
				catch (JsonException) { }
				if (json != null && json["Method"] != null || ownHost && text.TrimStart().StartsWith("{"))
					return Json(Dispatch(json));
			}
			else if (ownHost && path.StartsWith("/img/"))
			{
				Print("[img] " + verb + " " + path);
				return new Reply { ContentType = "image/png", Body = _placeholderPng };
			}
			else if (ownHost && path.StartsWith("/social/"))
				return SocialPage(path.Substring("/social/".Length).Split('?')[0]);
			else if (ownHost && path.StartsWith("/blank.html"))
				return Html("<html><body></body></html>");

			Print("[" + host + "] " + verb + " " + path + (text.Length > 0 ? Environment.NewLine + text : ""));
			return verb == "POST" ? new Reply { Body = Encoding.UTF8.GetBytes("OK") } : new Reply { Status = 404 };
		}

		static Reply Html(string html)
		{
			return new Reply { ContentType = "text/html; charset=utf-8", Body = Encoding.UTF8.GetBytes(html) };
		}

		static Reply Json(object value)
		{
			return new Reply { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, OutputSettings)) };
		}

		#endregion

		#region Protocol

		/// <summary>An app-level or protocol error; its message is the Error string the client receives.</summary>
		sealed class ShopError : Exception
		{
			public ShopError(string code) : base(code) { }
		}

		/// <summary>One API call: the request, the caller's session (null if none) and its parameters.</summary>
		sealed class Call
		{
			public Request Request;
			public SessionState Session;

			public T Arg<T>(string name)
			{
				object value;
				if (Request.Params == null || !Request.Params.TryGetValue(name, out value) || value == null)
					return default(T);
				return JToken.FromObject(value).ToObject<T>();
			}

			/// <summary>An enum sent by name (any case) or by number; a value the enum lacks is the error <paramref name="error"/>.</summary>
			public T EnumArg<T>(string name, string error) where T : struct
			{
				T value;
				if (!Enum.TryParse(Arg<string>(name), true, out value) || !Enum.IsDefined(typeof(T), value))
					throw new ShopError(error);
				return value;
			}
		}

		Response<object> Dispatch(JObject json)
		{
			var response = new Response<object> { ProtocolVersion = ProtocolVersion };
			Request request = null;
			try
			{
				if (json == null)
					throw new ShopError(ProtocolError.SyntaxError.ToString());
				request = json.ToObject<Request>();
				response.RequestId = request.RequestId;
				Func<Call, object> handler;
				if (request.ProtocolVersion != ProtocolVersion)
					throw new ShopError(ProtocolError.UnknownProtocolVersion.ToString());
				if (request.ApplicationId != ApplicationId)
					throw new ShopError(ProtocolError.UnknownApplicationId.ToString());
				if (request.Method == null || !_methods.TryGetValue(request.Method, out handler))
					throw new ShopError(ProtocolError.UnknownMethod.ToString());
				lock (_sync)
				{
					var call = new Call { Request = request, Session = FindSession(request.SessionKey) };
					if (call.Session == null && !KeyFreeMethods.Contains(request.Method))
						throw new ShopError(ProtocolError.AccessDenied.ToString());
					response.Result = handler(call);
				}
			}
			catch (ShopError e)
			{
				response.Error = e.Message;
			}
			catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException)
			{
				response.Error = ProtocolError.ProtocolViolation.ToString();
			}
			catch (Exception e)
			{
				response.Error = ProtocolError.UnknownError.ToString();
				Print(e.ToString());
			}
			Print("[api] " + (request != null ? request.Method : "?") + " -> " + (response.Error ?? "ok"));
			return response;
		}

		/// <summary>Writes only what the client can read back: properties with a setter (no CanBuy, OnSaleSpan...), none obsolete.</summary>
		sealed class SettableOnlyResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				// Json.NET's default contract resolver also writes public properties that have
				// only a getter, and properties marked Obsolete; here both are turned off through
				// ShouldSerialize, so a reply carries only the properties with a setter that are
				// not obsolete.
				if (!property.Writable || member.IsDefined(typeof(ObsoleteAttribute)))
					property.ShouldSerialize = _ => false;
				return property;
			}
		}

		#endregion

		#region Placeholder image

		// A size x size light-grey PNG: signature, IHDR, one zlib-compressed IDAT, IEND.
		static byte[] MakePng(int size)
		{
			var pixels = new byte[size * (size * 3 + 1)];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = i % (size * 3 + 1) == 0 ? (byte)0 : (byte)0xE0;
			var compressed = new MemoryStream();
			using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				zlib.Write(pixels, 0, pixels.Length);

			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var header = new byte[13];
			header[3] = (byte)size;
			header[7] = (byte)size;
			header[8] = 8;
			header[9] = 2;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (var b in typed)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteUInt(png, (uint)data.Length);
			png.Write(typed, 0, typed.Length);
			WriteUInt(png, ~crc);
		}

		static void WriteUInt(Stream stream, uint value)
		{
			stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
		}

		#endregion
	}
}
