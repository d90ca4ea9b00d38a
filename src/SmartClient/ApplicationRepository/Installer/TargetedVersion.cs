/*
 * Immutable value that identifies a target version by a Version plus an optional rpv id, together
 * with a security policy token and prohibited and requires-install flags. The string form is built
 * once in the constructor, and the hash code is derived from it. Equality compares all five parts.
 * The ordering operators and CompareTo use only the version and then the rpv id. As a result, two
 * values that differ only in flags or token compare as 0 but are not equal.
 */
using System;

namespace PrideMex.ApplicationRepository
{
    internal struct TargetedVersion : IComparable<TargetedVersion>
    {
        private readonly Version _version;
        private readonly int _rpvId;
        private readonly string _asString;
        private readonly bool _isProhibited;
        private readonly bool _requiresInstall;
        private readonly int _hashcode;
        private readonly string _securityPolicyHashToken;

        public TargetedVersion(Version version, int rpvId, string securityPolicyHashToken, bool isProhibited, bool requiresInstall)
        {
            // A null version would break the string form and every comparison, so it is rejected
            // up front.
            if (version == null) throw new ArgumentException("Version cannot be null", "version");
            _version = version;
            // Every negative rpv id is stored as -1, so values built with -1 and -5 are equal and
            // both report no valid rpv id.
            _rpvId = rpvId >= 0 ? rpvId : -1;
            _securityPolicyHashToken = securityPolicyHashToken;
            _asString = string.Format(
                "{0}{1}{2}{3}{4}",
                isProhibited ? "n" : "",
                _version,
                GetRpvSuffix(rpvId),
                requiresInstall ? ";i" : "",
                GetSecurityPolicSuffix(securityPolicyHashToken));
            _isProhibited = isProhibited;
            _requiresInstall = requiresInstall;
            _hashcode = _asString.GetHashCode();
        }

        public TargetedVersion(Version version, int rpvId, string securityPolicyHashToken)
            : this(version, rpvId, securityPolicyHashToken, false, false)
        {
        }

        public TargetedVersion(Version version, int rpvId)
            : this(version, rpvId, null, false, false)
        {
        }

        public TargetedVersion(Version version)
            : this(version, -1, null, false, false)
        {
        }

        public string SecurityPolicyHashToken
        {
            get
            {
                return _securityPolicyHashToken;
            }
        }

        public bool HasValidRpvId
        {
            get { return _rpvId >= 0; }
        }

        public Version Version
        {
            get { return _version; }
        }

        public int RpvId
        {
            get
            {
                // Callers must check HasValidRpvId first; reading this without a valid id throws.
                if (_rpvId < 0) throw new ArgumentException("rpvId cannot be less that 0", "rpvId");
                return _rpvId;
            }
        }

        public bool IsProhibited
        {
            get { return _isProhibited; }
        }

        public bool RequiresInstall
        {
            get { return _requiresInstall; }
        }

        public override bool Equals(object obj)
        {
            try
            {
                // The cast throws for a null or for any other type. Both cases land in the catch
                // and yield false.
                return this == (TargetedVersion)obj;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A null or empty token adds nothing, so both give the same string and hash even though ==
        /// treats them as different.
        /// </summary>
        public static string GetSecurityPolicSuffix(string securityPolicyHashToken)
        {
            if (string.IsNullOrEmpty(securityPolicyHashToken))
                return "";
            return string.Format(";p{0}", securityPolicyHashToken);
        }

        public static string GetRpvSuffix(int rpvId)
        {
            if (rpvId < 0)
                return "";
            return string.Format(";r{0}", rpvId);
        }

        public override string ToString()
        {
            return _asString;
        }

        public override int GetHashCode()
        {
            return _hashcode;
        }

        public static bool operator <(TargetedVersion tv1, TargetedVersion tv2)
        {
            // Ordering uses the stored rpv id, so a value without one (-1) sorts before any value
            // with the same version and an id of 0 or more.
            return tv1.Version < tv2.Version || (tv1.Version == tv2.Version && tv1._rpvId < tv2._rpvId);
        }

        public static bool operator >(TargetedVersion tv1, TargetedVersion tv2)
        {
            return tv1.Version > tv2.Version || (tv1.Version == tv2.Version && tv1._rpvId > tv2._rpvId);
        }

        public static bool operator !=(TargetedVersion tv1, TargetedVersion tv2)
        {
            return
                (tv1.Version != tv2.Version) ||
                (tv1._rpvId != tv2._rpvId) ||
                (tv1.IsProhibited != tv2.IsProhibited) ||
                (tv1.RequiresInstall != tv2.RequiresInstall) ||
                (tv1.SecurityPolicyHashToken != tv2.SecurityPolicyHashToken);
        }

        public static bool operator ==(TargetedVersion tv1, TargetedVersion tv2)
        {
            return
                (tv1.Version == tv2.Version) &&
                (tv1._rpvId == tv2._rpvId) &&
                (tv1.IsProhibited == tv2.IsProhibited) &&
                (tv1.RequiresInstall == tv2.RequiresInstall) &&
                (tv1.SecurityPolicyHashToken == tv2.SecurityPolicyHashToken);
        }

        public static bool operator <=(TargetedVersion tv1, TargetedVersion tv2)
        {
            return tv1 < tv2 || tv1 == tv2;
        }

        public static bool operator >=(TargetedVersion tv1, TargetedVersion tv2)
        {
            return tv1 > tv2 || tv1 == tv2;
        }


        /// <summary>
        /// Built from the ordering operators only, so the result ignores flags and token.
        /// </summary>
        public int CompareTo(TargetedVersion other)
        {
            if (other > this)
                return -1;
            if (this > other)
                return 1;
            return 0;
        }
    }
}
