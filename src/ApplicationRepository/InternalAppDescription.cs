/*
 * Extends the application description with install state and a list of private bin paths for one
 * version. The full constructor lets the base class handle its arguments, then builds the path
 * list from the manifest and asks the application database whether the version is installed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.ApplicationDatabase;
using System.Security.Principal;
using System.Security.AccessControl;
using PrideMex.Util.AssemblyBinding;

namespace PrideMex.ApplicationRepository
{
   [Serializable]
   internal class InternalAppDescription : ApplicationDescription
   {
      private readonly bool _isFullyInstalled;
      /// <summary>
      /// Chains to the full constructor with an empty redirect array rather than null.
      /// </summary>
      public InternalAppDescription(JaltetraApplication application, JaltetraVersion version, VersionManifest versionManifest, string localDirectory, bool isDevApp, string devStreamPath)
         : this( application, version, versionManifest, localDirectory, isDevApp, devStreamPath, new VersionManifestRedirects[] { })
      {
      }
      public InternalAppDescription(JaltetraApplication application, JaltetraVersion version, VersionManifest versionManifest, string localDirectory, bool isDevApp, string devStreamPath, VersionManifestRedirects[] versionManifestRedirects)
         : base(application, version, versionManifest, localDirectory, isDevApp, devStreamPath, versionManifestRedirects)
      {
         // Runs after the base constructor, and ExtractPrivateBinPaths reads _localDirectory,
         // _mainAssembly and IsDevApp, so those must already be set.
         _privateBinPaths = ExtractPrivateBinPaths(versionManifest);
         // Dev apps count as fully installed without a database lookup, because the || skips
         // IsInstalled.
         _isFullyInstalled = isDevApp || DatabaseManager.Current.IsInstalled(version.Id, version.RpvId);
      }

      public InternalAppDescription()
      {
      }

      public bool IsFullyInstalled
      {
         get
         {
            return _isFullyInstalled;
         }
      }

      public InstallMode InstallMode
      {
         get { return _installMode; }
         set { _installMode = value; }
      }

      /// <summary>
      /// Builds the list in a fixed order: the configured probing path if non-empty, then the local
      /// directory, then one directory per PAC file. Duplicates are kept.
      /// </summary>
      public string[] ExtractPrivateBinPaths(VersionManifest versionManifest)
      {
         List<string> privateBinPaths = new List<string>();
         if (!String.IsNullOrEmpty(ConfigSettings.Instance.ConfigProbingPath))
         {
            privateBinPaths.Add(ConfigSettings.Instance.ConfigProbingPath);
         }

         privateBinPaths.Add(_localDirectory);
         // Non fully installed apps and dev stream apps will not have a manifest
         if (versionManifest != null && versionManifest.Files != null)
         {
            // A manifest with files needs a main assembly name, and throwing here also aborts the
            // constructor.
            if (string.IsNullOrEmpty(_mainAssembly))
            {
               throw new ApplicationException("_mainAssembly is not valid.");
            }
            foreach (JaltetraFile file in versionManifest.Files)
            {
               if (file.IsPacFile())
               {
                  string relativePath = Path.GetDirectoryName(PrivateAssemblyCache.BuildRelativeAsmPath(file.FullAssemblyName));
                  if (relativePath != null)
                  {
                     // Partial-trust PAC files go under the prefix for their TrustLevel.
                     // Full-trust ones go under the dev or regular PAC prefix, depending on
                     // IsDevApp.
                     if (!file.FullTrustFlag)
                     {
                        relativePath = Path.Combine(((TrustLevel)file.TrustLevel).GetPrefixSafePac(), relativePath);
                     }
                     else
                     {
                        relativePath = IsDevApp ? 
                           Path.Combine(Helpers.DevPac, relativePath) :
                           Path.Combine(Helpers.PrefixPac, relativePath);
                     }
                     privateBinPaths.Add(relativePath);
                  }
               }
            }
         }

         return privateBinPaths.ToArray();
      }
   }
}
