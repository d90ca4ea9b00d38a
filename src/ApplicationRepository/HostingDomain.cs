/*
 * Hosts an application in its own AppDomain and drives it through a proxy object created inside
 * that domain. The constructor creates the domain with MyComputer zone evidence, copies the
 * thread-state flag and configuration into it, then builds a DomainProxy there and runs its
 * StartupCode. Callers then use the proxy to run installers, create other types in the domain, or
 * extend its probing paths. Dispose runs the proxy's ShutdownCode and then unloads the domain.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Collections;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Collections.Specialized;

namespace PrideMex.ApplicationRepository
{
   /// <summary>
   /// This class is used to host the App.  It creates a new AppDomain to host the app
   /// and has a proxy to communicate with the app.
   /// </summary>
   
   public sealed class HostingDomain : ICustomInstallerHost, IDisposable
   {
      /// <summary>
      /// Key under which the useThreadState flag is stored in the hosted domain's data.
      /// </summary>
      internal const string UseThreadState = "{057D143D-79AB-4cdc-A36A-D76C838F3058}";
      private readonly AppDomain _domain;
      private readonly DomainProxy _domainProxy;

      public HostingDomain(AppDomainSetup setupInfo, bool useThreadState)
      {
         var evidence = new Evidence();
         evidence.AddHost(new Zone(SecurityZone.MyComputer));
         _domain = AppDomain.CreateDomain(setupInfo.ApplicationName, evidence, setupInfo);
         SetAppDomainPolicy();
         // The flag and configuration are stored before the proxy exists, so both are already in
         // the domain when the proxy's constructor and StartupCode run there.
         _domain.SetData(UseThreadState, useThreadState);
         ConfigSettings.Instance.MarshalToDomain(_domain);
         // The proxy's constructor is private, so NonPublic binding is needed. The current
         // Logger.LoggerSink is passed as its argument so the new domain logs through the same
         // sink. The result is a cross-domain proxy, and calls on it run in the hosted domain.
         _domainProxy = (DomainProxy)_domain.CreateInstanceAndUnwrap(typeof(DomainProxy).Assembly.FullName, typeof(DomainProxy).FullName, false, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { Logger.LoggerSink }, null, null, null);
         _domainProxy.StartupCode();
      }

      public bool RunInstall(string assembly, string applicationPrivateBase, bool install)
      {
         return _domainProxy.RunInstall(assembly, applicationPrivateBase, install);
      }

      public object CreateInstanceAndUnwrap(Type proxyType, object[] args)
      {
         // Public and NonPublic are both allowed, so types with either constructor visibility can
         // be created. The type's assembly must be loadable from the hosted domain's paths.
         return _domain.CreateInstanceAndUnwrap(proxyType.Assembly.FullName, proxyType.ToString(), false,
            BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null, null, null);
      }

      public void MarshalStartupData()
      {
         uint apiSerialNumber = (uint)ConfigSettings.Instance.UserTerminal.Terminal.SerialNumber;
         var marshaler = new ApiSerialNumberMarshaller((int)apiSerialNumber);
         marshaler.MarshalToDomain(Domain);
      }

      private void SetAppDomainPolicy()
      {
         // Not used at this time
      }

      #region Set policy helper functions
      private static PolicyLevel GetPolicyLevel(string name)
      {
         if (name == null || name.Length == 0)
            return null;

         PolicyLevel policyLevel = null;
         IEnumerator enumer = SecurityManager.PolicyHierarchy();
         while (enumer.MoveNext())
         {
            PolicyLevel currLevel = (PolicyLevel)enumer.Current;
            if (currLevel.Label == name)
            {
               policyLevel = currLevel;
               break;
            }
         }

         return policyLevel;
      }

      private static NamedPermissionSet GetNamedPermissionSet(PolicyLevel policyLevel, string name)
      {
         IList list = policyLevel.NamedPermissionSets;
         IEnumerator enumer = list.GetEnumerator();
         while (enumer.MoveNext())
         {
            NamedPermissionSet curr = (NamedPermissionSet)enumer.Current;
            if (curr.Name == name)
               return curr;
         }

         return null;
      }
      #endregion

      /// <summary>
      /// Adds only paths not already in PrivateBinPath, compared case-insensitively. For example,
      /// with "bin;Lib" and input ["lib", "plugins"], only "plugins" is appended.
      /// </summary>
      public void AppendPrivateBinPaths(string[] paths)
      {
         Dictionary<string, bool> existingPaths = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
         string[] privateBinPaths = _domain.SetupInformation.PrivateBinPath.Split(Path.PathSeparator);
         foreach (string privateBinPath in privateBinPaths)
         {
            existingPaths[privateBinPath] = true;
         }

         foreach (string path in paths)
         {
            if (!existingPaths.ContainsKey(path))
            {
               _domain.AppendPrivatePath(path);
            }
         }
      }

      public AppDomain Domain
      {
         get { return _domain; }
      }

      #region IDisposable

      public void Dispose()
      {
         // The finally block unloads the domain even if ShutdownCode throws.
         try
         {
            if (_domainProxy != null)
            {
               _domainProxy.ShutdownCode();
            }
         }
         finally
         {
            AppDomain.Unload(_domain);
         }
      }

      #endregion

      /// <summary>
      /// Created inside the hosted domain, so each of its methods runs there when called through
      /// the proxy held by HostingDomain.
      /// </summary>
      internal sealed class DomainProxy : MarshalByRefObjectNoLifetime
      {
         private DomainProxy(LoggerSink loggerSink)
         {
            // Runs in the new domain and points its Logger at the sink passed from the creating
            // domain. It also adds a trace listener to that domain's Trace listeners.
            Logger.LoggerSink = loggerSink;
            var listener = new ApplicationTraceListener(null);
            global::System.Diagnostics.Trace.Listeners.Add(listener);
         }

         internal void StartupCode()
         {
            // Subscribes the handler that ShutdownCode removes, so each StartupCode call should be
            // paired with one ShutdownCode call.
            System.AppDomain.CurrentDomain.UnhandledException += Domain_UnhandledException;
            AppDomain.CurrentDomain.SetData("{BA210078-80DE-434d-A538-910C51E20071}", Logger.LoggerSink);

            // Disable proxy to improve performance (esp. first network usage)
            System.Net.ServicePointManager.Expect100Continue = false;
            // These ServicePointManager and WebRequest settings are static per AppDomain, so they
            // affect only network calls made from the hosted domain.
            System.Net.ServicePointManager.DefaultConnectionLimit = 4;
            // http://support.microsoft.com/kb/915599
            System.Net.WebRequest.DefaultWebProxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
         }

         internal void ShutdownCode()
         {
            System.AppDomain.CurrentDomain.UnhandledException -= Domain_UnhandledException;
         }

         internal bool RunInstall(string assembly, string applicationPrivateBase, bool install)
         {
            // A null or empty base returns false at once, with nothing loaded.
            if (applicationPrivateBase == null || applicationPrivateBase.Length == 0)
            {
               return false;
            }
            string assmPath = Path.Combine(applicationPrivateBase, assembly);

            try
            {
               string name = Path.GetFileNameWithoutExtension(assembly);
               // Loads by simple name, so resolution uses the domain's probing paths. Any failure
               // here or in CheckIfInstallable returns false instead of throwing.
               Assembly.Load(name);
               AssemblyInstaller.CheckIfInstallable(assmPath);
            }
            catch (Exception)
            {
               return false;
            }

            // Install and Commit share one savedState. On failure, Rollback uses that same state
            // and the exception is rethrown, so install errors reach the caller, unlike load
            // errors.
            AssemblyInstaller ai = new AssemblyInstaller(assmPath, new string[] { "/logfile=", "/logtoconsole=false" });
            var savedState = new Hashtable();
            if (install)
            {
               try
               {
                  ai.Install(savedState);
                  ai.Commit(savedState);
               }
               catch (Exception)
               {
                  ai.Rollback(savedState);
                  throw;
               }
            }
            else
            {
               // Uninstall is given a fresh, empty state table.
               ai.Uninstall(savedState);
            }
            return true;
         }

         public static void Domain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
         {
            // Exceptions from an unloaded domain are ignored. Every other one is logged at Error
            // level with the method name, sender and exception text.
            if (e.ExceptionObject is System.AppDomainUnloadedException)
               return;

            var PageVariables = new ListDictionary();
            PageVariables["MethodName"] = "Domain_UnhandledException";
            PageVariables["sender"] =  sender.ToString();
            PageVariables["Exception"] = e.ExceptionObject.ToString();
            Logger.WriteLine(LoggingLevel.Error, PageVariables);
         }
      }
   }
}
