using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// A signed security (CAS) policy, identified by its hash token.
    /// </summary>
    [Serializable]
    public class JaltetraSecurityPolicy
    {
        public string HashToken { get; set; }

        public string HashMethod { get; set; }

        public byte[] Signature { get; set; }

        public byte[] Policy { get; set; }

        public int PolicyType { get; set; }
    }
}
