/*
 * Builds a sorted list of absolute paths treated as already present on the machine, then answers
 * whether a given path is among them. The constructor collects entries from three sources in turn:
 * lines of each list file that exists, each entry of the configured probing path, and a fixed set
 * of relative paths. Entries from the last two sources are resolved against the application base.
 * The list is sorted once with an ordinal case-insensitive order. IsPreInstalled then
 * binary-searches it with a comparer that also treats a prefix as a match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
    internal class PreInstalledPaths
    {
        public List<string> Paths { get; private set; }

        /// <summary>
        /// Fixed paths relative to the application base, added to every instance regardless of list
        /// files or configuration.
        /// </summary>
        private static readonly string[] _hardcodedPaths = new[]
        {
            @"PAC\BDEWrapper.net\2.5.0.2__51f5d93763bdb58e\BDEWrapper.net.dll",
            @"PAC\System.Data.SQLite\1.0.79.0__db937bc2d44ff139\System.Data.SQLite.dll",
            @"PAC\System.Data.SQLite\1.0.80.0__db937bc2d44ff139\System.Data.SQLite.dll"
        };

        /// <summary>
        /// Returns 0 when the first string starts with the second, so a prefix counts as a hit. For
        /// example, "C:\App\PAC\Foo\Foo.dll" against "C:\App\PAC\Foo" gives 0. Otherwise it falls
        /// back to the same ordinal case-insensitive order used by the sort.
        /// </summary>
        private static readonly IComparer<string> _comparer = new CustomComparer<string>(
            (x, y) =>
            x.StartsWith(y, StringComparison.OrdinalIgnoreCase)
                ? 0
                : string.Compare(x, y, StringComparison.OrdinalIgnoreCase));

        public PreInstalledPaths(params string[] listFilePaths)
        {
            Paths = new List<string>();
            foreach (var listFilePath in listFilePaths)
            {
                // Missing list files are skipped silently rather than failing construction.
                if (File.Exists(listFilePath))
                {
                    // Each line in a list file is relative to the folder holding that list file,
                    // not to the current directory. The null fallback covers a list path at a
                    // drive root.
                    var directory = Path.GetDirectoryName(Path.GetFullPath(listFilePath)) ?? string.Empty;
                    var paths = File.ReadAllLines(listFilePath);
                    foreach (var path in paths)
                    {
                        Paths.Add(Path.Combine(directory, path));
                    }
                }
            }
            
            var configPaths = ConfigSettings.Instance.ConfigProbingPath;
            var appDomainBasePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

            if (!string.IsNullOrEmpty(configPaths) )
            {
                // Several directories may be given in one setting, separated by the platform path
                // separator (';' on Windows).
                foreach (string currentPath in configPaths.Split(Path.PathSeparator))
                {
                    Paths.Add(Path.Combine(appDomainBasePath, currentPath));
                }
            }

            foreach (var hardcodedPath in _hardcodedPaths)
            {
                Paths.Add(Path.Combine(appDomainBasePath, hardcodedPath));
            }

            // The binary search in IsPreInstalled depends on this sort, so the sort must stay
            // after every Add.
            Paths.Sort(StringComparer.OrdinalIgnoreCase);
        }

        public bool IsPreInstalled(string path)
        {
            return Paths.BinarySearch(path, _comparer) >= 0;
        }
    }
}
