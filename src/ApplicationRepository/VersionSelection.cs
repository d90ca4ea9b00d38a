/*
 * Describes which application versions to target: either the shared LatestInstalled instance,
 * which carries no version string or targets, or an instance built from a versions string that is
 * parsed into TargetedVersions once, at construction.
 */
namespace PrideMex.ApplicationRepository
{
    using System;
    using System.Collections.Generic;

    sealed class VersionSelectionOptions
    {
        static VersionSelectionOptions()
        {
            LatestInstalled = new VersionSelectionOptions
            {
                IsLatestInstalled = true
            };
        }

        private VersionSelectionOptions()
        {
        }

        internal VersionSelectionOptions(string versions)
        {
            this.IsLatestInstalled = false;
            this.Versions = versions;
            this._targetedVersions = new TargetedVersions(versions);
        }

        TargetedVersions _targetedVersions;

        internal IEnumerable<TargetedVersion> TargetedVersions
        {
            get
            {
                if (IsLatestInstalled)
                {
                    // Callers must check IsLatestInstalled first, because the LatestInstalled
                    // instance never gets a parsed set and throws here instead of returning null.
                    throw new NotSupportedException();
                }
                return this._targetedVersions;
            }
        }

        internal string Versions { get; private set; }

        static internal VersionSelectionOptions LatestInstalled { get; private set; }

        internal bool IsLatestInstalled { get; private set; }

    }
}
