/*
 * Records hit and exception events into two local stores and forwards them to a web service on an
 * hourly timer. All state is static and shared by every caller. The first AddLogEntry call builds
 * the stores, the service client and a per-process hex id, and starts the timer, which never fires
 * before that. If initialization throws, an error flag makes later AddLogEntry calls return
 * without storing anything. Hits are stored and reported only while hits reporting is enabled in
 * ConfigSettings, while exception entries do not check that setting.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using PrideMex.Util;
using PrideMex.Util.HitReporting;

namespace PrideMex.ApplicationDatabase.EventReporting
{
    public class AppEventHandler
    {
        private static ExceptionEvents _exceptionReporter;
        private static HitEvents _hitsReporter;
        private static bool _initialized;
        private static readonly object Initializing = new object();

        /// <summary>
        /// Timer period in milliseconds: 3,600,000 ms is one hour, used both as the first delay and
        /// as the repeat interval.
        /// </summary>
        private const int ReportingInterval = 3600000;
        /// <summary>
        /// Built with only a callback, so it stays stopped until Initialize calls Change.
        /// </summary>
        private static readonly Timer EventReportingTimer = new Timer(ReportEvents);

        /// <summary>
        /// Set while ReportEvents runs, so a tick arriving during a long upload returns at once
        /// instead of processing the stores a second time.
        /// </summary>
        private static bool _processingStoredEvents;
        private static bool _errorInitializingEventHandler = false;

        internal static string AppEventProcessGuid;
        private static HitsService _service;

        public static void Initialize()
        {
            try
            {
                var hitLogLocation = Path.GetTempPath();

                // In that environment the stores go under the application data folder instead of
                // the temp directory.
                if (ConfigSettings.Instance.IsBBACitrixEnvironment) // Store in profile dir for these environs
                {
                    hitLogLocation = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    hitLogLocation = Path.Combine(hitLogLocation, "Talrotro");
                    hitLogLocation = Path.Combine(hitLogLocation, "Log");
                }

                _exceptionReporter = new ExceptionEvents(Path.Combine(hitLogLocation, "Exceptions.db"));
                _hitsReporter = new HitEvents(Path.Combine(hitLogLocation, "Hits.db"));

                EventReportingTimer.Change(ReportingInterval, ReportingInterval);

                // Each of the 16 Guid bytes is written as two lowercase hex digits, so the id is
                // 32 characters; for example, a byte 0x0A becomes "0a".
                var guidBytes = Guid.NewGuid().ToByteArray();
                var sb = new StringBuilder(null, guidBytes.Length);
                foreach (byte b in guidBytes) { sb.AppendFormat("{0:x2}", b); }
                AppEventProcessGuid = sb.ToString();

                _service = new HitsService
                    {
                        Url = WebServiceUrl.GetUrl("Deployment/HitsService_v_2008_07_16.asmx")
                    };
            }
            catch (Exception e)
            {
                // Initialization is not retried after this, because EnsureInitalized still marks
                // the handler as initialized. The flag then makes the AddLogEntry overloads drop
                // their events.
                _errorInitializingEventHandler = true;
                Logger.WriteLine(LoggingLevel.Error, "Error initializing event Reporting :{0}", e);
            }
        }

        private static void EnsureInitalized()

        {
            if (!_initialized)
            {
                // Double-checked lock. The unlocked test skips locking on the common path, and the
                // second test stops two threads that both saw false from each running Initialize.
                lock (Initializing)
                {
                    if (!_initialized)
                    {
                        Initialize();
                        _initialized = true;
                    }
                }
            }
        }

        public static void ForceReinitialize()
        {
            // Only clears the flag. The next AddLogEntry call runs Initialize again, recreating
            // the stores and the service client and restarting the timer period.
            _initialized = false;
        }

        public static void AddLogEntry(Guid appId, uint launchTime, string progId, string version)
        {
            if (!ConfigSettings.Instance.EnableHitsReporting)
                return;

            AddLogEntry(new Guid(), appId, launchTime, progId, version);
        }

        public static void AddLogEntry(Guid hostId, Guid appId, uint launchTime, string progId, string version)
        {
            if (!ConfigSettings.Instance.EnableHitsReporting)
                return;

            EnsureInitalized();
            if (_errorInitializingEventHandler)
                return;

            _hitsReporter.Insert(new EventNode(new HitEvent(appId.ToString(), version, progId, launchTime)));
        }

        public static void AddLogEntry(Guid hostId, int endReason)
        {
            EnsureInitalized();
        }

        public static void AddLogEntry(string appId, string appVersionId, string exception)
        {
            EnsureInitalized();
            if (_errorInitializingEventHandler)
                return;
            _exceptionReporter.Insert(new EventNode(new ExceptionEvent(appId, appVersionId, exception)));
        }


        /// <summary>
        /// This timer callback will retrieve events from the database and attempt to report them 
        /// </summary>
        private static void ReportEvents(object state)
        {
            Logger.WriteLine(LoggingLevel.Normal, "Attempting to report hits/exceptions");

            if (_processingStoredEvents)
                return;

            try
            {

                _processingStoredEvents = true;
                // Exceptions are sent on every tick, hits only while hits reporting is enabled.
                _exceptionReporter.ProcessStoredEvents(_service);

                if (ConfigSettings.Instance.EnableHitsReporting)
                    _hitsReporter.ProcessStoredEvents(_service);

            }

            catch (Exception e)
            {

                // Failures are logged and swallowed, so the timer keeps running and the next
                // hourly tick tries again.
                Logger.WriteLine(LoggingLevel.Error, "Failed to report events :{0}", e);
            }

            finally
            {
                // Cleared in finally so that a failed run does not block every later tick.
                _processingStoredEvents = false;
            }
        }
    }
}
