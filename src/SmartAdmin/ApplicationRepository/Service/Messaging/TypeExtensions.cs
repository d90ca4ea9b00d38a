/*
 * Converts the application-repository domain objects to the Schemas contract types used for
 * messaging, and converts them back. Each pair of Convert extension overloads is chosen by the
 * static type of its argument. Composite conversions call the leaf ones, so a description pulls in
 * its security policy, its version manifest with dirs and files, and its redirects, while a
 * version pulls in its client bounds, metadata, version data and schedule. Values the contract
 * carries in simpler form are encoded outbound and decoded inbound: enums as their names, Version
 * objects as dotted text, nullable dates as OLE Automation doubles with 0.0 for none, nullable
 * entry tokens as int.MinValue, and a null file hash as an empty array. No state is shared and
 * call order does not matter, but a null source, or a nested object read without a guard, throws
 * NullReferenceException on its first member access.
 */
using PrideMex.Util;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PrideMex.ApplicationRepository.Service.Messaging
{
    /// <summary>
    /// Application Repository Extensions
    /// </summary>
    internal static class AppRepositoryTypeExtn
    {
        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="securityPolicy">The security policy.</param>
        /// <returns></returns>
        public static Schemas.BlpSecurityPolicy Convert(this JaltetraSecurityPolicy securityPolicy)
        {
            // Copies the four policy fields one to one with no transformation. The inbound
            // overload below mirrors it exactly, so a field added to either type has to be added
            // to both overloads, or it is silently dropped on a round trip.
            return new Schemas.BlpSecurityPolicy()
            {
                HashMethod = securityPolicy.HashMethod,
                Policy = securityPolicy.Policy,
                PolicyType = securityPolicy.PolicyType,
                Signature = securityPolicy.Signature
            };
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="securityPolicy">The security policy.</param>
        /// <returns></returns>
        public static JaltetraSecurityPolicy Convert(this Schemas.BlpSecurityPolicy securityPolicy)
        {
            // Mirror of the outbound policy mapping. Because nothing is encoded, a policy sent out
            // and read back keeps the same HashMethod, Policy, PolicyType and Signature values.
            return new JaltetraSecurityPolicy()
            {
                HashMethod = securityPolicy.HashMethod,
                Policy = securityPolicy.Policy,
                PolicyType = securityPolicy.PolicyType,
                Signature = securityPolicy.Signature
            };
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="appDescription">The application description.</param>
        /// <returns></returns>
        public static Schemas.ApplicationDescription Convert(
                      this ApplicationDescription appDescription)
        {
            // Builds the contract description field by field. Nested parts go through the matching
            // Convert overloads further down, which the compiler picks from each property's static
            // type, so changing a property's type silently changes which overload runs.
            Schemas.ApplicationDescription convertedAppDesc = new Schemas.ApplicationDescription();
            convertedAppDesc.ApplicationId = appDescription.ApplicationId;
            // The enum travels as its member name through ToString, and the inbound overload turns
            // it back with Enum.Parse. Renaming an ApplicationType member therefore breaks
            // messages that still carry the old name.
            convertedAppDesc.AppType = appDescription.AppType.ToString();
            convertedAppDesc.DevStreamFromPath = appDescription.DevStreamFromPath;
            convertedAppDesc.EntryToken = appDescription.EntryToken;
            convertedAppDesc.IsDevApp = appDescription.IsDevApp;
            convertedAppDesc.LaunchMode = appDescription.LaunchMode;
            convertedAppDesc.LocalDirectory = appDescription.LocalDirectory;
            convertedAppDesc.MainAssembly = appDescription.MainAssembly;
            convertedAppDesc.MainClass = appDescription.MainClass;
            convertedAppDesc.MainUIThreadID = appDescription.MainUIThreadID;
            convertedAppDesc.Name = appDescription.Name;

            // The policy is optional. When it is null the contract property is left at its
            // default, because the policy overload would dereference it at once and throw.
            if (appDescription.SecurityPolicy != null)
            {
                convertedAppDesc.SecurityPolicy = Convert(appDescription.SecurityPolicy);
            }
            // Each path string is wrapped in its own ArrayOfString item through the member written
            // @string, the verbatim form needed because string is a C# keyword. A null path list
            // stays unset, while an empty array yields an empty list.
            if (appDescription.PrivateBinPaths != null)
            {
                convertedAppDesc.PrivateBinPaths = new List<Schemas.ArrayOfString>();
                foreach (var path in appDescription.PrivateBinPaths)
                {
                    Schemas.ArrayOfString converted = new Schemas.ArrayOfString();
                    converted.@string = path;
                    convertedAppDesc.PrivateBinPaths.Add(converted);
                }
            }
            convertedAppDesc.ProgId = appDescription.ProgId;
            // ReleaseType also travels by name and is parsed back with Enum.Parse inbound.
            convertedAppDesc.ReleaseType = appDescription.ReleaseType.ToString();
            convertedAppDesc.TrustLevel = appDescription.TrustLevel;
            convertedAppDesc.UsesConfigFile = appDescription.UsesConfigFile;
            convertedAppDesc.Version = appDescription.Version.ToString();
            convertedAppDesc.VersionId = appDescription.VersionId;
            // Called without a null check, so VersionManifest is required. The manifest overload
            // reads its Dirs immediately, and a null manifest throws NullReferenceException.
            convertedAppDesc.VersionManifest = Convert(appDescription.VersionManifest);
            convertedAppDesc.WpfEntryToken = appDescription.WpfEntryToken;
            // The redirect list is always created, so the contract carries an empty list rather
            // than null when the source has none. Inbound, an empty or null list leaves the
            // property at the new object's default instead.
            convertedAppDesc.VersionManifestRedirects = new List<Schemas.VersionManifestRedirects>();
            if (appDescription.VersionManifestRedirects != null)
            {
                foreach (var redirect in appDescription.VersionManifestRedirects)
                {
                    // Each redirect goes through the VersionManifestRedirects overload, which
                    // keeps a null RedirectedVersion or TargetFile as null.
                    convertedAppDesc.VersionManifestRedirects.Add(Convert(redirect));
                }
            }
            return convertedAppDesc;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="appDescription">The application description.</param>
        /// <returns></returns>
        public static ApplicationDescription Convert(
                    this Schemas.ApplicationDescription appDescription)
        {
            // Reverse mapping. Every string-encoded field is parsed, so a contract whose AppType,
            // ReleaseType or Version text is null or invalid throws before the description is
            // returned, rather than yielding a partly filled object.
            ApplicationDescription convertedAppDesc = new ApplicationDescription();
            convertedAppDesc.ApplicationId = appDescription.ApplicationId;
            // This Enum.Parse overload is case-sensitive. The text must match a member name
            // exactly as ToString wrote it, or be a numeric string, otherwise ArgumentException is
            // thrown.
            convertedAppDesc.AppType = (ApplicationType)Enum.Parse(typeof(ApplicationType), appDescription.AppType);
            convertedAppDesc.DevStreamFromPath = appDescription.DevStreamFromPath;
            convertedAppDesc.EntryToken = appDescription.EntryToken;
            convertedAppDesc.IsDevApp = appDescription.IsDevApp;
            convertedAppDesc.LaunchMode = appDescription.LaunchMode;
            convertedAppDesc.LocalDirectory = appDescription.LocalDirectory;
            convertedAppDesc.MainAssembly = appDescription.MainAssembly;
            convertedAppDesc.MainClass = appDescription.MainClass;
            convertedAppDesc.MainUIThreadID = appDescription.MainUIThreadID;
            convertedAppDesc.Name = appDescription.Name;

            // Same optional handling as outbound: a null policy leaves the property unset.
            if (appDescription.SecurityPolicy != null)
            {
                convertedAppDesc.SecurityPolicy = Convert(appDescription.SecurityPolicy);
            }
            // Unwraps each ArrayOfString item back to its string, keeping the item order, and
            // stores the result as an array. A null contract list leaves PrivateBinPaths unset.
            if (appDescription.PrivateBinPaths != null)
            {
                List<string> paths = new List<string>();
                foreach (var path in appDescription.PrivateBinPaths)
                {
                    paths.Add(path.@string);
                }
                convertedAppDesc.PrivateBinPaths = paths.ToArray();
            }
            convertedAppDesc.ProgId = appDescription.ProgId;
            // ReleaseType is parsed by name under the same exact-match rule as AppType.
            convertedAppDesc.ReleaseType = (ReleaseType)Enum.Parse(typeof(ReleaseType), appDescription.ReleaseType);
            convertedAppDesc.TrustLevel = appDescription.TrustLevel;
            convertedAppDesc.UsesConfigFile = appDescription.UsesConfigFile;
            convertedAppDesc.Version = new Version(appDescription.Version);
            convertedAppDesc.VersionId = appDescription.VersionId;
            // VersionManifest is again required. The nested overload reads Dirs from it without a
            // guard.
            convertedAppDesc.VersionManifest = Convert(appDescription.VersionManifest);
            convertedAppDesc.WpfEntryToken = appDescription.WpfEntryToken;

            // Both a null list and an empty list leave VersionManifestRedirects at its default, so
            // an empty list sent outbound does not come back as an empty array.
            if ((appDescription.VersionManifestRedirects != null) &&
                (appDescription.VersionManifestRedirects.Count > 0))
            {
                List<VersionManifestRedirects> versionManifestList = new List<VersionManifestRedirects>();
                foreach (var versionManifest in appDescription.VersionManifestRedirects)
                {
                    // Each redirect is decoded by the inbound redirect overload, which turns empty
                    // version text into a null range.
                    versionManifestList.Add(Convert(versionManifest));
                }
                convertedAppDesc.VersionManifestRedirects = versionManifestList.ToArray();
            }

            return convertedAppDesc;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="versionManifest">The version manifest.</param>
        /// <returns></returns>
        public static Schemas.VersionManifestRedirects Convert(
                        this VersionManifestRedirects versionManifest)
        {
            // RedirectedVersion and TargetFile are optional. A null value on either stays null
            // instead of being passed to a converter.
            Schemas.VersionManifestRedirects convertedManifest = new Schemas.VersionManifestRedirects();
            convertedManifest.RedirectedFileId = versionManifest.RedirectedFileId;
            // The VersionRange is written as its ToString text. The inbound overload hands that
            // text to the VersionRange string constructor, so the two must agree on format.
            convertedManifest.RedirectedVersion = versionManifest.RedirectedVersion == null ? null : versionManifest.RedirectedVersion.ToString();
            // TargetFile goes through whichever Convert overload matches its declared type.
            convertedManifest.TargetFile = versionManifest.TargetFile == null ? null : Convert(versionManifest.TargetFile);
            return convertedManifest;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="versionManifest">The version manifest.</param>
        /// <returns></returns>
        public static VersionManifestRedirects Convert(
                        this Schemas.VersionManifestRedirects versionManifest)
        {
            VersionManifestRedirects convertedManifest = new VersionManifestRedirects();
            convertedManifest.RedirectedFileId = versionManifest.RedirectedFileId;
            // Null and empty text both mean no range. A null RedirectedVersion therefore survives
            // a round trip as null, and "" also comes back as null.
            convertedManifest.RedirectedVersion = string.IsNullOrEmpty(versionManifest.RedirectedVersion) ? null : new VersionRange(versionManifest.RedirectedVersion);
            convertedManifest.TargetFile = versionManifest.TargetFile == null ? null : Convert(versionManifest.TargetFile);
            return convertedManifest;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="versionManifest">The version manifest.</param>
        /// <returns></returns>
        public static Schemas.VersionManifest Convert(this VersionManifest versionManifest)
        {
            // Dirs and Files are converted independently and in order. A null collection leaves
            // the contract list unset, while an empty one becomes an empty list.
            Schemas.VersionManifest convertedVersionManifest = new Schemas.VersionManifest();
            if (versionManifest.Dirs != null)
            {
                convertedVersionManifest.Dirs = new List<Schemas.BlpDir>();
                foreach (var dir in versionManifest.Dirs)
                {
                    convertedVersionManifest.Dirs.Add(Convert(dir));
                }
            }
            if (versionManifest.Files != null)
            {
                convertedVersionManifest.Files = new List<Schemas.BlpFile>();
                foreach (var file in versionManifest.Files)
                {
                    convertedVersionManifest.Files.Add(Convert(file));
                }
            }

            return convertedVersionManifest;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="versionManifest">The version manifest.</param>
        /// <returns></returns>
        public static VersionManifest Convert(this Schemas.VersionManifest versionManifest)
        {
            // Reverse of the manifest mapping. Each collection is gathered in a List and stored as
            // an array in the original order, and a null contract collection leaves the property
            // unset.
            VersionManifest convertedVersionManifest = new VersionManifest();
            if (versionManifest.Dirs != null)
            {
                List<JaltetraDir> dirs = new List<JaltetraDir>();
                foreach (var dir in versionManifest.Dirs)
                {
                    dirs.Add(Convert(dir));
                }
                convertedVersionManifest.Dirs = dirs.ToArray();
            }
            if (versionManifest.Files != null)
            {
                List<JaltetraFile> files = new List<JaltetraFile>();
                foreach (var file in versionManifest.Files)
                {
                    files.Add(Convert(file));
                }
                convertedVersionManifest.Files = files.ToArray();
            }
            return convertedVersionManifest;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraDir">The JALTETRA dir.</param>
        /// <returns></returns>
        public static Schemas.BlpDir Convert(this JaltetraDir jaltetraDir)
        {
            // A directory carries only its AppRelativePath, in both directions.
            Schemas.BlpDir convertedJaltetraDir = new Schemas.BlpDir();
            convertedJaltetraDir.AppRelativePath = jaltetraDir.AppRelativePath;
            return convertedJaltetraDir;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraDir">The JALTETRA dir.</param>
        /// <returns></returns>
        public static JaltetraDir Convert(this Schemas.BlpDir jaltetraDir)
        {
            JaltetraDir convertedJaltetraDir = new JaltetraDir();
            convertedJaltetraDir.AppRelativePath = jaltetraDir.AppRelativePath;
            return convertedJaltetraDir;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraFile">The JALTETRA file.</param>
        /// <returns></returns>
        public static Schemas.BlpFile Convert(this JaltetraFile jaltetraFile)
        {
            // Every field is copied directly except Hash, whose null case is encoded so the
            // contract never carries a null hash.
            Schemas.BlpFile convertedJaltetraFile = new Schemas.BlpFile();
            convertedJaltetraFile.AppRelativePath = jaltetraFile.AppRelativePath;
            convertedJaltetraFile.FullAssemblyName = jaltetraFile.FullAssemblyName;
            convertedJaltetraFile.FullTrustFlag = jaltetraFile.FullTrustFlag;
            convertedJaltetraFile.HashMethod = jaltetraFile.HashMethod;
            // A null hash is sent as an empty byte array. The inbound overload maps an empty array
            // back to null, so Hash null becomes new byte[0], then null again.
            convertedJaltetraFile.Hash = (jaltetraFile.Hash == null) ? new byte[0] : jaltetraFile.Hash;
            convertedJaltetraFile.Id = jaltetraFile.Id;
            convertedJaltetraFile.IsPAC = jaltetraFile.IsPAC;
            convertedJaltetraFile.Length = jaltetraFile.Length;
            convertedJaltetraFile.PreFetch = jaltetraFile.PreFetch;
            convertedJaltetraFile.TrustLevel = jaltetraFile.TrustLevel;
            return convertedJaltetraFile;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraFile">The JALTETRA file.</param>
        /// <returns></returns>
        public static JaltetraFile Convert(this Schemas.BlpFile jaltetraFile)
        {
            // Reverse of the file mapping. Only the hash gets special handling, and the other
            // fields are assigned as received.
            JaltetraFile convertedJaltetraFile = new JaltetraFile();
            convertedJaltetraFile.AppRelativePath = jaltetraFile.AppRelativePath;
            convertedJaltetraFile.FullAssemblyName = jaltetraFile.FullAssemblyName;
            convertedJaltetraFile.FullTrustFlag = jaltetraFile.FullTrustFlag;
            convertedJaltetraFile.HashMethod = jaltetraFile.HashMethod;
            // Only a non-null, zero-length array becomes null. A null hash stays null and a
            // non-empty one is assigned unchanged, so after transport an empty hash and a missing
            // hash look the same.
            convertedJaltetraFile.Hash = (jaltetraFile.Hash != null && jaltetraFile.Hash.Length == 0) ? null : jaltetraFile.Hash;
            convertedJaltetraFile.Id = jaltetraFile.Id;
            convertedJaltetraFile.IsPAC = jaltetraFile.IsPAC;
            convertedJaltetraFile.Length = jaltetraFile.Length;
            convertedJaltetraFile.PreFetch = jaltetraFile.PreFetch;
            convertedJaltetraFile.TrustLevel = jaltetraFile.TrustLevel;
            return convertedJaltetraFile;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraVersionInfo">The JALTETRA version info.</param>
        /// <returns></returns>
        public static Schemas.BlpVersionInfo Convert(this JaltetraVersionInfo jaltetraVersionInfo)
        {
            // Copies the identifying fields and converts the nested Version through its own
            // overload.
            Schemas.BlpVersionInfo convertedJaltetraVersionInfo = new Schemas.BlpVersionInfo();
            convertedJaltetraVersionInfo.AppId = jaltetraVersionInfo.AppId;
            convertedJaltetraVersionInfo.FullTrustFlag = jaltetraVersionInfo.FullTrustFlag;
            convertedJaltetraVersionInfo.TrustLevel = jaltetraVersionInfo.TrustLevel;
            // Version is passed on without a null check, unlike the optional parts of other types.
            convertedJaltetraVersionInfo.Version = Convert(jaltetraVersionInfo.Version);
            return convertedJaltetraVersionInfo;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraVersionInfo">The JALTETRA version info.</param>
        /// <returns></returns>
        public static JaltetraVersionInfo Convert(this Schemas.BlpVersionInfo jaltetraVersionInfo)
        {
            JaltetraVersionInfo convertedJaltetraVersionInfo = new JaltetraVersionInfo();
            convertedJaltetraVersionInfo.AppId = jaltetraVersionInfo.AppId;
            convertedJaltetraVersionInfo.FullTrustFlag = jaltetraVersionInfo.FullTrustFlag;
            convertedJaltetraVersionInfo.TrustLevel = jaltetraVersionInfo.TrustLevel;
            convertedJaltetraVersionInfo.Version = Convert(jaltetraVersionInfo.Version);
            return convertedJaltetraVersionInfo;
        }
        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraVersionNumber">The JALTETRA version number.</param>
        /// <returns></returns>
        public static Schemas.BlpVersionNumber Convert(this JaltetraVersionNumber jaltetraVersionNumber)
        {
            // Copies the Major, Minor, Build and Private components one to one, with no parsing or
            // range checks in either direction.
            Schemas.BlpVersionNumber convertedJaltetraVersionNumber = new Schemas.BlpVersionNumber();
            convertedJaltetraVersionNumber.Build = jaltetraVersionNumber.Build;
            convertedJaltetraVersionNumber.Major = jaltetraVersionNumber.Major;
            convertedJaltetraVersionNumber.Minor = jaltetraVersionNumber.Minor;
            convertedJaltetraVersionNumber.Private = jaltetraVersionNumber.Private;
            return convertedJaltetraVersionNumber;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraVersionNumber">The JALTETRA version number.</param>
        /// <returns></returns>
        public static JaltetraVersionNumber Convert(this Schemas.BlpVersionNumber jaltetraVersionNumber)
        {
            JaltetraVersionNumber convertedJaltetraVersionNumber = new JaltetraVersionNumber();
            convertedJaltetraVersionNumber.Build = jaltetraVersionNumber.Build;
            convertedJaltetraVersionNumber.Major = jaltetraVersionNumber.Major;
            convertedJaltetraVersionNumber.Minor = jaltetraVersionNumber.Minor;
            convertedJaltetraVersionNumber.Private = jaltetraVersionNumber.Private;
            return convertedJaltetraVersionNumber;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraFileVersion">The JALTETRA file version.</param>
        /// <returns></returns>
        public static Schemas.BlpFileVersion Convert(this JaltetraFileVersion jaltetraFileVersion)
        {
            // Builds the contract from the file and the version info, each through its own
            // overload.
            Schemas.BlpFileVersion convertedJaltetraFileVersion = new Schemas.BlpFileVersion();
            convertedJaltetraFileVersion.File = Convert(jaltetraFileVersion.File);
            // The explicit cast to JaltetraVersionInfo makes the compiler choose that overload for
            // Version, rather than one picked from the property's declared type.
            convertedJaltetraFileVersion.Version = Convert((JaltetraVersionInfo)jaltetraFileVersion.Version);
            return convertedJaltetraFileVersion;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraFileVersion">The JALTETRA file version.</param>
        /// <returns></returns>
        public static JaltetraFileVersion Convert(this Schemas.BlpFileVersion jaltetraFileVersion)
        {
            // Version is converted before File, since C# evaluates arguments left to right, and
            // the constructor takes the version first and the file second.
            JaltetraFileVersion convertedJaltetraFileVersion = new JaltetraFileVersion(Convert(jaltetraFileVersion.Version), Convert(jaltetraFileVersion.File));
            return convertedJaltetraFileVersion;
        }
        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraApplication">The JALTETRA application.</param>
        /// <returns></returns>
        public static Schemas.BlpApplication Convert(this JaltetraApplication jaltetraApplication)
        {
            // AppLaunchMode, AppType, DistributionType and ProcessMode travel as enum names and
            // are parsed back inbound by exact name.
            Schemas.BlpApplication convertedJaltetraApplication = new Schemas.BlpApplication();
            convertedJaltetraApplication.AppId = jaltetraApplication.AppId;
            convertedJaltetraApplication.AppLaunchMode = jaltetraApplication.AppLaunchMode.ToString();
            convertedJaltetraApplication.AppType = jaltetraApplication.AppType.ToString();
            convertedJaltetraApplication.AssociatedTask = jaltetraApplication.AssociatedTask;
            convertedJaltetraApplication.AutoUpdate = jaltetraApplication.AutoUpdate;
            convertedJaltetraApplication.Description = jaltetraApplication.Description;
            convertedJaltetraApplication.DistributionType = jaltetraApplication.DistributionType.ToString();
            // A missing date is sent as 0.0. Otherwise ToOADate gives the day count as a double,
            // where the fraction is the time of day; for example, noon adds 0.5 to the whole day
            // number.
            convertedJaltetraApplication.LastAccessDate =
               (jaltetraApplication.LastAccessDate == null) ?
               0.0 : jaltetraApplication.LastAccessDate.Value.ToOADate();
            // Same encoding as LastAccessDate, with 0.0 standing for no entry date.
            convertedJaltetraApplication.LastEntryDate =
               (jaltetraApplication.LastEntryDate == null) ?
               0.0 : jaltetraApplication.LastEntryDate.Value.ToOADate();
            convertedJaltetraApplication.Mnemonic = jaltetraApplication.Mnemonic;
            convertedJaltetraApplication.Name = jaltetraApplication.Name;
            convertedJaltetraApplication.Owner = jaltetraApplication.Owner;
            convertedJaltetraApplication.ProcessMode = jaltetraApplication.ProcessMode.ToString();
            convertedJaltetraApplication.ProgId = jaltetraApplication.ProgId;
            return convertedJaltetraApplication;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraApplication">The JALTETRA application.</param>
        /// <returns></returns>
        public static JaltetraApplication Convert(this Schemas.BlpApplication jaltetraApplication)
        {
            JaltetraApplication convertedJaltetraApplication = new JaltetraApplication();
            convertedJaltetraApplication.AppId = jaltetraApplication.AppId;
            // Each enum text must name a member of its type, or Enum.Parse throws before the
            // application object is returned.
            convertedJaltetraApplication.AppLaunchMode = (LaunchMode)Enum.Parse(typeof(LaunchMode), jaltetraApplication.AppLaunchMode);
            convertedJaltetraApplication.AppType = (ApplicationType)Enum.Parse(typeof(ApplicationType), jaltetraApplication.AppType);
            convertedJaltetraApplication.AssociatedTask = jaltetraApplication.AssociatedTask;
            convertedJaltetraApplication.AutoUpdate = jaltetraApplication.AutoUpdate;
            convertedJaltetraApplication.Description = jaltetraApplication.Description;
            convertedJaltetraApplication.DistributionType = (DistributionType)Enum.Parse(typeof(DistributionType), jaltetraApplication.DistributionType);
            // 0.0 is read as no date, so a DateTime whose OA value is exactly 0.0 comes back as
            // null. FromOADate rounds to the millisecond, so finer ticks are lost on a round trip.
            convertedJaltetraApplication.LastAccessDate =
               (jaltetraApplication.LastAccessDate != 0.0) ?
               DateTime.FromOADate(jaltetraApplication.LastAccessDate) : (DateTime?)null;
            // Decoded the same way as LastAccessDate.
            convertedJaltetraApplication.LastEntryDate =
               (jaltetraApplication.LastEntryDate != 0.0) ?
               DateTime.FromOADate(jaltetraApplication.LastEntryDate) : (DateTime?)null;
            convertedJaltetraApplication.Mnemonic = jaltetraApplication.Mnemonic;
            convertedJaltetraApplication.Name = jaltetraApplication.Name;
            convertedJaltetraApplication.Owner = jaltetraApplication.Owner;
            convertedJaltetraApplication.ProcessMode = (AppProcessMode)Enum.Parse(typeof(AppProcessMode), jaltetraApplication.ProcessMode);
            convertedJaltetraApplication.ProgId = jaltetraApplication.ProgId;
            return convertedJaltetraApplication;
        }
        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraVersion">The JALTETRA version.</param>
        /// <returns></returns>
        public static Schemas.BlpVersion Convert(this JaltetraVersion jaltetraVersion)
        {
            // Builds the contract version. Optional parts are guarded, and nullable entry tokens
            // are encoded with a sentinel because the contract fields are plain ints.
            Schemas.BlpVersion convertedJaltetraVersion = new Schemas.BlpVersion();
            convertedJaltetraVersion.AppId = jaltetraVersion.AppId;
            convertedJaltetraVersion.BlackListFlag = jaltetraVersion.BlackListFlag;
            convertedJaltetraVersion.Comment = jaltetraVersion.Comment;
            // A null token is sent as int.MinValue, for example FormsEntryToken null becomes
            // -2147483648. The inbound overload maps that value back to null, so a real token
            // equal to int.MinValue cannot be sent.
            convertedJaltetraVersion.FormsEntryToken = jaltetraVersion.FormsEntryToken.HasValue ?
                                                    jaltetraVersion.FormsEntryToken.Value : int.MinValue;
            convertedJaltetraVersion.FullTrustFlag = jaltetraVersion.FullTrustFlag;
            convertedJaltetraVersion.Id = jaltetraVersion.Id;
            convertedJaltetraVersion.Label = jaltetraVersion.Label;
            convertedJaltetraVersion.MainAssembly = jaltetraVersion.MainAssembly;
            convertedJaltetraVersion.MainClass = jaltetraVersion.MainClass;
            // Client version bounds and metadata are optional. Each is converted only when
            // present, otherwise the contract property keeps its default.
            if (jaltetraVersion.MaxClientVersion != null)
            {
                convertedJaltetraVersion.MaxClientVersion = Convert(jaltetraVersion.MaxClientVersion);
            }
            if (jaltetraVersion.Metadata != null)
            {
                convertedJaltetraVersion.Metadata = Convert(jaltetraVersion.Metadata);
            }
            if (jaltetraVersion.MinClientVersion != null)
            {
                convertedJaltetraVersion.MinClientVersion = Convert(jaltetraVersion.MinClientVersion);
            }
            convertedJaltetraVersion.ReleaseType = jaltetraVersion.ReleaseType.ToString();
            // Only three values of the schedule are copied: its type name, its duration in ticks
            // and its first trigger time as an OA double.
            if (jaltetraVersion.Schedule != null)
            {
                convertedJaltetraVersion.Schedule = new Schemas.Schedule();
                convertedJaltetraVersion.Schedule.ScheduleType = jaltetraVersion.Schedule.ScheduleType.ToString();
                convertedJaltetraVersion.Schedule.DurationTimeSpanTicks = jaltetraVersion.Schedule.DurationTimeSpanTicks;
                // FirstTrigger is not nullable, so no 0.0 marker applies. Its value is always
                // encoded as a date.
                convertedJaltetraVersion.Schedule.FirstTrigger = jaltetraVersion.Schedule.FirstTrigger.ToOADate();
            }
            convertedJaltetraVersion.TrustLevel = jaltetraVersion.TrustLevel;
            // Version is converted without a guard, so a version must carry its Version part.
            convertedJaltetraVersion.Version = Convert(jaltetraVersion.Version);
            convertedJaltetraVersion.WindowMode = jaltetraVersion.WindowMode;
            // Same int.MinValue encoding as FormsEntryToken.
            convertedJaltetraVersion.WpfEntryToken = jaltetraVersion.WpfEntryToken.HasValue ?
                                                        jaltetraVersion.WpfEntryToken.Value : int.MinValue;
            return convertedJaltetraVersion;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="jaltetraVersion">The JALTETRA version.</param>
        /// <returns></returns>
        public static JaltetraVersion Convert(this Schemas.BlpVersion jaltetraVersion)
        {
            // Reverse mapping. Sentinels and enum names are decoded, and empty text in Metadata.Id
            // or ScheduleType is treated as absence.
            JaltetraVersion convertedJaltetraVersion = new JaltetraVersion();
            convertedJaltetraVersion.AppId = jaltetraVersion.AppId;
            convertedJaltetraVersion.BlackListFlag = jaltetraVersion.BlackListFlag;
            convertedJaltetraVersion.Comment = jaltetraVersion.Comment;
            // int.MinValue is the no-token marker written by the outbound overload, so it becomes
            // null here.
            convertedJaltetraVersion.FormsEntryToken = (jaltetraVersion.FormsEntryToken == int.MinValue) ?
                                                    (int?)null : jaltetraVersion.FormsEntryToken;
            convertedJaltetraVersion.FullTrustFlag = jaltetraVersion.FullTrustFlag;
            convertedJaltetraVersion.Id = jaltetraVersion.Id;
            convertedJaltetraVersion.Label = jaltetraVersion.Label;
            convertedJaltetraVersion.MainAssembly = jaltetraVersion.MainAssembly;
            convertedJaltetraVersion.MainClass = jaltetraVersion.MainClass;
            if (jaltetraVersion.MaxClientVersion != null)
            {
                convertedJaltetraVersion.MaxClientVersion = Convert(jaltetraVersion.MaxClientVersion);
            }
            // A metadata object whose Id is the empty string is treated as absent and leaves
            // Metadata unset.
            if (jaltetraVersion.Metadata != null && jaltetraVersion.Metadata.Id != "")
            {
                convertedJaltetraVersion.Metadata = Convert(jaltetraVersion.Metadata);
            }
            if (jaltetraVersion.MinClientVersion != null)
            {
                convertedJaltetraVersion.MinClientVersion = Convert(jaltetraVersion.MinClientVersion);
            }
            // ReleaseType text must match a member name exactly.
            convertedJaltetraVersion.ReleaseType = (ReleaseType)Enum.Parse(typeof(ReleaseType), jaltetraVersion.ReleaseType);
            // An empty ScheduleType string, like a null schedule, leaves Schedule unset.
            if (jaltetraVersion.Schedule != null && jaltetraVersion.Schedule.ScheduleType != "")
            {
                // The parsed type picks the concrete schedule class. For example, "Weekly" creates
                // a WeeklySchedule, and the shared fields are filled in after the switch.
                switch ((ScheduleType)Enum.Parse(typeof(ScheduleType), jaltetraVersion.Schedule.ScheduleType))
                {
                    case ScheduleType.Startup:
                        convertedJaltetraVersion.Schedule = new SmartHostStartupSchedule();
                        break;
                    case ScheduleType.Daily:
                        convertedJaltetraVersion.Schedule = new DailySchedule();
                        break;
                    case ScheduleType.Monthly:
                        convertedJaltetraVersion.Schedule = new MonthlySchedule();
                        break;
                    case ScheduleType.None:
                        convertedJaltetraVersion.Schedule = new NoneSchedule();
                        break;
                    case ScheduleType.Once:
                        convertedJaltetraVersion.Schedule = new OnceSchedule();
                        break;
                    case ScheduleType.OnUserLogon:
                        convertedJaltetraVersion.Schedule = new UserLogonSchedule();
                        break;
                    case ScheduleType.Weekly:
                        convertedJaltetraVersion.Schedule = new WeeklySchedule();
                        break;
                    case ScheduleType.OnIdle:
                        convertedJaltetraVersion.Schedule = new IdleTimeSchedule();
                        break;
                }
                // ScheduleType is parsed a second time and assigned explicitly on the new
                // instance. The duration ticks and the first trigger, decoded from its OA double,
                // are then copied onto it.
                convertedJaltetraVersion.Schedule.ScheduleType = (ScheduleType)Enum.Parse(typeof(ScheduleType), jaltetraVersion.Schedule.ScheduleType);
                convertedJaltetraVersion.Schedule.DurationTimeSpanTicks = jaltetraVersion.Schedule.DurationTimeSpanTicks;
                convertedJaltetraVersion.Schedule.FirstTrigger = DateTime.FromOADate(jaltetraVersion.Schedule.FirstTrigger);
            }
            convertedJaltetraVersion.TrustLevel = jaltetraVersion.TrustLevel;
            convertedJaltetraVersion.Version = Convert(jaltetraVersion.Version);
            convertedJaltetraVersion.WindowMode = jaltetraVersion.WindowMode;
            // Mirror of the outbound WpfEntryToken encoding: int.MinValue becomes null.
            convertedJaltetraVersion.WpfEntryToken = (jaltetraVersion.WpfEntryToken == int.MinValue) ?
                                                    (int?)null : jaltetraVersion.WpfEntryToken;
            return convertedJaltetraVersion;
        }
        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="forcedVersion">The forced version.</param>
        /// <returns></returns>
        public static Schemas.ForcedVersion Convert(this ForcedVersion forcedVersion)
        {
            // Both fields are assigned directly without conversion.
            Schemas.ForcedVersion convertedForcedVersion = new Schemas.ForcedVersion();
            convertedForcedVersion.IsLatestPreferred = forcedVersion.IsLatestPreferred;
            convertedForcedVersion.Version = forcedVersion.Version;
            return convertedForcedVersion;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="forcedVersion">The forced version.</param>
        /// <returns></returns>
        public static ForcedVersion Convert(this Schemas.ForcedVersion forcedVersion)
        {
            // The constructor takes the version first and the preference flag second.
            ForcedVersion convertedForcedVersion = new ForcedVersion(forcedVersion.Version, forcedVersion.IsLatestPreferred);
            return convertedForcedVersion;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="appRequest">The application request.</param>
        /// <returns></returns>
        public static Schemas.AppRequest Convert(this AppRequest appRequest)
        {
            // InstallMode travels as its enum name and UserTime as an OA double. UserTime is not
            // nullable, so no 0.0 marker is used here.
            Schemas.AppRequest convertedAppRequest = new Schemas.AppRequest();
            convertedAppRequest.AllowedVersion = appRequest.AllowedVersion;
            convertedAppRequest.InstallMode = appRequest.InstallMode.ToString();
            convertedAppRequest.ProgId = appRequest.ProgId;
            convertedAppRequest.UserTime = appRequest.UserTime.ToOADate();
            return convertedAppRequest;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="appRequest">The application request.</param>
        /// <returns></returns>
        public static AppRequest Convert(this Schemas.AppRequest appRequest)
        {
            // Arguments go to the constructor in the order ProgId, AllowedVersion, InstallMode,
            // UserTime. Enum.Parse and FromOADate run first and throw before any object is built
            // if the text or the number is invalid.
            AppRequest convertedAppRequest = new AppRequest(appRequest.ProgId, appRequest.AllowedVersion, (InstallMode)Enum.Parse(typeof(InstallMode), appRequest.InstallMode), DateTime.FromOADate(appRequest.UserTime));
            return convertedAppRequest;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="globDomainAssmb">The glob domain assemb.</param>
        /// <returns></returns>
        public static Schemas.GlobalDomainAssemblies Convert(this GlobalDomainAssemblies globDomainAssmb)
        {
            // Both lists are always created, so the contract never carries null Files or
            // Redirects, even when the source has none.
            Schemas.GlobalDomainAssemblies convertedGlobalAssmbs = new Schemas.GlobalDomainAssemblies();
            convertedGlobalAssmbs.Files = new List<Schemas.BlpFile>();
            if (globDomainAssmb.Files != null)
            {
                foreach (var file in globDomainAssmb.Files)
                {
                    convertedGlobalAssmbs.Files.Add(Convert(file));
                }
            }
            convertedGlobalAssmbs.Redirects = new List<Schemas.VersionRedirectInfo>();
            if (globDomainAssmb.Redirects != null)
            {
                foreach (var redirect in globDomainAssmb.Redirects)
                {
                    convertedGlobalAssmbs.Redirects.Add(Convert(redirect));
                }
            }
            return convertedGlobalAssmbs;
        }

        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="globDomainAssmb">The glob domain assemb.</param>
        /// <returns></returns>
        public static GlobalDomainAssemblies Convert(this Schemas.GlobalDomainAssemblies globDomainAssmb)
        {
            // Unlike the outbound direction, a null contract list leaves the property unset, and
            // results are stored as List instances rather than arrays.
            GlobalDomainAssemblies convertedGlobalAssmbs = new GlobalDomainAssemblies();
            if (globDomainAssmb.Files != null)
            {
                List<JaltetraFile> files = new List<JaltetraFile>();
                foreach (var file in globDomainAssmb.Files)
                {
                    files.Add(Convert(file));
                }
                convertedGlobalAssmbs.Files = files;
            }
            if (globDomainAssmb.Redirects != null)
            {
                List<VersionRedirectInfo> redirects = new List<VersionRedirectInfo>();
                foreach (var redirect in globDomainAssmb.Redirects)
                {
                    redirects.Add(Convert(redirect));
                }
                convertedGlobalAssmbs.Redirects = redirects;
            }
            return convertedGlobalAssmbs;
        }

        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="jaltetraAppVersions">The JALTETRA application versions.</param>
        /// <returns></returns>
        public static Schemas.BlpAppVersions Convert(this JaltetraAppVersions jaltetraAppVersions)
        {
            // Application and Versions are optional and converted only when present. Otherwise the
            // contract keeps its defaults.
            Schemas.BlpAppVersions convertedJaltetraAppVers = new Schemas.BlpAppVersions();
            if (jaltetraAppVersions.Application != null)
            {
                convertedJaltetraAppVers.Application = jaltetraAppVersions.Application.Convert();
            }
            if (jaltetraAppVersions.Versions != null)
            {
                // Select maps each element through the JaltetraVersion overload, the only one
                // returning Schemas.BlpVersion. The List constructor runs this once, keeping the
                // version order.
                convertedJaltetraAppVers.Versions =
                          new List<Schemas.BlpVersion>(
                              jaltetraAppVersions.Versions.Select(v => v.Convert())
                          );
            }
            return convertedJaltetraAppVers;
        }
        /// <summary>
        /// Converts to a contract type.
        /// </summary>
        /// <param name="verRedirInfo">The ver redir info.</param>
        /// <returns></returns>
        public static Schemas.VersionRedirectInfo Convert(this VersionRedirectInfo verRedirInfo)
        {
            // Each Version field is sent as dotted text or null, and NewVersionFile goes through
            // the overload matching its type. OldVersionPattern is copied unchanged.
            Schemas.VersionRedirectInfo convertedVerRedirInfo = new Schemas.VersionRedirectInfo();
            convertedVerRedirInfo.NewVersion = verRedirInfo.NewVersion == null ? null :
                                                        verRedirInfo.NewVersion.ToString();
            convertedVerRedirInfo.NewVersionFile = verRedirInfo.NewVersionFile == null ? null :
                                                        verRedirInfo.NewVersionFile.Convert();
            convertedVerRedirInfo.OldVersionPattern = verRedirInfo.OldVersionPattern;
            convertedVerRedirInfo.OldVersionRangeBegin = verRedirInfo.OldVersionRangeBegin == null ? null :
                                                        verRedirInfo.OldVersionRangeBegin.ToString();
            convertedVerRedirInfo.OldVersionRangeEnd = verRedirInfo.OldVersionRangeEnd == null ? null :
                                                        verRedirInfo.OldVersionRangeEnd.ToString();
            return convertedVerRedirInfo;
        }
        /// <summary>
        /// Converts from a contract type.
        /// </summary>
        /// <param name="verRedirInfo">The ver redir info.</param>
        /// <returns></returns>
        public static VersionRedirectInfo Convert(this Schemas.VersionRedirectInfo verRedirInfo)
        {
            VersionRedirectInfo convertedVersionRedirectInfo =
              new VersionRedirectInfo(
                verRedirInfo.OldVersionPattern,
                string.IsNullOrEmpty(verRedirInfo.OldVersionRangeBegin) ? null : new Version(verRedirInfo.OldVersionRangeBegin),
                string.IsNullOrEmpty(verRedirInfo.OldVersionRangeEnd) ? null : new Version(verRedirInfo.OldVersionRangeEnd),
                string.IsNullOrEmpty(verRedirInfo.NewVersion) ? null : new Version(verRedirInfo.NewVersion),
                verRedirInfo.NewVersionFile == null ? null : verRedirInfo.NewVersionFile.Convert()
              );
            return convertedVersionRedirectInfo;
        }
    }
}
