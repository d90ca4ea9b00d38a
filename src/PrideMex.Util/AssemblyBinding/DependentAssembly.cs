using System;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// A dependentAssembly element of a configuration file's assemblyBinding section.
    /// </summary>
    [Serializable]
    public class DependentAssembly
    {
        public AssemblyIdentity AssemblyIdentity { get; set; }

        public BindingRedirect BindingRedirect { get; set; }
    }

    /// <summary>
    /// A bindingRedirect element: oldVersion ("a.b.c.d[-a.b.c.d]") loads newVersion.
    /// </summary>
    [Serializable]
    public class BindingRedirect
    {
        public string OldVersion { get; set; }

        public string NewVersion { get; set; }
    }
}
