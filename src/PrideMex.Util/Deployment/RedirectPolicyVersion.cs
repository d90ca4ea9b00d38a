using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A numbered set of binding redirect rules with the files they refer to.
    /// </summary>
    [Serializable]
    public class RedirectPolicyVersion
    {
        public int Id { get; set; }

        public JaltetraFile[] Files { get; set; }

        public RedirectRule[] Rules { get; set; }
    }
}
