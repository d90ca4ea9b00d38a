using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A redirect rule as sent: the versions ("a.b.c.d" or "a.b.c.d-a.b.c.d") redirected to the
    /// target file, and the files the target needs.
    /// </summary>
    [Serializable]
    public class RedirectRule
    {
        /// <summary> File id of the target </summary>
        public string TargetId { get; set; }

        /// <summary> File ids of the additional files </summary>
        public string[] AdditionalIds { get; set; }

        public string[] SourceVersions { get; set; }
    }
}
