using System;
using System.Xml;
using System.Xml.Serialization;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A version of an application.
    /// </summary>
    [Serializable]
    public class JaltetraVersion : IJaltetraVersionInfo
    {
        public string AppId { get; set; }

        /// <summary> Version id (a GUID) </summary>
        public string Id { get; set; }

        public JaltetraVersionNumber Version { get; set; }

        public string MainAssembly { get; set; }

        public string MainClass { get; set; }

        public string Label { get; set; }

        public string Comment { get; set; }

        public string WindowMode { get; set; }

        /// <summary> Id of the PAC file that holds the custom installer, if any </summary>
        public string InstallerFileId { get; set; }

        public bool BlackListFlag { get; set; }

        public bool FullTrustFlag { get; set; }

        public byte TrustLevel { get; set; }

        /// <summary> Redirect policy version id (0 = none) </summary>
        public int RpvId { get; set; }

        public int? WpfEntryToken { get; set; }

        public int? FormsEntryToken { get; set; }

        public ReleaseType ReleaseType { get; set; }

        public JaltetraVersionNumber MinClientVersion { get; set; }

        public JaltetraVersionNumber MaxClientVersion { get; set; }

        /// <summary> The metadata file of the version, if any </summary>
        public JaltetraFile Metadata { get; set; }

        public JaltetraSchedule Schedule { get; set; }

        /// <summary> Additional attributes (name and text) </summary>
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }
    }
}
