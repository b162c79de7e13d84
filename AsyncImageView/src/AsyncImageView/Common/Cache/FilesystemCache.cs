/*
 * Keeps downloaded files on disk in a folder under the application-data directory and tracks them
 * in a URL-keyed dictionary of StoredFileDetails that is saved as a JSON file. The constructor
 * queues a job on a background scheduler that loads or rebuilds that dictionary. Every access goes
 * through the Dictionary property, which blocks until that job signals it is done. Each change to
 * the records schedules an asynchronous rewrite of the whole JSON file, and an event lets only one
 * write run at a time. Write streams report bytes as they arrive, and the saved plus in-progress
 * bytes, compared with MaxSizeInBytes, raise warning, critical or fatal events.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using System.Text;

namespace AsyncImageView.Common.Cache
{
	internal class FilesystemCache : ICache, IDisposable
	{

		/// <summary>
		/// The JSON record file sits directly in the application-data folder, next to the storage
		/// folder rather than inside it.
		/// </summary>
		private const string DatabaseName = "FilesCache.db";
		private const string DatabaseFolderName = "filescache";
		/// <summary>
		/// Takes the place of every character MakePathFromUrl strips from a URL when turning it
		/// into a file name.
		/// </summary>
		private const char PathInvalidCharsReplacer = 'X';
		private bool _disposed;
		private const int DatabaseWriteMinimumInterval = 60;
		/// <summary>
		/// Thresholds are fractions of MaxSizeInBytes, so 0.5 means half the limit is used.
		/// </summary>
		private const float DefaultThresholdWarning = 0.5f;
		private const float DefaultThresholdCritical = 0.9f;
		private const float DefaultThresholdFatal = 1.0f;

		private long _maxCacheSizeInBytes = DefaultCacheMaxSize;

		/// <summary>
		/// Null until the constructor's background job finishes; read it only through the
		/// Dictionary property.
		/// </summary>
		private Dictionary<string, StoredFileDetails> _dictionary;
		/// <summary>
		/// Sum of ContentLength over the records, kept in step by SaveFileDetails and Invalidate
		/// under _lock.
		/// </summary>
		private long _cachedLibraryTotalSize;
		private string _databaseFileName;
		private string _databaseFolderName;
		/// <summary>
		/// Bytes written so far to streams that are still open; changed with Interlocked rather
		/// than under _lock.
		/// </summary>
		private long _processingStreamsTotalSize;

		private const long DefaultCacheMaxSize = 100 * 1024 * 1024;
		public event EventHandler WarningThreshold;
		private float _warningThresholdValue = DefaultThresholdWarning;
		public float WarningThresholdValue
		{
			get
			{
				CheckDisposed();
				return _warningThresholdValue;
			}
			set
			{
				_warningThresholdValue = value;
			}
		}

		//MaxSize*0.9
		public event EventHandler CriticalThreshold;
		private float _criticalThresholdValue = DefaultThresholdCritical;
		public float CriticalThresholdValue
		{
			get
			{
				CheckDisposed();
				return _criticalThresholdValue;
			}
			set
			{
				_criticalThresholdValue = value;
			}
		}

		public event EventHandler FatalThreshold;
		private float _fatalThresholdValue = DefaultThresholdFatal;
		public float FatalThresholdValue
		{
			get
			{
				CheckDisposed();
				return _fatalThresholdValue;
			}
			set
			{
				_fatalThresholdValue = value;
			}
		}

		/// <summary>
		/// Blocks the caller until the load job sets the event, so calls made right after
		/// construction wait instead of seeing null. Callers often hold _lock while they wait, and
		/// the load job never takes _lock, so it can still finish.
		/// </summary>
		private Dictionary<string, StoredFileDetails> Dictionary
		{
			get
			{
				if (_dictionary == null)
				{
					_dictionaryInitialized.Wait();
				}
				return _dictionary;
			}
		}
		/// <summary>
		/// Starts signaled. A DB write job takes it before opening the file, and
		/// EndWriteDatabaseToDisk gives it back, so writes never overlap and Dispose can wait for
		/// the last one.
		/// </summary>
		private AutoResetEvent DbWrittingLock = new AutoResetEvent(true);
		private readonly object _lock = new object();
		private readonly ManualResetEventSlim _dictionaryInitialized = new ManualResetEventSlim(false);

		/// <summary>
		/// Runs the load job and every DB write job; a failing job is only logged by the JobFailed
		/// handler set in the constructor.
		/// </summary>
		private TaskScheduler _workingThread = new TaskScheduler("Storage DB Writer", 1);

		/// <summary>
		/// Open write streams by file record, so a closing wrapper can be matched back to its
		/// entry.
		/// </summary>
		Dictionary<StoredFileDetails, EventableStreamWrapper> _writingStreams = new Dictionary<StoredFileDetails, EventableStreamWrapper>();

		public FilesystemCache(string storageName = DatabaseFolderName)
		{
			var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			_databaseFolderName = Path.Combine(folder, storageName);
			_databaseFileName = Path.Combine(folder, DatabaseName);

			_workingThread.JobFailed += (sender, e) =>
				Console.WriteLine("Storage DB writer is failed with {0}", e.Exception);

			// The load runs on the scheduler so the constructor returns at once; the Dictionary
			// property covers the gap until it finishes.
			_workingThread.Schedule(() =>
			{
				//creating database folder if it is not existing
				if (!Directory.Exists(_databaseFolderName))
				{
					Directory.CreateDirectory(_databaseFolderName);
				}

				Dictionary<string, StoredFileDetails> dict = null;
				try
				{
					//loading database from disk
					if (File.Exists(_databaseFileName))
					{
						using (var stream = File.OpenRead(_databaseFileName))
						{
							var buffer = new byte[stream.Length];
							stream.Read(buffer, 0, buffer.Length);
							dict = JsonConvert.DeserializeObject<Dictionary<string, StoredFileDetails>>(Encoding.UTF8.GetString(buffer, 0, buffer.Length));
							// Sets the owning cache on each loaded record. A file holding the JSON
							// literal null deserializes to null, so this loop throws and the catch
							// path rebuilds the store.
							foreach (var entry in dict.Values)
							{
								entry.Cache = this;
							}
						}
					}

					_dictionary = dict ?? new Dictionary<string, StoredFileDetails>();
				}
				catch (Exception)
				{
					// Any read or parse failure deletes the record file and every stored file,
					// then starts again from an empty folder.
					File.Delete(_databaseFileName);
					Directory.Delete(_databaseFolderName, true);
					Directory.CreateDirectory(_databaseFolderName);
					_dictionary = new Dictionary<string, StoredFileDetails>();
				}
				// Reached after both the load and the reset paths, so threads waiting in
				// Dictionary are released even when loading failed.
				_dictionaryInitialized.Set();
			});
		}

		#region ICache implementation

		public long MaxSizeInBytes
		{
			get
			{
				CheckDisposed();
				return _maxCacheSizeInBytes;
			}
			set
			{
				CheckDisposed();
				_maxCacheSizeInBytes = value;
			}
		}

		public void Invalidate(string url)
		{
			CheckDisposed();
			var image = GetFileDetails(url);
			if (image != null)
			{
				Invalidate(image);
			}
		}

		/// <summary>
		/// The record removal and size change happen under _lock and queue a DB write; the file
		/// itself is deleted afterwards, outside the lock.
		/// </summary>
		public void Invalidate(StoredFileDetails storedImage)
		{
			CheckDisposed();
			lock (_lock)
			{
				_cachedLibraryTotalSize -= storedImage.ContentLength;
				Dictionary.Remove(storedImage.Url);
				WriteDatabaseToDisk();
			}
			var path = MakePathFromUrl(storedImage.Url);
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Works on a snapshot from GetCached, so removing entries inside the loop does not disturb
		/// the enumeration.
		/// </summary>
		public void InvalidateAll()
		{
			CheckDisposed();
			foreach (var image in GetCached())
			{
				Invalidate(image);
			}
		}

		/// <summary>
		/// True only when a record exists and its file is still on disk; a record whose file is
		/// gone counts as not cached.
		/// </summary>
		public bool IsCached(string url)
		{
			CheckDisposed();
			var image = GetFileDetails(url);
			return image != null && File.Exists(MakePathFromUrl(image.Url));
		}

		public long ContentsSize
		{
			get
			{
				CheckDisposed();
				return _cachedLibraryTotalSize;
			}
		}

		/// <summary>
		/// Any old file for the URL is deleted first and a fresh one opened. The wrapper is
		/// registered and hooked so its written bytes count toward the thresholds until it closes.
		/// </summary>
		public EventableStreamWrapper CreateStreamForWriting(StoredFileDetails image)
		{
			CheckDisposed();
			var filename = MakePathFromUrl(image.Url);
			if (File.Exists(filename))
			{
				File.Delete(filename);
			}
			var strm = File.OpenWrite(filename);
			var wrapper = new EventableStreamWrapper(strm);
			// Dictionary.Add throws ArgumentException if an equal record already has an open
			// stream.
			lock (_writingStreams) _writingStreams.Add(image, wrapper);
			wrapper.BytesWritten += HandleBytesWritten;
			wrapper.Closing += HandleStreamClosed;
			return wrapper;
		}

		private void HandleStreamClosed(object sender, EventArgs e)
		{
			var streamwrapper = sender as EventableStreamWrapper;
			// Takes the wrapper's final length back out of the in-progress total that
			// HandleBytesWritten built up.
			Interlocked.Add(ref _processingStreamsTotalSize, -streamwrapper.Length);
			// The map is keyed by record, so the entry is found by searching its values for this
			// wrapper.
			lock (_writingStreams) _writingStreams.Remove(_writingStreams.First(x => x.Value == streamwrapper).Key);
		}

		/// <summary>
		/// File.OpenRead throws FileNotFoundException when the file is missing, so IsCached is the
		/// check to make first.
		/// </summary>
		public EventableStreamWrapper CreateStreamForReading(StoredFileDetails image)
		{
			CheckDisposed();
			var filename = MakePathFromUrl(image.Url);
			var strm = File.OpenRead(filename);
			return new EventableStreamWrapper(strm);
		}

		public StoredFileDetails GetFileDetails(string key)
		{
			CheckDisposed();
			lock (_lock)
			{
				if (Dictionary.ContainsKey(key))
				{
					return Dictionary[key];
				}
				return null;
			}
		}

		/// <summary>
		/// Replacing an existing URL first subtracts the old length, so the total stays the sum of
		/// current records: with 300 stored for a URL and a new record of 500, the total grows by
		/// 200.
		/// </summary>
		public void SaveFileDetails(StoredFileDetails value)
		{
			CheckDisposed();
			lock (_lock)
			{
				if (Dictionary.ContainsKey(value.Url))
				{
					_cachedLibraryTotalSize -= Dictionary[value.Url].ContentLength;
				}
				Dictionary[value.Url] = value;
				_cachedLibraryTotalSize += value.ContentLength;
				WriteDatabaseToDisk();
			}
		}

		#endregion

		/// <summary>
		/// Only write events count; reading a cached file leaves the in-progress total unchanged.
		/// </summary>
		private void HandleBytesWritten(object sender, ProgressStreamReportEventArgs args)
		{
			if (!args.WasRead)
			{
				Interlocked.Add(ref _processingStreamsTotalSize, args.BytesMoved);
				CheckThresholds();
			}
		}

		protected virtual void OnWarningThreshold()
		{
			if (WarningThreshold != null)
			{
				WarningThreshold(this, EventArgs.Empty);
			}
		}

		protected virtual void OnCriticalThreshold()
		{
			if (CriticalThreshold != null)
			{
				CriticalThreshold(this, EventArgs.Empty);
			}
		}

		protected virtual void OnFatalThreshold()
		{
			if (FatalThreshold != null)
			{
				FatalThreshold(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises only the highest level reached. With a 100 MiB limit, 60 MiB saved and 35 MiB in
		/// progress, 95/100 = 0.95 is below 1.0 but at least 0.9, so only CriticalThreshold fires.
		/// It runs on every written chunk, so handlers can be called many times per download.
		/// </summary>
		private void CheckThresholds()
		{
			var size = this._cachedLibraryTotalSize + _processingStreamsTotalSize;
			var percentage = (size / (float)MaxSizeInBytes);
			if (percentage >= FatalThresholdValue)
			{
				OnFatalThreshold();
			}
			else if (percentage >= CriticalThresholdValue)
			{
				OnCriticalThreshold();
			}
			else if (percentage >= WarningThresholdValue)
			{
				OnWarningThreshold();
			}
		}

		public IList<StoredFileDetails> GetCached()
		{
			CheckDisposed();
			lock (_lock)
			{
				return Dictionary.Values.ToList();
			}
		}

		/// <summary>
		/// Queues a job only when the scheduler has none, and a job still waiting serializes the
		/// dictionary when it runs, so it also picks up later changes. The job holds DbWrittingLock
		/// from before serializing until the asynchronous write completes. If anything throws
		/// before BeginWrite, it releases the lock and rethrows to the scheduler.
		/// </summary>
		private void WriteDatabaseToDisk()
		{
			lock (_lock)
			{
				if (!_workingThread.HasJobs)
				{
					_workingThread.Schedule(() =>
					{
						DbWrittingLock.WaitOne();
						try
						{
							string json = null;
							lock (_lock) json = JsonConvert.SerializeObject(Dictionary);
							var data = Encoding.UTF8.GetBytes(json);
							// FileMode.Create truncates the previous file, so each write replaces
							// the whole JSON document.
							var stream = new FileStream(_databaseFileName, FileMode.Create, FileAccess.Write, FileShare.None);

							stream.BeginWrite(data, 0, data.Length, EndWriteDatabaseToDisk, stream);
						}
						catch
						{
							DbWrittingLock.Set();
							throw;
						}
					});
				}
			}
		}

		/// <summary>
		/// Completion callback of BeginWrite; the finally block releases DbWrittingLock even when
		/// EndWrite throws, so later writes and Dispose are not blocked.
		/// </summary>
		private void EndWriteDatabaseToDisk(IAsyncResult ar)
		{
			try
			{
				var stream = ar.AsyncState as Stream;
				stream.EndWrite(ar);
				stream.Dispose();
			}
			finally
			{
				DbWrittingLock.Set();
			}
		}

		internal string MakePathFromUrl(string url)
		{
			var invalidchars = Path.GetInvalidPathChars();
			foreach (var ch in invalidchars)
			{
				url = url.Replace(ch, PathInvalidCharsReplacer);
			}
			url = url.Replace('/', PathInvalidCharsReplacer).Replace(':', PathInvalidCharsReplacer);
			return Path.Combine(_databaseFolderName, url);
		}

		private void CheckDisposed()
		{
			if (_disposed)
			{
				throw new ObjectDisposedException("DiskImageCache is already disposed");
			}
		}

		#region IDisposable implementation

		/// <summary>
		/// Stops the scheduler first so no new write job starts, then waits for any write still in
		/// flight before disposing the event. A second call throws ObjectDisposedException from
		/// CheckDisposed.
		/// </summary>
		public void Dispose()
		{
			CheckDisposed();
			_workingThread.WaitThreadsAndStop();
			DbWrittingLock.WaitOne();
			DbWrittingLock.Dispose();
			_dictionaryInitialized.Dispose();
			_disposed = true;
		}

		#endregion
	}
}
