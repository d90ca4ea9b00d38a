using System;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Names an application by id or by ProgId.
    /// </summary>
    [Serializable]
    public class ApplicationToken
    {
        public string Token { get; set; }

        public ApplicationTokenType Type { get; set; }
    }
}
