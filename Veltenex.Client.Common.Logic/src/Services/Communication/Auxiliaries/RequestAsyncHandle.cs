/*
 * Cancellable handle around an abort action. Abort sets the public Aborted flag and then runs the
 * action. UpdateHandle swaps in another handle's action, so a later Abort cancels the replacement.
 */
using System;

namespace Veltenex.Client.Common.Logic.Services.Communication.Auxiliaries
{
    public class RequestAsyncHandle : IRequestAsyncHandle
    {
        private Action _abortAction;
        public bool Aborted;

        public RequestAsyncHandle(Action abortAction)
        {
            _abortAction = abortAction;
        }

        public void Abort()
        {
            Aborted = true;
            _abortAction.Invoke();
        }

        public void UpdateHandle(RequestAsyncHandle requestAsyncHandle)
        {
            _abortAction = requestAsyncHandle._abortAction;
        }
    }
}
