namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// What identifies an installed version and where it lives.
    /// </summary>
    public interface IJaltetraVersionInfo
    {
        string AppId { get; }

        string Id { get; }

        JaltetraVersionNumber Version { get; }

        bool FullTrustFlag { get; }

        byte TrustLevel { get; }

        int RpvId { get; }
    }
}
