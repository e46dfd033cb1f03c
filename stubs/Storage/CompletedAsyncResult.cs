// Stand-in for the IAsyncResult of XNA's Begin/End pairs (guide, storage): it completes at once.
using System;
using System.Threading;

namespace Stubs
{
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        private ManualResetEvent _handle;

        internal CompletedAsyncResult(object result, AsyncCallback callback, object state)
        {
            Result = result;
            AsyncState = state;
            // The callback runs inside the constructor, before the Begin call has returned.
            if (callback != null) callback(this);
        }

        internal object Result { get; }

        public object AsyncState { get; }

        public WaitHandle AsyncWaitHandle { get { return _handle ?? (_handle = new ManualResetEvent(true)); } }

        public bool CompletedSynchronously { get { return true; } }

        public bool IsCompleted { get { return true; } }
    }
}
