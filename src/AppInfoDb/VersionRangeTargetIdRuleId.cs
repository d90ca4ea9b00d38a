using PrideMex.Util.AssemblyBinding;

namespace PrideMex.ApplicationDatabase
{
    /// <summary>
    /// Glue object for mapping version, rule on a target app.
    /// </summary>
    internal class VersionRangeTargetIdRuleId
    {
        internal VersionRange VersionRange { get; set; }

        internal long RuleId { get; set; }

        internal string TargetId { get; set; }
    }
}
