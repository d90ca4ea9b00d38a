/*
 * Edits the .NET code access security User policy level by adding, replacing or removing named
 * permission sets and code groups whose names start with JALTETRA_DEV_ or JALTETRA_SC_, then
 * saving the level. Each public method creates a CasPolAppDomain, which is a child AppDomain with
 * legacy security policy switched on. It runs the matching Internal method there through a
 * serializable Request and unloads the domain when the using block ends. The child domain's
 * constructor first copies the logger sink and three proxy ports into that domain's statics, and
 * ReplaceToken later substitutes those ports into policy XML. Additions follow one order: load the
 * User level, strip prefixed entries, add permission sets, add code groups, then save.
 */
namespace PrideMex.ApplicationRepository
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Policy;
    using System.Xml;

    using PrideMex.Util;

    /// <summary>
    /// Every member here is static, apart from the nested CasPolAppDomain. The public methods are
    /// entry points from the caller's domain, and the Internal methods are what run inside the
    /// child domain.
    /// </summary>
    public sealed class CASPolicyConfig
    {
        #region Constants

        /// <summary>
        /// Name given to the code group added for a development assembly. It starts with
        /// JALTETRA_DEV_, so both RemoveScUserCasPolicy(true) and the next
        /// InternalSetDevAppCasPolicy call remove it.
        /// </summary>
        internal const string DevAppCodeGroupName = "JALTETRA_DEV_Sandbox";
        /// <summary>
        /// Name of the permission set copied from the SC set for development. Its JALTETRA_DEV_
        /// prefix makes it removable in the same way as the code group.
        /// </summary>
        internal const string DevAppPermSetName = "JALTETRA_DEV_Permset";
        /// <summary>
        /// Filled by string.Format in InternalSetDevAppCasPolicy: {0} is the code group name, {1}
        /// is the URL the membership condition matches (the assembly path passed in), and {2} is
        /// the named permission set the group grants. Exclusive means code matched by this group
        /// receives no other grant from the User level.
        /// </summary>
        internal const string DevAppCasPolTemplate = @"
<CodeGroup class=""System.Security.Policy.UnionCodeGroup, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089""
  version=""1"" Attributes=""Exclusive"" Name=""{0}""
  Description=""Code group for Talrotro development"" >
  <IMembershipCondition class=""System.Security.Policy.UrlMembershipCondition, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089""
    version=""1""
    Url=""{1}""/>
  <PermissionSet class=""System.Security.NamedPermissionSet""
    version=""1""
    Name=""{2}""/>
</CodeGroup>
";

        // Constants used by pre 2007.3.0 installers
        internal const string JaltetraScPermsetName_new = "JALTETRA_SC_Permset_Default";
        /// <summary>
        /// Legacy SC permission set name. It starts with JALTETRA_SC_, so
        /// RemoveScUserCasPolicy(false) and SetScUserCasPolicy_new both clear it, and
        /// InternalSetDevAppCasPolicy copies from this set or from the _new one.
        /// </summary>
        internal const string JaltetraScPermsetName_old = "JALTETRA_SC_Sandbox";
        /// <summary>
        /// Code group name that SetScUserCasPolicy_old uses for the legacy permission-set-only
        /// format.
        /// </summary>
        internal const string JaltetraScRootCodeGroupName_old = "JALTETRA_SC_RootCodeGroup";
              
        //c:\\ not using Environment.SpecialFolder.% MSDN says Win98 doesnt have c:\Documents and settings folder.
        internal const string JaltetraScCasPolOverrideFilePath = @"c:\JaltetraScCasPolOverride.xml";

        #endregion // Constants

        #region Public Structures

        /// <summary>
        /// Structure to encapsulate the appdomain creation.
        /// </summary>  
        internal class CasPolAppDomain : IDisposable
        {
            /// <summary>
            /// Void-returning delegates named Func. Inside this class they hide System.Func, so Run
            /// takes a method with no return value and two to four arguments.
            /// </summary>
            public delegate void Func<T1, T2>(T1 arg1, T2 arg2);
            public delegate void Func<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
            public delegate void Func<T1, T2, T3, T4>(T1 arg1, T2 arg2, T3 arg3, T4 arg4);

            /// <summary>
            /// Child domain created once per instance; it lives until Dispose unloads it.
            /// </summary>
            private readonly AppDomain _domain;

            public AppDomain Domain
            {
                get { return _domain; }
            }

            public CasPolAppDomain()
            {
                var casPolAppDomainSetup = new AppDomainSetup
                    {
                        // Port the parent Application base (needed for the exes in executables folder to properly operate in debug env)
                        ApplicationBase = AppDomain.CurrentDomain.BaseDirectory
                    };

                // Private assemblies are looked up in the folder that holds this assembly, not in
                // the parent's base directory.
                casPolAppDomainSetup.PrivateBinPath = Path.GetDirectoryName(GetType().Assembly.Location);
                // Any non-null PrivateBinPathProbe value removes ApplicationBase from the probe
                // list, so only PrivateBinPath is searched for private assemblies.
                casPolAppDomainSetup.PrivateBinPathProbe = "Exclude ApplicationBase";
                // The legacy CAS policy calls used later, PolicyHierarchy and SavePolicyLevel,
                // need this switch under .NET 4. It applies only to the new domain.
                casPolAppDomainSetup.SetCompatibilitySwitches(new[] { "NetFx40_LegacySecurityPolicy" });
                _domain = AppDomain.CreateDomain("SetCasPol", null, casPolAppDomainSetup);
                // Statics are per AppDomain, so the new domain starts with zero ports and its own
                // logger sink. InitAppDomain runs inside it to copy the current domain's values
                // before any Internal method reads them.
                Run<LoggerSink, uint, uint, uint>(InitAppDomain, Logger.LoggerSink, ProxyPorts.SecureProxyPort, ProxyPorts.HttpProxyPort, ProxyPorts.HFNProxyPort);
            }

            public void Dispose()
            {
                // Unloading discards the domain together with any policy objects edited there.
                // Callers wrap the instance in using, so this also runs when a callback throws.
                AppDomain.Unload(_domain);
                GC.Collect();
            }

            /// <summary>
            /// Packs the method and its arguments into a Request and runs Request.Execute inside
            /// the child domain. DoCallBack returns only after the callback finishes, and
            /// exceptions thrown there come back through this call, which is what
            /// SetScUserCasPolicyNoThrow catches.
            /// </summary>
            public void Run<T1, T2>(Func<T1, T2> func, T1 arg1, T2 arg2)
            {
                _domain.DoCallBack(new Request<T1, T2>(func, arg1, arg2).Execute);
            }

            public void Run<T1, T2, T3>(Func<T1, T2, T3> func, T1 arg1, T2 arg2, T3 arg3)
            {
                _domain.DoCallBack(new Request<T1, T2, T3>(func, arg1, arg2, arg3).Execute);
            }

            public void Run<T1, T2, T3, T4>(Func<T1, T2, T3, T4> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
            {
                _domain.DoCallBack(new Request<T1, T2, T3, T4>(func, arg1, arg2, arg3, arg4).Execute);
            }

            /// <summary>
            /// Runs inside the child domain. A null sink leaves Logger.LoggerSink as it was in that
            /// domain, while the ports are always copied.
            /// </summary>
            private static void InitAppDomain(LoggerSink loggerSink, uint secureProxyPort, uint httpProxyPort, uint hfnProxyPort)
            {
                if (loggerSink != null)
                {
                    Logger.LoggerSink = loggerSink;
                }
                SecureProxyPort = secureProxyPort;
                HttpProxyPort = httpProxyPort;
                HFNProxyPort = hfnProxyPort;
            }

            /// <summary>
            /// Serializable so the delegate and its arguments can be carried into the child domain
            /// when DoCallBack invokes Execute, since this struct is the delegate's target. The
            /// three- and four-argument forms work the same way.
            /// </summary>
            [Serializable]
            private struct Request<T1, T2>
            {
                private readonly Func<T1, T2> _func;
                private readonly T1 _arg1;
                        private readonly T2 _arg2;

                public Request(Func<T1, T2> func, T1 arg1, T2 arg2)
                {
                    _func = func;
                    _arg1 = arg1;
                    _arg2 = arg2;
                }

                /// <summary>
                /// Runs on the child domain's side and calls the wrapped method with the stored
                /// arguments.
                /// </summary>
                public void Execute()
                {
                    _func(_arg1, _arg2);
                }
            }

            [Serializable]
            private struct Request<T1, T2, T3>
            {
                private readonly Func<T1, T2, T3> _func;
                private readonly T1 _arg1;
                private readonly T2 _arg2;
                private readonly T3 _arg3;

                public Request(Func<T1, T2, T3> func, T1 arg1, T2 arg2, T3 arg3)
                {
                    _func = func;
                    _arg1 = arg1;
                    _arg2 = arg2;
                    _arg3 = arg3;
                }

                public void Execute()
                {
                    _func(_arg1, _arg2, _arg3);
                }
            }

            [Serializable]
            private struct Request<T1, T2, T3, T4>
            {
                private readonly Func<T1, T2, T3, T4> _func;
                private readonly T1 _arg1;
                private readonly T2 _arg2;
                private readonly T3 _arg3;
                private readonly T4 _arg4;

                public Request(Func<T1, T2, T3, T4> func, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
                {
                    _func = func;
                    _arg1 = arg1;
                    _arg2 = arg2;
                    _arg3 = arg3;
                    _arg4 = arg4;
                }

                public void Execute()
                {
                    _func(_arg1, _arg2, _arg3, _arg4);
                }
            }
        }

        #endregion // Public Structures

        #region Public Properties

        /// <summary>
        /// The localhost proxy to support RCS 2.4 and later communication using TCP tunnelling.
        /// </summary>
        /// 
        private static uint SecureProxyPort { get; set; }

        /// <summary>
        /// The localhost proxy to support download FILE transfers from the Talrotro RCS.
        /// </summary>
        /// 
        private static uint HttpProxyPort { get; set; }

        /// <summary>
        /// The localhost proxy to support download FILE transfers from the Talrotro RCS.
        /// </summary>
        /// 
        private static uint HFNProxyPort { get; set; }
        #endregion // Public Properties

        #region Public methods

        /// <summary>
        /// Give trust on an application being deployed for development.
        /// </summary>
        /// <param name="devAppAsmPath">The path to assmebly file.</param>
        /// <param name="trustLevel">The trust level.</param>

        public static void SetDevAppCasPolicy(string devAppAsmPath, byte trustLevel)
        {
            using (var casPolAppDomain = new CasPolAppDomain())
            {
                // The child domain is unloaded when the using block ends, whether or not the
                // callback threw.
                casPolAppDomain.Run<string, byte>(InternalSetDevAppCasPolicy, devAppAsmPath, trustLevel);
            }
        }

        /// <summary>
        /// Removes the development code groups and permission sets.
        /// </summary>

        public static void RemoveDevAppCasPolicy()
        {
            using (var casPolAppDomain = new CasPolAppDomain())
            {
                // There are no arguments to pass, so the static method goes to DoCallBack directly
                // instead of through Run.
                casPolAppDomain.Domain.DoCallBack(InternalRemoveDevAppCasPolicy);
            }
        }

        /// <summary>
        /// Set CasPol for SC application indentified by appid in non-remotable format.
        /// This method throws upon failure.
        /// USED PRIOR TO 2007.3.0.0
        /// </summary>
        /// <param name="strCasPol">The permset to import</param>
        /// <param name="sandboxDir">The '<><sandboxDir>\*' to used as app config file url to get the config sandbox</param>

        public static void SetScUserCasPolicy(string strCasPol, string sandboxDir)
        {
            using (var casPolAppDomain = new CasPolAppDomain())
            {
                // Exceptions raised in the child domain surface here, which gives the throwing
                // behaviour documented above.
                casPolAppDomain.Run<string, string>(InternalSetScUserCasPolicy, strCasPol, sandboxDir);
            }
        }

        /// <summary>
        /// Set CasPol for SC application indentified by appid in non-remotable format.
        /// This method handles errors only and not throw the exception back.  So, you can call this method
        /// from non try-catch blocks or some act rather asynchronously.
        /// USED PRIOR TO 2007.3.0.0
        /// </summary>
        /// <param name="strCasPol">The permset to import</param>
        /// <param name="sandboxDir">The '<><sandboxDir>\*' to used as app config file url to get the config sandbox</param>

        public static bool SetScUserCasPolicyNoThrow(string strCasPol, string sandboxDir)
        {
            try
            {
                SetScUserCasPolicy(strCasPol, sandboxDir);
            }
            catch (Exception exp)
            {
                // Any exception, from creating the domain or from editing policy, is logged and
                // turned into false. True means one of the two set paths reached SavePolicyLevel.
                Logger.LogException(exp);
                return false;
            }
            return true;
        }
        #endregion  // Public methods

        #region Internal Methods (Public methods directry do AppDomain switching and this should be used directly only internally ?)

        internal static void InternalSetDevAppCasPolicy(string devAppAsmPath, byte trustLevel)
        {
            // Serialises edits of the User level among threads in this AppDomain; the other
            // Internal methods take the same lock.
            lock (_syncObj)
            {
                PolicyLevel userPolicyLevel = GetPolicyLevel("User");

                // First, remove the ones we might have already set
                List<CodeGroup> foundCodeGroups = new List<CodeGroup>();
                String codeGroupPrefix = "JALTETRA_DEV_";
                // Matches are collected first and removed afterwards, so the loop does not change
                // what it is walking. This clears both the JALTETRA_DEV_Sandbox group and
                // JALTETRA_DEV_Permset left by an earlier call.
                foreach (CodeGroup codeGrp in userPolicyLevel.RootCodeGroup.Children)
                {
                    if (codeGrp.Name.StartsWith(codeGroupPrefix))
                    {
                        foundCodeGroups.Add(codeGrp);
                    }
                }
                foreach (CodeGroup codeGrp in foundCodeGroups)
                {
                    userPolicyLevel.RootCodeGroup.RemoveChild(codeGrp);
                }
                List<NamedPermissionSet> foundNamedPerms = new List<NamedPermissionSet>();
                foreach (NamedPermissionSet namedPerm in userPolicyLevel.NamedPermissionSets)
                {
                    if (namedPerm.Name.StartsWith(codeGroupPrefix))
                    {
                        foundNamedPerms.Add(namedPerm);
                    }
                }
                foreach (NamedPermissionSet namedPerm in foundNamedPerms)
                {
                    userPolicyLevel.RemoveNamedPermissionSet(namedPerm);
                }

                // Now find the JALTETRA_SC_Sandbox permission set
                // The following is done for backwards compat only
                bool foundNamedPerm = false;
                // Only the first set carrying either SC name is copied under the DEV name. The
                // break prevents a second AddNamedPermissionSet with that same name.
                foreach (NamedPermissionSet namedPerm in userPolicyLevel.NamedPermissionSets)
                {
                    if (namedPerm.Name == JaltetraScPermsetName_old || namedPerm.Name == JaltetraScPermsetName_new)
                    {
                        foundNamedPerm = true;
                        NamedPermissionSet newNamedPerm = new NamedPermissionSet(DevAppPermSetName, namedPerm);
                        userPolicyLevel.AddNamedPermissionSet(newNamedPerm);
                        break;
                    }
                }
                // Throwing here skips SavePolicyLevel, so the saved policy stays as it was. The
                // in-memory removals above vanish when the domain is unloaded.
                if (!foundNamedPerm)
                {
                    throw new ApplicationException(
                        string.Format(
                            "Permissionset '{0}' or '{1}' not found.",
                            JaltetraScPermsetName_old,
                            JaltetraScPermsetName_new));
                }


                // ... and add fresh code groups.

                // Now create a new code-group for our application.
                // Yep, that's right, we're giving your application the same permissions as the
                // Talrotro SmartClient Sandbox.  This allows you to debug your application
                // against Test/Stage QA systems.

                string codeGroupXmlForDev = string.Format(
                    DevAppCasPolTemplate,
                    DevAppCodeGroupName,
                    devAppAsmPath,
                    DevAppPermSetName);
                // The formatted XML names the group DevAppCodeGroupName, matches the URL given in
                // devAppAsmPath, and refers by name to the permission set added just above.
                SecurityElement se =
                    PolicySerialization.StringToSecurityElement(codeGroupXmlForDev);
                // The match-all condition and empty grant only satisfy the constructor. FromXml
                // replaces them with the condition, permission set, name and Exclusive attribute
                // from the XML.
                UnionCodeGroup newCodeGroup = new UnionCodeGroup(
                    new AllMembershipCondition(),
                    new PolicyStatement(new PermissionSet(PermissionState.None)));

                newCodeGroup.FromXml(se);
                userPolicyLevel.RootCodeGroup.AddChild(newCodeGroup);

                // Writes the level to the user's policy store. Nothing is persisted before this
                // line.
                SecurityManager.SavePolicyLevel(userPolicyLevel);
            }
        }

        /// <summary>
        /// Expect to run in a internal appdomain. Remove the permissions granted for development.
        /// </summary>

        internal static void InternalRemoveDevAppCasPolicy()
        {
            lock (_syncObj)
            {
                // Removes every User-level code group and named permission set whose name starts
                // with JALTETRA_DEV_, and saves only if something was removed.
                RemoveScUserCasPolicy(true);
            }
        }

        /// <summary>
        /// Used by code that is on RCM downloadable site. Break this method into more methods so we do as less 
        /// redundant operation as possible.
        /// </summary>
        /// <param name="strCasPol">The permset to import</param>
        /// <param name="sandboxDir">The '<><sandboxDir>\*' to used as app config file url to get the config sandbox</param>
        internal static void InternalSetScUserCasPolicy(string strCasPol, string sandboxDir)
        {
            // A null strCasPol fails here with NullReferenceException before the empty check.
            // Trimming also lets the StartsWith test below see the first tag.
            strCasPol = strCasPol.Trim();
            if (String.IsNullOrEmpty(strCasPol))
            {
                throw new ArgumentException("CAS Policy is empty!");
            }

            // Replace token and set cas policy.
            strCasPol = ReplaceToken(strCasPol, sandboxDir, SecureProxyPort, HttpProxyPort, HFNProxyPort);

            // Token replacement happens before the lock and uses the ports that InitAppDomain set
            // in this domain.
            lock (_syncObj)
            {
                // Text starting with <PermissionSet is the legacy single-permission-set format,
                // and anything else is treated as a CASPolicy document. The test is
                // case-sensitive.
                if (strCasPol.StartsWith("<PermissionSet"))
                {
                    Logger.WriteLine(ILoggingLevel.Info, "Setting User level CAS permission");
                    // Every JALTETRA_SC_ entry is cleared first because the fixed names used next,
                    // JALTETRA_SC_RootCodeGroup and JALTETRA_SC_Sandbox, may already exist from an
                    // earlier call.
                    RemoveScUserCasPolicy(false);
                    SetScUserCasPolicy_old(JaltetraScRootCodeGroupName_old, JaltetraScPermsetName_old, strCasPol, sandboxDir);
                }
                else
                {
                    Logger.WriteLine(ILoggingLevel.Info, "Setting User level CAS policy for {0}", sandboxDir);
                    // SetScUserCasPolicy_new does its own removal of JALTETRA_SC_ entries.
                    SetScUserCasPolicy_new(strCasPol);
                }

                Logger.WriteLine(ILoggingLevel.Info, "User level CAS policy successfully set for {0}", sandboxDir);
            }
        }

        /// <summary>
        /// Expects an XML document whose root element is CASPolicy and whose children are CodeGroup
        /// and PermissionSet elements, each with a Name attribute. Callers hold _syncObj, because
        /// this method takes no lock of its own.
        /// </summary>
        internal static void SetScUserCasPolicy_new(string strCasPol)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(strCasPol);

            Dictionary<string, SecurityElement> codeGroups =
                new Dictionary<string, SecurityElement>();
            Dictionary<string, SecurityElement> permSets =
                new Dictionary<string, SecurityElement>();

            // A document with any other root gives null here, and the loop then throws
            // NullReferenceException.
            XmlElement root = doc["CASPolicy"];
            foreach (XmlNode node in root.ChildNodes)
            {
                XmlElement elem = node as XmlElement;
                // Comments, text and other non-element nodes are skipped. Elements with any other
                // name fall through both branches and are ignored.
                if (elem == null)
                {
                    continue;
                }
                if (elem.Name == "CodeGroup")
                {
                    // A missing Name attribute throws NullReferenceException, and a repeated name
                    // makes Dictionary.Add throw ArgumentException. In both cases the policy is
                    // untouched, since parsing finishes before the User level is loaded.
                    string name = elem.Attributes["Name"].Value;
                    SecurityElement codeGroupElem = PolicySerialization.StringToSecurityElement(elem.OuterXml);
                    if (codeGroupElem == null)
                    {
                        throw new ApplicationException("Invalid CodeGroup in CASPolicy - " + name);
                    }
                    codeGroups.Add(name, codeGroupElem);
                }
                else if (elem.Name == "PermissionSet")
                {
                    string name = elem.Attributes["Name"].Value;
                    SecurityElement permSetElem = PolicySerialization.StringToSecurityElement(elem.OuterXml);
                    if (permSetElem == null)
                    {
                        throw new ApplicationException("Invalid PermissionSet in CASPolicy - " + name);
                    }
                    permSets.Add(name, permSetElem);
                }
            }

            // From here the same strip-then-add sequence as InternalSetDevAppCasPolicy runs, using
            // the JALTETRA_SC_ prefix.
            PolicyLevel userPolicyLevel = GetPolicyLevel("User");

            // First, remove the ones we might have already set
            String codeGroupPrefix = "JALTETRA_SC_";

            List<CodeGroup> foundCodeGroups = new List<CodeGroup>();
            foreach (CodeGroup codeGrp in userPolicyLevel.RootCodeGroup.Children)
            {
                if (codeGrp.Name.StartsWith(codeGroupPrefix))
                {
                    foundCodeGroups.Add(codeGrp);
                }
            }
            foreach (CodeGroup codeGrp in foundCodeGroups)
            {
                userPolicyLevel.RootCodeGroup.RemoveChild(codeGrp);
            }
            List<NamedPermissionSet> foundNamedPerms = new List<NamedPermissionSet>();
            foreach (NamedPermissionSet namedPerm in userPolicyLevel.NamedPermissionSets)
            {
                if (namedPerm.Name.StartsWith(codeGroupPrefix))
                {
                    foundNamedPerms.Add(namedPerm);
                }
            }
            foreach (NamedPermissionSet namedPerm in foundNamedPerms)
            {
                userPolicyLevel.RemoveNamedPermissionSet(namedPerm);
            }

            // Permission sets go in before code groups, so a group that names a set finds it
            // already in the level. A set name that lacks the prefix survives the removal above,
            // and AddNamedPermissionSet rejects a second set with that name.
            foreach (string permSetName in permSets.Keys)
            {
                // For example, <PermissionSet Name="JALTETRA_SC_Net" ...> becomes a set named
                // JALTETRA_SC_Net whose contents come from FromXml.
                NamedPermissionSet newNamedPerm = new NamedPermissionSet(permSetName, PermissionState.None);
                newNamedPerm.FromXml(permSets[permSetName]);
                userPolicyLevel.AddNamedPermissionSet(newNamedPerm);
            }

            foreach (string codeGroupName in codeGroups.Keys)
            {
                UnionCodeGroup newCodeGroup = new UnionCodeGroup(
                    new AllMembershipCondition(),
                    new PolicyStatement(new PermissionSet(PermissionState.None)));

                // The dictionary key is not applied to the group; FromXml takes the name from the
                // element's Name attribute, which holds the same value.
                newCodeGroup.FromXml(codeGroups[codeGroupName]);
                userPolicyLevel.RootCodeGroup.AddChild(newCodeGroup);
            }

            SecurityManager.SavePolicyLevel(userPolicyLevel);
        }

        /// <summary>
        /// Legacy path that grants the set in strPermSet, under permSetName, to code whose URL lies
        /// inside sandboxDir, through a code group named codeGroupName. It neither removes existing
        /// entries nor locks; InternalSetScUserCasPolicy does both before calling it.
        /// </summary>
        internal static void SetScUserCasPolicy_old(
            string codeGroupName, 
            string permSetName, 
            string strPermSet, 
            string sandboxDir)
        {
            PolicyLevel userPolicyLevel = GetPolicyLevel("User");

            SecurityElement se = PolicySerialization.StringToSecurityElement(strPermSet);
            if (se == null)
            {
                throw new ArgumentException("PermissionSet is not in a valid format.", "permSet");
            }

            // For example, a sandboxDir of C:\Apps\Sandbox becomes C:\Apps\Sandbox\*, a URL
            // pattern matching every file below that folder.
            sandboxDir = Path.Combine(sandboxDir, "*");

            IMembershipCondition membershipCondition = new UrlMembershipCondition(sandboxDir);

            NamedPermissionSet newNamedPerm = new NamedPermissionSet(permSetName, PermissionState.None);
            newNamedPerm.FromXml(se);
            // FromXml takes the name from the XML, so permSetName is assigned again to make the
            // given name win.
            newNamedPerm.Name = permSetName;
            newNamedPerm.Description = "Sandbox permission set for Talrotro SmartClient applications";
            userPolicyLevel.AddNamedPermissionSet(newNamedPerm);

            // Now create a new code-group granting SandboxControl/Update the required permissions, similar to what we
            // do for applications.
            UnionCodeGroup newCodeGroup = new UnionCodeGroup(
                membershipCondition,
                new PolicyStatement(
                    newNamedPerm,
                    PolicyStatementAttribute.Exclusive));

            // Because of the Exclusive attribute given above, code under sandboxDir receives only
            // this permission set from the User level.
            newCodeGroup.Name = codeGroupName;
            newCodeGroup.Description = "File URL based CodeGroup to sandbox Talrotro SmartClient application.";

            userPolicyLevel.RootCodeGroup.AddChild(newCodeGroup);
            SecurityManager.SavePolicyLevel(userPolicyLevel);
        }

        /// <summary>
        /// Shared removal for both prefixes. When isDev is true it clears JALTETRA_DEV_ entries;
        /// when false it clears JALTETRA_SC_ entries, including the legacy root group and sandbox
        /// set. Only direct children of the root code group are checked.
        /// </summary>
        internal static void RemoveScUserCasPolicy(bool isDev)
        {
            PolicyLevel userPolicyLevel = GetPolicyLevel("User");

            string codeGroupPrefix = isDev ? "JALTETRA_DEV_" : "JALTETRA_SC_";
            
            List<CodeGroup> foundCodeGroups = new List<CodeGroup>();
            foreach (CodeGroup codeGrp in userPolicyLevel.RootCodeGroup.Children)
            {
                if (codeGrp.Name.StartsWith(codeGroupPrefix))
                {
                    foundCodeGroups.Add(codeGrp);
                }
            }
            foreach (CodeGroup codeGrp in foundCodeGroups)
            {
                userPolicyLevel.RootCodeGroup.RemoveChild(codeGrp);
            }

            List<NamedPermissionSet> foundNamedPerms = new List<NamedPermissionSet>();
            foreach (NamedPermissionSet namedPerm in userPolicyLevel.NamedPermissionSets)
            {
                if (namedPerm.Name.StartsWith(codeGroupPrefix))
                {
                    foundNamedPerms.Add(namedPerm);
                }
            }
            foreach (NamedPermissionSet namedPerm in foundNamedPerms)
            {
                userPolicyLevel.RemoveNamedPermissionSet(namedPerm);
            }

            // When nothing matched, the policy is not rewritten, so a repeated call changes
            // nothing.
            if (foundCodeGroups.Count > 0 || foundNamedPerms.Count > 0)
            {
                SecurityManager.SavePolicyLevel(userPolicyLevel);
            }
        }

        /// <summary>
        /// Given a policy level name, return the security policy level.
        /// </summary>
        /// <param name="name">Name of the policy level to lookup.</param>
        /// <returns>PolicyLevel.null if we cannot find the specified level.</returns>
        internal static PolicyLevel GetPolicyLevel(string name)
        {
            // Null or empty names, and names no level carries, give null. The hierarchy's levels
            // are labelled Enterprise, Machine and User.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            PolicyLevel policyLevel = null;
            IEnumerator polEnum = SecurityManager.PolicyHierarchy();
            while (polEnum.MoveNext())
            {
                PolicyLevel level = (PolicyLevel)polEnum.Current;

                // The comparison is exact and case-sensitive, so "user" would return null.
                if (level.Label == name)
                {
                    policyLevel = level;
                    break;
                }
            }

            return policyLevel;
        }

        internal static string ReplaceToken(
            string strPolicy, 
            string sandboxDir, 
            uint secureProxyPort, 
            uint httpProxyPort, 
            uint hfnProxyPort)
        {
            // Null or empty input comes back unchanged, so the Replace calls below never run on
            // null.
            if (String.IsNullOrEmpty(strPolicy)) return strPolicy;

            strPolicy = strPolicy.Replace(
                "{ApplicationData}",
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

            strPolicy = strPolicy.Replace(
                "{RuntimeDirectory}",
                RuntimeEnvironment.GetRuntimeDirectory());

            strPolicy = strPolicy.Replace(
                "{LocalApplicationData}",
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

            // For example, a system directory of C:\Windows\System32 gives C:\Windows.
            strPolicy = strPolicy.Replace(
                "{WindowsDirectory}",
                Path.GetDirectoryName(Environment.SystemDirectory));                        

            // Replace TemporaryFolder with the correct path
            string strTemporaryPath = Path.GetTempPath();
            // Path.GetTempPath returns the path with a trailing separator, so the substituted text
            // already ends in one.
            strPolicy = strPolicy.Replace("{TemporaryFolder}", strTemporaryPath);

            // sandboxDir is inserted as passed, without the \* that SetScUserCasPolicy_old
            // appends. A null value simply removes the token.
            strPolicy = strPolicy.Replace("{SmartClientSandboxDir}", sandboxDir);

            // Replace the port number.
            strPolicy = strPolicy.Replace("{SecureProxyPort}", secureProxyPort.ToString());

            // Replace the port number.
            strPolicy = strPolicy.Replace("{WebProxyPort}", httpProxyPort.ToString());

            // Replace the port number.
            strPolicy = strPolicy.Replace("{HFNProxyPort}", hfnProxyPort.ToString());
            // Ports are written in plain decimal, so an httpProxyPort of 8080 turns {WebProxyPort}
            // into 8080. Zero, the value before InitAppDomain runs, gives 0.
            return strPolicy;
        }
        #endregion // Internal methods

        /// <summary>
        /// Static, and therefore separate in each AppDomain. It guards the Internal methods'
        /// changes to the User policy level among threads of one domain.
        /// </summary>
        private static readonly object _syncObj = new object();
    }
}
