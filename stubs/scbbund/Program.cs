// Stand-in for scbbund.exe, the platform tool that StorageInstance.Dispose runs from the program's folder as
// "scbbund.exe -validateappinfodb" once AppInfo.db is closed. It does that one job: it checks
// <program folder>/<Helpers.PrefixApplications>/AppInfo.db (PRAGMA integrity_check, PRAGMA foreign_key_check).
// A sound database is copied to AppInfo.backup.db, the copy StorageInstance falls back to when AppInfo.db
// cannot be opened; an unsound one sets the registry flag UseBackupAppInfoDb, which makes the next start
// throw AppInfo.db away and take that backup.
using System;
using System.Data.SQLite;
using System.IO;
using Microsoft.Win32;

namespace Scbbund
{
    internal static class Program
    {
        // Helpers.PrefixApplications: the folder under the program's folder that holds AppInfo.db.
        private const string PrefixApplications = "Applications";

        // StorageInstance's registry flag and its DatabaseCorruptionReason values.
        private const string REG_CORRUPTED_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Talrotro L.P.\User Info";
        private const string REG_CORRUPTED_VALUE = @"UseBackupAppInfoDb";
        private const int DCR_ForeignKeyOrIntegrityError = 1;
        private const int DCR_UnableToOpenAppInfoDb = 2;

        private static int Main(string[] args)
        {
            if (args.Length != 1 || args[0] != "-validateappinfodb")
            {
                Console.Error.WriteLine("usage: scbbund -validateappinfodb");
                return 2;
            }

            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PrefixApplications, "AppInfo.db");
            if (!File.Exists(filePath))
            {
                return 0;
            }

            int reason;
            try
            {
                reason = Validate(filePath);
            }
            catch (Exception error)
            {
                Console.Error.WriteLine("Cannot open {0}: {1}", filePath, error.Message);
                reason = DCR_UnableToOpenAppInfoDb;
            }

            if (reason != 0)
            {
                Registry.SetValue(REG_CORRUPTED_KEY, REG_CORRUPTED_VALUE, reason, RegistryValueKind.DWord);
                return 1;
            }
            return 0;
        }

        // Checks the database and, when it is sound, backs it up; returns the corruption reason (0: sound).
        private static int Validate(string filePath)
        {
            using (var connection = Open(filePath))
            {
                using (var command = new SQLiteCommand("PRAGMA integrity_check", connection))
                {
                    if ((string)command.ExecuteScalar() != "ok")
                    {
                        return DCR_ForeignKeyOrIntegrityError;
                    }
                }
                using (var command = new SQLiteCommand("PRAGMA foreign_key_check", connection))
                using (var reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        return DCR_ForeignKeyOrIntegrityError;
                    }
                }

                // The backup API copies a consistent image, with what is still in the WAL file.
                string backupPath = Path.ChangeExtension(filePath, ".backup" + Path.GetExtension(filePath));
                using (var backup = Open(backupPath))
                {
                    connection.BackupDatabase(backup, "main", "main", -1, null, 0);
                }
            }
            return 0;
        }

        private static SQLiteConnection Open(string filePath)
        {
            var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = filePath }.ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
