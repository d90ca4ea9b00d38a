/*
 * Holds a target Guid with a Begin and an End Version, all set once in the constructor and
 * read-only outside the class.
 */
using System;

namespace PrideMex.ApplicationDatabase
{
    internal sealed class VersionRangeAndTargetId
    {
        internal VersionRangeAndTargetId(
            Guid targetId, Version begin, Version end)
        {
            TargetId = targetId;
            Begin = begin;
            End = end;
        }

        internal Version Begin { get; private set; }

        internal Version End { get; private set; }

        internal Guid TargetId { get; private set; }
    }
}
