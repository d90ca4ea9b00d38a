using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// How often an application was used on its last access day.
    /// </summary>
    [Serializable]
    public class JaltetraClientAppUsage
    {
        public string AppId { get; set; }

        public DateTime AccessDate { get; set; }

        public int TimesAccessed { get; set; }
    }
}
