/*
 * Runs file requests keyed by URL through two worker pools, one for cache reads and one for
 * downloads, with a cache that lives on disk or in memory. GetOrCreateFileRequest returns the one
 * live request for each URL and subscribes to its events. Each time a job finishes or fails on
 * either pool, and each time ScheduleImageRequest is called, the Scheduled request with the lowest
 * PriorityFunc value is started. A request leaves the table when it succeeds, fails or is
 * cancelled. All access to the table goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AsyncImageView.Common.Cache;

namespace AsyncImageView.Common
{
    public class FilesDownloader : IDisposable
    {
        public const int MaxThreadsForCacheRead = 3;
        public const int MaxThreadsForDownloading = 3;

        public FilesDownloader() : this(true, false, MaxThreadsForCacheRead, MaxThreadsForDownloading)
        {
            
        }

        public FilesDownloader(bool isDiskCache = true, bool decodingThreadPool = false)
            : this(isDiskCache, decodingThreadPool, MaxThreadsForCacheRead, MaxThreadsForDownloading)
        {
        }

        /// <summary>
        /// Holds at most one request per URL; every read and write of it in this class happens
        /// under requestsLocker.
        /// </summary>
        readonly Dictionary<string, FileRequest> _filesRequests = new Dictionary<string, FileRequest>();
        readonly object requestsLocker = new object();

        public FilesDownloader(bool isDiskCache = true,
            bool decodingThreadPool = false,
            int maxThreadsForCacheRead = MaxThreadsForCacheRead,
                int maxThreadsForDownloading = MaxThreadsForDownloading)
        {
            CacheReadThreadPool = new TaskScheduler("CacheReader Queue", maxThreadsForCacheRead);
            DownloadingThreadPool = new TaskScheduler("Downloading Queue", maxThreadsForDownloading);
            // By default every request gets priority 0, so selection takes the first Scheduled
            // request the dictionary enumerates.
            PriorityFunc = _ => 0f;

            // A finished or failed job on either pool is the signal to try starting the next
            // Scheduled request.
            CacheReadThreadPool.JobFinished += OnJobAvaliable;
            CacheReadThreadPool.JobFailed += OnJobAvaliable;

            DownloadingThreadPool.JobFinished += OnJobAvaliable;
            DownloadingThreadPool.JobFailed += OnJobAvaliable;

            Cache = isDiskCache ? (ICache)new FilesystemCache("filescache") : new MemoryCache();
        }

        public int MaxConcurrentRequests { get; set; }

        public bool CheckLastModifiedHeader { get; set; }

        /// <summary>
        /// Priority function. Requests with lowest priority will executed before others.
        /// </summary>
        /// <value>
        /// The priority function.
        /// </value>
        public Func<FileRequest, float> PriorityFunc { get; set; }

        public ICache Cache { get; private set; }

        internal TaskScheduler CacheReadThreadPool { get; private set; }

        internal TaskScheduler DownloadingThreadPool { get; private set; }

        public void ClearRequestsQueue() {
            lock (requestsLocker) {   
                _filesRequests.Clear();
            }
        }

        public void RemoveRequest(string requestedUrl)    {
            lock (requestsLocker) {
                _filesRequests.Remove(requestedUrl);
            }
        }

        /// <summary>
        /// Returns true only when a new request was built, stored and subscribed; if one already
        /// exists for the URL, that one is returned, the call returns false and tag is ignored.
        /// </summary>
        public bool GetOrCreateFileRequest(string requestedUrl, out FileRequest request, object tag = null)
        {
            var created = true;

            if (string.IsNullOrEmpty(requestedUrl)) {
                throw new ArgumentNullException("Url can't be null");
            }

            lock (requestsLocker) {
                if (!_filesRequests.TryGetValue(requestedUrl, out request)) {
                    request = new FileRequest(this, Cache, requestedUrl, tag);
                    _filesRequests[requestedUrl] = request;
                    request.Failure += HandleFailure;
                    request.Success += HandleSuccess;
                    request.Cancelled += HandleCancelled;
                } else {
                    created = false;
                }
            }

            return created;
        }

        void OnJobAvaliable(object sender, EventArgs args)
        {
            TryPushDownloadingTaskToThreadPool();
        }

        /// <summary>
        /// Scans all Scheduled requests and keeps the one with the strictly smallest priority,
        /// holding the lock throughout. For example, priorities A=2.5 and B=1.0 start B, and on a
        /// tie the first one enumerated wins. A request whose priority is NaN or float.MaxValue
        /// never beats the starting value, so it is never chosen.
        /// </summary>
        void TryPushDownloadingTaskToThreadPool()
        {
            lock (requestsLocker) {
                var scheduled = _filesRequests.Values.Where(ir => ir.State == RequestState.Scheduled).ToList();
                var minPrioirityRequest = (FileRequest)null;
                var minPrioirity = float.MaxValue;
                foreach (var request in scheduled) {
                    float currentPriority = PriorityFunc(request);
                    if (currentPriority < minPrioirity) {
                        minPrioirityRequest = request;
                        minPrioirity = currentPriority;
                    }
                }

                if (minPrioirityRequest == null) {
                    return;
                }

                if (_filesRequests.ContainsKey(minPrioirityRequest.RequestedUrl)) {
                    minPrioirityRequest.TryDownloadInternal();
                }
            }
        }

        /// <summary>
        /// Selection runs over all Scheduled requests, so the request started can differ from
        /// imageRequest.
        /// </summary>
        internal void ScheduleImageRequest(FileRequest imageRequest)
        {
            TryPushDownloadingTaskToThreadPool();
        }

        void HandleCancelled(object sender, EventArgs e)
        {
            UnsubscribeFrom(sender as FileRequest);
        }

        void HandleSuccess(object sender, ImageDownloadingSuccessEventArgs e)
        {
            UnsubscribeFrom(sender as FileRequest);
        }

        private void HandleFailure(object sender, ImageDownloadingFailureEventArgs e)
        {
            UnsubscribeFrom(sender as FileRequest);
        }

        /// <summary>
        /// Monitor locks are reentrant, so the nested lock inside RemoveRequest does not deadlock.
        /// Once the URL is removed, a later GetOrCreateFileRequest for it builds a fresh request.
        /// </summary>
        private void UnsubscribeFrom(FileRequest request)
        {
            lock (requestsLocker) {
                RemoveRequest(request.RequestedUrl);
                request.Cancelled -= HandleCancelled;
                request.Failure -= HandleFailure;
                request.Success -= HandleSuccess;
            }
        }

        /// <summary>
        /// Stops the cache-read pool first and then the download pool. A second call throws
        /// ObjectDisposedException from the first scheduler.
        /// </summary>
        public void Dispose()
        {
            CacheReadThreadPool.WaitThreadsAndStop();
            DownloadingThreadPool.WaitThreadsAndStop();
        }
    }
}
