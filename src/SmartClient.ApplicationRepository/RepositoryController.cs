/*
 * Manages the lifetime of one shared application repository through a single controller instance.
 * Start(string[]) reads command-line switches, initializes configuration and logging, then calls
 * PreStart and the settings-based Start in that order. The settings-based Start and Stop share a
 * lock and an initialized flag, so a second Start throws until Stop clears the flag and drops the
 * repository reference.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;

using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
	/// <summary>
	/// Singleton that starts and stops the application repository.
	/// </summary>
	public sealed class RepositoryController : MarshalByRefObjectNoLifetime
	{
		#region constructors
		/// <summary>
		/// Private constructor of the singleton.
		/// </summary>
		private RepositoryController()
		{
		}
		#endregion

		#region public static properties
	    public static IApplicationRepository ApplicationRepository
        {
	        get { return _appLocator; }
	    }
		public static RepositoryController Instance
		{
			get
			{
				return _instance;
			}
		}
		public bool IsInitialized
		{
			get
			{
				return _isInitialized;
			}
		}
		
		#endregion

		#region public methods
        public void PreStart(InstallerHostFactory createInstallerHost)
        {
			IDictionary metadata;
			try
			{
                _appLocator.PreStart(createInstallerHost);
			}
            catch (System.Exception ex)
			{
                metadata = new ListDictionary();
                metadata["Exception"] = ex.ToString();
                Logger.WriteLine(ILoggingLevel.Error, metadata);
                throw;
			}
        }

        public IApplicationRepository Start(ConfigSettings settings, bool useMsgRepositoryComm)
        {
			IDictionary metadata;
			try 
			{
				lock (_syncObject)
				{
					if( IsInitialized ) 
						throw new ApplicationException( "Already started" );

                    _appLocator.Start(settings, useMsgRepositoryComm);
					// The flag is set only after the repository's own Start returns without
					// throwing.
					_isInitialized = true;
					return _appLocator;
				}
			}
            catch (System.Exception ex)
			{
				// Any failure clears the flag before logging and rethrowing, including the
				// already-started check above.
				_isInitialized = false;
                metadata = new ListDictionary();
                metadata["Exception"] = ex.ToString();
                Logger.WriteLine(ILoggingLevel.Error, metadata);
                throw;
			}
        }

        public void Stop()
        {
            lock (_syncObject)
            {
                // The flag is cleared first. The null check means a second Stop does nothing more.
                _isInitialized = false;
                if (_appLocator != null)
                {
                    _appLocator.Stop();
                    _appLocator = null;
                }
            }
        }

        /// <summary>
        /// Start by program args
        /// </summary>
        /// <remarks>
        /// This method is exposed to svc config startup.
        /// </remarks>
        /// <param name="args"></param>
        /// <returns></returns>
        public int Start(string[] args)
        {
            uint slMode;
            int i;

            // Only the first /SCRUNMODE: switch counts, matched case-insensitively. For
            // /SCRUNMODE:2, "2" is parsed with invariant culture and cast to ScRunMode. A
            // non-numeric value makes uint.Parse throw.
            ScRunMode runMode = ScRunMode.Default;
            for (i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("/SCRUNMODE:", StringComparison.OrdinalIgnoreCase))
                {
                    runMode = (ScRunMode) uint.Parse(args[i].Substring("/SCRUNMODE:".Length), NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
                    break;
                }
            }
            // The run mode takes effect only if configuration has not been initialized yet.
            if (!ConfigSettings.IsInitialized)
            {
                ConfigSettings.Initialize(runMode);
            }

            // An existing logger sink is kept. LoggerSink.Instance is used only when none is set.
            if (Logger.LoggerSink == null)
            {
                Logger.LoggerSink = LoggerSink.Instance;
            }

            LoggerSink.AddStartupListener(new StartupLogger());
            LoggerSink.Start();

            // This second pass runs after logging has started. /TRACEAPPINFODB must match the
            // whole argument, ignoring case.
            for (i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("/SLMODE:", StringComparison.OrdinalIgnoreCase))
                {
                    slMode = uint.Parse(args[i].Substring("/SLMODE:".Length), NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat);
                }
                else if (args[i].Equals("/TRACEAPPINFODB", StringComparison.OrdinalIgnoreCase))
                {
                    DeploymentManager.EnableAppInfoDbTracing = true;
                }
            }

            // PreStart runs with a null installer host factory before Start. Exceptions from
            // either call propagate out of this method.
            PreStart(null);

            // true tells the app repository to setup message repository communication
            Start(ConfigSettings.Instance, true);

            // Zero is returned only when both PreStart and Start complete without throwing.
            return 0;	//program exited without well-known error code
        }
        #endregion

		#region private data members
		private readonly object _syncObject = new object();
        private bool _isInitialized;
	    private static readonly RepositoryController _instance = new RepositoryController();
        /// <summary>
        /// The repository is created when the type loads and is shared by every caller. After Stop
        /// sets it to null, the ApplicationRepository property returns null.
        /// </summary>
        private static ApplicationRepository _appLocator = new ApplicationRepository();
		#endregion
	}
}
