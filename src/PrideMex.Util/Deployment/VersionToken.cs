using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Names a version by id or by its published version number.
    /// </summary>
    [Serializable]
    public class VersionToken
    {
        public string Token { get; set; }

        public VersionTokenType Type { get; set; }
    }
}
