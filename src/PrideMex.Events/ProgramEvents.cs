using System;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;

namespace PrideMex.Events
{
    ///<summary>
    /// <para>static class that configures event tracing based on a registry setting</para>
    ///</summary>
    public static class EventPolicy
    {
        /// <summary>
        /// return the current implementation of ITalrotroSmartHostEvents
        /// </summary>
        /// <returns>instance of a callback interface</returns>
        public static ITalrotroSmartHostEvents GetEventProvider()
        {
            return eventProvider;
        }
        /// <summary>
        /// This API can be used when helper figures out that the thread is exited or set to another task so that it can reset the ETW activity Id.
        /// </summary>
        [Conditional("ETW")]
        public static void SetCorrelationId(Guid correlationId)
        {
            Trace.CorrelationManager.ActivityId = correlationId;
        }
        [Conditional("ETW")]
        public static void ConditionalTrace(bool dummy)
        {
        }
        /// <summary>
        /// Provide a way to check for trace logging enabled
        /// </summary>
        public static bool IsTracingEnabled
        {
            get { return isTracingEnabled; }
        }
        /// <summary>
        /// Helper function to read the registry to determine if tracing is enabled
        /// </summary>
        private static bool GetIsTracingEnabled()
        {
            // A missing value makes GetValue return null, so ToString throws and the catch returns
            // false. Only a number parsing to 1 enables tracing: "1", "01" and " 1" do, while
            // "true" and "-1" do not.
            try
            {
                using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(REG_KEY_PATH, false))
                {
                    if (reg != null)
                    {
                        uint ret;
                        string sVal = reg.GetValue(REG_VALUE_NAME).ToString();
                        if (!uint.TryParse(sVal, out ret))
                            return false;
                        return (ret == 1);
                    }
                    return false;
                }
            }
            catch 
            {
                return false;
            }
        }
        /// <summary>
        /// on Vista and later supports the ManifestBasedETW channel
        /// </summary>
        private static bool SupportsManifestBasedETW()
        {
            return Environment.OSVersion.Version.Major > 5;
        }
        /// <summary>
        /// set up a watcher to be notified when the reg value has been changed
        /// </summary>
        private static void MonitorRegistryValue()
        {
            // create a query
            string query =
                string.Format
                    (@"SELECT * FROM RegistryValueChangeEvent WHERE
Hive = 'HKEY_LOCAL_MACHINE'
AND KeyPath = '{0}'
AND ValueName = '{1}'",
                    REG_KEY_PATH.Replace(@"\", @"\\"), REG_VALUE_NAME);
            WqlEventQuery wqlQuery = new WqlEventQuery(query);

            // set up a watcher
            watcher = new ManagementEventWatcher(@"root\default", query);
            watcher.EventArrived += new EventArrivedEventHandler(watcher_EventArrived);
            watcher.Start();
        }
        /// <summary>
        /// notification handler when the registry value has been changed
        /// </summary>
        private static void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // This runs on a WMI callback thread and replaces both the flag and the provider.
            // Callers that already hold the old provider keep it.
            Initialize();
        }
        /// <summary>
        /// (re)initializes the application's tracking options
        /// </summary>
        private static void Initialize()
        {
            isTracingEnabled = GetIsTracingEnabled();
            eventProvider = new WindowsXPDebuggerEvents(isTracingEnabled);
        }

        /// <summary>
        /// the provider of events to be called for trace tracking
        /// </summary>
        private static ITalrotroSmartHostEvents eventProvider;
        /// <summary>
        /// is tracing enabled: determined by reading the registry value when (re)initialized
        /// </summary>
        private static bool isTracingEnabled;
        /// <summary>
        /// the registry key location for PCL/CE tracing
        /// </summary>
        private const string REG_KEY_PATH = @"SOFTWARE\Talrotro L.P.\SmartClient";
        /// <summary>
        /// The registry value whose value is a flag if PCL/CE & ETW tracing is enabled
        /// </summary>
        private const string REG_VALUE_NAME = "CSTraceLogging";

        /// <summary>
        /// maintain an instance of the watcher in case application needs to call Stop()
        /// </summary>
        private static ManagementEventWatcher watcher;

        /// <summary>
        /// static constructor - tracing is disabled by default
        /// </summary>
        static EventPolicy()
        {
            // Initialize runs before the watcher starts. If WMI is unavailable, the exception is
            // swallowed and the value read at startup stays until the process restarts.
            isTracingEnabled = false;
            Initialize();
            try
            {
                MonitorRegistryValue();
            }
            catch
            {
            }
        }
    }
}
