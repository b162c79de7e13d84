/*
 * Contract shared by the disk and memory caches: URL-keyed file records, read and write streams
 * for their content, a size limit, and threshold events.
 */
using System;
using System.Collections.Generic;

namespace AsyncImageView.Common.Cache
{
	public interface ICache:IDisposable
	{
		event EventHandler WarningThreshold;
		/// <summary>
		/// Threshold values are fractions of MaxSizeInBytes, such as 0.5 for half.
		/// </summary>
		float WarningThresholdValue {get;set;}
		event EventHandler CriticalThreshold;
		float CriticalThresholdValue {get;set;}
		event EventHandler FatalThreshold;
		float FatalThresholdValue {get;set;}
		long MaxSizeInBytes {get; set;}
		long ContentsSize {get;}
		StoredFileDetails GetFileDetails(string url);
		void SaveFileDetails(StoredFileDetails fileDetails);
		EventableStreamWrapper CreateStreamForWriting(StoredFileDetails image);
		EventableStreamWrapper CreateStreamForReading(StoredFileDetails image);
		IList<StoredFileDetails> GetCached ();
		bool IsCached(string url);
		void Invalidate(string url);
		void Invalidate(StoredFileDetails fileDetails);
		void InvalidateAll();
	}
}
