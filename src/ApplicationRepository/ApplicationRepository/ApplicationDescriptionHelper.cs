/*
 * Builds InternalAppDescription objects for an application version. It combines three sources: a
 * security policy looked up by hash token, binding redirects from a rule policy version applied to
 * the manifest, and, unless configuration disables it, redirects read from the application's own
 * config file. Policies and validated rule sets are cached in two static dictionaries guarded by
 * one shared lock, so each loaded token or rpvId is fetched from the database once per process.
 * CreateInternalAppDescription drives the sequence: security policy first, then policy redirects,
 * then app-level redirects appended after them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    public static class ApplicationDescriptionHelper
    {
        /// <summary>
        /// One lock guards both caches, so a slow database fetch for a security policy also delays
        /// rule lookups and the reverse.
        /// </summary>
        private static object _lockObject = new object();
        /// <summary>
        /// Policies are cached per hash token and only ever added here, so a token's policy stays
        /// fixed for the life of the process.
        /// </summary>
        private static Dictionary<string, JaltetraSecurityPolicy> _securityPolicies = new Dictionary<string, JaltetraSecurityPolicy>();
        // RpvId to redirect rules collection
        private static Dictionary<int, ValidatedBindingRedirectRules> _rules = new Dictionary<int, ValidatedBindingRedirectRules>();

        /// <summary>
        /// Gets redirect info, simpler if caller doesn't need the assembly redirect array
        /// </summary>
        internal static void GetRedirectInfo( IApplicationDatabase db, int rpvId, VersionManifest versionManifest, out VersionManifest updatedManifest )
        {
            // The full overload requires the redirect array, but it is discarded here; only the
            // manifest with rules applied reaches the caller.
            VersionManifestRedirects[] versionManifestRedirects;
            GetRedirectInfo( db, rpvId, versionManifest, out versionManifestRedirects, out updatedManifest );
        }

        /// <summary>
        /// Gets the security policy for a hashtoken
        /// </summary>
        /// <param name="db"></param>
        /// <param name="securityPolicyHashToken"></param>
        internal static JaltetraSecurityPolicy GetSecurityPolicy( IApplicationDatabase db, string securityPolicyHashToken )
        {
            // nothing to do
            if ( string.IsNullOrEmpty( securityPolicyHashToken ) )
            {
                // A missing token means no policy, and callers receive null rather than an
                // exception.
                return null;
            }

            JaltetraSecurityPolicy result = null;

            // The cache check and the database fetch both run inside the lock, so two threads
            // asking for the same token query the database only once.
            lock ( _lockObject )
            {
                //get the security policy from the db
                if ( !_securityPolicies.TryGetValue( securityPolicyHashToken, out result ) )
                {
                    result = db.GetSecurityPolicy( securityPolicyHashToken );

                    if ( result == null )
                    {
                        // A non-empty token unknown to the database is an error, and nothing is
                        // cached for it, so the next call for that token queries the database
                        // again.
                        throw new ApplicationException( string.Format( "Unknown SecurityPolicyHashToken: {0}", securityPolicyHashToken ) );
                    }

                    //add to cache
                    _securityPolicies[securityPolicyHashToken] = result;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets Redirect info for a rule policy
        /// </summary>
        internal static void GetRedirectInfo( IApplicationDatabase db, int rpvId, VersionManifest versionManifest, out VersionManifestRedirects[] versionManifestRedirects,
                                              out VersionManifest updatedManifest )
        {
            //default values
            updatedManifest = versionManifest;
            // Defaults are set first so the early return below hands back the unchanged manifest
            // and an empty, non-null redirect array.
            versionManifestRedirects = new VersionManifestRedirects[]{};

            // nothing to do
            if ( db == null || rpvId == 0 ) return;

            ValidatedBindingRedirectRules validatedbindingRedirectRules = null;

            lock ( _lockObject )
            {
                //get the redirect info from the db
                if ( !_rules.TryGetValue( rpvId, out validatedbindingRedirectRules ) )
                {
                    BindingRedirectRule[] bindingRedirectRules = db.GetRedirectPolicyVersionRules( rpvId );

                    // A null or empty rule set is reported as an unknown rpvId, and nothing is
                    // cached, so a later call tries the database again.
                    if ( bindingRedirectRules == null || !bindingRedirectRules.Any() )
                    {
                        throw new ApplicationException( string.Format( "Unknown RpvId: {0}", rpvId ) );
                    }

                    //create the object to hold the data
                    validatedbindingRedirectRules = new ValidatedBindingRedirectRules( bindingRedirectRules );

                    //add to cache
                    _rules[rpvId] = validatedbindingRedirectRules;

                    // Validation problems found by the ValidatedBindingRedirectRules constructor
                    // surface as an InvalidOperationException carrying its error message.
                    if ( !validatedbindingRedirectRules.IsValid )
                    {
                        throw new InvalidOperationException( validatedbindingRedirectRules.ErrorMessage );
                    }
                }
            }

            // ApplyTo runs after the lock is released, so applying rules to a manifest does not
            // block other cache lookups.
            validatedbindingRedirectRules.ApplyTo( versionManifest, out updatedManifest, out versionManifestRedirects ); // apply rules to manifest
        }

        /// <summary>
        /// Steps run in a fixed order. The security policy lookup comes first, so an unknown token
        /// throws before any redirect work; then policy redirects are applied to the manifest; then
        /// app-level redirects are appended. Exceptions from the first two steps reach the caller,
        /// while failures in the app-level step are only logged.
        /// </summary>
        internal static InternalAppDescription CreateInternalAppDescription( JaltetraApplication application, JaltetraVersion version, VersionManifest versionManifest,
                                                                             string localDirectory, bool isDevApp, string devStreamPath, IDeploymentManager deployMgr,
                                                                             int rpvId, string securityPolicyHashToken = null )
        {
            IList<VersionManifestRedirects> applicationRedirects;

            IApplicationDatabase db = deployMgr.AppDb;
            VersionManifestRedirects[] versionManifestRedirects;
            VersionManifest updatedManifest;
            JaltetraSecurityPolicy bsp = GetSecurityPolicy( db, securityPolicyHashToken );
            GetRedirectInfo( db, rpvId, versionManifest, out versionManifestRedirects, out updatedManifest );
            var internalAppDescription = new InternalAppDescription( application, version, updatedManifest, localDirectory, isDevApp, devStreamPath,
                                                                     versionManifestRedirects ) {RpvId = rpvId, SecurityPolicy = bsp};

            // Run Applevel BindingRedirect by default, controlled by config
            if ( ConfigSettings.Instance.DisableAppLevelBindingRedirect )
            {
                Logger.WriteLine( ILoggingLevel.INFO, "AppLevel BindingRedirect is disabled" );
            }
            else
            {
                try
                {
                    // The description is built before this call because the config search reads
                    // its updated manifest and local directory, and DemandFilePath takes it as the
                    // application.
                    applicationRedirects = GetApplicationBindingRedirects( internalAppDescription, deployMgr );

                    // A null result (no config found, or no binding rules in it) or an empty list
                    // leaves the policy redirects unchanged.
                    if ( applicationRedirects != null && applicationRedirects.Count > 0 )
                    {
                        // Policy redirects come first and app-level ones follow, e.g. 2 policy
                        // redirects plus 1 from the config give a 3-element array in that order.
                        var finalRedirectsSet = new List<VersionManifestRedirects>( versionManifestRedirects );
                        finalRedirectsSet.AddRange( applicationRedirects );
                        internalAppDescription.VersionManifestRedirects = finalRedirectsSet.ToArray();
                    }
                }
                catch ( Exception ex )
                {
                    // Any failure here, such as two manifest files with the same assembly
                    // identity, is logged, and the description keeps only the policy redirects.
                    Logger.WriteLine( ILoggingLevel.ERROR, ex.ToString() );
                }
                
            }

            return internalAppDescription;
        }

        /// <summary>
        /// Reads binding rules from the first application config file that exists locally. A rule
        /// becomes a VersionManifestRedirects entry only when the manifest has a strong-named,
        /// non-PAC file with a matching identity whose version equals the rule's new version.
        /// Returns null when no config is found or it holds no rules; otherwise it returns a list
        /// that may be empty.
        /// </summary>
        private static IList<VersionManifestRedirects> GetApplicationBindingRedirects( ApplicationDescription application, IDeploymentManager deployMgr )
        {
            IList<DependentAssembly> bindingRules = null;
            List<VersionManifestRedirects> versionManifestRedirects = null;

            foreach ( JaltetraFile file in application.VersionManifest.Files )
            {
                if ( file.AppRelativePath.EndsWith(".config", StringComparison.InvariantCultureIgnoreCase) )
                {
                    string localPath = Path.Combine( application.LocalDirectory, file.AppRelativePath );

                    if ( !File.Exists( localPath ) ) 
                    {
                        deployMgr.DemandFilePath( application, file, false ); // cache missed the application config file, so demand it
                    }

                    // This is checked again because the demand may not produce the file; if it is
                    // still absent, the search continues with the next .config file in the
                    // manifest.
                    if ( File.Exists( localPath ) )
                    {
                        using ( var reader = new StreamReader( localPath ) )
                        {
                            bool _; // pass in reference, guaranteed to be set after method call returns
                            bindingRules = ConfigFileUtil.ExtractAssemblyBinding( reader, out _ );
                        }
                        
                        break; // only the first application config found is used
                    }
                }
            }

            if ( bindingRules != null && bindingRules.Count > 0 )
            {
                versionManifestRedirects = new List<VersionManifestRedirects>();
                // Only files with a full assembly name, not flagged IsPAC and carrying a public
                // key token are indexed; Add throws if two such files give equal identities.
                var fileDictionary = new Dictionary<AssemblyIdentity, JaltetraFile>(); // mapping a key for simple lookup to AssemblyIdentity type

                foreach ( JaltetraFile f in application.VersionManifest.Files )
                {
                    if ( f.FullAssemblyName != null && !f.IsPAC)
                    {
                        AssemblyIdentity assemblyIdentity = AssemblyIdentity.FromFullAssemblyName( f.FullAssemblyName );

                        if ( !String.IsNullOrEmpty( assemblyIdentity.PublicKeyToken ) )
                        {
                            fileDictionary.Add( assemblyIdentity, f );
                        }

                    }
                }

                foreach ( DependentAssembly assembly in bindingRules )
                {
                    JaltetraFile file;

                    // A rule whose identity matches no indexed file is skipped.
                    if ( fileDictionary.TryGetValue( assembly.AssemblyIdentity, out file ) )
                    {
                        var fileAssemblyName = new AssemblyName( file.FullAssemblyName );

                        if ( fileAssemblyName.Version == new Version( assembly.BindingRedirect.NewVersion ) )
                        {
                            var versionManifestRedirect = new VersionManifestRedirects();
                            versionManifestRedirect.RedirectedVersion = new VersionRange( assembly.BindingRedirect.OldVersion );
                            versionManifestRedirect.TargetFile = file;
                            versionManifestRedirects.Add( versionManifestRedirect );
                        }
                    }
                }
            }

            return versionManifestRedirects;
        }

    }
}
