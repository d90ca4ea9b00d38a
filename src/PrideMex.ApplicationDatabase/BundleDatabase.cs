/*
 * Lists the assembly files recorded in a bundle's Manifest.db, with hash, length, full assembly
 * name, exe flag and origin path resolved under the base directory. Each GetBundledFiles call
 * opens its own read-only connection and closes it before returning a fully built list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Provide read only access to raw data in an application manifest
    /// </summary>
    internal class BundleDatabase
    {
        private readonly String _root;
        private readonly String _manifest;

        /// <summary>
        /// Construct directly from an manifest file
        /// </summary>
        public BundleDatabase(String baseDirectory)
        {
            _root = baseDirectory;
            // Only the path is stored here; the manifest is first opened in GetBundledFiles.
            _manifest = Path.Combine(_root, "Manifest.db");
        }

        /// <summary>
        /// Enumerate all new files the application depends on
        /// </summary>
        public List<BundledFile> GetBundledFiles()
        {
            var files = new List<BundledFile>();
            // The inner join with Asms drops files that have no assembly row, so only assemblies
            // are listed.
            using (var connection = Connect())
            using (var command = new SQLiteCommand("SELECT FileId,HashMethod,HashCode,Length,Name, Version,Culture,PublicKeyToken,IsExe,OriginPath FROM Files JOIN Asms USING(FileId)", connection))
            using (var r = command.ExecuteReader())
            {
                while (r.Read())
                {
                    files.Add(ReadBundledFile(r));
                }
            }
            return files;
        }

        private SQLiteConnection Connect()
        {
            var connectionBuilder = new SQLiteConnectionStringBuilder
            {
                DataSource = _manifest,
                DateTimeFormat = SQLiteDateFormats.JulianDay,
                ForeignKeys = true,
                BinaryGUID = true,
                ReadOnly = true
            };
            return new SQLiteConnection(connectionBuilder.ConnectionString).OpenAndReturn();
        }

        private BundledFile ReadBundledFile(IDataRecord r)
        {
            // Indexes match the SELECT in GetBundledFiles. Because of the inner join, Name is read
            // without a null check, and IsPAC, TrustLevel and PreFetch keep their defaults.
            const int ID = 0, HASH_METHOD = 1, HASH = 2, LENGTH = 3, NAME = 4, VERSION = 5, CULTURE = 6, TOKEN = 7, IS_EXE = 8, ORIGIN_PATH = 9;

            var file = new BundledFile();
            file.Id = r[ID].ToString();
            file.HashMethod = r.GetString(HASH_METHOD);
            file.Hash = (byte[])r[HASH];
            file.Length = r.GetInt64(LENGTH);
            file.FullAssemblyName = string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", r.GetString(NAME), r.GetVersion(VERSION), r.GetString(CULTURE), r.GetHexOrDefault(TOKEN, "null"));
            file.IsExe = r.GetBoolean(IS_EXE);
            file.FullOriginPath = GetFullOriginPath(r.GetString(ORIGIN_PATH));
            return file;
        }

        /// <summary>
        /// Path.Combine returns the relative value unchanged when it is already rooted.
        /// </summary>
        private string GetFullOriginPath(string relative) { return Path.Combine(_root, relative); }
    }
}
