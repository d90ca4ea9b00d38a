using System;
using System.Collections.Generic;
using System.IO;
using PrideMex.ApplicationDatabase;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    /// <summary>
    /// The versions' metadata files, kept as <c>MetaData/&lt;fileId&gt;.xml</c> by the master files container.
    /// </summary>
    internal static class MetadataStore
    {
        /// <summary>
        /// The local path of the version's metadata file, downloaded when missing; null when the version has none
        /// or it cannot be had.
        /// </summary>
        public static string GetFilePath(JaltetraApplication application, JaltetraVersion version)
        {
            JaltetraFile file = version.Metadata;
            if (file == null)
            {
                return null;
            }
            if (!LocalFileStore.Current.EnsureValid(null, file))
            {
                var description = new ApplicationDescription(application, version, null, null, false, null, null);
                if (!LocalFileStore.Current.Download(file, new SingleFileDownloadContext(description, false)))
                {
                    return null;
                }
            }
            return MasterFilesContainer.GetMetadataFilePath(file.Id);
        }

        /// <summary>
        /// Deletes the metadata files that no version in the database refers to.
        /// </summary>
        public static void CleanUp()
        {
            var known = new HashSet<string>(DatabaseManager.Current.GetMetadataFileIds(), StringComparer.OrdinalIgnoreCase);
            string directory = Path.GetDirectoryName(MasterFilesContainer.GetMetadataFilePath(Guid.Empty.ToString()));
            if (!Directory.Exists(directory))
            {
                return;
            }
            foreach (string path in Directory.GetFiles(directory, "*.xml"))
            {
                if (!known.Contains(Path.GetFileNameWithoutExtension(path)))
                {
                    FileUtil.DeleteIfExists(path);
                }
            }
        }
    }
}
