namespace PrideMex.Util
{
    /// <summary>
    /// Category of a notable log event; SDK clients send it as an integer.
    /// </summary>
    public enum ILoggingCategory
    {
        LogHostHiEventNoLongerActive = 1,
        LogHostAppInfoDbCorruptionFound = 2,
        BundleStructureProblem = 3,
        BundleStructureIgnored = 4
    }

    /// <summary>
    /// Log host event categories.
    /// </summary>
    public static class Category
    {
        public const ILoggingCategory LogHostHiEventNoLongerActive = ILoggingCategory.LogHostHiEventNoLongerActive;
        public const ILoggingCategory LogHostAppInfoDbCorruptionFound = ILoggingCategory.LogHostAppInfoDbCorruptionFound;
    }

    /// <summary>
    /// Smart client event categories.
    /// </summary>
    public static class SmartClientLogCategory
    {
        public const ILoggingCategory BundleStructureProblem = ILoggingCategory.BundleStructureProblem;
        public const ILoggingCategory BundleStructureIgnored = ILoggingCategory.BundleStructureIgnored;
    }
}
