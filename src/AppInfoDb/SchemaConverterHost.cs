/*
 * Runs an external schema converter assembly against a SQLite database file. The constructor makes
 * sure a converter DLL sits in the application base directory. It writes the copy embedded in this
 * assembly whenever the file is missing, unreadable as an assembly, differently named, signed with
 * another key, or older than this assembly. Convert then loads that DLL in a temporary AppDomain,
 * calls its static SchemaConverter.Convert with the database path and target version, and unloads
 * the domain, so the converter does not stay loaded in the calling domain.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using PrideMex.Util;
using System.Data.SQLite;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// DoCallBack with an instance method sends the target object into the new AppDomain, so the
    /// host is serialized there together with its path and version fields.
    /// </summary>
    [Serializable]

    internal class SchemaConverterHost
    {
        private const string ConverterAssemblyName =
            "PrideMex.DatabaseConverters";

        private const string ConverterFileName =
            ConverterAssemblyName + ".dll";

        private readonly string _databasePath;
        private readonly int _targetVersion;

        public SchemaConverterHost(string databasePath, int targetVersion)
        {
            _databasePath = databasePath;
            _targetVersion = targetVersion;

            string converterPath =
                Path.Combine(
                    AppDomain.CurrentDomain.BaseDirectory,
                    ConverterFileName);

            if (!IsUptodate(converterPath))
            {
                ExtractConverter(converterPath);
            }
        }

        public void Convert()
        {
            AppDomain domain = AppDomain.CreateDomain("DatabaseConverter");

            try
            {
                // Converter runs inside the new domain, not in this one.
                domain.DoCallBack(Converter);
            }
            finally
            {
                // Unloading in finally drops the converter even when Convert throws; the exception
                // still reaches the caller.
                AppDomain.Unload(domain);
            }
        }

        private void Converter()
        {
            // When the converter's references to System.Data.SQLite cannot be resolved normally,
            // this handler supplies the SQLite assembly this code is compiled against.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;

            var publicKeyToken =
                JaltetraDataConvert.ToHex(
                    Assembly.GetExecutingAssembly().
                             GetName().
                             GetPublicKeyToken());

            // The load name carries this assembly's public key token but no version, so only a
            // converter signed with the same key loads, whatever its version.
            string assemblyName = ConverterAssemblyName +
                                  ", PublicKeyToken=" + publicKeyToken +
                                  ", Culture=neutral";

            Assembly converterAssembly = Assembly.Load(assemblyName);

            // throwOnError true makes a missing SchemaConverter type fail here with an exception
            // rather than returning null.
            Type converterType =
                converterAssembly.GetType(
                    ConverterAssemblyName + ".SchemaConverter", true);

            object[] args = 
            {
                _databasePath, _targetVersion
            };
            // Calls the public static Convert by name through reflection; an exception thrown
            // inside it comes out wrapped by InvokeMember.
            converterType.InvokeMember(
                "Convert",
                BindingFlags.Static | BindingFlags.Public |
                BindingFlags.InvokeMethod, null, null, args);
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            const string SystemDataSQLiteAssemblyName =
                @"^System\.Data\.SQLite\b";

            // The pattern is anchored at the start and needs a word boundary after SQLite. So
            // "System.Data.SQLite, Culture=neutral" matches and "System.Data.SQLiteX" does not.
            // Any other name gets null and fails normally.
            return Regex.IsMatch(args.Name, SystemDataSQLiteAssemblyName)
                       ? typeof (SQLiteFactory).Assembly
                       : null;
        }


        /// <summary>
        /// Missing files, and files that are not valid assemblies (GetAssemblyName throws), count
        /// as stale; the exception is logged, not rethrown.
        /// </summary>
        private static bool IsUptodate(string filePath)
        {
            if (!File.Exists(filePath))
            {
                Logger.WriteLine(
                    LoggingLevel.Normal,
                    "Database converter assembly file \"{0}\" does not exist",
                    filePath);

                return false;
            }

            AssemblyName assemblyName;
            try
            {
                assemblyName = AssemblyName.GetAssemblyName(filePath);
            }
            catch (Exception error)
            {
                Logger.LogException(error);

                return false;
            }
            Logger.WriteLine(
                LoggingLevel.Normal,
                "Found database converter file \"{0}\", assembly name: \"{1}\"",
                filePath, assemblyName.FullName);

            return IsUptodate(assemblyName);
        }

        /// <summary>
        /// A converter is up to date only when its name matches, its public key token equals this
        /// assembly's, and its version is not lower. A 2.1 converter beside a 2.0 host is kept,
        /// while a 1.9 one is replaced.
        /// </summary>
        private static bool IsUptodate(AssemblyName name)
        {
            if (name.Name != ConverterAssemblyName)
            {
                Logger.WriteLine(
                    LoggingLevel.Normal,
                    "Incorrect converter assembly name: \"{0}\", expected: \"{1}\"",
                    name.Name, ConverterAssemblyName);

                return false;
            }

            AssemblyName currentAssemblyname =
                Assembly.GetExecutingAssembly().GetName();

            // Tokens are compared as hex strings, because byte arrays would compare by reference.
            string expected =
                JaltetraDataConvert.ToHex(currentAssemblyname.GetPublicKeyToken());

            string actual =
                JaltetraDataConvert.ToHex(name.GetPublicKeyToken());

            if (actual != expected)
            {
                Logger.WriteLine(
                    LoggingLevel.Normal,
                    "Incorrect converter assembly public key token: \"{0}\", expected: \"{1}\"",
                    actual, expected);

                return false;
            }

            if (name.Version < currentAssemblyname.Version)
            {
                Logger.WriteLine(
                    LoggingLevel.Normal,
                    "Existing converter assembly version: {0}, is older than current version: {1}",
                    name.Version, currentAssemblyname.Version);

                return false;
            }

            return true;
        }

        private static void ExtractConverter(string filePath)
        {
            // Embedded resource names are prefixed with this class's namespace, giving
            // PrideMex.ApplicationDatabase.PrideMex.DatabaseConverters.dll.
            string resourceName =
                typeof (SchemaConverterHost).Namespace + "." + ConverterFileName;

            using (Stream destination =
                       new FileStream(filePath, FileMode.Create),
                   source =
                       Assembly.GetExecutingAssembly().
                                GetManifestResourceStream(resourceName))
            {
                if (source == null)
                {
                    throw new Exception(
                        "Assembly manifest resource not found, name: " + resourceName);
                }

                // Copies in 8 KB chunks until Read returns 0 at the end of the stream.
                var buffer = new byte[8192];
                int bytesRead;

                while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    destination.Write(
                        buffer, 0, bytesRead);
                }
            }

            // Reading the name back from the written file makes a broken copy fail here with an
            // exception.
            Logger.WriteLine(
                LoggingLevel.Normal,
                "Extracted database converter file \"{0}\", assembly name: \"{1}\"",
                filePath, AssemblyName.GetAssemblyName(filePath).FullName);
        }
    }
}
