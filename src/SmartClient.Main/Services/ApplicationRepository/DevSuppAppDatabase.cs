/*
 * Reads a devapps.xml list under the application base directory into a case-insensitive table
 * keyed by mnemonic and answers lookups against it. Load must run before the lookups; until then
 * the table is empty and every query reports nothing installed. GetApplicationDescription turns an
 * entry into an InternalAppDescription whose folder is built from trust level, AppId and four-part
 * version. It attaches a security policy fetched from the constructor's delegate. Assembly-name
 * lookups shorten the name one dotted segment at a time until a prog id matches.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Diagnostics;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository.DevSupport
{
    /// <summary>
    /// This class allows to work with applications that are in development.
    /// In theory any application in a development environment has a devapps.xml
    /// file associated with it, containing information that is also in application
    /// repository. App Repository does not handle application updates and DevSuppAppDatabase
    /// exists to avoid having to deal with the standard application management mechanism
    /// of the App Repository when developing.
    /// </summary>
    public sealed class DevSuppAppDatabase : MarshalByRefObject
    {
        /// <summary>
        /// Called with the prog id each time a description is built, so the policy is fetched per
        /// call rather than cached here.
        /// </summary>
        private readonly System.Func<string, JaltetraSecurityPolicy> _securityPolicySource;
        /// <summary>
        /// This event is used to signal the caller that the database is loaded.
        /// </summary>
        private readonly System.Threading.EventWaitHandle _loaded = new System.Threading.EventWaitHandle(
            false, System.Threading.EventResetMode.ManualReset, "blpsmarthost-devapps-loaded");

        internal DevSuppAppDatabase(System.Func<string, JaltetraSecurityPolicy> securityPolicySource)
        {
            this._securityPolicySource = securityPolicySource;
        }

        /// <summary>
        /// Load replaces this whole table, and the lookups lock on the SyncRoot of whichever table
        /// is current.
        /// </summary>
        private Hashtable _byProgId = new Hashtable(0);

        /// <summary>
        /// This method loads the devapps.xml file from the disk.
        /// </summary>
        internal void Load()
        {
            // Ordinal ignore-case keys make "Alpha.Beta" and "alpha.beta" the same entry, so
            // lookups by prog id ignore case.
            _byProgId =
                new Hashtable(7, StringComparer.OrdinalIgnoreCase);

            string filename =
                Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    Helpers.PrefixApplications
                    );

            // The resulting path is BaseDirectory, then Helpers.PrefixApplications, then devapps,
            // then devapps.xml.
            filename = Path.Combine(filename, "devapps");
            filename = Path.Combine(filename, "devapps.xml");
            
            try
            {
                // A missing file leaves the table empty and still signals the loaded event.
                if (File.Exists(filename))
                {
                    // The namespace given here must match the namespace of the file's root
                    // element, or deserialization throws and the catch below only logs it.
                    XmlSerializer xml =
                        new XmlSerializer(
                            typeof(JaltetraDevApplication[]),
                            "http://talrotro.example/SmartClient/Deployment/2004/07/15"
                            );

                    using (StreamReader reader =
                        new StreamReader(filename))
                    {
                        JaltetraDevApplication[] applications =
                            (JaltetraDevApplication[])xml.Deserialize(reader);

                        // Indexer assignment means a repeated mnemonic overwrites the earlier
                        // entry instead of throwing.
                        foreach (JaltetraDevApplication application in applications)
                            _byProgId[application.Application.Mnemonic] = application;
                    }
                }

                // Reached after a read or when the file is absent; when an exception is thrown
                // this is skipped and the event stays unset.
                _loaded.Set();
            }
            catch (Exception exception)
            {
                Logger.WriteLine(ILoggingLevel.Status, "Failed to read devapps. Error: " + exception);
            }
        }

        internal bool IsApplicationInstalled(string progId)
        {
            lock (_byProgId.SyncRoot)
                return _byProgId.Contains(progId);
        }

        /// <summary>
        /// Linear scan over every entry, comparing AppId with case-sensitive string equality,
        /// unlike the ignore-case prog id keys.
        /// </summary>
        internal bool IsInstalledAppId(string appId)
        {
            lock (_byProgId.SyncRoot)
                foreach (DictionaryEntry pair in _byProgId)
                    if (((JaltetraDevApplication)pair.Value).Application.AppId == appId)
                        return true;

            return false;
        }

        internal InternalAppDescription GetApplicationDescription(string progId)
        {
            lock (_byProgId.SyncRoot)
            {
                if (!_byProgId.Contains(progId))
                    return null;

                try
                {
                    JaltetraDevApplication application =
                        (JaltetraDevApplication)_byProgId[progId];
                    // if no versionManifest defined, this is a trusted application
                    if (application.VersionManifest == null)
                    {
                        // This changes the stored entry itself, so later calls see it already
                        // marked full trust. That choice makes the path below use the applications
                        // folder.
                        application.Version.FullTrustFlag = true;
                        application.Version.TrustLevel =
						    (byte)Util.Deployment.TrustLevel.FullTrust; 
                    }

                    string filename =
                        AppDomain.CurrentDomain.BaseDirectory;

                    // Full trust selects the plain applications prefix; otherwise the sandbox
                    // prefix is chosen from the stored trust level byte.
                    filename =
                        application.Version.FullTrustFlag
                        ? Path.Combine(filename, Helpers.PrefixApplications)
                        : Path.Combine(filename, Helpers.GetPrefixSandboxApplications(
                            (Util.Deployment.TrustLevel)application.Version.TrustLevel));

                    filename = Path.Combine(filename, "devapps");
                    filename = Path.Combine(filename, application.Application.AppId);

                    string version =
                       string.Format(
                            "{0}.{1}.{2}.{3}",
                            application.Version.Version.Major,
                            application.Version.Version.Minor,
                            application.Version.Version.Build,
                            application.Version.Version.Private
                            );

                    filename = Path.Combine(filename, version);

                    return new InternalAppDescription(
                        application.Application,
                        application.Version,
                        application.VersionManifest,
                        filename,
                        true,
                        application.StreamFilesFromPath)
                           {
                               SecurityPolicy =
                                   _securityPolicySource.Invoke(progId)
                           };
                }
                catch (Exception exception)
                {
                    // Any failure is traced and reported as null, the same result as an unknown
                    // prog id.
                    Trace.WriteLine(string.Format("[DevSuppAppDatabase.GetRunnableVersion] -- {0}", exception));
                    return null;
                }
            }
        }

        internal InternalAppDescription GetAppDescriptionForAssemblyName(string assemblyName)
        {
            // find application that contains this assembly
            var progId = GetProgIdForAssemblyName(assemblyName);
            if (progId != null)
            {
                return GetApplicationDescription(progId);
            }
            return null;
        }

        private string GetProgIdForAssemblyName(string assemblyName)
        {
            // For "Alpha.Beta.Gamma" this tries "Alpha.Beta.Gamma", then "Alpha.Beta", and stops
            // once "Alpha" has no dot, so a single-segment name is never tried. A name without any
            // dot returns null at once.
            while (assemblyName.IndexOf('.') > 0)
            {
                var assemblyProgId = assemblyName;
                if (IsApplicationInstalled(assemblyProgId))
                {
                    return assemblyProgId;
                }
                // Drops the last segment by cutting at the last dot.
                assemblyName = assemblyName.Substring(0, assemblyName.LastIndexOf('.'));
            }
            return null;
        }
    }
}
