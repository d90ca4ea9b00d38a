/*
 * Keeps one "master" copy per file id in a Data folder under the application base directory, and
 * makes installed, bundled and metadata files hard links to those masters so shared content is
 * stored once. The static constructor resolves the folders and probes once whether the file system
 * supports hard links; without that support, links are made by copying and link checks compare
 * file sizes. Initialize seeds the store on first run through OneTimeConvert and then links
 * bundled files from the database. The Ensure and RefreshLink methods link files to masters, Patch
 * and Add write new masters, and CleanUp deletes masters nothing refers to. Which file ids have
 * had their master checked is remembered in a locked set that is shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.Specialized;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
  public static class MasterFilesContainer
  {
    #region fields

    /// <summary>
    /// Folder holding the master files; names inside it come only from the FileUtil master-path
    /// helpers given this folder and a file id.
    /// </summary>
    static readonly string _rootDir;

    /// <summary>
    /// Folder for metadata links, named "&lt;id&gt;.xml" by GetMetadataFilePath.
    /// </summary>
    static readonly string _metaDataDir;
    #endregion

    #region ctors

    /// <summary>
    /// Runs once before first use; the hard-link probe writes two temporary files into the base
    /// directory, and if that fails, linking falls back to copies for the rest of the process.
    /// </summary>
    static MasterFilesContainer()
    {
      _validated = new HashSet<string>();
      string root = AppDomain.CurrentDomain.BaseDirectory;
      _rootDir = Path.Combine(root, "Data");
      _metaDataDir = Path.Combine(root, "MetaData");

      _canHardLink = AreHardLinksSupported(root);
    }
    #endregion
    #region properties 
     
    /// <summary>
    /// File ids whose master has already matched its expected file in this process; entries are
    /// never removed, and all access goes through WasValidated and SetValidated, which lock on the
    /// set.
    /// </summary>
    private static readonly HashSet<string> _validated;
    private static readonly bool _canHardLink;

    /// <summary>
    /// Creates a test file, links a second name to it, and asks FileUtil whether the two are
    /// linked; any exception, or any result other than Linked, logs and returns false. The finally
    /// block removes both files on every path, and errors there are only logged, so they never
    /// change the result.
    /// </summary>
    private static bool AreHardLinksSupported(string root)
    {
      //Test the file system
      string testFile = Path.Combine(root, "test.tmp");
      string testTargetFile = Path.Combine(root, "link.tmp");

      try
      {
        // Removes leftovers from an earlier probe so the test starts with neither file present.
        FileUtil.DeleteIfExists(testFile);
        FileUtil.DeleteIfExists(testTargetFile);

        File.WriteAllText(testFile, "Testing hard link support");
        FileUtil.CreateHardLink(testTargetFile, testFile);
        var linkCheckResult = FileUtil.AreFilesLinked(testTargetFile, testFile);
        // A link call that doesn't throw but isn't reported as Linked still counts as unsupported.
        if (linkCheckResult != AreFilesLinkedResult.Linked)
          throw new Exception("AreFilesLinked() returned: " + linkCheckResult);
      }
      catch (Exception e)
      {
        Logger.WriteLine(ILoggingLevel.Error, (System.Collections.IDictionary)null, "Hard link support test failed. Exception:{0}", e);
        return false;
      }
      finally
      {
        try
        {
          FileUtil.DeleteIfExists(testFile);
          FileUtil.DeleteIfExists(testTargetFile);
        }
        catch (Exception e)
        {
          Logger.LogException(e);
        }
      }
      return true;
    }
    #endregion

    #region public interface

    /// <summary>
    /// Creates the Data folder if needed and returns its path for callers that write into it
    /// directly.
    /// </summary>
    public static string EnsureRootDirectoryExists()
    {
      FileUtil.EnsureDirectoryExists(_rootDir);
      return _rootDir;
    }

    public static void CleanUp()
    {
      CleanUp(null);
    }

    /// <summary>
    /// Walks every file in the Data folder; files whose name FileUtil can't parse into a file id
    /// are skipped. An exception on one file is logged and the loop goes on with the next. Without
    /// hard-link support it returns at once, because link counts then say nothing about use. With a
    /// null db, only link counts decide what is kept.
    /// </summary>
    public static void CleanUp(IApplicationDatabase db)
    {
      if (!_canHardLink)
      {
        Logger.WriteLine(ILoggingLevel.Warn, "Skipping master file cleanup, hard links not supported");
        return;
      }

      // Every path of a multi-copy group is recorded here, so the group's other files, met later
      // in the listing, are not handled a second time.
      StringDictionary processedFiles = new StringDictionary();
      var paths = Directory.GetFiles(_rootDir);

      foreach(string filePath in paths)
      {
        try
        {
          if (processedFiles.ContainsKey(filePath))
            continue;

          var isFileReferenced = false;
          var links = 0;
          int[] allIds = null;
          string fileId = string.Empty;
          if (!FileUtil.GetIdFromPath(filePath, out fileId, out links, out allIds))
            continue;

          // Several sequence ids share this file id. Copies whose link count is exactly 1 (no
          // other name points to them) go into linkedItems, all others into existingItems; both
          // lists are sorted by sequence id.
          if (allIds.Length > 1)  // linked file emulated through copies -> cleanup if this version is outdated
          {
            // Need to sort results by id, so that we can re-name them to the beginning sequence id file name. 
            SortedList<int, string> existingItems = new SortedList<int, string>();
            SortedList<int, string> linkedItems = new SortedList<int, string>();

            foreach (int id in allIds)
            {
              string path = FileUtil.ComposeMasterPath(_rootDir, fileId, id);
              var links1 = FileUtil.GetNumberOfLinks(path);
              var addTo = links1 != 1? existingItems: linkedItems;
              addTo[id] = path;
              processedFiles.Add(path, "");
            }

            // Only when some copy has no other link is anything deleted or renumbered; if every
            // copy is linked elsewhere, the group is left untouched.
            if (linkedItems.Any()) // something or someone linked this copy - it's in use
            {
              // if no real linked copy and the file is marked as references - rename the fiel to the default name and clean up everything else.
              if (!existingItems.Any() && db != null && db.HasReferenceToFile(fileId))
              {
                // The lowest-id unlinked copy is kept, stored under key 0, instead of being
                // deleted, so a file the database still refers to keeps one copy.
                existingItems[0] = linkedItems.Values.First();
                linkedItems.RemoveAt(0);
              }

              foreach (var path in linkedItems.Values)
              {
                CleanupFile(path);
              }

              // Renumbers the kept copies so their sequence ids run 0, 1, 2… in their old order:
              // with kept ids {2, 5}, id 2 is moved to the sequence-0 path and id 5 to sequence 1.
              // MoveFile is given the target path first.
              for (int i = 0; i < existingItems.Count; i++)
              {
                int id = existingItems.Keys[i];
                string path = existingItems.Values[i];
                if (id != i)
                {
                  string newPath = FileUtil.ComposeMasterPath(_rootDir, fileId, i);
                  FileUtil.MoveFile(newPath, path);
                }
              }
            }
          }
          else // is referenced by the local file cache, and new entries are accumulating.
          {
            // More than one link means some installed or cached file still shares this master.
            isFileReferenced = FileUtil.GetNumberOfLinks(filePath) > 1;
            var hasDbReference = db != null && db.HasReferenceToFile(fileId); // is referenced by the database
            if (isFileReferenced || hasDbReference)
              continue;

            //Orphane -> remove
            CleanupFile(filePath);
          }
        }
        catch (Exception e)
        {
          Logger.LogException(e);
        }
      }
    }

    /// <summary>
    /// Exceptions from the delete are not caught here; CleanUp's per-file handler logs them.
    /// </summary>
    private static void CleanupFile(string path)
    {
      Logger.WriteLine(ILoggingLevel.Debug, string.Format("Cleaning up unlinked master file at path -> {0}", path));
      File.Delete(path);
    }

    /// <summary>
    /// A missing Data folder marks the first run: OneTimeConvert creates it and builds masters from
    /// installed files, and its exceptions are not caught here. Then every bundled file is linked,
    /// plus verified files of complete versions in new or modified bundles. An exception stops the
    /// remaining linking and is only logged. db must not be null.
    /// </summary>
    public static void Initialize(IApplicationDatabase db)
    {
      Logger.WriteLine(ILoggingLevel.Debug, "Initializing MasterFileContainer");
      if (!Directory.Exists(_rootDir))
      {
        OneTimeConvert(db);
      }
      try
      {
        foreach (var bundledFile in db.GetBundledFiles())
        {
          LinkBundledFile(bundledFile);
        }
        foreach (var application in db.GetNewOrModifiedApplicationBundles())
        {
          foreach (var bundledApplication in application.Applications)
          {
            if (bundledApplication.Version.IsComplete)
            {
              foreach (var bundledFile in bundledApplication.Files)
              {
                if (bundledFile.VerificationResult == BundledFileVerificationResult.Verified)
                  LinkBundledFile(bundledFile);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
    }
    #endregion

    #region MetaData

    /// <summary>
    /// For id "abc" this gives "abc.xml" inside the MetaData folder.
    /// </summary>
    internal static string GetMetadataFilePath(string id)
    {
      return Path.Combine(_metaDataDir, string.Format("{0}.xml", id));
    }

    /// <summary>
    /// An existing file at the metadata path is kept if it is already linked to the master, and
    /// replaced otherwise.
    /// </summary>
    public static bool EnsureMetadataLinkExists(JaltetraFile file)
    {
      return CreateHardLinkToMasterFile(GetMetadataFilePath(file.Id), file, false);
    }
    #endregion

    #region OneTimePatch setup

    /// <summary>
    /// If the master doesn't exist, the target itself becomes the master by linking masterPath to
    /// it. Otherwise the target is moved to "&lt;target&gt;.tmp" and recreated as a link to the
    /// master. If linking fails, the backup is moved back and the exception rethrown to the outer
    /// handler, which builds errorMessage and returns false. The backup is deleted only after the
    /// link succeeds.
    /// </summary>
    static bool RefreshLink(string masterPath, string targetPath, string fileId, out string errorMessage)
    {
      errorMessage = string.Empty;
      try
      {
        string fromPath;
        string toPath;
        string backupPath = null;

        fromPath = string.Empty;
        toPath = string.Empty;
        if (!File.Exists(masterPath))
        {
          fromPath = targetPath;
          toPath = masterPath;
        }
        else
        {
          backupPath = targetPath + ".tmp";
          FileUtil.DeleteIfExists(backupPath);
          File.Move(targetPath, backupPath);
          fromPath = masterPath;
          toPath = targetPath;
        }
        try
        {
          CreateHardLink(toPath, fromPath);
        }
        catch
        {
          if (backupPath != null)
            File.Move(backupPath, targetPath);
          throw;
        }
        if (backupPath != null)
          FileUtil.DeleteIfExists(backupPath);
      }
      catch (Exception e)
      {
        errorMessage = string.Format("RefreshLink from {0} for {1} failed with error -> {2}", targetPath, fileId, e);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Does nothing without hard-link support. It requires an existing target and a file id
    /// FileUtil accepts, and returns early if the target is already linked to any existing master
    /// path for that id. Otherwise it tries the primary master path and then, if one was given, the
    /// legacy path; it throws only when both attempts fail.
    /// </summary>
    public static void RefreshLink(string targetPath, string fileId)
    {
      if (!_canHardLink)
      {
        return;
      }
      if (!File.Exists(targetPath))
      {
        throw new ArgumentException(string.Format("RefreshLink for target {0} failed, because file does not exist", targetPath), "targetPath");
      }
      if (!FileUtil.IsValidFileId(fileId))
      {
        throw new ArgumentException(string.Format("RefreshLink for target {0} failed, because fileId : {1} is not a Guid", targetPath, fileId), "fileId");
      }

      var fullPaths = FileUtil.GetExistingMasterFilePaths(_rootDir, fileId);
      string legacyMasterPath = string.Empty;

      // Ensure that our target donsn't have the same link at the end, otherwise hard links won't work, because they are already connected.
      foreach (var fullPath in fullPaths)
        if (FileUtil.AreFilesLinked(fullPath, targetPath) == AreFilesLinkedResult.Linked)
          return;

      var masterPath = FileUtil.GetMasterPath(_rootDir, fileId, out legacyMasterPath);
      string errorMessage = string.Empty;
      if (!RefreshLink(masterPath, targetPath, fileId, out errorMessage))
      {
        if (!string.IsNullOrEmpty(legacyMasterPath))
        {
          if (!RefreshLink(legacyMasterPath, targetPath, fileId, out errorMessage))
          {
            throw new ApplicationException(errorMessage);
          }
        }
      }
    }

    /// <summary>
    /// An existing file at targetPath is kept if it is already linked to the master, and replaced
    /// otherwise.
    /// </summary>
    public static bool EnsureLinkExists(JaltetraFile file, string targetPath)
    {
      return CreateHardLinkToMasterFile(targetPath, file, false);
    }

    /// <summary>
    /// Groups installed files by file id, keyed by each copy's path on disk (inside its PAC or
    /// under the version's local folder), so the same path is counted once. For each id, copies are
    /// linked in turn to the default master path until one succeeds; that copy becomes the master,
    /// and each later copy is deleted and replaced by a link to it.
    /// </summary>
    static void OneTimeConvert(IApplicationDatabase db)
    {
      Directory.CreateDirectory(_rootDir);
      Logger.WriteLine(ILoggingLevel.Info, "Creating initial MasterFile list");

      Dictionary<string, Dictionary<string, JaltetraFile>> sortedFiles = new Dictionary<string, Dictionary<string, JaltetraFile>>();
      foreach (var file in db.GetInstalledFiles())
      {
        Dictionary<string, JaltetraFile> fileCopies;
        if (!sortedFiles.TryGetValue(file.File.Id, out fileCopies))
        {
          fileCopies = new Dictionary<string, JaltetraFile>();
          sortedFiles[file.File.Id] = fileCopies;
        }
        string filePath = file.File.IsPAC
          ? LocalFileStore.GetFilePathInPac(file.File).FullPath
          : Path.Combine(ApplicationDirectory.GetLocalPath(file.Version), file.File.AppRelativePath);
        fileCopies[filePath] = file.File;
      }

      string fullPath;
      bool hasMasterFile;
      JaltetraFile fileItem;
      foreach (var fileCopies in sortedFiles)
      {
        string fileId = fileCopies.Key;
        Dictionary<string, JaltetraFile> items = fileCopies.Value;

        string targetMasterPath = FileUtil.GetDefaultMasterPath(_rootDir, fileId);
        hasMasterFile = false;
        foreach (var item in items)
        {
          fullPath = item.Key;
          fileItem = item.Value;
          if (hasMasterFile)
          {
            CreateHardLinkToMasterFile(fullPath, fileItem, true);
          }
          else
          {
            hasMasterFile = CreateHardLink(targetMasterPath, fullPath, false);
          }
        }
      }
    }

    /// <summary>
    /// An existing master is accepted without being checked against the origin. Exceptions are
    /// logged and give false, so the caller can try the legacy path.
    /// </summary>
    static bool LinkBundledFile(string masterPath, string fullOriginPath)
    {
      try
      {
        if (!File.Exists(masterPath))
        {
          Logger.WriteLine(ILoggingLevel.Info, "Linking bundled file {0} to master path {1}", fullOriginPath, masterPath);
          CreateHardLink(masterPath, fullOriginPath);
        }
        else return true;
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
        return false;
      }
      return true;
    }

    /// <summary>
    /// Tries the primary master path and falls back to the legacy path only when the first attempt
    /// fails and a legacy path exists.
    /// </summary>
    static void LinkBundledFile(BundledFile file)
    {
      var fullOriginPath = file.FullOriginPath;
      string legacyMasterPath = string.Empty;
      var masterPath = FileUtil.GetMasterPath(_rootDir, file.Id, out legacyMasterPath);
      if (!LinkBundledFile(masterPath, fullOriginPath))
      {
        if (!string.IsNullOrEmpty(legacyMasterPath))
        {
          LinkBundledFile(legacyMasterPath, fullOriginPath);
        }
      }
    }

    #endregion

    #region Link to master

    private static bool WasValidated(string fileId)
    {
      lock (_validated)
      {
        return _validated.Contains(fileId);
      }
    }

    private static void SetValidated(string fileId)
    {
      lock (_validated)
      {
        _validated.Add(fileId);
      }
    }

    /// <summary>
    /// If the master exists and hasn't been checked yet, FileMatcher compares it with the expected
    /// file; a mismatch deletes it and falls through as if it were missing. A valid master is
    /// linked to linkPath, and on failure the master is copied to the legacy path if that path is
    /// given and missing, then linked from there. With no usable master, an existing linkPath that
    /// matches the file becomes the master. Returns false when no link results.
    /// </summary>
    private static bool CreateHardLinkToMasterFile(string linkPath, JaltetraFile file, bool deleteExistingLink)
    {
      string masterPath, legacyHardLink;
      string fileId = file.Id;
      legacyHardLink = string.Empty;
      masterPath = FileUtil.GetMasterPath(_rootDir, fileId, out legacyHardLink);

      if (File.Exists(masterPath))
      {
        bool isValid = true;
        if (!WasValidated(fileId))
        {
          var masterLocalFile = new LocalFile(masterPath);
          if (FileMatcher.Match(file, masterLocalFile, true))
          {
            SetValidated(fileId);
          }
          else
          {
            isValid = false;
            Logger.WriteLine(ILoggingLevel.Error, "Found invalid MasterFile, {0}. Attempting to delete.", masterPath);
            File.Delete(masterPath);
          }
        }
        if (isValid)
        {
          bool result = CreateHardLink(linkPath, masterPath, deleteExistingLink);
          if (!result)
          {
            if (!string.IsNullOrEmpty(legacyHardLink))
            {
              if (!File.Exists(legacyHardLink))
              {
                File.Copy(masterPath, legacyHardLink);
              }
              result = CreateHardLink(linkPath, legacyHardLink, deleteExistingLink);
            }
          }
          return result;
        }
      }

      //The master file hasn't been patched/moved over yet, but we still need to link to it
      if (File.Exists(linkPath))
      {
        //The last-start-process-successful only lists 1 JaltetraFile per fileId, 
        //We'll need to confirm that the path/bundle file entry we are currently trying to hard-link is
        //indeed complete and matches the master-file.

        var matchingLocalFile = new LocalFile(linkPath);

        // Only a copy that FileMatcher accepts may become the master, since every later link will
        // share its content.
        if (FileMatcher.Match(file, matchingLocalFile, true))
        {
          // The master can exist here only if it appeared after the first check; it is then kept,
          // and true is returned although no link was made.
          if (File.Exists(masterPath))
          {
            Logger.WriteLine(ILoggingLevel.Warn, "Unable to link target {0} from source {1}, target already exists and is valid.", linkPath, masterPath);
            return true;
          }

          try
          {
            Logger.WriteLine(ILoggingLevel.Debug, "Creating link target {0} from source {1}", masterPath, linkPath);
            CreateHardLink(masterPath, linkPath);
            SetValidated(fileId);
            return true;
          }
          catch (Exception ex)
          {
            Logger.WriteLine(ILoggingLevel.Error, "Creating link target {0} from source {1} failed with error -> {2}", masterPath, linkPath, ex);
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Returns false if the source is missing. Unless deletion is forced, an existing link file is
    /// kept only when it is reported as Linked; any other result, including ErrorUnknown after an
    /// exception, makes it be replaced. Return values: already linked gives create false, so the
    /// method returns true; a failed delete or a failed creation gives false; a new link gives
    /// true.
    /// </summary>
    private static bool CreateHardLink(string linkPath, string existingPath, bool deleteExistingLink)
    {
      Logger.WriteLine(ILoggingLevel.Debug, "Checking link from source : {0} to target: {1}", existingPath, linkPath);
      if (!File.Exists(existingPath))
        return false;

      bool create = true;
      string fileDir = Path.GetDirectoryName(linkPath);
      FileUtil.EnsureDirectoryExists(fileDir);

      if(!deleteExistingLink && File.Exists(linkPath))
      {
        var linkCheckResult = AreFilesLinkedResult.ErrorUnknown;
        try
        {
          linkCheckResult = AreFilesLinked(linkPath, existingPath);
          Logger.WriteLine(ILoggingLevel.Debug, "Link check for {0} and {1} result is : {2}", linkPath, existingPath, linkCheckResult);
        }
        catch(Exception e)
        {
          Logger.LogException(e);
        }
        deleteExistingLink = linkCheckResult != AreFilesLinkedResult.Linked;
      }

      if (File.Exists(linkPath))
      {
        create = false;
        if (deleteExistingLink)
        {
          try
          {
            Logger.WriteLine(ILoggingLevel.Debug, "Deleting existing link target: {0}", linkPath);
            File.Delete(linkPath);
            create = true;
          }
          catch (Exception ex)
          {
            Logger.WriteLine(ILoggingLevel.Error, "Delete link target {0} failed with error -> {1}", linkPath, ex);
            return false;
          }
        }
      }

      if (create)
      {
        try
        {
          Logger.WriteLine(ILoggingLevel.Debug, "Creating link target {0} from source {1}", linkPath, existingPath);
          CreateHardLink(linkPath, existingPath);
          return true;
        }
        catch (Exception ex)
        {
          Logger.WriteLine(ILoggingLevel.Error, "Creating link target {0} from source {1} failed with error -> {2}", linkPath, existingPath, ex);
        }
      }
      return !create;
    }

    /// <summary>
    /// Without hard links, "links" are copies, so equal length counts as linked: 1024 bytes against
    /// 1024 bytes gives Linked, while 1024 against 1000 gives NotLinked.
    /// </summary>
    private static AreFilesLinkedResult AreFilesLinked(string linkPath, string existingPath)
    {
      // if on a FS that doesn't support hard links = assume they are the same, compare sizes
      if (!_canHardLink)
      {
        FileInfo info1 = new FileInfo(existingPath);
        FileInfo info2 = new FileInfo(linkPath);

        return info1.Length == info2.Length ? AreFilesLinkedResult.Linked : AreFilesLinkedResult.NotLinked;
      }

      return FileUtil.AreFilesLinked(linkPath, existingPath);
    }

    /// <summary>
    /// Throws if it fails; callers either catch the exception or let it reach their own handler.
    /// Without hard-link support it makes a full copy instead.
    /// </summary>
    private static void CreateHardLink(string linkPath, string existingPath)
    {
      if (_canHardLink)
      {
        FileUtil.CreateHardLink(linkPath, existingPath);
      }
      else
        File.Copy(existingPath, linkPath);
    }

    #endregion

    #region Patch master

    /// <summary>
    /// Builds the default master by applying the patch at patchPath to the source file; it does
    /// nothing if a master already exists at that path.
    /// </summary>
    public static void Patch(JaltetraFile file, string sourcePath, string patchPath)
    {
      LocalFile targetFile = new LocalFile(FileUtil.GetDefaultMasterPath(_rootDir, file.Id));

      if (File.Exists(targetFile.FullPath)) //already there, no need to patch
        return;

      LocalFile sourceFile = new LocalFile(sourcePath);
      targetFile.PatchWith(sourceFile, patchPath);
    }

    /// <summary>
    /// Complete is reached only after the whole input has been copied, so an exception during the
    /// copy leaves it uncalled when the stream is disposed.
    /// </summary>
    public static void Add(Stream inputStream, JaltetraFile file)
    {
      using (AtomicWriteStream targetStream = new AtomicWriteStream(FileUtil.GetDefaultMasterPath(_rootDir, file.Id)))
      {
        FileUtil.CopyStream(inputStream, targetStream);
        targetStream.Complete();
      }
    }
    #endregion
  }
}
