/*
 * Holds file records and their contents in process memory. One dictionary maps each URL to its
 * StoredFileDetails, and another maps each record to a byte array sized by its ContentLength.
 * Write streams are MemoryStreams over that array. Their write events feed the same warning,
 * critical and fatal checks as the disk cache, against a default limit of 8 MiB. Nothing is
 * persisted and Dispose does nothing, so contents last only as long as the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;

namespace AsyncImageView.Common.Cache
{
    /// <summary>
    /// Event data carrying the cache whose threshold was reached; the cache is set only through the
    /// constructor.
    /// </summary>
    public class CacheThresholdAchivedEventArgs: EventArgs
    {
        private ICache _cache;
        public ICache Cache
        {
            get
            {
                return this._cache;
            }
            private set
            {
                this._cache = value;
            }
        }

        public CacheThresholdAchivedEventArgs(ICache cache)
        {
            this.Cache = cache;
        }
    }

    internal class MemoryCache : ICache
    {
        private const long DefaultCacheSize = 8 * 1024 * 1024;
        private const float ThresholdWarning = 0.5f;
        private const float ThresholdCritical = 0.9f;
        private const float ThresholdFatal = 1.0f;

        /// <summary>
        /// Sum of ContentLength over the records in dictionary, maintained by SaveFileDetails and
        /// Invalidate.
        /// </summary>
        private long cachedLibraryTotalSize;
        private long processingStreamsTotalSize;
        private Dictionary<string, StoredFileDetails> dictionary = new Dictionary<string, StoredFileDetails>();
        /// <summary>
        /// Content buffers keyed by record. A record can sit in dictionary with no buffer until
        /// CreateStreamForWriting runs for it.
        /// </summary>
        private Dictionary<StoredFileDetails, byte[]> streams = new Dictionary<StoredFileDetails, byte[]>();
        private object _locker = new object();

        public MemoryCache()
        {
            this.MaxSizeInBytes = DefaultCacheSize;
        }

        #region ICache implementation

        public event EventHandler WarningThreshold;
        public event EventHandler CriticalThreshold;
        public event EventHandler FatalThreshold;

        private long maxCacheSizeInBytes = DefaultCacheSize;

        public long MaxSizeInBytes
        {
            get
            {
                return maxCacheSizeInBytes;
            }
            set
            {
                this.maxCacheSizeInBytes = value;
            }
        }

        private float warningThresholdValue = ThresholdWarning;

        public float WarningThresholdValue
        {
            get { return warningThresholdValue; }
            set { warningThresholdValue = value; }
        }

        private float criticalThresholdValue = ThresholdCritical;

        public float CriticalThresholdValue
        {
            get { return criticalThresholdValue; }
            set { criticalThresholdValue = value; }
        }

        private float fatalThresholdValue = ThresholdFatal;

        public float FatalThresholdValue
        {
            get { return fatalThresholdValue; }
            set { fatalThresholdValue = value; }
        }

        /// <summary>
        /// Sums lengths over records that have a buffer, not over dictionary, so a saved record
        /// with no written stream adds nothing here.
        /// </summary>
        public long ContentsSize
        {
            get
            {
                lock(_locker)
                {
                    return streams.Keys.Sum(image => image.ContentLength);
                }
            }
        }

        public void Invalidate(string url)
        {
            var image = GetFileDetails(url);
            if (image != null)
            {
                Invalidate(image);
            }
        }

        /// <summary>
        /// Checks only for a record, not for a content buffer.
        /// </summary>
        public bool IsCached(string url)
        {
            return GetFileDetails(url) != null;
        }

        public void InvalidateAll()
        {
            foreach (var image in GetCached())
            {
                Invalidate(image);
            }
        }

        #endregion

		public IList<StoredFileDetails> GetCached ()
		{
			lock(_locker)
			{
				return dictionary.Values.ToList();
			}
		}

		public StoredFileDetails GetFileDetails (string url)
		{
			lock(_locker)
			{
				if(dictionary.ContainsKey(url))
				{
					return dictionary[url];
				}
				return null;
			}
		}

		/// <summary>
		/// Replacing a URL subtracts the old length before adding the new one: going from 300 to
		/// 500 raises the total by 200.
		/// </summary>
		public void SaveFileDetails (StoredFileDetails image)
		{
			lock(_locker)
			{
				if(dictionary.ContainsKey(image.Url))
				{
					cachedLibraryTotalSize -= dictionary[image.Url].ContentLength;
				}
				dictionary[image.Url] = image;
				cachedLibraryTotalSize += image.ContentLength;
			}
		}

		/// <summary>
		/// Allocates the whole buffer up front at ContentLength, and a MemoryStream over a fixed
		/// array cannot grow, so writing past that length throws NotSupportedException. Any earlier
		/// buffer for the record is discarded.
		/// </summary>
		public EventableStreamWrapper CreateStreamForWriting (StoredFileDetails image)
		{
			lock(_locker)
			{
				if(streams.ContainsKey(image))
				{
					streams.Remove(image);
				}
				streams[image] = new byte[image.ContentLength];
				var wrapper = new EventableStreamWrapper(new MemoryStream(streams[image]));
				wrapper.BytesWritten += HandleBytesWritten;
				// Takes the wrapper's length back out of the in-progress total that
				// HandleBytesWritten added to.
				wrapper.Closing += (sender, e) => Interlocked.Add(ref processingStreamsTotalSize, -wrapper.Length);
				return wrapper;
			}
		}

		/// <summary>
		/// Reads over the same array the writer filled; streams[image] throws KeyNotFoundException
		/// when the record has no buffer.
		/// </summary>
		public EventableStreamWrapper CreateStreamForReading (StoredFileDetails image)
		{
			lock(_locker)
			{
				return new EventableStreamWrapper(new MemoryStream(streams[image]));
			}
		}

		/// <summary>
		/// Drops both the record and its buffer, then subtracts the record's length from the saved
		/// total.
		/// </summary>
		public void Invalidate (StoredFileDetails storedImage)
		{
			lock(_locker)
			{
				dictionary.Remove(storedImage.Url);
				streams.Remove(storedImage);
				cachedLibraryTotalSize -= storedImage.ContentLength;
			}
		}

        private void HandleBytesWritten(object sender, ProgressStreamReportEventArgs args)
        {
            if (!args.WasRead)
            {
                Interlocked.Add(ref processingStreamsTotalSize, args.BytesMoved);
                CheckThresholds();
            }
        }

        /// <summary>
        /// The cache passed in becomes the event sender; CheckThresholds passes this instance.
        /// </summary>
        protected virtual void OnWarningThreshold(ICache cache)
        {
            if (WarningThreshold != null)
            {
                WarningThreshold(cache, EventArgs.Empty);
            }
        }

        protected virtual void OnCriticalThreshold(ICache cache)
        {
            if (CriticalThreshold != null)
            {
                CriticalThreshold(cache, EventArgs.Empty);
            }
        }

        protected virtual void OnFatalThreshold(ICache cache)
        {
            if (FatalThreshold != null)
            {
                FatalThreshold(cache, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Same single-level rule as the disk cache: with the default 8 MiB limit, 5 MiB saved and
        /// nothing in progress gives 0.625, which raises only WarningThreshold.
        /// </summary>
        private void CheckThresholds()
        {
            var size = cachedLibraryTotalSize + processingStreamsTotalSize;
            var percentage = (size / (float)MaxSizeInBytes);
            if (percentage >= FatalThresholdValue)
            {
                OnFatalThreshold(this);
            }
            else if (percentage >= CriticalThresholdValue)
            {
                OnCriticalThreshold(this);
            }
            else if (percentage >= WarningThresholdValue)
            {
                OnWarningThreshold(this);
            }
        }

        /// <summary>
        /// Nothing to release; both dictionaries are left to the garbage collector.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
