using System;
using System.Collections;

namespace PrideMex.Util
{
    /// <summary>
    /// Runs the custom installer of an application (in its own AppDomain).
    /// </summary>
    public interface ICustomInstallerHost : IDisposable
    {
        /// <summary>
        /// Installs (or uninstalls) with the installers of the assembly; false if nothing ran.
        /// </summary>
        bool RunInstall(string assembly, string applicationPrivateBase, bool install);
    }

    /// <summary>
    /// Creates the host that runs a custom installer.
    /// </summary>
    public delegate ICustomInstallerHost InstallerHostFactory(AppDomainSetup setup, IDictionary inputProperties);
}
