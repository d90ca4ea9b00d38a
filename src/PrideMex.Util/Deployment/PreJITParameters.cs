using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Pre-JIT policy with the arbitrary application settings.
    /// </summary>
    [Serializable]
    public class PreJITResponseParametersEx
    {
        public PreJITResponseParameters PreJITPolicy;

        public AppSettingItem[] AppSettings;
    }

    /// <summary>
    /// Pre-JIT policy.
    /// </summary>
    [Serializable]
    public class PreJITResponseParameters
    {
        public bool EnablePreJIT;

        public int DaysBack;

        public int MaxCount;

        public int MinPhysicalMemMB;

        public int MaxPrivateMemoryDelta;

        public int MaxMemLoad;

        public int MaxTimeSec;

        public string[] ExcludeApplications;

        public AssemblyTypeSetting[] GlobalAssemblies;
    }

    /// <summary>
    /// A name and value setting.
    /// </summary>
    [Serializable]
    public class AppSettingItem
    {
        public string Name;

        public string Value;
    }

    /// <summary>
    /// An assembly and the types of it to pre-JIT.
    /// </summary>
    [Serializable]
    public class AssemblyTypeSetting
    {
        public string assemblyName;

        public string[] typeNames;
    }
}
