/*
 * Holds pre-JIT settings with built-in defaults, a case-insensitive table of app settings and a
 * list of global assemblies with type names. Load and Save hand the file stream to
 * JITSettingsReader and JITSettingsWriter. Both log any exception instead of throwing, so Load
 * signals failure by returning null and Save gives no signal. CreateSettingsDictionary turns the
 * app settings of a pre-JIT response into a case-insensitive dictionary.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    internal sealed class JITSettings : MarshalByRefObjectNoLifetime
    {
        /// <summary>
        /// These defaults hold for any instance whose setters are never called.
        /// </summary>
        private int _daysBack = 14;
        private int _maxCount = 7;
        private int _minPhysMemory = 512;
        private int _maxPrivateMemoryDelta = 40;
        private int _maxTime = 5;
        private int _maxMemLoad = 80;
        /// <summary>
        /// Both arrays start empty rather than null, but the setters accept any value, including
        /// null.
        /// </summary>
        private string[] _excludeList = new string[0];
        private AssemblyInfo[] _global = new AssemblyInfo[0];
        /// <summary>
        /// Keys ignore case, so "Foo" and "foo" refer to the same entry. There is no setter, so
        /// only the table's contents can change.
        /// </summary>
        private Hashtable _appSettings = CollectionsUtil.CreateCaseInsensitiveHashtable();
        private bool _preJITEnabled;

        public bool PreJITEnabled
        {
            get { return _preJITEnabled; }
            set { _preJITEnabled = value; }
        }

        public int DaysBack
        {
            get { return _daysBack; }
            set { _daysBack = value; }
        }

        public int MaxCount
        {
            get { return _maxCount; }
            set { _maxCount = value; }
        }

        public int MinPhysMemory
        {
            get { return _minPhysMemory; }
            set { _minPhysMemory = value; }
        }

        public int MaxPrivateMemoryDelta
        {
            get { return _maxPrivateMemoryDelta; }
            set { _maxPrivateMemoryDelta = value; }
        }

        public int MaxTime
        {
            get { return _maxTime; }
            set { _maxTime = value; }
        }

        public int MaxMemLoad
        {
            get { return _maxMemLoad; }
            set { _maxMemLoad = value; }
        }

        public string[] Exclude
        {
            get { return _excludeList; }
            set { _excludeList = value; }
        }

        internal AssemblyInfo[] Global
        {
            get { return _global; }
            set { _global = value; }
        }

        public Hashtable AppSettings
        {
            get { return _appSettings; }
        }

        /// <summary>
        /// FileShare.None opens the file exclusively, so an open handle elsewhere makes this fail.
        /// Callers must handle a null result.
        /// </summary>
        public static JITSettings Load(string filePath)
        {
            try
            {
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    JITSettingsReader reader = new JITSettingsReader();
                    return reader.ReadJITSettings(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file before it is written.
        /// </summary>
        public static void Save(string filePath, PreJITResponseParametersEx preJITParams)
        {
            try
            {
                using (FileStream stream = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    JITSettingsWriter writer = new JITSettingsWriter();
                    writer.WriteJITSettings(stream, preJITParams);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// A null AppSettings array yields an empty table. Names that differ only in case collide
        /// and the last one wins; for example "Mode"=1 followed by "mode"=2 leaves 2.
        /// </summary>
        public static IDictionary CreateSettingsDictionary(PreJITResponseParametersEx preJITParams)
        {
            Hashtable appSettings = CollectionsUtil.CreateCaseInsensitiveHashtable();
            if (preJITParams.AppSettings != null)
            {
                for (int i = 0; i < preJITParams.AppSettings.Length; i++)
                {
                    appSettings[preJITParams.AppSettings[i].Name] = preJITParams.AppSettings[i].Value;
                }
            }
            return appSettings;
        }

        /// <summary>
        /// Pairs an assembly name with type names. Both values are fixed at construction, and the
        /// array is stored as it was passed in.
        /// </summary>
        internal class AssemblyInfo : MarshalByRefObjectNoLifetime
        {
            private string _name = "";
            private string[] _typeNames = new string[0];

            internal AssemblyInfo(string name, string[] typeNames)
            {
                _name = name;
                _typeNames = typeNames;
            }

            public string Name
            {
                get { return _name; }
            }

            public string[] TypeNames
            {
                get { return _typeNames; }
            }
        }
    }
}
