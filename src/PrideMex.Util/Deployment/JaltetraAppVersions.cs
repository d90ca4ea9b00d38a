using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// An application with (some of) its versions.
    /// </summary>
    [Serializable]
    public class JaltetraAppVersions
    {
        public JaltetraApplication Application { get; set; }

        public JaltetraVersion[] Versions { get; set; }
    }
}
