/*
 * Progress data for a download's Process event: bytes received so far and the total byte count
 * expected.
 */
using System;

namespace AsyncImageView.Common
{
	public class ImageDownloadingProcessEventArgs : EventArgs
	{
		public ImageDownloadingProcessEventArgs(long bytesReceived, long totalBytes)
		{
			BytesReceived = bytesReceived;
			TotalBytes = totalBytes;
		}

		public long BytesReceived { get; private set; }

		public long TotalBytes { get; private set; }
	}
}
