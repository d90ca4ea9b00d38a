/*
 * Hands out positive correlation ids from a counter shared through Default, using Interlocked so
 * concurrent callers get distinct values.
 */
using System.Threading;

namespace Talrotro.Messaging {
    class CorrelationIdManager {

        //
        // public interfaces        
        // 

        public static readonly CorrelationIdManager Default = new CorrelationIdManager();

        public static bool IsValid(int correlationId) {
            return correlationId > 0;
        }

        /// <summary>
        /// After int.MaxValue the increment wraps to int.MinValue. The counter is then reset to 0,
        /// and the next loop returns 1.
        /// </summary>
        public int Next {
            get {
                while (true) {
                    int val = Interlocked.Increment(ref this._seq);
                    if (val > 0) {
                        return val;
                    }

                    // Possible overflow, advance to the next cycle
                    Interlocked.CompareExchange(ref this._seq, 0, val);
                }
            }
        }

        //
        // private stuff
        // 
        private int _seq;
    }
}
