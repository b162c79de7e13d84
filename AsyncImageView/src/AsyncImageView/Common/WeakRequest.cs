/*
 * Wraps a FileRequest and passes its success, progress, failure and cancellation events on to its
 * own subscribers. After the first success, failure or cancellation, or on Dispose, it removes its
 * handlers and asks the FileRequest to detach it. From then on it raises nothing and reports
 * Finished. Cancelling through the wrapper only ends this wrapper's relaying; no cancel call is
 * made on the FileRequest here.
 */
using System;
using AsyncImageView.Common.Cache;

namespace AsyncImageView.Common
{
	/// <summary>
	/// Wrapper for downloadable images requests
	/// </summary>
	public class WeakRequest: IDisposable
	{
		/// <summary>
		/// Subscribes to all four FileRequest events at once, so relaying starts as soon as the
		/// wrapper exists.
		/// </summary>
		public WeakRequest (FileRequest fileRequest)
		{
			this._filerequest = fileRequest;
			this._filerequest.Success += HandleSuccess;
			this._filerequest.Process += HandleProcess;
			this._filerequest.Failure += HandleFailure;
			this._filerequest.Cancelled += HandleCancelled;
		}

		#region Proxy methods and properties

		public bool Finished
		{
			get
			{
				// After unsubscribing this returns true, whatever the request's own state.
				return _disposed ? _disposed : this._filerequest.Finished;
			}
		}

		/// <summary>
		/// Free slot for caller data; nothing here reads it.
		/// </summary>
		public object Tag
		{ 
			get; 
			set; 
		}

		public RequestState State
		{
			get
			{
				return this._filerequest.State;
			}
		}

		public bool Paused
		{
			get
			{
				return this._filerequest.Paused;
			}
		}

		public AggregateException Exception
		{
			get
			{
				return this._filerequest.Exception;
			}
		}

		public ICache Cache
		{
			get
			{
				return this._filerequest.Cache;
			}
		}

		public string RequestedUrl
		{
			get
			{
				return this._filerequest.RequestedUrl;
			}
		}

		public FileRequest FileRequest
		{
			get
			{
				return this._filerequest;
			}
		}

		#endregion
		
		#region Properties

		private FileRequest _filerequest;
		private bool _disposed = false;

		#endregion
		
		#region Events for public consumption

		public event EventHandler<ImageDownloadingSuccessEventArgs> Success;
		public event EventHandler<ImageDownloadingFailureEventArgs> Failure;
		public event EventHandler Cancelled;
		public event EventHandler<ImageDownloadingProcessEventArgs> Process;

		#endregion

		#region Handlers

		private void HandleSuccess (object sender, ImageDownloadingSuccessEventArgs e)
		{
			OnSuccess (e);
		}

		private void HandleProcess (object sender, ImageDownloadingProcessEventArgs e)
		{
			OnProcess (e);
		}

		private void HandleFailure (object sender, ImageDownloadingFailureEventArgs e)
		{
			OnFailure (e);
		}

		private void HandleCancelled (object sender, EventArgs e)
		{
	 		OnCancelled (EventArgs.Empty);
		}

		#endregion

		#region Public: Control

		/// <summary>
		/// Raises Cancelled to this wrapper's subscribers and detaches it.
		/// </summary>
		public void CancelDownloading ()
		{
			OnCancelled (EventArgs.Empty);
			Unsubscribe ();
		}
		#endregion
		#region Events invocators

		protected virtual void OnSuccess (ImageDownloadingSuccessEventArgs e)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			var temp = this.Success;
			if (!_disposed && temp != null)
			{
				temp(this, e);
			}
			Unsubscribe ();

		}

		/// <summary>
		/// Progress does not end the wrapper, so there is no Unsubscribe here.
		/// </summary>
		protected virtual void OnProcess (ImageDownloadingProcessEventArgs e)
		{
			var temp = Process;
			if (!_disposed && temp != null)
			{
				temp (this, e);
			}
		}

		protected virtual void OnFailure (ImageDownloadingFailureEventArgs e)
		{
			var temp = Failure;
			if (!_disposed && temp != null)
			{
				temp (this, e);
			}
			Unsubscribe ();
		}

		protected virtual void OnCancelled (EventArgs e)
		{
			var temp = Cancelled;
			if (!_disposed && temp != null)
			{
				temp (this, e);
			}
			Unsubscribe ();
		}

		#endregion

		#region Unsubscribing logic

		/// <summary>
		/// Sets _disposed before detaching, so the invocators suppress any event that still arrives
		/// afterwards.
		/// </summary>
		private void Unsubscribe()
		{
			_disposed = true;
			this._filerequest.Success -= HandleSuccess;
			this._filerequest.Process -= HandleProcess;
			this._filerequest.Cancelled -= HandleCancelled;
			this._filerequest.Failure -= HandleFailure;
			this._filerequest.DetachAttachedRequest(this);
		}

		public void Dispose ()
		{
			Unsubscribe();
		}

		#endregion
	}
}
