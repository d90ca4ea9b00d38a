/*
 * Checks a list of redirect rules once, in the constructor, and keeps them for rewriting version
 * manifests. Checking stops at the first bad rule, which sets IsValid and ErrorMessage; rules
 * before it stay in _rules, but ApplyTo then refuses to run. ApplyTo replaces each manifest file
 * covered by a rule with that rule's target, appends the targets' additional files, drops
 * duplicate ids, and reports every replacement.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PrideMex.Util.Deployment;

namespace PrideMex.Util.AssemblyBinding
{
    /// <summary>
    /// The rules of a redirect policy version, checked once, applied to version manifests.
    /// </summary>
    public class ValidatedBindingRedirectRules
    {
        /// <summary>
        /// Rules with the same identity never share a source version, and the identity decides
        /// which rules can match at all. So for any one file at most one rule matches.
        /// </summary>
        private readonly List<ValidRule> _rules = new List<ValidRule>();

        public ValidatedBindingRedirectRules(BindingRedirectRule[] rules)
        {
            IsValid = true;
            foreach (BindingRedirectRule rule in rules)
            {
                // Validation runs before ValidRule is built, because ValidRule parses
                // TargetFile.FullAssemblyName.
                string error = Validate(rule);
                if (error != null)
                {
                    IsValid = false;
                    ErrorMessage = error;
                    return;
                }

                var validRule = new ValidRule(rule);
                foreach (ValidRule other in _rules)
                {
                    if (other.Identity.Equals(validRule.Identity) && other.Overlaps(validRule))
                    {
                        IsValid = false;
                        ErrorMessage = string.Format("Redirect rules for {0} have overlapping source versions", validRule.Identity);
                        return;
                    }
                }
                _rules.Add(validRule);
            }
        }

        public bool IsValid { get; private set; }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Replaces every manifest file that a rule redirects by the rule's target (adding the target's
        /// additional files) and reports each replacement. The given manifest is left unchanged.
        /// </summary>
        public void ApplyTo(VersionManifest manifest, out VersionManifest updated, out VersionManifestRedirects[] redirects)
        {
            if (!IsValid)
            {
                throw new InvalidOperationException(ErrorMessage);
            }

            var found = new List<VersionManifestRedirects>();
            // When nothing is redirected, the caller gets back the very same manifest instance.
            updated = manifest;
            if (manifest == null || manifest.Files == null)
            {
                redirects = found.ToArray();
                return;
            }

            var files = new List<JaltetraFile>();
            // Ids compare ignoring case, so two files redirected to one target leave a single copy
            // of it. Files with a null id are always kept.
            var ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var added = new List<JaltetraFile>();
            foreach (JaltetraFile file in manifest.Files)
            {
                JaltetraFile replacement = file;
                if (!string.IsNullOrEmpty(file.FullAssemblyName))
                {
                    var identity = AssemblyIdentity.FromFullAssemblyName(file.FullAssemblyName);
                    Version version = new AssemblyName(file.FullAssemblyName).Version;
                    foreach (ValidRule rule in _rules)
                    {
                        VersionRange source = rule.Identity.Equals(identity) ? rule.FindSource(version) : null;
                        // A file whose id equals the target's id is neither replaced nor reported,
                        // even when its version lies in a source range.
                        if (source != null && !string.Equals(file.Id, rule.Target.Id, StringComparison.OrdinalIgnoreCase))
                        {
                            replacement = rule.Target;
                            found.Add(new VersionManifestRedirects
                            {
                                RedirectedFileId = file.Id,
                                RedirectedVersion = source,
                                TargetFile = rule.Target
                            });
                            // Additional files are gathered here and appended after all manifest
                            // entries. They also go through the id check, so a file already
                            // present is not added twice.
                            added.AddRange(rule.AdditionalFiles);
                            break;
                        }
                    }
                }

                if (replacement.Id == null || ids.Add(replacement.Id))
                {
                    files.Add(replacement);
                }
            }

            foreach (JaltetraFile file in added)
            {
                if (file.Id == null || ids.Add(file.Id))
                {
                    files.Add(file);
                }
            }

            redirects = found.ToArray();
            if (redirects.Length > 0)
            {
                // The new manifest keeps the original Dirs. When no redirect was found, the
                // rebuilt file list is not used.
                updated = new VersionManifest { Files = files.ToArray(), Dirs = manifest.Dirs };
            }
        }

        private static string Validate(BindingRedirectRule rule)
        {
            if (rule.TargetFile == null || string.IsNullOrEmpty(rule.TargetFile.FullAssemblyName))
            {
                return "Redirect rule has no target assembly";
            }
            if (rule.RedirectSources == null || rule.RedirectSources.Length == 0)
            {
                return string.Format("Redirect rule to {0} has no source versions", rule.TargetFile.FullAssemblyName);
            }
            foreach (VersionRange source in rule.RedirectSources)
            {
                if (source == null || source.Begin == null || source.End == null || source.Begin > source.End)
                {
                    return string.Format("Redirect rule to {0} has an invalid source version range", rule.TargetFile.FullAssemblyName);
                }
            }
            return null;
        }

        private sealed class ValidRule
        {
            internal ValidRule(BindingRedirectRule rule)
            {
                Target = rule.TargetFile;
                Identity = AssemblyIdentity.FromFullAssemblyName(rule.TargetFile.FullAssemblyName);
                Sources = rule.RedirectSources;
                // A null list becomes an empty array, so the AddRange in ApplyTo is never given
                // null.
                AdditionalFiles = rule.AdditionalFiles ?? new JaltetraFile[0];
            }

            internal JaltetraFile Target { get; private set; }

            internal AssemblyIdentity Identity { get; private set; }

            internal VersionRange[] Sources { get; private set; }

            internal JaltetraFile[] AdditionalFiles { get; private set; }

            internal VersionRange FindSource(Version version)
            {
                foreach (VersionRange source in Sources)
                {
                    if (source.Contains(version))
                    {
                        return source;
                    }
                }
                return null;
            }

            /// <summary>
            /// True when any source range of one rule shares a version with any source range of the
            /// other.
            /// </summary>
            internal bool Overlaps(ValidRule other)
            {
                foreach (VersionRange source in Sources)
                {
                    foreach (VersionRange otherSource in other.Sources)
                    {
                        if (source.Overlaps(otherSource))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
