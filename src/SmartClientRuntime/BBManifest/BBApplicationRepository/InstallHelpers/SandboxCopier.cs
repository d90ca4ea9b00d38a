/*
 * Moves an app version directory or a PAC assembly directory into the location for a given trust
 * level, taking it from another trust level's location that already holds it. Both public methods
 * return early when the target already exists. They build candidate source paths from every
 * TrustLevel value except the requested one and pass them to TryMoveDirectory, which moves the
 * first candidate that exists and stops. All paths come from DeploymentManager's applications and
 * PAC roots for each trust level.
 */
namespace PrideMex.ApplicationRepository
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;

    using PrideMex.Util;
    using PrideMex.Util.Deployment;

    internal class SandboxCopier
    {
        public static void CopyAppDir(string appVerDir, string appId, TrustLevel trustLevel)
        {
            // If the version directory already exists under the requested trust level, nothing is
            // moved and nothing is replaced.
            if (DirectoryFileHelpers.DirectoryExists(appVerDir))
            {
                return;
            }

            // The last path segment is taken as the version, so a path ending in MyApp\1.2.0 gives
            // 1.2.0, and candidate paths are rebuilt under the other trust levels' roots.
            var version = Path.GetFileName(appVerDir);

            var possibleSrcVersionDirs =
                GetPossibleAppVersionSourceDirs(appId, version, trustLevel);

            TryMoveDirectory(possibleSrcVersionDirs, appVerDir);
        }

        public static void CopyPacDir(JaltetraFile file)
        {
            if (!Helpers.IsPacFile(file))
            {
                return;
            }

            var asmPath = PrivateAssemblyCache.BuildRelativeAsmPath(file.FullAssemblyName);

            if (asmPath == null)
            {
                // Without a relative assembly path, no PAC location can be built, so nothing is
                // moved.
                return;
            }

            var relativePACDir = Path.GetDirectoryName(asmPath);
            var trustLevel = (TrustLevel)file.TrustLevel;

            // This is the assembly file's own path under the target PAC root; if that file exists,
            // the directory is taken as already in place.
            var grInDir = GetPACVersionDir(asmPath, trustLevel);

            if (File.Exists(grInDir))
            {
                return;
            }

            // Source and destination are the assembly's directory, not the file, so the whole
            // directory moves.
            var possibleDstDir = GetPACVersionDir(relativePACDir, trustLevel);
            var possibleSrcDirs = GetPossiblePACVersionSourceDirs(relativePACDir, trustLevel);

            TryMoveDirectory(possibleSrcDirs, possibleDstDir);
        }

        /// <summary>
        /// Move the src directory to the destination if they are different to the specified destination.
        /// </summary>
        /// <param name="possibleSrcDirs">List of possible directories that should be used to move from.</param>
        /// <param name="dstDir">Destination directory to move the directory to if it exists.</param>
        private static void TryMoveDirectory(List<string> possibleSrcDirs, string dstDir)
        {
            foreach (var srcDir in possibleSrcDirs)
            {
                // Skipping a candidate equal to dstDir stops a directory from being moved onto
                // itself.
                if (srcDir != dstDir && DirectoryFileHelpers.DirectoryExists(srcDir))
                {
                    // Create AppID directory if needed
                    var dirApp = Path.GetDirectoryName(dstDir);

                    // The parent is created first so the move has a location to land in.
                    if (!DirectoryFileHelpers.DirectoryExists(dirApp))
                    {
                        DirectoryFileHelpers.DirectoryCreate(dirApp);
                    }

                    // An existing destination is deleted before the move, so a leftover directory
                    // is replaced by the source's contents.
                    if (DirectoryFileHelpers.DirectoryExists(dstDir))
                    {
                        Logger.WriteLine(ILoggingLevel.Info, "Deleting old directory: {0}", dstDir);
                        DirectoryFileHelpers.DirectoryDelete(dstDir);
                    }

                    Logger.WriteLine(ILoggingLevel.Info, "Moving directory from {0} to {1}", srcDir, dstDir);
                    DirectoryFileHelpers.DirectoryMove(srcDir, dstDir);

                    // Only the first candidate that exists is moved, in the order GetComplement
                    // returns.
                    break;
                }
            }
        }

        private static List<string> GetPossibleAppVersionSourceDirs(string appId, string version, TrustLevel trustLevel)
        {
            var res = new List<string>();

            var complementTrustLevels = GetComplement(trustLevel);
            foreach (var tl in complementTrustLevels)
            {
                var src = GetAppVersionDir(appId, version, tl);
                res.Add(src);
            }

            return res;
        }

        private static List<string> GetPossiblePACVersionSourceDirs(string relativePACAsmDir, TrustLevel trustLevel)
        {
            var res = new List<string>();

            var complementTrustLevels = GetComplement(trustLevel);
            foreach (var tl in complementTrustLevels)
            {
                var src = GetPACVersionDir(relativePACAsmDir, tl);
                res.Add(src);
            }

            return res;
        }

        private static string GetAppVersionDir(string appId, string version, TrustLevel trustLevel)
        {
            var appsDir = DeploymentManager.GetApplicationsDirectory(trustLevel);
            return Path.Combine(Path.Combine(appsDir, appId), version);
        }

        private static string GetPACVersionDir(string relativePACAsmDir, TrustLevel trustLevel)
        {
            var pacDir = DeploymentManager.GetPacDirectory(trustLevel);
            return Path.Combine(pacDir, relativePACAsmDir);
        }

        private static List<TrustLevel> GetComplement(TrustLevel trustLevel)
        {
            var res = new List<TrustLevel>();

            // Enum.GetValues returns values sorted by underlying value, which fixes the candidate
            // order. If the trust level matches no defined value, for example one cast from a file
            // field, every value is returned.
            var values = Enum.GetValues(typeof(TrustLevel));

            foreach (TrustLevel tl in values)
            {
                if (tl != trustLevel)
                {
                    res.Add(tl);
                }
            }

            return res;
        }
    }
}
