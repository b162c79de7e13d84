/*
 * Takes one url from the cache or the web to a Success or Failure event. Download checks the cache
 * under _locker. A hit is reported on the downloader's cache-read pool; a miss is marked Scheduled
 * and handed to the downloader. TryDownloadInternal then moves a Scheduled request to Running and
 * runs DownloadFromWeb on the downloading pool. DownloadFromWeb copies the body into a cache write
 * stream, raising Process per chunk, then saves the details and raises Success.
 */
using System;
using System.IO;
using System.Net.Http;
using AsyncImageView.Common.Cache;

namespace AsyncImageView.Common
{
	/// <summary>
	/// One download of one url: read from the cache, or fetched over HTTP and written through the cache.
	/// </summary>
	public class FileRequest
	{
		private static readonly HttpClient Http = new HttpClient();
		private readonly FilesDownloader _downloader;
		private readonly object _locker = new object();

		internal FileRequest(FilesDownloader downloader, ICache cache, string requestedUrl, object tag)
		{
			_downloader = downloader;
			Cache = cache;
			RequestedUrl = requestedUrl;
			Tag = tag;
		}

		public event EventHandler<ImageDownloadingSuccessEventArgs> Success;
		public event EventHandler<ImageDownloadingFailureEventArgs> Failure;
		public event EventHandler<ImageDownloadingProcessEventArgs> Process;
		public event EventHandler Cancelled;

		public string RequestedUrl { get; private set; }

		public object Tag { get; private set; }

		public ICache Cache { get; private set; }

		public RequestState State { get; private set; }

		public AggregateException Exception { get; private set; }

		public bool Paused
		{
			get { return State == RequestState.Pending; }
		}

		public bool Finished
		{
			get { return State == RequestState.Successful || State == RequestState.Failed || State == RequestState.Cancelled; }
		}

		/// <summary>
		/// Starts the request: a cached file is read on the cache thread pool, another one is queued for downloading.
		/// </summary>
		public void Download()
		{
			lock (_locker)
			{
				// A request that is already Scheduled or Running is not started twice; any other
				// state, finished ones included, starts again.
				if (State == RequestState.Scheduled || State == RequestState.Running)
				{
					return;
				}
				if (Cache.IsCached(RequestedUrl))
				{
					State = RequestState.Running;
					_downloader.CacheReadThreadPool.Schedule(() => OnSuccess(Cache.GetFileDetails(RequestedUrl)));
					return;
				}
				State = RequestState.Scheduled;
			}
			// Called after the lock is released, so the downloader's code never runs while _locker
			// is held.
			_downloader.ScheduleImageRequest(this);
		}

		internal void TryDownloadInternal()
		{
			lock (_locker)
			{
				// Only a Scheduled request proceeds, so it moves to Running at most once per
				// scheduling.
				if (State != RequestState.Scheduled)
				{
					return;
				}
				State = RequestState.Running;
			}
			_downloader.DownloadingThreadPool.Schedule(DownloadFromWeb);
		}

		public void DetachAttachedRequest(WeakRequest request)
		{
			// a WeakRequest is attached only through its own event handlers, which it removes itself
		}

		private void DownloadFromWeb()
		{
			StoredFileDetails details;
			try
			{
				// ResponseHeadersRead returns as soon as the headers arrive, so the body is read
				// as a stream rather than buffered first.
				using (var response = Http.GetAsync(RequestedUrl, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
				{
					response.EnsureSuccessStatusCode();
					var body = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
					var total = response.Content.Headers.ContentLength;
					// Without a Content-Length header the body is buffered in memory to learn its
					// size, which ContentLength and every Process total need.
					if (total == null)
					{
						var buffered = new MemoryStream();
						body.CopyTo(buffered);
						buffered.Position = 0;
						body = buffered;
						total = buffered.Length;
					}
					details = new StoredFileDetails { Url = RequestedUrl, ContentLength = total.Value, Cache = Cache };
					using (var output = Cache.CreateStreamForWriting(details))
					{
						var buffer = new byte[16 * 1024];
						long received = 0;
						int read;
						while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
							received += read;
							var handler = Process;
							if (handler != null)
							{
								// BytesReceived is cumulative: a 40000-byte body read in full
								// 16384-byte chunks reports 16384, 32768, then 40000, each out of
								// 40000.
								handler(this, new ImageDownloadingProcessEventArgs(received, total.Value));
							}
						}
					}
				}
				// Details are saved only after the output stream has been disposed, so the index
				// entry follows the written data.
				Cache.SaveFileDetails(details);
			}
			catch (Exception ex)
			{
				Exception = new AggregateException(ex);
				State = RequestState.Failed;
				var handler = Failure;
				if (handler != null)
				{
					handler(this, new ImageDownloadingFailureEventArgs(ex));
				}
				return;
			}
			// Kept outside the try, so an exception thrown by a Success handler is not reported as
			// a Failure.
			OnSuccess(details);
		}

		private void OnSuccess(StoredFileDetails details)
		{
			State = RequestState.Successful;
			var handler = Success;
			if (handler != null)
			{
				handler(this, new ImageDownloadingSuccessEventArgs(details));
			}
		}
	}
}
