using System.Reflection;
using System.Text;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// Assembly name parts as binding redirects and the application database write them.
    /// </summary>
    public static class AssemblyBindingUtil
    {
        public const string NeutralCulture = "neutral";

        /// <summary>
        /// Lower case hex of the token; "" for none.
        /// </summary>
        public static string PublicKeyTokenToString(byte[] publicKeyToken)
        {
            if (publicKeyToken == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder(publicKeyToken.Length * 2);
            foreach (byte b in publicKeyToken)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The culture name; "neutral" for none.
        /// </summary>
        public static string GetCultureName(AssemblyName assemblyName)
        {
            return string.IsNullOrEmpty(assemblyName.CultureName) ? NeutralCulture : assemblyName.CultureName;
        }
    }
}
