/*
 * Completes one asynchronous result after all its children do. Each child callback and
 * SetChildAsyncResults call CheckComplete, which counts arrivals; the arrival matching the
 * expected total ends every child through the end delegate, then completes or fails this result.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Talrotro.Util
{ 
    /// <summary>
    /// Multi results completion
    /// </summary>
    public class CompositeAsyncResult : AsyncResult
    {
        private EndDelegate _endDelegate;
        private int _count;
        private List<IAsyncResult> _asyncResults = new List<IAsyncResult>();
        /// <summary>
        /// Placeholder total keeps early child callbacks from completing before
        /// SetChildAsyncResults sets the real count.
        /// </summary>
        private volatile int _total = 10000; // large enough

        public CompositeAsyncResult(AsyncCallback callback, object state)
            : base(callback, state) { }

        public void SetChildAsyncResults(List<IAsyncResult> childAsyncResults, EndDelegate endDelegate)
        {
            // The +1 is the CheckComplete call below; with three children the total is 4, and with
            // no children that call completes at once.
            _total = childAsyncResults.Count + 1;
            _asyncResults = childAsyncResults;
            _endDelegate = endDelegate;
            CheckComplete();
        }
        
        internal void ChildCompleteCallback(IAsyncResult ar)
        {
            CheckComplete();
        }

        private void CheckComplete()
        {
            var count = Interlocked.Increment(ref _count);
            if (Interlocked.CompareExchange(ref _total, count, count) != count)
            {
                return;
            }

            Exception ex = null;
            foreach (var ar in _asyncResults)
            {
                try
                {
                    _endDelegate(ar);
                } 
                catch (Exception e)
                {
                    // Every child is still ended; only the last exception is reported.
                    ex = e;
                }
            }

            if (ex != null)
            {
                Fail(ex);
                return;
            }

            Complete();
        }

    }
}
