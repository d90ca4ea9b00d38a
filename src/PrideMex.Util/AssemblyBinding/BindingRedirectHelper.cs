using System;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// Helpers for the private assembly cache folder names.
    /// </summary>
    public static class BindingRedirectHelper
    {
        /// <summary>
        /// Splits a cache folder token "version_culture_publicKeyToken" (culture empty for neutral,
        /// e.g. "1.0.0.0__b77a5c561934e089"). False if the token is not of that form.
        /// </summary>
        public static bool SplitVersionCultureToken(string token, out string culture, out Version version, out string publicKeyToken)
        {
            culture = null;
            version = null;
            publicKeyToken = null;

            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            string[] parts = token.Split('_');
            if (parts.Length != 3)
            {
                return false;
            }

            Version parsed;
            if (!Version.TryParse(parts[0], out parsed))
            {
                return false;
            }

            foreach (char c in parts[2])
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }
            if (parts[2].Length % 2 != 0)
            {
                return false;
            }

            version = parsed;
            culture = parts[1].Length == 0 ? AssemblyBindingUtil.NeutralCulture : parts[1];
            publicKeyToken = parts[2];
            return true;
        }
    }
}
