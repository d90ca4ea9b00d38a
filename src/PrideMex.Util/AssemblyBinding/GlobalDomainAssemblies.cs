using System;
using System.Collections.Generic;
using PrideMex.Util.Deployment;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// The assemblies to preload in every application domain, with their binding redirects.
    /// </summary>
    [Serializable]
    public class GlobalDomainAssemblies
    {
        public IList<JaltetraFile> Files { get; set; }

        public IList<VersionRedirectInfo> Redirects { get; set; }
    }
}
