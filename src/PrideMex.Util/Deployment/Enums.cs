using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// How an application request is to be installed. Immediate is the default.
    /// </summary>
    public enum InstallMode
    {
        Immediate = 0,
        Demand,
        MsInstall,
        OneClickDirectory,
        OneClickPlus
    }

    /// <summary>
    /// Trust level of a version or a PAC file. FullTrust is 1; the others are sandbox levels.
    /// </summary>
    public enum TrustLevel : byte
    {
        None = 0,
        FullTrust = 1,
        LocalIntranet = 2,
        Internet = 3
    }

    /// <summary>
    /// Kind of application.
    /// </summary>
    public enum ApplicationType
    {
        Unknown = 0,
        WinForms,
        Wpf,
        Console
    }

    /// <summary>
    /// Release stage of a version.
    /// </summary>
    public enum ReleaseType
    {
        Production = 0,
        Beta,
        Development
    }

    /// <summary>
    /// How an application is launched.
    /// </summary>
    public enum LaunchMode
    {
        Normal = 0,
        Hidden
    }

    /// <summary>
    /// How an application is distributed.
    /// </summary>
    public enum DistributionType
    {
        Public = 0,
        Restricted
    }

    /// <summary>
    /// Process an application runs in.
    /// </summary>
    public enum AppProcessMode
    {
        Shared = 0,
        Isolated
    }

    /// <summary>
    /// Kind of token an <see cref="ApplicationToken"/> holds.
    /// </summary>
    public enum ApplicationTokenType
    {
        AppId,
        ProgId
    }

    /// <summary>
    /// Kind of token a <see cref="VersionToken"/> holds.
    /// </summary>
    public enum VersionTokenType
    {
        VersionId,
        RepositoryPublishedVersion
    }
}
