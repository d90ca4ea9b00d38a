/*
 * Identifies an assembly without its version, built from a full assembly name through
 * AssemblyName. Equality and hashing ignore case, treat a null or empty culture as "neutral", and
 * treat a null token as empty.
 */
using System;
using System.Reflection;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// An assembly regardless of its version: name, culture and public key token (compared ignoring case).
    /// </summary>
    [Serializable]
    public class AssemblyIdentity
    {
        public string Name { get; set; }

        /// <summary> Culture name, "neutral" for none </summary>
        public string Culture { get; set; }

        /// <summary> Public key token in hex, "" for none </summary>
        public string PublicKeyToken { get; set; }

        public static AssemblyIdentity FromFullAssemblyName(string fullAssemblyName)
        {
            var name = new AssemblyName(fullAssemblyName);
            return new AssemblyIdentity
            {
                Name = name.Name,
                Culture = AssemblyBindingUtil.GetCultureName(name),
                PublicKeyToken = AssemblyBindingUtil.PublicKeyTokenToString(name.GetPublicKeyToken())
            };
        }

        public override bool Equals(object obj)
        {
            var other = obj as AssemblyIdentity;
            return other != null
                && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(NormalCulture(Culture), NormalCulture(other.Culture), StringComparison.OrdinalIgnoreCase)
                && string.Equals(PublicKeyToken ?? "", other.PublicKeyToken ?? "", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applies the same culture and token normalisation as Equals, so a null Culture and
        /// "neutral" hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? "")
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(NormalCulture(Culture))
                ^ StringComparer.OrdinalIgnoreCase.GetHashCode(PublicKeyToken ?? "");
        }

        /// <summary>
        /// An empty token prints as "null", as in "Foo, Culture=neutral, PublicKeyToken=null".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}, Culture={1}, PublicKeyToken={2}", Name, NormalCulture(Culture),
                string.IsNullOrEmpty(PublicKeyToken) ? "null" : PublicKeyToken);
        }

        private static string NormalCulture(string culture)
        {
            return string.IsNullOrEmpty(culture) ? AssemblyBindingUtil.NeutralCulture : culture;
        }
    }
}
