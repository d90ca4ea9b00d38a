using System;
using PrideMex.Util.Deployment;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// A binding redirect rule: the versions of the target's assembly in RedirectSources load TargetFile,
    /// which needs AdditionalFiles.
    /// </summary>
    [Serializable]
    public class BindingRedirectRule
    {
        public JaltetraFile TargetFile { get; set; }

        public VersionRange[] RedirectSources { get; set; }

        public JaltetraFile[] AdditionalFiles { get; set; }
    }
}
