using System;
using System.IO;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Everything needed to run one version of an application: where it is, what it runs,
    /// with which files, redirects and security policy.
    /// </summary>
    [Serializable]
    public class ApplicationDescription
    {
        protected string[] _privateBinPaths;
        protected InstallMode _installMode;
        protected string _localDirectory;
        protected string _mainAssembly;

        public ApplicationDescription()
        {
        }

        public ApplicationDescription(JaltetraApplication application, JaltetraVersion version, VersionManifest versionManifest,
                                      string localDirectory, bool isDevApp, string devStreamPath,
                                      VersionManifestRedirects[] versionManifestRedirects)
        {
            ApplicationId = application.AppId;
            Name = application.Name;
            ProgId = application.ProgId;
            AppType = application.AppType;
            LaunchMode = application.AppLaunchMode.ToString();

            VersionId = version.Id;
            Version = version.Version;
            RpvId = version.RpvId;
            MainClass = version.MainClass;
            ReleaseType = version.ReleaseType;
            TrustLevel = version.TrustLevel;
            IsFullTrust = version.FullTrustFlag;
            EntryToken = version.FormsEntryToken ?? 0;
            WpfEntryToken = version.WpfEntryToken ?? 0;
            InstallerFileId = version.InstallerFileId;
            _mainAssembly = version.MainAssembly;

            _localDirectory = localDirectory;
            IsDevApp = isDevApp;
            DevStreamFromPath = devStreamPath;
            VersionManifest = versionManifest;
            VersionManifestRedirects = versionManifestRedirects;
            UsesConfigFile = HasConfigFile(versionManifest, _mainAssembly);
        }

        public string ApplicationId { get; set; }

        public string VersionId { get; set; }

        public string Name { get; set; }

        public string ProgId { get; set; }

        public System.Version Version { get; set; }

        /// <summary> Redirect policy version id (0 = none) </summary>
        public int RpvId { get; set; }

        public ApplicationType AppType { get; set; }

        public ReleaseType ReleaseType { get; set; }

        /// <summary> The application's <see cref="Deployment.LaunchMode"/> as text </summary>
        public string LaunchMode { get; set; }

        public string MainAssembly
        {
            get { return _mainAssembly; }
            set { _mainAssembly = value; }
        }

        public string MainClass { get; set; }

        /// <summary> Forms entry point token (0 = none) </summary>
        public int EntryToken { get; set; }

        /// <summary> WPF entry point token (0 = none) </summary>
        public int WpfEntryToken { get; set; }

        public uint MainUIThreadID { get; set; }

        public byte TrustLevel { get; set; }

        public bool IsFullTrust { get; set; }

        public string InstallerFileId { get; set; }

        /// <summary> The directory the version is installed in </summary>
        public string LocalDirectory
        {
            get { return _localDirectory; }
            set { _localDirectory = value; }
        }

        public bool IsDevApp { get; set; }

        /// <summary> For a development application: where its files are streamed from </summary>
        public string DevStreamFromPath { get; set; }

        /// <summary> Whether the manifest holds a configuration file for the main assembly </summary>
        public bool UsesConfigFile { get; set; }

        public string[] PrivateBinPaths
        {
            get { return _privateBinPaths; }
            set { _privateBinPaths = value; }
        }

        public VersionManifest VersionManifest { get; set; }

        public VersionManifestRedirects[] VersionManifestRedirects { get; set; }

        public JaltetraSecurityPolicy SecurityPolicy { get; set; }

        private static bool HasConfigFile(VersionManifest manifest, string mainAssembly)
        {
            if (manifest == null || manifest.Files == null || string.IsNullOrEmpty(mainAssembly))
            {
                return false;
            }

            string configName = mainAssembly + ".config";
            foreach (JaltetraFile file in manifest.Files)
            {
                if (file.AppRelativePath != null &&
                    string.Equals(Path.GetFileName(file.AppRelativePath), configName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
