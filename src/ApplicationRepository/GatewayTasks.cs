/*
 * Writes the gateway's reports on installed applications to the log and deletes single version
 * folders on request. Each report is a ListDictionary, which keeps insertion order, so the Command
 * key always comes first. The application list comes from LocalVersionsDatabaseUpdater, while the
 * inventory walks the apps folder itself.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using PrideMex.Util;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// The gateway's commands on the installed applications (<c>&lt;appsDir&gt;/&lt;appId&gt;/&lt;version&gt;</c>):
    /// list them, take their inventory, delete a version. Lists go to the log.
    /// </summary>
    internal static class GatewayTasks
    {
        public static void SendApplicationList(string appsDir)
        {
            IDictionary entry = new ListDictionary();
            entry["Command"] = "sendapplist";
            foreach (var application in LocalVersionsDatabaseUpdater.GetLocalVersionInformation(appsDir))
            {
                entry[application.Key.ToString()] = string.Join(",", application.Value);
            }
            Logger.WriteLine(LoggingLevel.Info, entry);
        }

        public static void SendApplicationsInventory(string appsDir)
        {
            IDictionary entry = new ListDictionary();
            entry["Command"] = "sendinventory";
            Guid id;
            // Only top-level folders whose name parses as a Guid count as applications, and each
            // of their subfolders counts as a version.
            foreach (string versionDir in Directory.GetDirectories(appsDir)
                .Where(dir => Guid.TryParse(Path.GetFileName(dir), out id)).SelectMany(Directory.GetDirectories))
            {
                string version = Path.GetFileName(Path.GetDirectoryName(versionDir)) + "/" + Path.GetFileName(versionDir);
                // The value lists every file under the version folder, recursively, as its path
                // relative to that folder and its size in bytes. For example, a 2048-byte file in
                // bin gives "bin\a.dll=2048"; the +1 drops the separator that follows the folder
                // path.
                entry[version] = string.Join(",", Directory.GetFiles(versionDir, "*", SearchOption.AllDirectories)
                    .Select(file => file.Substring(versionDir.Length + 1) + "=" + new FileInfo(file).Length));
            }
            Logger.WriteLine(LoggingLevel.Info, entry);
        }

        public static void DeleteApplicationVersion(string appsDir, string appId, string version)
        {
            string versionDir = Path.Combine(Path.Combine(appsDir, appId), version);
            DirectoryFileHelpers.DirectoryDelete(versionDir);
            Logger.WriteLine(LoggingLevel.Info, "Gateway deleted {0}", versionDir);
        }
    }
}
