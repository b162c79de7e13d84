/*
 * Event data for Success, holding the stored file details, whether found in the cache or newly
 * downloaded.
 */
using System;
using AsyncImageView.Common.Cache;

namespace AsyncImageView.Common
{
	public class ImageDownloadingSuccessEventArgs : EventArgs
	{
		public ImageDownloadingSuccessEventArgs(StoredFileDetails fileDetails)
		{
			FileDetails = fileDetails;
		}

		public StoredFileDetails FileDetails { get; private set; }
	}
}
