using System;
using System.Security;

namespace PrideMex.Util
{
    /// <summary>
    /// Parsing of CAS policy XML.
    /// </summary>
    public static class PolicySerialization
    {
        /// <summary>
        /// The element tree of xml; null when it is not well formed.
        /// </summary>
        public static SecurityElement StringToSecurityElement(string xml)
        {
            try
            {
                return SecurityElement.FromString(xml);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ILoggingLevel.Error, "Invalid security policy XML: {0}", ex.Message);
                return null;
            }
        }
    }
}
