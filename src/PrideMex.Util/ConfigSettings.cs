using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;

namespace PrideMex.Util
{
    /// <summary>
    /// Run mode given on the command line as /SCRUNMODE:n.
    /// </summary>
    public enum ScRunMode : uint
    {
        Default = 0
    }

    /// <summary>
    /// Settings of the repository, read from the appSettings of the program's configuration file;
    /// a setting that is absent keeps its default. Child AppDomains get a copy through MarshalToDomain.
    /// </summary>
    [Serializable]
    public sealed class ConfigSettings
    {
        private const string DomainDataName = "PrideMex.Util.ConfigSettings";

        private static readonly object _syncObject = new object();
        private static ConfigSettings _instance;

        private ConfigSettings(NameValueCollection settings)
        {
            EnableUpdates = GetBool(settings, "EnableUpdates", true);
            UpdatesInterval = GetInt(settings, "UpdatesInterval", 60);
            EnableHitsReporting = GetBool(settings, "EnableHitsReporting", true);
            DisableDiskCleanup = GetBool(settings, "DisableDiskCleanup", false);
            MostUsedVersionsToKeep = GetInt(settings, "MostUsedVersionsToKeep", 2);
            DisableAppLevelBindingRedirect = GetBool(settings, "DisableAppLevelBindingRedirect", false);
            IsBBACitrixEnvironment = GetBool(settings, "IsBBACitrixEnvironment", false);
            IsNORNENIACitrixEnvironment = GetBool(settings, "IsNORNENIACitrixEnvironment", false);
            ConfigProbingPath = settings["ConfigProbingPath"] ?? string.Empty;
            UserTerminal = new UserTerminal(GetInt(settings, "TerminalSerialNumber", 0));
            WebServiceRoot = settings["WebServiceRoot"] ?? "http://127.0.0.1:8080/";
        }

        /// <summary>
        /// The settings of this AppDomain: those marshaled from the parent domain, else those read from the
        /// configuration file (at Initialize, or on first use).
        /// </summary>
        public static ConfigSettings Instance
        {
            get
            {
                lock (_syncObject)
                {
                    if (_instance == null)
                    {
                        _instance = AppDomain.CurrentDomain.GetData(DomainDataName) as ConfigSettings
                            ?? new ConfigSettings(ConfigurationManager.AppSettings);
                    }
                    return _instance;
                }
            }
        }

        public static bool IsInitialized
        {
            get { return _instance != null; }
        }

        public static void Initialize(ScRunMode runMode)
        {
            lock (_syncObject)
            {
                _instance = new ConfigSettings(ConfigurationManager.AppSettings);
            }
        }

        /// <summary>Whether background updates run at all.</summary>
        public bool EnableUpdates { get; private set; }

        /// <summary>Minutes between background update checks.</summary>
        public int UpdatesInterval { get; private set; }

        public bool EnableHitsReporting { get; private set; }

        public bool DisableDiskCleanup { get; private set; }

        /// <summary>How many of the most used versions of an application the cleanup keeps.</summary>
        public int MostUsedVersionsToKeep { get; private set; }

        public bool DisableAppLevelBindingRedirect { get; private set; }

        /// <summary>Citrix environment: the application database is read-only and nothing is downloaded.</summary>
        public bool IsBBACitrixEnvironment { get; private set; }

        public bool IsNORNENIACitrixEnvironment { get; private set; }

        /// <summary>Extra probing paths, separated by Path.PathSeparator, relative to the application base.</summary>
        public string ConfigProbingPath { get; private set; }

        public UserTerminal UserTerminal { get; private set; }

        /// <summary>Base URL of the deployment web services and file downloads (see WebServiceUrl).</summary>
        internal string WebServiceRoot { get; private set; }

        public void MarshalToDomain(AppDomain domain)
        {
            domain.SetData(DomainDataName, this);
        }

        private static bool GetBool(NameValueCollection settings, string name, bool defaultValue)
        {
            string value = settings[name];
            return value == null ? defaultValue : bool.Parse(value);
        }

        private static int GetInt(NameValueCollection settings, string name, int defaultValue)
        {
            string value = settings[name];
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The terminal the user works on.
    /// </summary>
    [Serializable]
    public sealed class UserTerminal
    {
        internal UserTerminal(int serialNumber)
        {
            Terminal = new Terminal(serialNumber);
        }

        public Terminal Terminal { get; private set; }
    }

    [Serializable]
    public sealed class Terminal
    {
        internal Terminal(int serialNumber)
        {
            SerialNumber = serialNumber;
        }

        /// <summary>API serial number of the terminal (setting TerminalSerialNumber).</summary>
        public int SerialNumber { get; private set; }
    }
}
