namespace PrideMex.Util.Log
{
    /// <summary>
    /// The logging levels under the names the download code uses.
    /// </summary>
    public static class SeverityCategory
    {
        public const ILoggingLevel Information = ILoggingLevel.Information;
        public const ILoggingLevel Error = ILoggingLevel.Error;
    }
}
