/*
 * Event data for one read or write on an EventableStreamWrapper: the bytes moved, the wrapper, and
 * whether it was a read. Values are set only through the three-argument constructor.
 */
using System;

namespace AsyncImageView.Common
{
	public class ProgressStreamReportEventArgs:EventArgs
	{
		private int _bytesMoved;

		public int BytesMoved {
			get {
				return _bytesMoved;
			}
			private set {
				_bytesMoved = value;
			}
		}

		private EventableStreamWrapper _stream;
		
		public EventableStreamWrapper Stream {
			get {
				return _stream;
			}
			private set {
				_stream = value;
			}
		}

		private bool _wasRead;

		/// <summary>
		/// The caches add a chunk to their in-progress size only when this is false.
		/// </summary>
		public bool WasRead {
			get {
				return _wasRead;
			}
			private set {
				_wasRead = value;
			}
		}
		public ProgressStreamReportEventArgs ()
		{
		}

		public ProgressStreamReportEventArgs(int bytesMoved, EventableStreamWrapper stream, bool wasRead):this()
		{
			this.BytesMoved = bytesMoved;
			this.Stream = stream;
			this.WasRead = wasRead;
		}
	}
}
