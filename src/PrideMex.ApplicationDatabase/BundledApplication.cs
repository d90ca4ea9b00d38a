using PrideMex.Util.Deployment;
using System;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Provides downloaded and tracked file locations for the application and relative path information for running applications
    /// </summary>
    public class BundledApplication
    {
        /// <summary> Application records </summary>
        public JaltetraApplication Application { get; set; }
        /// <summary> Version records </summary>
        public BundledVersion Version { get; set; }
        /// <summary> Directory records </summary>
        public JaltetraDir[] Directories { get; set; }
        /// <summary> File records </summary>
        public BundledFile[] Files { get; set; }
    }
}
