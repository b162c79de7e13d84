/*
 * Carries the unwrapped exception that stopped a FileRequest download, for its Failure event.
 */
using System;

namespace AsyncImageView.Common
{
	public class ImageDownloadingFailureEventArgs : EventArgs
	{
		public ImageDownloadingFailureEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}
}
