/*
 * Scans the local applications folder, which holds one directory per application id with one
 * directory per version inside it. It reports which app/version pairs the application database
 * lacks. Missing pairs are sent in one batch to a caller-supplied delegate. Each returned result
 * is written to the database, together with its redirect and security policies when present.
 * Folders whose names don't parse are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
   public class LocalVersionsDatabaseUpdater
   {
      /// <summary>
      /// Returns the text after the last separator, or null when there is none or it is the first
      /// character. A trailing separator gives an empty string.
      /// </summary>
      private static string GetDirectoryName(string directoryPath)
      {
         // getting directory path : ...\applications\a1a304e3-f2ed-462a-9e1e-011e6c2747f1
         // return directory name : a1a304e3-f2ed-462a-9e1e-011e6c2747f1 
         var endIndex = directoryPath.LastIndexOf(Path.DirectorySeparatorChar);
         if (endIndex > 0)
         {
            return directoryPath.Substring(endIndex + 1);
         }
         return null;
      }
      //Returns all the version information found in the local cache directory
      public static Dictionary<Guid, List<JaltetraVersionNumber>> GetLocalVersionInformation(string applicationsDirectory)
      {
         var localVersions = new Dictionary<Guid, List<JaltetraVersionNumber>>();
         // This listing sits outside any try, so a missing or unreadable applicationsDirectory
         // throws to the caller.
         var appDirs = Directory.GetDirectories(applicationsDirectory);
         string appIdStr = string.Empty;
         foreach (var appDir in appDirs)
         {
            try
            {
               appIdStr = GetDirectoryName(appDir);
               if (appIdStr == null)
                  continue;
               // A folder whose name is not a valid Guid throws here, and the outer catch skips it
               // with all its versions.
               var appId = new Guid(appIdStr);
               var versionDirs = Directory.GetDirectories(appDir);
               foreach (var versionDir in versionDirs)
               {
                  try
                  {
                     string versionStr = GetDirectoryName(versionDir);
                     if (versionStr == null)
                        continue;
                     // A version folder that fails to parse is skipped on its own by the inner
                     // catch, and its siblings are still read.
                     var version = JaltetraVersionNumber.Parse(versionStr);
                     List<JaltetraVersionNumber> versions;
                     // The list is created at the first version that parses, so an application
                     // with no parseable version folders gets no entry.
                     if (!localVersions.TryGetValue(appId, out versions))
                     {
                        versions = new List<JaltetraVersionNumber>();
                        localVersions[appId] = versions;
                     }
                     versions.Add(version);
                  }
                  catch { }
               }
            }
            catch{}
         }

         return localVersions;
      }

      //Goes through the local cache directory, compiles a list of versions 
      // and passes the list through a delegate for the missing version metadata
      // missing == the App/Version is not in the application database. 
      public static void EnsureLocalVersionsExistInAppInfoDataBase(
         string applicationsDirectory, IApplicationDatabase db, 
         Func<ClientLocalVersionInfo[], VersionInfoWithPolicies[]> source)
      {
         // [1] Compile an array of missingVersions
         var localVersions = GetLocalVersionInformation(applicationsDirectory);
         var missingVersions = new List<ClientLocalVersionInfo>();
         foreach (var kvp in localVersions)
         {
            var appId = kvp.Key;
            var appIdStr = appId.ToString();
            foreach (var version in kvp.Value)
            {
               // Each version is looked up by id string and parsed number, and only a null result
               // counts as missing.
               var databaseVersion = db.FindVersion(appIdStr, version);
               if (databaseVersion == null)
               {
                  missingVersions.Add(new ClientLocalVersionInfo()
                  {
                     AppId = appIdStr,
                     Version = version.ToString()
                  });
               }
            }
         }

         // [2] Make the missingVersions request through the delegate
         if (missingVersions.Any())
         {
            VersionInfoWithPolicies[] results = null;
            // If the delegate throws, the error is logged, results stays null and nothing is
            // written; the method returns normally.
            try
            {
               results = source.Invoke(missingVersions.ToArray());
            }
            catch (Exception ex)
            {
               Logger.WriteLine(LoggingLevel.Error, "Attempt to get missing database metadata failed with error: {0}", ex);
            }

            if (results != null)
            {
               // Each result is saved as application plus version with its manifest, then its
               // policies. A null or empty results array leaves the database unchanged.
               foreach (var result in results)
               {
                  // Add the App/Version to the AppDB
                  db.AddApplicationAndVersion(new FullVersionInfo()
                  {
                     Manifest = result.Manifest,
                     Application = result.Application,
                     Version = result.Version,
                  });

                  //  add AssemblyRedirectPolicy to the AppDB
                  if (result.RedirectPolicy != null)
                     db.SaveRedirectPolicyVersion(result.RedirectPolicy);

                  // add SecurityConfig to the AppDB
                  if (result.SecurityPolicy != null)
                     db.SaveSecurityPolicy(result.SecurityPolicy);
               }
            }
         }
      }
   }
}
