/*
 * Loads a whole configuration file into an XmlDocument and turns each dependentAssembly element
 * that has both an identity and a redirect into a DependentAssembly. Attribute values are copied
 * as raw strings, without validation, so version ranges are parsed later by whoever consumes the
 * result.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// Reads the binding redirects of an application configuration file.
    /// </summary>
    public static class ConfigFileUtil
    {
        private const string AsmV1 = "urn:schemas-microsoft-com:asm.v1";

        /// <summary>
        /// The dependentAssembly elements of configuration/runtime/assemblyBinding that have both an
        /// assemblyIdentity and a bindingRedirect. <paramref name="hasAssemblyBinding"/> tells whether
        /// the file has an assemblyBinding section at all.
        /// </summary>
        public static IList<DependentAssembly> ExtractAssemblyBinding(TextReader reader, out bool hasAssemblyBinding)
        {
            var result = new List<DependentAssembly>();
            var document = new XmlDocument();
            document.Load(reader);

            var ns = new XmlNamespaceManager(document.NameTable);
            // Only assemblyBinding and its children are in the asm.v1 namespace; configuration and
            // runtime are not. XPath matches namespaced elements only through a prefix, which is
            // why those steps carry "asm:".
            ns.AddNamespace("asm", AsmV1);

            XmlNodeList bindings = document.SelectNodes("/configuration/runtime/asm:assemblyBinding", ns);
            // This is true as soon as any assemblyBinding section exists, even when none of its
            // entries qualify. Every such section is scanned, not only the first.
            hasAssemblyBinding = bindings.Count > 0;

            foreach (XmlElement binding in bindings)
            {
                foreach (XmlElement dependent in binding.SelectNodes("asm:dependentAssembly", ns))
                {
                    var identity = dependent.SelectSingleNode("asm:assemblyIdentity", ns) as XmlElement;
                    var redirect = dependent.SelectSingleNode("asm:bindingRedirect", ns) as XmlElement;
                    if (identity == null || redirect == null)
                    {
                        continue;
                    }

                    result.Add(new DependentAssembly
                    {
                        AssemblyIdentity = new AssemblyIdentity
                        {
                            Name = identity.GetAttribute("name"),
                            Culture = identity.HasAttribute("culture") ? identity.GetAttribute("culture") : AssemblyBindingUtil.NeutralCulture,
                            PublicKeyToken = identity.GetAttribute("publicKeyToken")
                        },
                        BindingRedirect = new BindingRedirect
                        {
                            OldVersion = redirect.GetAttribute("oldVersion"),
                            NewVersion = redirect.GetAttribute("newVersion")
                        }
                    });
                }
            }

            return result;
        }
    }
}
