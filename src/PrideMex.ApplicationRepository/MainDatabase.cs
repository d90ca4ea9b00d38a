namespace PrideMex.ApplicationDatabase {
    using System;

    using PrideMex.Util;

    internal partial class MainDatabase {
        /// <summary>
        /// Days an application may go unused (LastAccessDate) or unlisted by the server
        /// (LastEntryDate) before GetExpiredApps* hands it out for removal.
        /// Removal deletes the application and its files, so the period is long: half a year.
        /// </summary>
        private const int ApplicationExpirationDays = 180;

        public MainDatabase(string filePath, bool writable, bool enableAppInfoDbTracing)
        : this((l, f, a) => Logger.WriteLine(l, f, a),
               TimeSpan.FromDays(ApplicationExpirationDays),
               () => new StorageInstance(filePath, writable),
               enableAppInfoDbTracing) {
        }
    }
}
