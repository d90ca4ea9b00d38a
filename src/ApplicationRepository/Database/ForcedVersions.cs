/*
 * Keeps a process-wide, lock-guarded map from prog id to a forced version, which is either a
 * pinned version number or a request for the latest version. Prog ids compare case-insensitively,
 * so "App" and "app" share one entry. Each force call overwrites the previous entry, and looking
 * up an unknown prog id yields ForcedVersion.Null instead of null.
 */
using System;
using System.Collections.Generic;

namespace PrideMex.ApplicationDatabase
{
    using ForcedVersion = PrideMex.Util.ForcedVersion;

    internal static class ForcedVersions
    {
        private static readonly Dictionary<string, ForcedVersion> _byProgId =
          new Dictionary<string, ForcedVersion>(StringComparer.OrdinalIgnoreCase);

        private static readonly object _syncRoot = new object();

        public static void Clear()
        {
            lock (_syncRoot)
            {
                _byProgId.Clear();
            }
        }

        public static void ForceCurrent(string progId, string number)
        {
            lock (_syncRoot)
            {
                _byProgId[progId] = new ForcedVersion(number, false);
            }
        }

        public static ForcedVersion Find(string progId)
        {
            lock (_syncRoot)
            {
                ForcedVersion result;
                return _byProgId.TryGetValue(progId, out result) ? result : ForcedVersion.Null;
            }
        }

        public static void ForceLatest(string progId)
        {
            lock (_syncRoot)
            {
                _byProgId[progId] = new ForcedVersion(null, true);
            }
        }
    }
}
