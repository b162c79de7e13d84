/*
 * Obsolete event data that carries only the url of a download.
 */
using System;

namespace AsyncImageView.Common
{
	[Obsolete]
	public class ImageDownloadingStartedEventArgs : EventArgs
	{
		public ImageDownloadingStartedEventArgs(string url)
		{
			Url = url;
		}

		public string Url { get; private set; }
	}
}
