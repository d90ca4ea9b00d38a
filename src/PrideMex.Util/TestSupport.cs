namespace PrideMex.Util
{
    /// <summary>
    /// Switches used by tests.
    /// </summary>
    public static class TestSupport
    {
        /// <summary>Makes version selection find no runnable version.</summary>
        public static bool IsTestingNoRunnableVersion { get; set; }
    }
}
