/*
 * Wraps small file operations and creates and inspects hard links through native calls: Win32 on
 * Windows, libc link and statx elsewhere. It also names the master copies of files kept by GUID
 * file id, with a numeric suffix for each further copy. GetMasterPath lists the existing copies in
 * index order and returns the last one plus the next free name. GetIdFromPath reads an id back
 * from a name. AreFilesLinked and GetNumberOfLinks both read one identity record of device, index
 * and link count per path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace PrideMex.Util
{
    public enum AreFilesLinkedResult
    {
        Linked,
        NotLinked,
        ErrorUnknown
    }

    /// <summary>
    /// File helpers, hard links, and the naming of master files: &lt;root&gt;/&lt;fileId&gt; and, for further copies
    /// of the same file, &lt;root&gt;/&lt;fileId&gt;.&lt;index&gt;.
    /// </summary>
    public static class FileUtil
    {
        private const int AT_FDCWD = -100;
        private const uint STATX_BASIC_STATS = 0x7ff;

        #region files

        public static bool AreBinaryEqual(byte[] first, byte[] second)
        {
            if (first == null || second == null)
            {
                // Two nulls count as equal, and one null against an array as unequal; otherwise
                // the arrays must match element by element, length included.
                return first == second;
            }
            return first.SequenceEqual(second);
        }

        public static byte[] ComputeSHA1Hash(string path)
        {
            // The whole file is streamed through SHA-1, so the path must exist and be readable;
            // the stream is closed even when hashing throws.
            using (var sha1 = SHA1.Create())
            using (var stream = File.OpenRead(path))
            {
                return sha1.ComputeHash(stream);
            }
        }

        public static void DeleteIfExists(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public static void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Moves existingPath to newPath (target first, like CreateHardLink).
        /// </summary>
        public static void MoveFile(string newPath, string existingPath)
        {
            // The arguments are swapped before File.Move, which throws if newPath already exists.
            File.Move(existingPath, newPath);
        }

        public static void CopyStream(Stream input, Stream output)
        {
            input.CopyTo(output);
        }

        #endregion

        #region hard links

        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>
        /// Makes linkPath a hard link to existingPath; throws when the file system cannot.
        /// </summary>
        public static void CreateHardLink(string linkPath, string existingPath)
        {
            if (IsWindows)
            {
                if (!CreateHardLinkW(linkPath, existingPath, IntPtr.Zero))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "CreateHardLink " + linkPath + " -> " + existingPath);
                }
            }
            else if (link(existingPath, linkPath) != 0)
            {
                // libc link takes the existing path first and the new one second, the reverse of
                // this method's arguments. On failure errno is read through GetLastWin32Error,
                // which holds it because of SetLastError.
                throw new IOException(string.Format(CultureInfo.InvariantCulture, "link {0} -> {1} failed, errno {2}", linkPath, existingPath, Marshal.GetLastWin32Error()));
            }
        }

        public static AreFilesLinkedResult AreFilesLinked(string path1, string path2)
        {
            try
            {
                var file1 = GetFileIdentity(path1);
                var file2 = GetFileIdentity(path2);
                // Two paths name one file only when both the device and the file index match; an
                // index alone can repeat across volumes.
                return file1.Device == file2.Device && file1.Index == file2.Index
                    ? AreFilesLinkedResult.Linked
                    : AreFilesLinkedResult.NotLinked;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or denied access, is logged at debug level
                // and reported as ErrorUnknown instead of thrown.
                Logger.WriteLine(ILoggingLevel.Debug, "AreFilesLinked {0}, {1} failed: {2}", path1, path2, ex);
                return AreFilesLinkedResult.ErrorUnknown;
            }
        }

        public static int GetNumberOfLinks(string path)
        {
            // Throws on failure, unlike AreFilesLinked; the unsigned count is cast to int.
            return (int)GetFileIdentity(path).Links;
        }

        private static (ulong Device, ulong Index, uint Links) GetFileIdentity(string path)
        {
            if (IsWindows)
            {
                // BY_HANDLE_FILE_INFORMATION: volume serial at 28, links at 40, index high/low at 44/48.
                var info = new byte[52];
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                {
                    if (!GetFileInformationByHandle(stream.SafeFileHandle, info))
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "GetFileInformationByHandle " + path);
                    }
                }
                // The two 32-bit index halves are joined into one 64-bit index.
                return (BitConverter.ToUInt32(info, 28),
                    ((ulong)BitConverter.ToUInt32(info, 44) << 32) | BitConverter.ToUInt32(info, 48),
                    BitConverter.ToUInt32(info, 40));
            }

            // struct statx (the same on every architecture): nlink at 16, ino at 32, dev major/minor at 136/140.
            var buffer = new byte[256];
            if (statx(AT_FDCWD, path, 0, STATX_BASIC_STATS, buffer) != 0)
            {
                throw new IOException(string.Format(CultureInfo.InvariantCulture, "statx {0} failed, errno {1}", path, Marshal.GetLastWin32Error()));
            }
            // Joins the device major number (high 32 bits) and minor number (low 32 bits) so the
            // device compares as one value.
            return (((ulong)BitConverter.ToUInt32(buffer, 136) << 32) | BitConverter.ToUInt32(buffer, 140),
                BitConverter.ToUInt64(buffer, 32),
                BitConverter.ToUInt32(buffer, 16));
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int link(string oldPath, string newPath);

        [DllImport("libc", SetLastError = true)]
        private static extern int statx(int dirFd, string path, int flags, uint mask, byte[] buffer);

        [DllImport("kernel32.dll", EntryPoint = "CreateHardLinkW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateHardLinkW(string fileName, string existingFileName, IntPtr securityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetFileInformationByHandle(Microsoft.Win32.SafeHandles.SafeFileHandle file, byte[] information);

        #endregion

        #region master files

        public static bool IsValidFileId(string fileId)
        {
            Guid id;
            // A file id is anything Guid.TryParse accepts, so it contains no dot and master names
            // split at the dot cleanly.
            return Guid.TryParse(fileId, out id);
        }

        public static string ComposeMasterPath(string root, string fileId, int index)
        {
            // Index 0 is the bare id; any other index is appended after a dot, so index 2 gives
            // root/<id>.2.
            return Path.Combine(root, index == 0 ? fileId : fileId + "." + index.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetDefaultMasterPath(string root, string fileId)
        {
            return ComposeMasterPath(root, fileId, 0);
        }

        /// <summary>
        /// Reads the file id and copy index from a master file path; false when it is not one.
        /// </summary>
        public static bool GetIdFromPath(string path, out string fileId, out int links, out int[] allIds)
        {
            int index;
            links = 0;
            allIds = null;
            // A non-master name returns false with links 0 and allIds null; the parsed index
            // itself is never returned.
            if (!TryParseMasterName(Path.GetFileName(path), out fileId, out index))
            {
                return false;
            }
            links = GetNumberOfLinks(path);
            // allIds lists every copy of this id in the same directory, sorted, including the one
            // at path.
            allIds = GetExistingMasterIndexes(Path.GetDirectoryName(path), fileId).ToArray();
            return true;
        }

        public static IEnumerable<string> GetExistingMasterFilePaths(string root, string fileId)
        {
            return GetExistingMasterIndexes(root, fileId).Select(index => ComposeMasterPath(root, fileId, index)).ToList();
        }

        /// <summary>
        /// The copy of the file to link to (the last one), and in legacyPath the path of a further copy to use
        /// when that one can take no more links (empty when no copy exists yet).
        /// </summary>
        public static string GetMasterPath(string root, string fileId, out string legacyPath)
        {
            List<int> indexes = GetExistingMasterIndexes(root, fileId);
            if (indexes.Count == 0)
            {
                legacyPath = string.Empty;
                return GetDefaultMasterPath(root, fileId);
            }
            int last = indexes[indexes.Count - 1];
            // Example: copies <id> and <id>.1 give indexes [0, 1], so the master is <id>.1 and
            // legacyPath is <id>.2.
            legacyPath = ComposeMasterPath(root, fileId, last + 1);
            return ComposeMasterPath(root, fileId, last);
        }

        private static List<int> GetExistingMasterIndexes(string root, string fileId)
        {
            var indexes = new List<int>();
            if (Directory.Exists(root))
            {
                // The pattern also matches other names that start with the id, so each match is
                // parsed and its id compared case-sensitively.
                foreach (string path in Directory.GetFiles(root, fileId + "*"))
                {
                    string id;
                    int index;
                    if (TryParseMasterName(Path.GetFileName(path), out id, out index) && id == fileId)
                    {
                        indexes.Add(index);
                    }
                }
            }
            // Sorting puts the bare id (index 0) first and the highest copy last, which
            // GetMasterPath relies on.
            indexes.Sort();
            return indexes;
        }

        private static bool TryParseMasterName(string name, out string fileId, out int index)
        {
            string[] parts = name.Split('.');
            fileId = parts[0];
            index = 0;
            // Accepts "<id>" as index 0 or "<id>.<digits>", and "<id>.0" also parses as index 0.
            // It rejects a name with more dots, a non-GUID id, or a non-numeric suffix such as
            // "<id>.tmp".
            return parts.Length <= 2 && IsValidFileId(fileId)
                && (parts.Length == 1 || int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out index));
        }

        #endregion
    }
}
