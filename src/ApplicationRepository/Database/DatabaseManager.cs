/*
 * Holds the single process-wide application database. Initialize builds it only once, swapping the
 * path's extension for .db (appinfo.xml becomes appinfo.db) and opening it read-only when
 * IsBBACitrixEnvironment is set. Disposing it clears Current so that Initialize may run again.
 */
using System;
using PrideMex.Util;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;
using System.IO;
using Microsoft.Win32;

namespace PrideMex.ApplicationDatabase
{
    public static class DatabaseManager
    {
        public static IApplicationDatabase Current
        {
            get; private set;
        }

        public static IApplicationDatabase Initialize(string pathAppInfo, bool enableAppInfoTracing)
        {
            if (Current != null)
                throw new InvalidOperationException("Already initialized");

            IDatabaseFacade db = new DatabaseFacade(
              Path.ChangeExtension(pathAppInfo, ".db"), !ConfigSettings.Instance.IsBBACitrixEnvironment, enableAppInfoTracing);
            db.Disposed += delegate { Current = null; };
            return Current = db;
        }
    }
}
