/*
 * Passes every read, seek, length and flush call straight to the wrapped stream. It adds two
 * events: BytesWritten after each Write, and Closing, raised once on dispose just before the
 * wrapped stream is disposed.
 */
using System;
using System.IO;

namespace AsyncImageView.Common
{
	/// <summary>
	/// Stream wrapper that reports written bytes and its closing to the cache that made it.
	/// </summary>
	public class EventableStreamWrapper : Stream
	{
		private readonly Stream _stream;
		private bool _closed;

		public EventableStreamWrapper(Stream stream)
		{
			_stream = stream;
		}

		public event EventHandler<ProgressStreamReportEventArgs> BytesWritten;

		public event EventHandler Closing;

		public override bool CanRead { get { return _stream.CanRead; } }

		public override bool CanSeek { get { return _stream.CanSeek; } }

		public override bool CanWrite { get { return _stream.CanWrite; } }

		public override long Length { get { return _stream.Length; } }

		public override long Position
		{
			get { return _stream.Position; }
			set { _stream.Position = value; }
		}

		public override void Flush()
		{
			_stream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return _stream.Read(buffer, offset, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return _stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			_stream.SetLength(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			_stream.Write(buffer, offset, count);
			// Copying the delegate to a local means a handler removed on another thread between
			// the null check and the call cannot cause a NullReferenceException.
			var handler = BytesWritten;
			if (handler != null)
			{
				// Fires only after the inner Write has returned, and reports the count passed in
				// for that call.
				handler(this, new ProgressStreamReportEventArgs(count, this, false));
			}
		}

		protected override void Dispose(bool disposing)
		{
			// _closed makes a repeated Dispose do nothing, so Closing fires at most once; a
			// finalizer call (disposing false) skips both steps.
			if (disposing && !_closed)
			{
				_closed = true;
				var handler = Closing;
				if (handler != null)
				{
					// Handlers run while the inner stream is still open.
					handler(this, EventArgs.Empty);
				}
				_stream.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
