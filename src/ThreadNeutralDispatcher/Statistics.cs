/*
 * Watches a dispatcher's queue depth and delays, keeping counters and raising throttled alert
 * events when values pass configured watermarks. Config turns the millisecond delay watermark into
 * Stopwatch ticks so CheckDelay can compare raw tick differences; Statistics holds counters that
 * the checks update with Interlocked calls and CompareSetMax. Events are subscribed lock-free, and
 * each check reads its handler once, alerting only when a handler is present and the watermark is
 * positive, with CanAlert spacing notifications by AlertThrottleMilliseconds.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Text;

namespace Talrotro.Util
{
    public class DispatcherPerformanceMonitor : ThreadNeutralDispatcher.IPerformanceMonitor
    {
        public class Statistics
        {
            public int TotalQueueDepthCheck;
            public int MaxQueueDepth;
            public int QueueDepthAlerts;
            public int QueueDepthAlertsNotified;

            public int TotalDelayCheck;
            public long MaxDelayTicks;
            /// <summary>
            /// Converts the tick maximum back to milliseconds using the ticks-per-millisecond
            /// factor.
            /// </summary>
            public double MaxDelayMilliseconds { get { return MaxDelayTicks / Config._freq_ms; } }
            public int DelayAlerts;
            public int DelayAlertsNotified;

            public override string ToString()
            {
                var sb = new StringBuilder();
                sb.AppendFormat("TotalQueueDepthCheck     = {0}", TotalQueueDepthCheck).AppendLine();
                sb.AppendFormat("MaxQueueDepth            = {0}", MaxQueueDepth).AppendLine();
                sb.AppendFormat("QueueDepthAlerts         = {0}", QueueDepthAlerts).AppendLine();
                sb.AppendFormat("QueueDepthAlertsNotified = {0}", QueueDepthAlertsNotified).AppendLine();
                sb.AppendFormat("TotalDelayCheck          = {0}", TotalDelayCheck).AppendLine();
                sb.AppendFormat("MaxDelayMilliseconds     = {0}", MaxDelayMilliseconds).AppendLine();
                sb.AppendFormat("DelayAlerts              = {0}", DelayAlerts).AppendLine();
                sb.AppendFormat("DelayAlertsNotified      = {0}", DelayAlertsNotified).AppendLine();
                
                return sb.ToString();
            }
        }

        public class Config
        {
            public int QueueDepthWatermark;

            private int _delayMillisecondsWatermark;
            public int DelayMillisecondsWatermark
            {
                get { return _delayMillisecondsWatermark; }
                set 
                { 
                    _delayMillisecondsWatermark = value;
                    // Kept in step with the millisecond value; if Stopwatch.Frequency is
                    // 10,000,000, _freq_ms is 10,000 and a 50 ms watermark becomes 500,000 ticks.
                    _delayTicksWatermark = (long)(value * _freq_ms);
                }
            }
            
            private long _delayTicksWatermark;
            internal long DelayTicksWatermark { get { return _delayTicksWatermark; } }
            
            /// <summary>
            /// The default is replaced by the constructor argument.
            /// </summary>
            public int AlertThrottleMilliseconds = 1000;

            public Config(int queueDepthWatermark, int delayMillisecondsWatermark, int alertThrottleMilliseconds)
            {
                QueueDepthWatermark = queueDepthWatermark;
                DelayMillisecondsWatermark = delayMillisecondsWatermark;
                AlertThrottleMilliseconds = alertThrottleMilliseconds;
            }

            /// <summary>
            /// Stopwatch ticks per millisecond, computed once per process.
            /// </summary>
            internal static readonly double _freq_ms = Stopwatch.Frequency / 1000.0;
        }

        /// <summary>
        /// Counters are public fields so Interlocked can update them by reference.
        /// </summary>
        public readonly Statistics Stats = new Statistics();

        public DispatcherPerformanceMonitor(Config config)
        {
            _config = config;
        }

        public class QueueDepthAlertEventArgs : EventArgs
        {
            public readonly int QueueDepthWatermark;
            public readonly int QueueDepth;

            public QueueDepthAlertEventArgs(int queueDepth, int queueDepthWatermark)
            {
                QueueDepth = queueDepth;
                QueueDepthWatermark = queueDepthWatermark;
            }
        }

        /// <summary>
        /// Backing delegate for QueueDepthAlert, replaced whole on each subscribe or unsubscribe.
        /// </summary>
        private EventHandler<QueueDepthAlertEventArgs> _queueDepthAlert;

        public event EventHandler<QueueDepthAlertEventArgs> QueueDepthAlert
        {
            add
            {
                EventHandler<QueueDepthAlertEventArgs> handler;
                EventHandler<QueueDepthAlertEventArgs> desired;
                // Retries the compare-exchange until no other subscriber changed the delegate
                // between the read and the swap, so concurrent adds are not lost.
                do
                {
                    handler = _queueDepthAlert;
                    desired = (EventHandler<QueueDepthAlertEventArgs>)Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange(ref _queueDepthAlert, desired, handler) != handler);
            }
            remove
            {
                EventHandler<QueueDepthAlertEventArgs> handler;
                // Same retry loop as add; Delegate.Remove returns the list unchanged when value is
                // not subscribed.
                EventHandler<QueueDepthAlertEventArgs> desired;
                do
                {
                    handler = _queueDepthAlert;
                    desired = (EventHandler<QueueDepthAlertEventArgs>)Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange(ref _queueDepthAlert, desired, handler) != handler);
            }
        }
        
        public class DelayAlertEventArgs : EventArgs
        {
            public int DelayMillisecondsWatermark;
            public int DelayMilliseconds;

            public DelayAlertEventArgs(int delayMilliseconds, int delayMillisecondsWatermark)
            {
                DelayMilliseconds = delayMilliseconds;
                DelayMillisecondsWatermark = delayMillisecondsWatermark;
            }
        }
        
        private EventHandler<DelayAlertEventArgs> _delayAlert;

        public event EventHandler<DelayAlertEventArgs> DelayAlert
        {
            add
            {
                EventHandler<DelayAlertEventArgs> handler;
                EventHandler<DelayAlertEventArgs> desired;
                do
                {
                    handler = _delayAlert;
                    desired = (EventHandler<DelayAlertEventArgs>)Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange(ref _delayAlert, desired, handler) != handler);
            }
            remove
            {
                EventHandler<DelayAlertEventArgs> handler;
                EventHandler<DelayAlertEventArgs> desired;
                do
                {
                    handler = _delayAlert;
                    desired = (EventHandler<DelayAlertEventArgs>)Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange(ref _delayAlert, desired, handler) != handler);
            }
        }
        
        public void CheckQueueDepth(int queueDepth)
        {
            Interlocked.Increment(ref Stats.TotalQueueDepthCheck);
            // Reading the handler into a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            EventHandler<QueueDepthAlertEventArgs> alert = _queueDepthAlert;
            int lwm = _config.QueueDepthWatermark;
            // With no subscriber or a non-positive watermark only the call is counted; the maximum
            // is not tracked either.
            if (alert != null && lwm > 0)
            {
                CompareSetMax(ref Stats.MaxQueueDepth, queueDepth);
                // The depth alert fires at the watermark itself (>=), unlike the delay alert which
                // needs to exceed it.
                if (queueDepth >= lwm)
                {
                    // QueueDepthAlerts counts every crossing, QueueDepthAlertsNotified only those
                    // that got past the throttle.
                    Interlocked.Increment(ref Stats.QueueDepthAlerts);
                    if (CanAlert(ref _prevQueueDepthAlertTime))
                    {
                        Interlocked.Increment(ref Stats.QueueDepthAlertsNotified);
                        alert(this, new QueueDepthAlertEventArgs(queueDepth, lwm));
                    }
                }
            }
        }

        public void CheckDelay(long from, long to)
        {
            Interlocked.Increment(ref Stats.TotalDelayCheck);
            EventHandler<DelayAlertEventArgs> alert = _delayAlert;
            long lwm = _config.DelayTicksWatermark;
            if (alert != null && lwm > 0)
            {
                // from and to must be on the Stopwatch tick scale for the comparison with the tick
                // watermark to hold.
                long delay = to - from;
                CompareSetMax(ref Stats.MaxDelayTicks, delay);
                if (delay > lwm)
                {
                    Interlocked.Increment(ref Stats.DelayAlerts);
                    if (CanAlert(ref _prevDelayAlertTime))
                    {
                        Interlocked.Increment(ref Stats.DelayAlertsNotified);
                        // Converted back to milliseconds and narrowed to int for the event; at
                        // 10,000 ticks per ms, 1,234,567 ticks become 123 ms.
                        long delayMs = (long)(delay / Config._freq_ms);
                        alert(this, new DelayAlertEventArgs((int)delayMs, _config.DelayMillisecondsWatermark));
                    }
                }
            }
        }

        /// <summary>
        /// With a throttle of zero or less every crossing alerts. Otherwise an alert passes only if
        /// more than the throttle has elapsed since the stored time, which is then set to now; the
        /// default DateTime start lets the first alert through.
        /// </summary>
        protected bool CanAlert(ref DateTime prevAlertTime)
        {
            if (_config.AlertThrottleMilliseconds <= 0)
                return true;

            bool yes;
            var now = DateTime.Now;
            var spanMs = (now - prevAlertTime).TotalMilliseconds;
            yes = spanMs > _config.AlertThrottleMilliseconds;
            if (yes)
                prevAlertTime = now;
            return yes;
        }

        /// <summary>
        /// Raises location to value only if value is larger, retrying when another thread changed
        /// it meanwhile, and returns the resulting maximum; with location 7, value 5 returns 7
        /// unchanged, value 9 stores and returns 9.
        /// </summary>
        private int CompareSetMax(ref int location, int value)
        {
            int oldValue;
            do
            {
                oldValue = location;
                if (value <= oldValue)
                    return oldValue;
            }
            while (Interlocked.CompareExchange(ref location, value, oldValue) != oldValue);

            return value;
        }

        /// <summary>
        /// Long version of the same compare-and-raise loop, used for MaxDelayTicks.
        /// </summary>
        private long CompareSetMax(ref long location, long value)
        {
            long oldValue;
            do
            {
                oldValue = location;
                if (value <= oldValue)
                    return oldValue;
            }
            while (Interlocked.CompareExchange(ref location, value, oldValue) != oldValue);

            return value;
        }
        
        private Config _config;
        /// <summary>
        /// Each alert kind has its own throttle time, so delay alerts do not suppress depth alerts.
        /// </summary>
        private DateTime _prevQueueDepthAlertTime;
        private DateTime _prevDelayAlertTime;
    }
}
