using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;

using PrideMex.Util;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationRepository
{
    public sealed class Jitter : MarshalByRefObject
    {
        #region public, internal, protected static methods
        internal static void Start()
        {
            try
            {
                // This is done so the CLR compiler does not blow up (at runtime) on .NET 1.1 and lower installs
                if (System.Environment.Version.Major < 2)
                    return;

                // also needs to not affect native desktops
                if( ConfigSettings.Instance.IsBBACitrixEnvironment ) return;

                if (_threadJitter != null)
                {
                    throw new
                        ApplicationException("Jitter thread has already been started.");
                }

                _threadJitter = new Thread(new ThreadStart(Jitter.RunJitter));
                _threadJitter.SetApartmentState(ApartmentState.MTA);
                _threadJitter.IsBackground = true;
                _threadJitter.Name = "JitterThread";
                _threadJitter.Priority = ThreadPriority.Normal;

                // starts the thread
                _threadJitter.Start();
            }
            catch (System.Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        internal static void Stop()
        {
            try
            {
                if (_threadJitter == null)
                    return;

                _eventStop.Set();

                if (!_threadJitter.Join(500))
                {
                    _threadJitter.Abort();
                }

                // reset the thread object so we know that
                // we are no longer running the thread
                _threadJitter = null;
            }

            catch (System.Exception exception)
            {
                Logger.LogException(exception);
            }
        }

        internal static string JitSettingsFilePath
        {
            get { return Path.Combine(DeploymentManager.ApplicationsDirectory, "JITSettings.xml"); }
        }
        #endregion

        #region private static methods

        /// <summary>
        /// the actual job function that will pre-jit the hosting code
        /// </summary>
        private static void RunJitter()
        {
            try
            {
                DateTime start = DateTime.Now;

                // First, let's JIT our "own" code
                PreJitHostingCode();
            }
            catch (System.Exception e)
            {
                Logger.LogException(e);
            }
        }

        #region PreJit hosting code
        /// <summary>
        /// PreJit SmartClient app hosting code
        /// </summary>
        private static void PreJitHostingCode()
        {
            try
            {
                // Create a new appDomain so we don't load these assemblies into the default appDomain
                string version = typeof(Jitter).Assembly.GetName().Version.ToString();

                // Full name of the hosting assembly, it changes on a build basis.
                string specialHostAssemblyComboMarker = string.Format("PrideMex.ApplicationHosting, Version={0}, Culture=neutral, PublicKeyToken=51f5d93763bdb58e", version);

                // Tell the PreJit to jit all methods of the following classes for this assembly.
                Hashtable asmTypesToJit = new Hashtable();
                string[] excludeMethodsList = new string[] { };
                asmTypesToJit["UIHelpers"] = excludeMethodsList;
                asmTypesToJit["LoadingView"] = excludeMethodsList;
                asmTypesToJit["PresentationHost"] = excludeMethodsList;

                System.AppDomainSetup info = new System.AppDomainSetup();
                info.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;

                // Set the appDomain to have multi-domain code loading properties
                info.LoaderOptimization = LoaderOptimization.MultiDomain;

                // Set private binpath to this assembly path so assemblies not found get resolved from this directory.
                info.PrivateBinPath = Path.GetDirectoryName(typeof(Jitter).Assembly.Location);
                info.PrivateBinPathProbe = "Exclude ApplicationBase";

                using (JitAppDomain domain = new JitAppDomain(info))
                {
                    domain.Run<string, Hashtable, KeyValue>(new JitAppDomain.Func<string, Hashtable, KeyValue>(Jitter.PreJitAssembly), specialHostAssemblyComboMarker, asmTypesToJit, new KeyValue());
                }
            }
            catch (System.Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Loads the specified assembly name, make sure that ALL types has their .ctors and methods JIT'ted.
        /// Both static and virtual methods.
        /// </summary>
        /// <param name="name"></param>
        /// <remarks>Special types cannot be loaded/jitted:
        ///  - Generic type, then JIT of their methods if ignored
        ///  - abstract methods cannot be jitted
        ///</remarks>
        internal static void PreJitAssembly(string name, Hashtable typesMethods, KeyValue asmCache)
        {
            DateTime startTime = DateTime.Now;
            Assembly asm = Assembly.Load(name);

            // Check if we are in an infinite loop of the same assembly being checked for pre-jit. This occurs with peer assemblies
            // that are inter-dependent or simply even if there is one assembly that is self-dependent.
            if (asmCache.ContainsKey(asm.Location))
            {
                Logger.WriteLine(ILoggingLevel.Info, "Assembly already checked...skipping pre-JIT check: {0}", asm.Location);
                return;
            }
            asmCache[asm.Location] = "true";

            // Add the regular types
            ArrayList types = new ArrayList();
            types.AddRange(asm.GetTypes());

            // Add the nested types
            ArrayList nestedTypes = new ArrayList();
            foreach (Type type in types)
            {
                nestedTypes.AddRange(type.GetNestedTypes());
            }
            types.AddRange(nestedTypes);

            int cntTypes = 0;
            int cntMethods = 0;
            foreach (Type type in types)
            {
                string[] methods;
                if (TypeNeedPreJit(type, typesMethods, out methods))
                {
                    cntTypes++;
                    PreJitMethods(type, methods, ref cntMethods);
                }
            }
            Logger.WriteLine(ILoggingLevel.Info, "Total ({0}) Types and ({1}) methods Jitted in ({2})ms for assembly: {3}",
                                                                cntTypes, cntMethods, (DateTime.Now - startTime).TotalMilliseconds, name);
        }

        private static void PreJitMethods(Type type, string[] typeMethods, ref int cntMethods)
        {
            // JIT the type ctors
            ConstructorInfo[] ctorsInfo = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (ConstructorInfo ctorInfo in ctorsInfo)
            {
                try
                {
                    if (!MethodNeedPreJit(ctorInfo.Name, typeMethods)) continue;
                    PreJitMethod(ctorInfo.MethodHandle, ref cntMethods);
                }
                catch (System.Exception e)
                {
                    Logger.LogException(e);
                    continue;
                }
            }

            // Let's JIT the methods because loading the type itself isn't enough
            MethodInfo[] methodsInfo = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (MethodInfo methodInfo in methodsInfo)
            {
                try
                {
                    if (!MethodNeedPreJit(methodInfo.Name, typeMethods)) continue;

                    // We don't jit abstract methods, PInvoke, PrivateScope, generic and inherited methods
                    if (!methodInfo.IsAbstract &&
                        ((methodInfo.Attributes & System.Reflection.MethodAttributes.PinvokeImpl) == 0) &&
                        ((methodInfo.Attributes & System.Reflection.MethodAttributes.PrivateScope) == 0) &&
                        !IsGenericMethod(methodInfo) &&
                        (methodInfo.DeclaringType.Name == type.Name))
                    {
                        PreJitMethod(methodInfo.MethodHandle, ref cntMethods);

                        // Yield between methods (prepare time slices)
                        Thread.Sleep(1);
                    }
                }
                catch (System.Exception e)
                {
                    Logger.LogException(e);
                    continue;
                }
            }
        }

        internal static bool MethodNeedPreJit(string methodName, string[] methods)
        {
            if (methods.Length == 0) return true;

            foreach (string name in methods)
            {
                if (methodName.IndexOf(name) >= 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Checks to see if this type needs pre-jitting
        /// We compare the type full name with our list of prejITted type names to determine that
        /// this type belongs to a list of jitted type. The names in the list may be partial names,
        /// any type whose full name contains such a name is PREJIT. A "*" entry matches every type.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="typesMethods"></param>
        /// <param name="methods"></param>
        /// <returns></returns>
        private static bool TypeNeedPreJit(Type type, IDictionary typesMethods, out string[] methods)
        {
            // Some generic type cannot be loaded into the  AppDomain because there is no override for them available as is
            // Eg. IList<string> type remains generic type no matter how much jitting you do
            // so we ignore any such request
            methods = new string[]{};
            if (IsGenericType(type))
            {
                System.Diagnostics.Trace.WriteLine(type.ToString());
                return false;
            }

            foreach (string item in typesMethods.Keys)
            {
                // if the type item is a wildcard then prejit the whole thing (usually when required to prejit the entire assembly)
                if (item == "*")
                {
                    return true;
                }

                if (type.FullName.IndexOf(item) >= 0)
                {
                    methods = (string[])typesMethods[item];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// PreJITs a method handle
        /// </summary>
        /// <param name="methodHandle"></param>
        /// <param name="cntMethods"></param>
        private static void PreJitMethod(RuntimeMethodHandle methodHandle, ref int cntMethods)
        {
            try
            {
                typeof(System.Runtime.CompilerServices.RuntimeHelpers).InvokeMember(
                    "PrepareMethod", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                    null, null, new object[] { methodHandle });
            }
            catch (System.Exception)
            {
                // in case the prelink fails, report which type and method it is
                MethodBase m = MethodBase.GetMethodFromHandle(methodHandle);
                Logger.WriteLine(ILoggingLevel.Error, m.DeclaringType.FullName + " ### " + m.Name);
                throw;
            }

            cntMethods++;
        }

        /// <summary>
        /// Checks whether the mamximum memroy load has exceeded (maxMemLoad)
        /// </summary>
        /// <param name="maxMemLoad"></param>
        /// <returns></returns>
        internal static bool HasMemoryLoadExceeded(int maxMemLoad)
        {
            Win32Import.MEMORYSTATUSEX memStatus;
            bool retStatus = Win32Import.GlobalMemoryStatus(out memStatus);
            if (retStatus == false)
            {
                Logger.WriteLine(ILoggingLevel.Error, "GlobalMemoryStatusEx failed: {0}", Marshal.GetLastWin32Error());

                // We fail here, because we cannot verify if we actually have
                // a better scenario to continue jitting
                return true;
            }
            if (memStatus.dwMemoryLoad >= maxMemLoad)
            {
                Logger.WriteLine(ILoggingLevel.Special, "Maximum system load is high: {0} allowed: {1}", memStatus.dwMemoryLoad, maxMemLoad);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if we breach the memory allowed threashold
        /// </summary>
        /// <param name="privateMemSizeStart"></param>
        /// <param name="privateMemorySizeNow"></param>
        /// <param name="maxPrivateMemoryDelta"></param>
        /// <returns></returns>
        internal static bool HasPrivateMemDeltaExceeded(long privateMemSizeStart, long privateMemorySizeNow, int maxPrivateMemoryDelta)
        {
            // assume we never exceed if current < startup
            if (privateMemorySizeNow < privateMemSizeStart)
                return false;

            int deltaPvtMem = (int) (100.0 - ((double)privateMemSizeStart / (double)privateMemorySizeNow * 100.0));
            if (deltaPvtMem >= maxPrivateMemoryDelta)
            {
                Logger.WriteLine(ILoggingLevel.Special, "Private memory delta {0} has exceeded maximum allowed: {1}", deltaPvtMem, maxPrivateMemoryDelta);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether the specified method is generic.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <returns>
        /// 	<c>true</c> if the specified method is generic; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsGenericMethod(MethodBase method)
        {
            bool retTypeIsGenericTypeValue;
            try
            {
                PropertyInfo retTypeIsGenericType = method.GetType().GetProperty("IsGenericMethod", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty);
                retTypeIsGenericTypeValue = (bool) retTypeIsGenericType.GetValue(method, new object[]{});
            }
            catch (System.Exception)
            {
                // not available (probably in .NET 1.1)
                retTypeIsGenericTypeValue = false;
            }
            return retTypeIsGenericTypeValue;
        }

        /// <summary>
        /// Tells whether this given type is a generic type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        /// 	<c>true</c> if the specified type is generic; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsGenericType(Type type)
        {
            try
            {
                return (bool)typeof(Type).InvokeMember("IsGenericType", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, type, new object[] { });
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private static Assembly ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
        {
            return Assembly.ReflectionOnlyLoad(args.Name);
        }

        /// <summary>
        /// Gets the assembly pre jit types.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="attribName">Name of the attrib.</param>
        /// <param name="asmCache">The assembly cache.</param>
        /// <returns></returns>
        private static Hashtable GetAssemblyPreJitTypes(string file, string attribName, KeyValue asmCache)
        {
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(ReflectionOnlyAssemblyResolve);

            try
            {
                Assembly asm = Assembly.ReflectionOnlyLoad(file);
                
                // Check if we are in an infinite loop of the same assembly being checked for pre-jit. This occurs with peer assemblies
                // that are inter-dependent or simply even if there is one assembly that is self-dependent.
                if (asmCache.ContainsKey(asm.Location))
                {
                    Logger.WriteLine(ILoggingLevel.Info, "Assembly already checked...skipping reflection check: {0}", asm.Location);
                    return new Hashtable();
                }

                // Determine if the assembly is decorated with our custom attribute
                IList<CustomAttributeData> customAttributes = CustomAttributeData.GetCustomAttributes(asm);
                foreach (CustomAttributeData item in customAttributes)
                {
                    if ( item.ToString().ToLower().IndexOf(attribName.ToLower()) != -1 )
                        return GetAssemblyPreJitTypes(asm, attribName);    // only then determine the matching classes and methods for pre-jit
                }
                return new Hashtable();
            }
            finally
            {
                 AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= new ResolveEventHandler(ReflectionOnlyAssemblyResolve);
            }
        }

        /// <summary>
        /// Populates a table of assembly types for prejitting. Each type's methods are also grouped in the child table
        /// </summary>
        /// <param name="asm">The assembly to check for.</param>
        /// <param name="attribName">Name of the attribute to lookup in the custom attrib list.</param>
        /// <returns>A hashtable list of types and their method names that needs to be pre-jitted..a method will
        /// be present in the child list only if it was explicitly marked with the attribute otherwise all methods
        /// of that type will be pre-jitted</returns>
        private static Hashtable GetAssemblyPreJitTypes(Assembly asm, string attribName)
        {
            Hashtable preJitTypesList = new Hashtable();
            try
            {                
                // Get all the types implemented in this assembly
                Type[] typesInThisAssembly = asm.GetTypes();
                foreach (Type type in typesInThisAssembly)
                {
                    if (!type.IsGenericType)    // Cannot inspect generic types yet still can invoke methods
                    {
                        IList<CustomAttributeData> customAttributes = CustomAttributeData.GetCustomAttributes(type);
                        foreach (CustomAttributeData item in customAttributes)
                        {
                            if (item.ToString().ToLower().IndexOf(attribName.ToLower()) != -1)
                            {
                                string[] prejitMethods = GetPreJitMethodsForType(type, attribName);
                                preJitTypesList[type.FullName] = prejitMethods ?? new string[] {};

                                break;  // done with verifying other custom attributes
                            }
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException rE)
            {
                foreach (Exception e in rE.LoaderExceptions)
                {
                    Logger.WriteLine(ILoggingLevel.Special, e.Message);
                }
            }
            return preJitTypesList;
        }

        /// <summary>
        /// retrieves the names of the methods and constructors of a type that are marked for pre-jitting
        /// </summary>
        /// <param name="type"></param>
        /// <param name="attribName"></param>
        /// <returns></returns>
        private static string[] GetPreJitMethodsForType(Type type, string attribName)
        {
            List<string> preJitMethodsList = new List<string>();
            try
            {
                // Get all the methods implemented in this type
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!method.IsGenericMethod)    // Cannot inspect generic methods, although still can execute them
                    {
                        IList<CustomAttributeData> customAttributes = CustomAttributeData.GetCustomAttributes(method);
                        foreach (CustomAttributeData item in customAttributes)
                        {
                            if (item.ToString().ToLower().IndexOf(attribName.ToLower()) != -1)
                            {
                                preJitMethodsList.Add(method.Name);
                                break;
                            }
                        }
                    }
                }
                // Get all the constructors implemented in this type
                // One might think they can determine ctor attribs via GetMethods() too, this is not true, only the unique name .ctor
                // is found and no matter which of the overloads is passed, only that unique .ctor is returned
                foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!ctor.IsGenericMethod)    // Cannot inspect generic ctor, although still can execute them
                    {
                        IList<CustomAttributeData> customAttributes = CustomAttributeData.GetCustomAttributes(ctor);
                        foreach (CustomAttributeData item in customAttributes)
                        {
                            if (item.ToString().ToLower().IndexOf(attribName.ToLower()) != -1)
                            {
                                preJitMethodsList.Add(ctor.Name);
                            }
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException rE)
            {
                foreach (Exception e in rE.LoaderExceptions)
                {
                    Logger.WriteLine(ILoggingLevel.Special, e.Message);
                }
            }
            return preJitMethodsList.ToArray();
        }
        #endregion
        #endregion

        #region private data members
        private static Thread _threadJitter;
        private static readonly ManualResetEvent _eventStop = new ManualResetEvent(false);
        #endregion
    }
}
