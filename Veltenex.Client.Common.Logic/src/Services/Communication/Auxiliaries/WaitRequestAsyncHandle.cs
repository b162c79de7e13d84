/*
 * Stands in for a request that cannot be sent until a session key exists. EndWait runs the
 * deferred send and keeps its handle. Abort before that only removes this entry from the waiting
 * list; after it, Abort cancels the real request.
 */
using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    public class WaitRequestAsyncHandle : IRequestAsyncHandle
    {
        private Func<IRequestAsyncHandle> _asyncRequest;
        private Action<WaitRequestAsyncHandle> _removeAction;
        private IRequestAsyncHandle _handle;

        public WaitRequestAsyncHandle(Action<WaitRequestAsyncHandle> removeAction, Func<IRequestAsyncHandle> asyncRequest)
        {
            _asyncRequest = asyncRequest;
            _removeAction = removeAction;
            _handle = null;
        }

        public void Abort()
        {
            if (_handle == null)
            {
                _removeAction.Invoke(this);
            }
            else
            {
                _handle.Abort();
            }
        }

        public void EndWait()
        {
            _handle = _asyncRequest.Invoke();
        }
    }
}
