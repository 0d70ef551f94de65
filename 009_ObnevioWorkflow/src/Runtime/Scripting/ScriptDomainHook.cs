/*
 * Runs inside a script AppDomain and finds the method a script should start in.
 * CacheEntryPointsByNamespaceSearch checks a cache keyed by assembly file, namespace and
 * entry-point class. On a miss, CacheEntryPointsInternal loads the script assembly with LoadFile,
 * loads its references from paths the main domain resolves, and ProcessTypes scans for types whose
 * namespace matches and whose base chain contains the entry-point class. Loaded assemblies are
 * cached under both path and full name, and an AssemblyResolve handler serves them back by full
 * name. Each step writes to the definition's Logger, and exceptions get stage numbers in Data
 * before being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Lifetime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Obnevio.Workflow.Runtime.Scripting
{
    /// <summary>
    /// ScriptAppDomain.Initialize creates this object in the script domain, and the main domain
    /// uses it through a proxy.
    /// </summary>
    internal class ScriptDomainHook : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// A proxy back to the ScriptAppDomain in the main domain, used for path resolution,
        /// tracing and error reporting.
        /// </summary>
        [NonSerialized]
        private ScriptAppDomain mainDomain;
        /// <summary>
        /// Statics are per AppDomain, so this holds the hook most recently constructed in this
        /// script domain. Dispose clears it.
        /// </summary>
        private static ScriptDomainHook instance;

        [NonSerialized]
        private Dictionary<String, MethodInfo[]> entryPoints = new Dictionary<string, MethodInfo[]>();
        [NonSerialized]
        private Dictionary<String, Assembly> scriptAssemblies = new Dictionary<string, Assembly>();
        [NonSerialized]
        private ReaderWriterLockSlim entryPointLock = new ReaderWriterLockSlim();
        [NonSerialized]
        private ReaderWriterLockSlim invokerLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Invokers by Id, guarded by invokerLock.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, ScriptInvoker> scriptInvokers = new Dictionary<string, ScriptInvoker>();

        /// <summary>
        /// Two minutes until SetMainDomain replaces it with the main domain's
        /// DisconnectTimeoutValue in minutes.
        /// </summary>
        private TimeSpan leaseTimeout = TimeSpan.FromMinutes(2);
        public ScriptDomainHook()
        {
            instance = this;
        }
        public static ScriptDomainHook Instance
        {
            get
            {
                return instance;
            }
        }

        internal void SetMainDomain(ScriptAppDomain domain)
        {
            this.mainDomain = domain;
            this.leaseTimeout = TimeSpan.FromMinutes(domain.DisconnectTimeoutValue);
            // Initialize calls this once, right after creating the hook, so the handler is in
            // place before any script assembly is loaded.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Returns an already-loaded assembly whose full name matches exactly. Assemblies
            // loaded with LoadFile are otherwise not found by name, and null leaves the normal
            // load failure in place.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.FullName == args.Name)
                {
                    return assembly;
                }
            }
            return null;
        }

        public MethodInfo[] CacheEntryPointsByNamespaceSearch(string scriptAssemblyFile, ScriptEntryPointDefinition entryPointDefinition)
        {
            // Stays 0 through the cache lookup and becomes 1 once the full search starts. It is
            // stored in Data["Stage"], and throw; keeps the original stack.
            int stage = 0;
            try
            {
                entryPointDefinition.Logger.AppendFormat("Finding {0} from class {1} in {2}. {3}", entryPointDefinition.MethodName, entryPointDefinition.EntryPointClass, entryPointDefinition.Namespace, scriptAssemblyFile).AppendLine();
                MethodInfo[] entryPoints;
                if (this.TryGetEntryPoints(scriptAssemblyFile, entryPointDefinition, out entryPoints))
                {
                    entryPointDefinition.Logger.AppendFormat("Found {0} entry points in cache.", entryPoints.Length).AppendLine();
                    // A cache hit returns here only when it holds exactly one method. Hits with
                    // zero or several methods fall through to CacheEntryPointsInternal, which
                    // returns any non-empty cached array and searches again when the cached array
                    // is empty.
                    if (entryPoints.Length == 1)
                    {
                        return entryPoints;
                    }
                }
                stage = 1;
                return this.CacheEntryPointsInternal(scriptAssemblyFile, entryPointDefinition);
            }
            catch (Exception ex)
            {
                ex.Data["Stage"] = stage;
                throw;
            }
        }

         /// <summary>This API supports the product infrastructure and is not intended to be used directly from your code.</summary>
        public override object InitializeLifetimeService()
        {
            // A null lease means the proxy to this hook never expires while its domain is loaded.
            return null;
        }

        #region IDisposable members

        public void Dispose()
        {
            try
            {
                // Shutdown errors are swallowed so the remaining references are still cleared.
                Obnevio.Connection.ConnectionManager.ShutDown();
            }
            catch { }
            mainDomain = null;
            this.entryPointLock.Dispose();
            instance = null;
            scriptAssemblies = null;
            entryPoints = null;
            GC.SuppressFinalize(this);
        }
        #endregion

        #region private

        private Type[] GetAssemblyTypes(Assembly assembly, StringBuilder logger)
        {
            try
            {
                // When some types fail to load, ReflectionTypeLoadException.Types holds null in
                // their slots. ProcessTypes skips those nulls.
                return assembly.GetTypes();

            }
            catch (ReflectionTypeLoadException ex)
            {
                logger.AppendLine(ex.Message);
                foreach (var loaderex in ex.LoaderExceptions)
                {
                    // A null loader exception falls back to the outer message, so each failed type
                    // still adds one line.
                    logger.AppendLine(loaderex != null ? loaderex.Message : ex.Message);
                }
                return ex.Types;
            }
        }

        internal TimeSpan RegisterInvoker(ScriptInvoker scriptInvoker)
        {
            using (new WriteLock(invokerLock))
            {
                // The indexer replaces any invoker already registered under the same Id.
                this.scriptInvokers[scriptInvoker.Id] = scriptInvoker;
            }
            // Each registration hands back the lease timeout currently in effect.
            return this.leaseTimeout;
        }

        internal void UnregisterInvoker(ScriptInvoker scriptInvoker)
        {
            using (new WriteLock(invokerLock))
            {
                this.scriptInvokers.Remove(scriptInvoker.Id);
            }
        }

        private bool TryGetEntryPoints(string scriptAssemblyFile, ScriptEntryPointDefinition entryPointDefinition, out MethodInfo[] entryPoints)
        {
            // This key format must stay identical to the one in CacheEntryPointsInternal, or
            // searches would never find cached results.
            var cacheKey = string.Format("{0}_{1}_{2}", scriptAssemblyFile, entryPointDefinition.Namespace, entryPointDefinition.EntryPointClass);

            using (new ReadLock(this.entryPointLock))
            {
                if (this.entryPoints.TryGetValue(cacheKey, out entryPoints))
                {
                    return true;
                }
            }
            return false;
        }

        private Assembly LoadScriptAssembly(string scriptAssemblyFile, StringBuilder logger)
        {
            Assembly scriptAssembly;
            // Keyed by path, so a file requested twice is loaded once.
            if (!this.scriptAssemblies.TryGetValue(scriptAssemblyFile, out scriptAssembly))
            {
                logger.AppendLine("Loading script assembly.");
                scriptAssembly = Assembly.LoadFile(scriptAssemblyFile);
                this.AddAssemblyToCache(scriptAssemblyFile, scriptAssembly, logger);
            }
            return scriptAssembly;
        }

        private void AddAssemblyToCache(string scriptAssemblyFile, Assembly scriptAssembly, StringBuilder logger)
        {
            // The log records whether the path and the full name were already cached before the
            // entries are overwritten.
            logger.AppendFormat("Adding script assembly {0} from {1} to cache. {2}:{3}. Actual location: {4}", scriptAssembly.FullName, scriptAssemblyFile, this.scriptAssemblies.ContainsKey(scriptAssemblyFile), this.scriptAssemblies.ContainsKey(scriptAssembly.FullName), scriptAssembly.Location).AppendLine();
            this.scriptAssemblies[scriptAssemblyFile] = scriptAssembly;
            // The full-name key lets the reference loader, which looks up by
            // AssemblyName.ToString(), reuse an assembly that was first loaded by file.
            this.scriptAssemblies[scriptAssembly.FullName] = scriptAssembly;
        }

        private Assembly LoadScriptAssembly(AssemblyName referenceAssembly, StringBuilder logger)
        {
            Assembly scriptAssembly;
            // Checks for an assembly already loaded under this display name before asking the main
            // domain.
            if (this.scriptAssemblies.TryGetValue(referenceAssembly.ToString(), out scriptAssembly))
            {
                return scriptAssembly;
            }

            var assemblyName = referenceAssembly.ToString();
            // Crosses to the main domain, which returns null if resolution throws.
            var tempAssemblyFile = this.mainDomain.ResolveAssembly(assemblyName);
            logger.AppendFormat("Attempting to load {0} from {1}.", assemblyName, tempAssemblyFile).AppendLine();

            // An empty path skips loading. A path that is already cached leaves scriptAssembly set
            // by TryGetValue, so the cached assembly is returned.
            if (!string.IsNullOrEmpty(tempAssemblyFile)
            && !this.scriptAssemblies.TryGetValue(tempAssemblyFile, out scriptAssembly))
            {
                //Only file system based assemblies are supported at this time.
                if (Uri.IsWellFormedUriString(tempAssemblyFile, UriKind.Absolute))
                {
                    var uri = new Uri(tempAssemblyFile, UriKind.Absolute);
                    if (string.Equals(uri.Scheme, "file") && uri.IsFile)
                    {
                        tempAssemblyFile = uri.AbsolutePath;
                        logger.AppendFormat("Attempting to load {0} from {1}.", assemblyName, tempAssemblyFile).AppendLine();
                    }
                    else
                    {
                        mainDomain.MainDomainTrace(string.Format("Assembly reference load failure: {0} is being loaded from an invalid URI: {1}", assemblyName, uri));
                        tempAssemblyFile = null;
                        logger.AppendFormat("Aborting attempt to load {0}, path is not valid.", assemblyName, tempAssemblyFile).AppendLine();
                        return null;
                    }
                }

                try
                {
                    this.mainDomain.MainDomainTrace(string.Format("Assembly reference loading: {0} is being loaded from: {1}", assemblyName, tempAssemblyFile));
                    scriptAssembly = Assembly.LoadFile(tempAssemblyFile);
                    this.AddAssemblyToCache(tempAssemblyFile, scriptAssembly, logger);
                }
                catch (Exception ex)
                {
                    // A load failure is reported to the main domain and the method returns null.
                    // The reference loop in CacheEntryPointsInternal ignores the result.
                    mainDomain.HandleException(ex);
                }
            }
            return scriptAssembly;
        }

        private MethodInfo[] CacheEntryPointsInternal(string scriptAssemblyFile, ScriptEntryPointDefinition entryPointDefinition)
        {
            // Stages 10 to 40 go into Data["Stage2"]. When the exception also passes through
            // CacheEntryPointsByNamespaceSearch, both that method's Stage and this one are
            // present.
            int stage = 0;
            try
            {
                var logger = entryPointDefinition.Logger;
                logger.AppendLine("Beginning entry point search.");
                var tempEntryPointList = new List<MethodInfo>();

                // The cache is checked again under the write lock, since another thread may have
                // finished the same search while this one waited.
                using (new WriteLock(this.entryPointLock))
                {
                    logger.AppendLine("Entered search lock");

                    var cacheKey = string.Format("{0}_{1}_{2}", scriptAssemblyFile, entryPointDefinition.Namespace, entryPointDefinition.EntryPointClass);


                    MethodInfo[] tempEntryPoints;
                    if (this.entryPoints.TryGetValue(cacheKey, out tempEntryPoints))
                    {
                        entryPointDefinition.Logger.AppendFormat("Found {0} entry points in cache.", tempEntryPoints.Length).AppendLine();
                        // Only a non-empty cached result ends the search here, so an earlier empty
                        // result is searched again.
                        if (tempEntryPoints.Length > 0)
                            return tempEntryPoints;
                    }

                    stage = 10;

                    logger.AppendLine("Loading script assembly file.");
                    var scriptAssembly = this.LoadScriptAssembly(scriptAssemblyFile, logger);

                    stage = 20;
                    // References are loaded and cached before types are scanned, so the
                    // AssemblyResolve handler can find them by full name when type loading asks
                    // for them.
                    var refAssemblies = scriptAssembly.GetReferencedAssemblies();
                    foreach (var refAssembly in refAssemblies)
                    {
                        this.LoadScriptAssembly(refAssembly, logger);
                    }

                    stage = 30;
                    this.ProcessTypes(entryPointDefinition, tempEntryPointList, scriptAssembly, null, logger);

                    stage = 40;

                    var result = tempEntryPointList.ToArray();
                    logger.AppendFormat("{0} entry points found. {1}->{2}", result.Length, cacheKey, string.Join(";", new List<MethodInfo>(result))).AppendLine();
                    // Stored even when empty, and returned with however many methods were found.
                    this.entryPoints[cacheKey] = result;
                    return result;
                }
            }
            catch (Exception ex)
            {
                ex.Data["Stage2"] = stage;
                throw;
            }
        }


        /// <summary>
        /// Adds to entryPointList the named method of each type in an exact-namespace match.
        /// Methods from types matched only through IsPossibleNamespace are kept aside as
        /// alternates.
        /// </summary>
        void ProcessTypes(ScriptEntryPointDefinition entryPointDefinition, List<MethodInfo> entryPointList, Assembly scriptAssembly, Type baseClassType, StringBuilder logger)
        {
            var alternateEntryPointList = new List<MethodInfo>();
            if (scriptAssembly != null)
            {
                try
                {

                    var types = this.GetAssemblyTypes(scriptAssembly, logger);
                    logger.AppendFormat("{0} types found in {1}", types.Length, scriptAssembly.FullName).AppendLine();
                    foreach (var aType in types)
                    {
                        // These are the null slots left by a partial type load.
                        if (aType == null)
                        {
                            continue;
                        }
                        {
                            logger.AppendFormat("\tConsidering {0}", aType.FullName).AppendLine();

                            //  The namespace does't match, invalid assembly.
                            var foundDirectNamespaceMatch = string.Equals(aType.Namespace, entryPointDefinition.Namespace);
                            // A type passes if its namespace is identical or IsPossibleNamespace
                            // accepts it as a near match.
                            if (!foundDirectNamespaceMatch && !IsPossibleNamespace(aType.Namespace, entryPointDefinition.Namespace))
                            {
                                logger.AppendFormat("\tRejected {0}, namespace does not match.", aType.FullName).AppendLine();
                                continue;
                            }

                            var baseTypeAsType = aType.BaseType;
                            // Types without a base type, such as System.Object and interfaces,
                            // can't derive from the entry-point class.
                            if (baseTypeAsType == null)
                            {
                                continue;
                            }
                            Type lastBaseType = null;
                            bool foundBaseTypeMatch;
                            // The walk starts at the direct base, so a type never matches itself.
                            // EntryPointClass is compared with AssemblyQualifiedName, so it must
                            // be given in that form. Example: for Script : Mid : Base with Base as
                            // the target, Mid is checked first, then Base matches and the loop
                            // stops.
                            do
                            {
                                foundBaseTypeMatch = string.Equals(entryPointDefinition.EntryPointClass, baseTypeAsType.AssemblyQualifiedName);

                                logger.AppendFormat("\t\t [{1}]Considering baseType {0}.", baseTypeAsType.FullName, foundBaseTypeMatch).AppendLine();
                                lastBaseType = baseTypeAsType;
                                baseTypeAsType = baseTypeAsType.BaseType;
                            } while (baseTypeAsType != null && (lastBaseType != baseTypeAsType) && !foundBaseTypeMatch);
                            if (foundBaseTypeMatch)
                            {
                                try
                                {
                                    // If overloads share the name, GetMethod throws
                                    // AmbiguousMatchException, which the catch below logs for this
                                    // type before the scan continues.
                                    var methodInfo = aType.GetMethod(entryPointDefinition.MethodName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                                    if (foundDirectNamespaceMatch)
                                    {
                                        logger.AppendFormat("\t Method '{0}' found in {1}", entryPointDefinition.MethodName, aType.FullName).AppendLine();
                                        entryPointList.Add(methodInfo);
                                    }
                                    else
                                    {
                                        alternateEntryPointList.Add(methodInfo);
                                        logger.AppendFormat("\t Alternative Method '{0}' found in {1}", entryPointDefinition.MethodName, aType.FullName).AppendLine();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    logger.Append(ex.Message).AppendLine().AppendLine().Append(ex.ToString());
                                    mainDomain.HandleException(ex);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Append(ex.Message).AppendLine().AppendLine().Append(ex.ToString());
                    mainDomain.HandleException(ex);
                }
            }
            logger.AppendFormat("Type search conclucded: {0} entry points, {1} alternatives.", entryPointList.Count, alternateEntryPointList.Count).AppendLine();
            // Alternates are used only when there is no direct match and exactly one alternate.
            // With two alternates and no direct match, nothing is added.
            if (entryPointList.Count == 0 && alternateEntryPointList.Count == 1)
            {
                logger.AppendFormat("\t Alternative Method being used."); ;
                entryPointList.AddRange(alternateEntryPointList);
            }
        }

        //The script runtime has safeguards against mismatched directory roots names, this
        //function extends that behavoir to allow flexibility to workflow developers. 
        //For lets treat as a match 
        //V30->V30a
        internal static bool IsPossibleNamespace(string typeNS, string defintionNS)
        {
            // Case-insensitive equality is accepted first. After that, a null on either side can't
            // match.
            if (string.Equals(typeNS, defintionNS, StringComparison.OrdinalIgnoreCase))
                return true;
            if (typeNS == null || defintionNS == null)
                return false;

            #region Check for My namesapce.
            //Dont accept 
            //System -> System.My, as this could be a user defined namespace.
            //We have to check this since the runtime superscedes the My namespace when detecting
            // Namespaces, In MyNamspace this rule can be disabled by declaring an imports statement.
            if (typeNS.StartsWith("My"))
                return false;
            #endregion

            // Only the parts before the last dot are compared, and those must match exactly, case
            // included. Example: Root.V30a against Root.V30 gives dot positions 4 and 4 and
            // prefixes Root and Root, so it matches. Root.Sub.V30 against Root.V30 gives 8 and 4,
            // so it does not. A name without a dot gives -1 and never matches.
            var firstNSType = typeNS.LastIndexOf('.');
            var firstNSDefinition = defintionNS.LastIndexOf('.');

            return (firstNSType == firstNSDefinition) && (firstNSType != -1) && string.Equals(typeNS.Substring(0, firstNSType), defintionNS.Substring(0, firstNSDefinition));
        }
        
        internal void SetSSLSetting(bool? createWithSSL)
        {
            // Sets the static ConnectionManager setting of the script domain, which is separate
            // from the main domain's.
            Obnevio.Connection.ConnectionManager.CreateWithSSL = createWithSSL;
        }
        #endregion
    }
}
