using System;
using System.IO;
using System.Reflection;
using PrideMex.Util.AssemblyBinding;

namespace PrideMex.Util
{
    /// <summary>
    /// Layout of the private assembly cache (PAC): &lt;Name&gt;/&lt;Version&gt;_&lt;Culture&gt;_&lt;PublicKeyToken&gt;/&lt;Name&gt;.dll,
    /// with an empty culture for neutral assemblies.
    /// </summary>
    public static class PrivateAssemblyCache
    {
        /// <summary>
        /// The path of an assembly relative to the PAC root; null when the name has no version.
        /// </summary>
        public static string BuildRelativeAsmPath(string fullAssemblyName)
        {
            if (string.IsNullOrEmpty(fullAssemblyName))
            {
                return null;
            }
            var name = new AssemblyName(fullAssemblyName);
            if (name.Version == null)
            {
                return null;
            }

            string folder = name.Version + "_" + name.CultureName + "_" + AssemblyBindingUtil.PublicKeyTokenToString(name.GetPublicKeyToken());
            return Path.Combine(name.Name, folder, name.Name + ".dll");
        }
    }
}
