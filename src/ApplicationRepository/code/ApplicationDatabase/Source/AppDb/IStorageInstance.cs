/*
 * Disposable storage handle that hands out SQLite connections and reports whether it is writable
 * and logs verbosely.
 */
using System;
using System.Data.SQLite;
using PrideMex.Util;
namespace PrideMex.ApplicationDatabase
{
    public interface IStorageInstance : IDisposable
    {
        bool IsWritable { get; }
        SQLiteConnection GetConnection();
        bool VerboseLogging { get; }
    }
}
