/*
 * Exercises FilesDownloader against a local HttpListener that serves one fixed image. Download
 * subscribes to a request's Success and Failure, lets the caller attach more handlers, starts the
 * download and gives a task limited to 20 seconds; ReadCached reads back what the cache stored for
 * a URL. The test checks the cached bytes, the cache's warning threshold, a failed request and
 * cancellation seen through WeakRequest.
 */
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
	public class AsyncImageViewTests
	{
		/// <summary>
		/// The bytes run 0..255 over and over, so a truncated or reordered copy would not compare
		/// equal.
		/// </summary>
		static readonly byte[] Image = Enumerable.Range(0, 40000).Select(i => (byte)i).ToArray();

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
			// RunContinuationsAsynchronously keeps the awaiting test from running inside the
			// downloader's event handler.
			var done = new TaskCompletionSource<FileRequest>(TaskCreationOptions.RunContinuationsAsynchronously);
			FileRequest request;
			downloader.GetOrCreateFileRequest(url, out request);
			request.Success += (s, e) => done.TrySetResult(request);
			request.Failure += (s, e) => done.TrySetResult(request);
			// Extra handlers are attached before Download starts, so they cannot miss events
			// raised during the download.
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
		public async Task MemoryCacheDownloadHandsEventsOnThroughWeakRequestAndReportsFailures()
		{
			var server = StartServer();
			var downloader = new FilesDownloader(false, false);
			string level = null;
			// The 40000-byte image fills two thirds of a 60000-byte cache; the test expects the
			// last level reached to be the warning, not the fatal one.
			downloader.Cache.MaxSizeInBytes = 60000;
			downloader.Cache.WarningThreshold += (s, e) => level = "warning";
			downloader.Cache.FatalThreshold += (s, e) => level = "fatal";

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
			Assert.Equal("warning", level);

			// The listener answers 404 for any path outside /img/, so this request ends Failed
			// with an exception and nothing is cached for it.
			var failed = await Download(downloader, server + "missing.png");
			Assert.Equal(RequestState.Failed, failed.State);
			Assert.NotNull(failed.Exception);
			Assert.False(downloader.Cache.IsCached(server + "missing.png"));

			var cancelled = false;
			var weakCancelled = new WeakRequest(failed);
			weakCancelled.Cancelled += (s, e) => cancelled = true;
			// Cancelling through the wrapper raises Cancelled even though the request has already
			// failed.
			weakCancelled.CancelDownloading();
			Assert.True(cancelled);
			downloader.Dispose();
		}
	}
}
