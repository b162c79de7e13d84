/*
 * Runs queued actions on a fixed set of named threads that are all started in the constructor.
 * Each thread takes actions in FIFO order from a blocking queue and runs them one at a time. It
 * raises JobFinished after each action and JobFailed for any exception. The events fire on the
 * worker thread. WaitThreadsAndStop closes the queue and joins the threads, and after that every
 * public member throws ObjectDisposedException.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AsyncImageView.Common
{
	public class TaskScheduler : IDisposable
    {
        const int MaxThreadsCount = 3, WaitForThreadsJoin = 500;

        public event EventHandler JobFinished;

        public event EventHandler<JobFailedEventArgs> JobFailed;

        readonly BlockingCollection<Action> _actions;
        readonly Thread[] _threads;
        readonly string _name;
        readonly int _maxThreadsCount = MaxThreadsCount;

        bool _disposed;

        public TaskScheduler(string name, int maxThreadsCount = MaxThreadsCount)
        {
            _maxThreadsCount = maxThreadsCount;
            this._name = name ?? "TaskScheduler Thread";

            _threads = new Thread[_maxThreadsCount];
            _actions = new BlockingCollection<Action>(new ConcurrentQueue<Action>());

            // With a count of zero no threads start, so scheduled actions stay queued and never
            // run.
            for (var i = 0; i < _maxThreadsCount; i++)
            {
                _threads[i] = new Thread(ThreadRunner);
                _threads[i].Name = _name;
                _threads[i].Start();
            }
        }

        public bool HasJobs
        {
            get
            {
				CheckDisposed();

				return this._actions.Count > 0;
            }
        }

        public void Schedule(Action task)
        {
            CheckDisposed();

            _actions.Add(task);
        }
			
		protected virtual void OnJobFinished()
		{ 
			var handler = this.JobFinished;
			if (handler != null) { handler(this, EventArgs.Empty); }
		}

        protected virtual void OnJobFailed(JobFailedEventArgs e) 
		{ 
			var handler = this.JobFailed;
			if (handler != null) { handler(this, e); }
		}

        void ThreadRunner()
        {
            while (!_actions.IsCompleted)
            {
                try
                {
                    // After CompleteAdding on an empty queue, Take throws
                    // InvalidOperationException. That exception is caught below, so each blocked
                    // worker raises one JobFailed while shutting down and then leaves the loop.
                    var item = _actions.Take(); // This blocks if _actions.Count == 0
                    item();
                    // This call is inside the try, so an exception from a JobFinished handler is
                    // also reported through JobFailed.
                    OnJobFinished();
                }
                catch (Exception ex)
                {
                    OnJobFailed(new JobFailedEventArgs(ex));
                }
            }
        }

        /// <summary>
        /// Workers keep taking actions until the queue is empty. Each thread then gets up to 500 ms
        /// to finish before it is aborted, so stopping can take up to 500 ms times the thread
        /// count.
        /// </summary>
        public void WaitThreadsAndStop()
        {
            CheckDisposed();

            _actions.CompleteAdding();
            foreach (var thread in _threads)
            {
                if (!thread.Join(WaitForThreadsJoin))
                {
                    thread.Abort();
                }
            }

            _disposed = true;
            _actions.Dispose();
        }

        void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("TaskScheduler is already disposed");
            }
        }

        public void Dispose()
        {
            WaitThreadsAndStop();
        }

        public class JobFailedEventArgs : EventArgs
        {
            public JobFailedEventArgs(Exception exception)
            {
                Exception = exception;
            }

            public Exception Exception { get; private set; }
        }
    }
}
