using System;
using System.Collections.Generic;
using System.Reflection;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Utility for dealing with binding redirects
    /// </summary>
    public static class BindingRedirectUtil
    {
        /// <summary>
        /// Extracts the start and end versions from the version range
        /// </summary>
        /// <param name="versionRange">The version to get the start and end versions from</param>
        /// <param name="startVersion">The first version in the provided range</param>
        /// <param name="endVersion">The last version in the provided range</param>
        public static void ExtractVersionRange(string versionRange, out Version startVersion, out Version endVersion)
        {
            startVersion = null;
            endVersion = null;

            if (versionRange == null)
            {
                throw new ArgumentNullException("versionRange cannot be null");
            }

            // A range with more than one '-' splits into too many parts and is rejected below.
            var versions = versionRange.Split('-');

            if (versions == null || versions.Length < 1 || versions.Length > 2)
            {
                throw new ArgumentException("versionRange must be \"n.n.n.n\" or \"n.n.n.n - n.n.n.n\" where n is 0  thru 65535");
            }

            if (versions.Length == 1)
            {
                startVersion = new Version(versions[0]);
                endVersion = startVersion;
            }
            else
            {
                var start = new Version(versions[0]);
                var end = new Version(versions[1]);

                // Equal start and end versions are allowed; only a start above the end is
                // rejected.
                if (start > end)
                {
                    throw new ArgumentException(string.Format("Start version ({0}), cannot be greater than end version ({1})", start, end));
                }

                startVersion = start;
                endVersion = end;
            }

            return;
        }

        /// <summary>
        /// Takes an input (maprangetest) and a target (maprangetest.dll) and breaks it down into an assembly identity and a collection of version redirect details
        /// </summary>
        /// <param name="fromVersions">Versions to redirect from</param>
        /// <param name="targetFile">File to redirect to</param>
        /// <param name="assemblyIdentity">Output parameter - identifies the assembly that is to be redirected</param>
        /// <param name="versionRedirects">Output parameter - identify the targets of the redirection</param>
        public static void Decompose(string[] fromVersions, JaltetraFile targetFile, out AssemblyIdentity assemblyIdentity, out List<VersionRedirectInfo> versionRedirects)
        {
            // The identity comes from the target's full assembly name alone; fromVersions only
            // supplies the ranges.
            assemblyIdentity = null;
            versionRedirects = new List<VersionRedirectInfo>();
            var targetAssemblyName = new AssemblyName(targetFile.FullAssemblyName);
            assemblyIdentity = new AssemblyIdentity
            {
                Name = targetAssemblyName.Name,
                Culture = targetAssemblyName.GetCultureName(),
                PublicKeyToken = AssemblyBindingUtil.PublicKeyTokenToString(targetAssemblyName.GetPublicKeyToken())
            };

            // One redirect is made per range, all pointing to the same target file. An empty array
            // gives an empty list.
            foreach (var range in fromVersions)
            {
                versionRedirects.Add(new VersionRedirectInfo(range, targetFile));
            }
        }

    }
}
