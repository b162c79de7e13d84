using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AsyncImageView.Common;
using Xunit;

namespace Veltenex.Tests
{
	// in the Android collection: it sets XDG_CONFIG_HOME (the ApplicationData folder), as the launcher does for each start
	[Collection("Android")]
	public class AsyncImageViewTests
	{
		static readonly byte[] Image = Enumerable.Range(0, 40000).Select(i => (byte)i).ToArray();
		static int _hits;

		// Serves Image for /img/..., 404 for anything else, on 127.0.0.1 only.
		static string StartServer()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			var listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			new Thread(() => {
				while (true) {
					var context = listener.GetContext();
					Interlocked.Increment(ref _hits);
					if (context.Request.Url.AbsolutePath.StartsWith("/img/")) {
						context.Response.ContentLength64 = Image.Length;
						context.Response.OutputStream.Write(Image, 0, Image.Length);
					} else {
						context.Response.StatusCode = 404;
					}
					context.Response.Close();
				}
			}) { IsBackground = true }.Start();
			return prefix;
		}

		static Task<FileRequest> Download(FilesDownloader downloader, string url, Action<FileRequest> subscribe = null)
		{
			var done = new TaskCompletionSource<FileRequest>(TaskCreationOptions.RunContinuationsAsynchronously);
			FileRequest request;
			downloader.GetOrCreateFileRequest(url, out request);
			request.Success += (s, e) => done.TrySetResult(request);
			request.Failure += (s, e) => done.TrySetResult(request);
			if (subscribe != null) subscribe(request);
			request.Download();
			return done.Task.WaitAsync(TimeSpan.FromSeconds(20));
		}

		static byte[] ReadCached(FilesDownloader downloader, string url)
		{
			using (var stream = downloader.Cache.CreateStreamForReading(downloader.Cache.GetFileDetails(url)))
			using (var copy = new MemoryStream()) {
				stream.CopyTo(copy);
				return copy.ToArray();
			}
		}

		[Fact]
		public async Task DiskCacheDownloadsOnceAndReloadsItsIndexInANewInstance()
		{
			var home = Path.Combine(Path.GetTempPath(), "veltenex-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			var url = StartServer() + "img/1.png";
			var hits = _hits;

			var first = new FilesDownloader();
			var progress = 0L;
			var request = await Download(first, url, r => r.Process += (s, e) => progress = e.BytesReceived);
			Assert.Equal(RequestState.Successful, request.State);
			Assert.Equal(Image.Length, progress);
			Assert.Equal(Image, ReadCached(first, url));

			var index = Path.Combine(home, "FilesCache.db");
			for (var i = 0; i < 100 && !(File.Exists(index) && File.ReadAllText(index).Contains(url)); i++) {
				Thread.Sleep(50);
			}
			first.Dispose();
			first.Cache.Dispose();

			var second = new FilesDownloader();
			Assert.True(second.Cache.IsCached(url));
			Assert.Equal(RequestState.Successful, (await Download(second, url)).State);
			Assert.Equal(Image, ReadCached(second, url));
			Assert.Equal(hits + 1, _hits);
			second.Dispose();
			second.Cache.Dispose();
		}

		[Fact]
		public async Task MemoryCacheDownloadHandsEventsOnThroughWeakRequestAndReportsFailures()
		{
			var server = StartServer();
			var downloader = new FilesDownloader(false);

			var weakSuccess = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			var processed = false;
			var request = await Download(downloader, server + "img/2.png", r => {
				var weak = new WeakRequest(r);
				weak.Process += (s, e) => processed = true;
				weak.Success += (s, e) => weakSuccess.TrySetResult(true);
			});
			Assert.True(processed);
			Assert.True(await weakSuccess.Task.WaitAsync(TimeSpan.FromSeconds(5)));
			Assert.Equal(Image, ReadCached(downloader, server + "img/2.png"));

			var failed = await Download(downloader, server + "missing.png");
			Assert.Equal(RequestState.Failed, failed.State);
			Assert.NotNull(failed.Exception);
			Assert.False(downloader.Cache.IsCached(server + "missing.png"));
			downloader.Dispose();
		}
	}
}
