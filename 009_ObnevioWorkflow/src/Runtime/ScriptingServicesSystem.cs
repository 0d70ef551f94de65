namespace Obnevio.Workflow.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.GACManagedAccess;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Threading;
    using System.Transactions;
    using Obnevio;
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.ComponentModel.IO;
    using Obnevio.Workflow.Database;
    using Obnevio.Workflow.Runtime.Scripting;
    using Obnevio.Workflow.Runtime.Systems;

    #region class ScriptingServicesSystem

    /// <summary>
    /// This system allows workflow scripting support for all workflow activities.
    /// It supports C# and VB.NET, and can include .NET assemblies already in the global
    /// assembly cache (GAC) as well as user configured script references.
    /// 
    /// Script assemblies are stored under the script path (ScriptPath/WorkflowId/WorkflowVersion).
    /// When the assembly file is missing, it is regenerated from the workflow version in the database.
    /// 
    /// This runtime service launches a script in a separate app domain, so that the domain and the
    /// references loaded into it can be released once it is no longer in use.
    /// 
    /// </summary>
    [DisplayName("Scripting services")]
    public class ScriptingServicesSystem : WorkflowSubsystem, ISubsystemDisposable
    {
        /// <summary>
        /// Options system instance from ServerApplication, used for the scripting options.
        /// </summary>
        private OptionsSystem options;

        /// <summary>
        /// Store the Scripting Application Domains in this collection
        /// </summary>
        private Dictionary<string, ScriptAppDomain> activeScriptDomains = new Dictionary<string, ScriptAppDomain>();

        /// <summary>
        /// Store a Reader Writer lock on the domain list
        /// </summary>
        private ReaderWriterLockSlim activeDomainLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Store a reader writer lock for the wokflow locks
        /// </summary>
        private ReaderWriterLockSlim workflowLocksLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Store independant locks for each workflow id
        /// </summary>
        private Dictionary<int, object> workflowLocksMap = new Dictionary<int, object>();

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptingServicesSystem"/> class.
        /// </summary>
        public ScriptingServicesSystem()
        {
        }

        /// <summary>
        /// When the system starts, maintain a reference to the active options.
        /// </summary>
        /// <param name="workflowRuntimeHost"></param>
        public override void Start(IWorkflowRuntimeHost workflowRuntimeHost)
        {
            // Options are captured before base start so they are available to any work the base
            // class triggers.
            this.options = ServerApplication.GetOptions();

            base.Start(workflowRuntimeHost);
        }

        /// <summary>
        /// Yields the assemblies in the global assembly cache
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AssemblyName> YieldGACAssemblies()
        {
            // The enumerator returns an empty name when the cache is exhausted, which ends the
            // loop; the sequence is lazy and the cache is read as it is consumed.
            AssemblyCacheEnum e = new AssemblyCacheEnum((string)null);
            String assemblyDisplayName = String.Empty;

            bool done = false;
            do
            {
                assemblyDisplayName = e.GetNextAssembly();
                done = String.IsNullOrEmpty(assemblyDisplayName);
                if (!done)
                {
                    yield return new AssemblyName(assemblyDisplayName);
                }
            }
            while (!done);
        }

        /// <summary>
        /// Workflow operations need to synchronize within the workflow for compilation
        /// </summary>
        /// <param name="workflowRuntime"></param>
        public override void WorkflowRuntimeAdded(System.Workflow.Runtime.WorkflowRuntime workflowRuntime)
        {
            base.WorkflowRuntimeAdded(workflowRuntime);

            using (new WriteLock(this.workflowLocksLock))
            {
                // Adding a workflow runtime replaces any existing lock object for that workflow
                // id.
                workflowLocksMap[workflowRuntime.GetWorkflowId()] = new object();
            }
        }

        /// <summary>
        /// When a workflow ends reduce the locks in use
        /// </summary>
        /// <param name="workflowRuntime"></param>
        public override void WorkflowRuntimeDeleted(System.Workflow.Runtime.WorkflowRuntime workflowRuntime)
        {
            base.WorkflowRuntimeDeleted(workflowRuntime);

            using (new WriteLock(this.workflowLocksLock))
            {
                // The lock is dropped when the runtime is removed; GetFileLock recreates one on
                // demand, so a thread still holding the old object does not exclude a thread that
                // receives the new one.
                workflowLocksMap.Remove(workflowRuntime.GetWorkflowId());
            }
        }

        void ISubsystemDisposable.Dispose(SubsystemContextBase context, GCContext collectionContext)
        {
            if (collectionContext.HasLevel(GCLevels.Fast))
            {
                // The option is read as whole minutes on each fast-level collection pass, so a
                // changed timeout takes effect on the next pass without a restart.
                TimeSpan removeTimeSpan = TimeSpan.FromMinutes((int)this.options.GetServerOption(WorkflowServerOptionType.ScriptingDomainTimeout));
                this.ProcessDomainsForCleanup(removeTimeSpan, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Using a time delta, remove any domains that haven't been used for a length of time
        /// and don't have active instances.
        /// </summary>
        /// <param name="domainTimeout">The length of time for cleanup</param>
        /// <param name="timeoutTime">The point at which to relativly time something out</param>
        public void ProcessDomainsForCleanup(TimeSpan domainTimeout, DateTime timeoutTime)
        {
            List<ScriptAppDomain> domainsToClean = new List<ScriptAppDomain>();

            using (new WriteLock(this.activeDomainLock))
            {
                // The keys are copied first because entries are removed from the dictionary while
                // iterating.
                foreach (String domainKey in new List<String>(activeScriptDomains.Keys))
                {
                    ScriptAppDomain domain;
                    if (activeScriptDomains.TryGetValue(domainKey, out domain))
                    {
                        // A domain is removed only when no instance holds it and its last access
                        // is older than the timeout; a domain in use is kept however old it is.
                        // Example: a 30 minute timeout with last access at 10:00 becomes eligible
                        // only after 10:30 UTC.
                        if (domain.InstanceCount == 0 && domain.AccessTimeUTC + domainTimeout < timeoutTime)
                        {
                            domainsToClean.Add(domain);
                            activeScriptDomains.Remove(domainKey);
                        }
                    }
                }
            }

            // Cleanup runs outside the write lock so slow domain teardown does not block callers
            // looking up or creating domains; a failure in one domain is traced and the rest are
            // still cleaned.
            foreach (ScriptAppDomain scriptDomain in domainsToClean)
            {
                try
                {
                    scriptDomain.CleanupResources();
                }
                catch (Exception ex)
                {
                    WfLog.Trace(ex);
                }
            }
        }

        /// <summary>
        /// For a given assembly name, resolve the fullpath to it using the script included references
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <returns></returns>
        internal static String TryResolveScriptAssembly(String assemblyName)
        {
            using (ServerOptionHelper serverOptionHelper = new ServerOptionHelper())
            {
                foreach (ExternalObjectData data in serverOptionHelper.GetAllUserOptionsInfo(WorkflowExternalObjectType.ScriptReference, true))
                {
                    ScriptReferenceInformation info = new ScriptReferenceInformation();
                    info.SetOptionData(data);

                    // Assembly names are compared exactly and case-sensitively. The first matching
                    // entry decides: if it is disabled the search stops and an empty string is
                    // returned, even if a later entry matches.
                    if (String.Equals(info.AssemblyName, assemblyName))
                    {
                        if (!info.Enabled)
                            break;

                        return info.ServerPath;
                    }
                }
            }

            // An empty string, never null, signals that no enabled reference resolved.
            return String.Empty;
        }

        /// <summary>
        /// Retieve the script assembly from the database, determine if it has changed since it was last included
        /// and update the copy in the cache.
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="instanceId"></param>
        /// <param name="language"></param>
        /// <param name="workflowVersion"></param>
        /// <returns></returns>
        internal ScriptAssemblyFile GetWorkflowInstanceScriptAssembly(int workflowId, Guid instanceId, ScriptLanguage language, int workflowVersion)
        {
            // Workflow ids must be positive; zero or negative is rejected before any path or
            // database work.
            if (workflowId <= 0)
            {
                throw WER.NewArgumentOutOfRangeException("workflowId", workflowId);
            }

            ScriptAssemblyFile assemblyFile = new ScriptAssemblyFile();
            assemblyFile.WorkflowId = workflowId;
            assemblyFile.Language = language;
            assemblyFile.InstanceId = instanceId;

            // Resolve the output physical path
            String basePath = String.Empty;
            OptionsSystem optionsSystem = ServerApplication.GetOptions();
            // Without an options system the base path stays empty, so the cache path becomes
            // relative to the current directory.
            if (null != optionsSystem)
            {
                basePath = (string)optionsSystem.GetServerOption(WorkflowServerOptionType.ScriptingApplicationBase);
                // With no script path configured, the fallback path comes from the "!" directory's
                // Windows file reference.
                if (String.IsNullOrEmpty(basePath))
                {
                    using (var reference = new WFDirectoryInfo("!").GetWindowsFileReference())
                    {
                        basePath = reference.WindowsPath;
                    }
                }
            }
            

            using (ScriptingDatabaseHelper scriptDatabase = new ScriptingDatabaseHelper())
            {
                try
                {
                    // Check to see if the script was cached for a specific instance
                    int? instanceVersion = scriptDatabase.GetWorkflowInstanceVersion(instanceId);
                    // An instance version is only preferred when it is newer than the requested
                    // workflow version; an equal or older one falls through to the requested
                    // version.
                    if (instanceVersion.HasValue && instanceVersion.Value > workflowVersion)
                    {
                        // If a later version was used for the instance, we need to compare it to the
                        // the actual script file version
                        ScriptAssemblyFile instanceScriptFile = GetScriptFile(workflowId, language, instanceVersion.Value, assemblyFile, basePath, scriptDatabase);

                        // The instance script is used only if its file actually exists; otherwise
                        // the requested workflow version is exported or reused below.
                        if (instanceScriptFile != null && instanceScriptFile.Location != null && instanceScriptFile.Location.Exists)
                            return instanceScriptFile;
                    }
                }
                catch (Exception ex)
                {
                    // Problem with Session replaying, just get the script for the process in general
                    // and hope its ok.
                    WfLog.HandleException(ex);
                }

                // If we didn't get an instance script, just get the correct workflow version of the script
                return GetScriptFile(workflowId, language, workflowVersion, assemblyFile, basePath, scriptDatabase);
            }
        }

        /// <summary>
        /// Does a file lookup based on workflow version
        /// </summary>
        /// <param name="workflowId"></param>
        /// <param name="language"></param>
        /// <param name="workflowVersion"></param>
        /// <param name="fileInfo"></param>
        /// <param name="path"></param>
        /// <param name="scriptDatabase"></param>
        /// <returns></returns>
        private ScriptAssemblyFile GetScriptFile(int workflowId, ScriptLanguage language, int workflowVersion, ScriptAssemblyFile fileInfo, string path, ScriptingDatabaseHelper scriptDatabase)
        {
            // The cache layout is base/WorkflowId/WorkflowVersion/csharp.dll or vb.dll, e.g.
            // base\12\3\csharp.dll for workflow 12, version 3.
            path = System.IO.Path.Combine(path, workflowId.ToString());
            fileInfo.Version = workflowVersion;
            path = System.IO.Path.Combine(path, workflowVersion.ToString());

            String file = String.Empty;
            // For a language other than C# or Visual Basic the file name stays empty, so
            // File.Exists is false and the export is given an empty path.
            switch (language)
            {
                case ScriptLanguage.CSharp:
                    file = System.IO.Path.Combine(path, "csharp.dll");
                    break;
                case ScriptLanguage.VisualBasic:
                    file = System.IO.Path.Combine(path, "vb.dll");
                    break;
            }

            // Fast path without locking when the assembly has already been exported to disk.
            if (File.Exists(file))
            {
                fileInfo.Location = new FileInfo(file);
                return fileInfo;
            }

            // The existence check is repeated under the per-workflow lock so two threads that both
            // missed the file do not export it twice or overwrite each other's output.
            lock (this.GetFileLock(workflowId))
            {
                if (File.Exists(file))
                {
                    fileInfo.Location = new FileInfo(file);
                    return fileInfo;
                }

                // Export writes the assembly for this exact version and language to the cache
                // path, so later calls find it on the fast path.
                scriptDatabase.ExportWorkflowScript(workflowId, workflowVersion, language, file);
                fileInfo.Location = new FileInfo(file);
                return fileInfo;
            }
        }

        /// <summary>
        /// Get all the Scripting references
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<ExternalObjectData> GetAllScriptReferences()
        {
            // Order is user references, then the fixed library references, then GAC references;
            // duplicates across these sources are not removed.
            List<ExternalObjectData> references = new List<ExternalObjectData>();

            // User References
            foreach (ExternalObjectData data in this.GetAllUserReferences())
            {
                references.Add(data);
            }

            // LFSO References
            references.AddRange(this.GetLFSOReferences());

            // System References
            references.AddRange(this.GetAllGACReferences());

            return references;
        }

        /// <summary>
        /// Create a new app domain setup based on a script assembly file
        /// </summary>
        /// <param name="assemblyFile"></param>
        /// <returns></returns>
        internal AppDomainSetup CreateScriptDomainSetup(ScriptAssemblyFile assemblyFile)
        {
            // Scripting is refused before any domain is created if it is disabled globally or for
            // the script's language; the exception carries the configured terminate flag and
            // reason.
            if (!this.CheckScriptEligibility(assemblyFile.Language))
            {
                throw new ScriptException(WorkflowErrors.ScriptNotAllowed)
                {
                    TerminateWorkflow = (bool)options.GetServerOption(WorkflowServerOptionType.ScriptingTerminateDisabledScripts),
                    TerminationReason = (string)options.GetServerOption(WorkflowServerOptionType.ScriptingTerminateReason),
                };
            }

            AppDomainSetup setup = new AppDomainSetup();
            // The creator's application base, which .NET gives a new domain by itself and Mono does not (it takes the
            // default domain's).
            setup.ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            setup.LoaderOptimization = (LoaderOptimization)this.options.GetServerOption(WorkflowServerOptionType.ScriptingLoaderOptimization);

            String setupConfig = GetScriptDomainConfigurationFile(assemblyFile);
            if (!String.IsNullOrEmpty(setupConfig))
            {
                setup.ConfigurationFile = Path.GetFullPath(setupConfig);
            }

            return setup;
        }

        private string GetScriptDomainConfigurationFile(ScriptAssemblyFile assemblyFile)
        {
            String file = String.Empty;
            // Configuration lookup order is ScriptConfig\WorkflowId.Version.config, then
            // ScriptConfig\WorkflowId.config, then ScriptConfig\GlobalScriptConfig.config, e.g.
            // 12.3.config before 12.config. Paths are relative to the current directory.
            if (options.GetGlobalLocalWorkflowOptionFlag(assemblyFile.WorkflowId, WorkflowServerOptionType.CheckForScriptConfigurationFiles))
            {
                // First use the workflow version's configuration
                String directory = "ScriptConfig";
                file = $"{assemblyFile.WorkflowId}.{assemblyFile.Version}.config";
                file = Path.Combine(directory, file);
                if (!File.Exists(file))
                {
                    // Second use the workflow's configuration
                    file = $"{assemblyFile.WorkflowId}.config";
                    file = Path.Combine(directory, file);
                    if (!File.Exists(file))
                    {
                        // Default to the global one
                        file = "GlobalScriptConfig.config";
                        file = Path.Combine(directory, file);
                    }
                }
            }

            // Returns null when the option is off or no candidate file exists, so the domain setup
            // keeps its default configuration.
            if(!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                return file;
            }

            return null;
        }

        /// <summary>
        /// Create a new app domain based on the assembly file and the level of scripting isolation
        /// </summary>
        /// <param name="assemblyFile"></param>
        /// <returns></returns>
        internal ScriptAppDomain CreateScriptDomain(ScriptAssemblyFile assemblyFile, IScriptController controller, DomainSetupCallback domainSetupCallback)
        {
            int scriptingIsolationLevel = (int)this.options.GetServerOption(WorkflowServerOptionType.ScriptingDomainLevel);

            string domainKey = this.GetScriptingDomainKey(assemblyFile, scriptingIsolationLevel);

            ScriptAppDomain scriptAppDomain;

            // Every mode except per-instance isolation may reuse a shared domain, so a cheap
            // read-locked lookup is tried first and the instance count is raised while still
            // holding the lock.
            if (scriptingIsolationLevel != (int)ScriptIsolationLevel.AllScriptsIndividually)
            {
                using (ReadLock readLock = new ReadLock(this.activeDomainLock))
                {
                    if (this.activeScriptDomains.TryGetValue(domainKey, out scriptAppDomain))
                    {
                        scriptAppDomain.AddInstance();
                        return scriptAppDomain;
                    }
                }
            }

            // In shared mode every script uses the single key "Scripting domain", so creation is
            // serialized on this object and the lookup repeated to avoid creating two domains for
            // the same key.
            if (scriptingIsolationLevel == (int)ScriptIsolationLevel.MatchingRevisionsSharedVersion)
            {
                lock (this)
                {
                    using (new ReadLock(this.activeDomainLock))
                    {
                        if (this.activeScriptDomains.TryGetValue(domainKey, out scriptAppDomain))
                        {
                            scriptAppDomain.AddInstance();
                            return scriptAppDomain;
                        }
                    }

                    // The new domain is registered under the active-domain write lock inside
                    // CreateScriptAppDomain; the lock is reentrant so this is allowed while other
                    // readers proceed.
                    scriptAppDomain = this.CreateScriptAppDomain(assemblyFile, controller, domainSetupCallback, domainKey, scriptingIsolationLevel);
                }
            }
            else if (scriptingIsolationLevel == (int)ScriptIsolationLevel.MatchingRevisionsIndependantVersion)
            {
                // In independent-version mode creation is serialized per workflow through the same
                // lock used for exporting script files, so different workflows can create domains
                // concurrently.
                object syncObject = this.GetFileLock(assemblyFile.WorkflowId);

                // In this mode you want to single thread scripting per workflow
                lock (syncObject)
                {
                    using (new ReadLock(this.activeDomainLock))
                    {
                        if (this.activeScriptDomains.TryGetValue(domainKey, out scriptAppDomain))
                        {
                            scriptAppDomain.AddInstance();
                            return scriptAppDomain;
                        }
                    }

                    scriptAppDomain = this.CreateScriptAppDomain(assemblyFile, controller, domainSetupCallback, domainKey, scriptingIsolationLevel);
                }
            }
            else
            {
                // Per-instance domains are never registered in the active collection, so they are
                // not found again or removed by the idle cleanup.
                return this.CreateScriptAppDomain(assemblyFile, controller, domainSetupCallback, domainKey, scriptingIsolationLevel);
            }

            return scriptAppDomain;
        }

        #endregion Public Methods

        #region Private Methods

        private bool CheckScriptEligibility(ScriptLanguage language)
        {
            // The global switch is required for every language; a language without its own switch
            // depends on the global switch alone.
            bool eligible = (bool)this.options.GetServerOption(WorkflowServerOptionType.ScriptingEnabled);
            switch (language)
            {
                case ScriptLanguage.CSharp:
                    eligible = eligible && (bool)this.options.GetServerOption(WorkflowServerOptionType.ScriptingCSharpAllowed);
                    break;
                case ScriptLanguage.VisualBasic:
                    eligible = eligible && (bool)this.options.GetServerOption(WorkflowServerOptionType.ScriptingVBAllowed);
                    break;
            }

            return eligible;
        }

        /// <summary>
        /// Provide a default set of references to the LFSO, RepositoryAccess and DocumentServices libraries.
        /// These are enabled if the option is turned on.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExternalObjectData> GetLFSOReferences()
        {
            // All entries are produced only when the option is on; otherwise the sequence is
            // empty.
            if ((bool)this.options.GetServerOption(WorkflowServerOptionType.IncludeLFSOLibraryScripting))
            {
                ScriptReferenceInformation referenceInfo = new ScriptReferenceInformation("Interop.LFSO80Lib, Version=8.0.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00");
                referenceInfo.Enabled = true;

                ExternalObjectData data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Interop.LFSO81Lib, Version=8.1.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Interop.LFSO82Lib, Version=8.2.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Interop.LFSO83Lib, Version=8.3.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Interop.LFSO90Lib, Version=9.0.0.0, Culture=neutral, PublicKeyToken=607dd73ee2bd1c00");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.RepositoryAccess, Version=10.4.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.RepositoryAccess, Version=10.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.RepositoryAccess, Version=10.0.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.RepositoryAccess, Version=9.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                ExternalObjectData repositoryAccessData92 = new ExternalObjectData();
                repositoryAccessData92.Name = referenceInfo.AssemblyName;
                repositoryAccessData92.Value = referenceInfo.SaveValue();

                yield return repositoryAccessData92;

                ScriptReferenceInformation repositoryAccess91 = new ScriptReferenceInformation("Obnevio.RepositoryAccess, Version=9.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                repositoryAccess91.Enabled = true;

                data = new ExternalObjectData();
                data.Name = repositoryAccess91.AssemblyName;
                data.Value = repositoryAccess91.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.DocumentServices, Version=9.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.DocumentServices, Version=10.0.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.DocumentServices, Version=10.2.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;

                referenceInfo = new ScriptReferenceInformation("Obnevio.DocumentServices, Version=10.4.0.0, Culture=neutral, PublicKeyToken=3f98b3eaee6c16a6");
                referenceInfo.Enabled = true;

                data = new ExternalObjectData();
                data.Name = referenceInfo.AssemblyName;
                data.Value = referenceInfo.SaveValue();

                yield return data;
            }
        }

        /// <summary>
        /// Provide the user configured script references
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExternalObjectData> GetAllUserReferences()
        {
            return options.GetAllExternalObjects(WorkflowExternalObjectType.ScriptReference, true);
        }

        /// <summary>
        /// Provide a default set of system references.  The system option can override this with specific public keys
        /// to select for loading
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExternalObjectData> GetAllGACReferences()
        {
            List<ExternalObjectData> references = new List<ExternalObjectData>();

            HashSet<string> publicKeys = new HashSet<string>();
            // The override option is split on comma, semicolon or bar with empty entries dropped,
            // e.g. "b77a5c561934e089;31bf3856ad364e35" gives two tokens. Tokens are compared
            // exactly as written.
            foreach (string publicKey in ((String)options.GetServerOption(WorkflowServerOptionType.ScriptSystemPublicKeyOverride)).Split(new char[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                publicKeys.Add(publicKey);
            }

            bool addMicrosoft = (bool)this.options.GetServerOption(WorkflowServerOptionType.IncludeMicrosfotSystemAssembliesScripting);
            bool addLFAssemblies = (bool)this.options.GetServerOption(WorkflowServerOptionType.IncludeObnevioGenericAssembliesScripting);

            if (addMicrosoft || addLFAssemblies)
            {
                foreach (AssemblyName name in YieldGACAssemblies())
                {
                    // When the second flag is on, every GAC assembly is added and the public key
                    // filter is skipped.
                    bool addReference = addLFAssemblies;
                    if (!addReference && addMicrosoft)
                    {
                        StringBuilder buffer = new StringBuilder();
                        byte[] keyToken = name.GetPublicKeyToken();
                        // The token is rendered as lowercase hex, two digits per byte, so override
                        // entries must use lowercase to match.
                        for (int iteration = 0; iteration < keyToken.Length; iteration++)
                        {
                            buffer.AppendFormat("{0:x2}", keyToken[iteration]);
                        }

                        addReference = publicKeys.Contains(buffer.ToString());
                    }

                    if (addReference)
                    {
                        ScriptReferenceInformation info = new ScriptReferenceInformation();
                        info.Enabled = true;
                        info.SetFromAssemblyName(name);

                        ExternalObjectData data = new ExternalObjectData();
                        data.Name = name.FullName;
                        data.Value = info.SaveValue();

                        references.Add(data);
                    }
                }
            }

            return references;
        }

        private object GetFileLock(int workflowId)
        {
            object fileLock;

            using (new ReadLock(this.workflowLocksLock))
            {
                this.workflowLocksMap.TryGetValue(workflowId, out fileLock);
            }

            // Double-checked creation: the read lock covers the common case, and the write lock
            // re-checks so only one lock object is created per workflow id.
            if (fileLock == null)
            {
                using (new WriteLock(this.workflowLocksLock))
                {
                    if (!this.workflowLocksMap.TryGetValue(workflowId, out fileLock))
                    {
                        fileLock = new object();
                        this.workflowLocksMap[workflowId] = fileLock;
                    }
                }
            }

            return fileLock;
        }

        private string GetScriptingDomainKey(ScriptAssemblyFile assemblyFile, int scriptingLevel)
        {
            if (scriptingLevel == (int)ScriptIsolationLevel.MatchingRevisionsIndependantVersion)
            {
                // Key for independent-version mode: one domain per workflow, version and language,
                // e.g. "Script Domain 12_3_CSharp".
                return String.Format("Script Domain {0}_{1}_{2}", assemblyFile.WorkflowId, assemblyFile.Version, assemblyFile.Language);
            }
            else if (scriptingLevel == (int)ScriptIsolationLevel.AllScriptsIndividually)
            {
                // Key for per-instance mode includes the instance id so no two instances share a
                // domain.
                return String.Format("Script Domain {0}_{1}_{2}", assemblyFile.InstanceId, assemblyFile.WorkflowId, assemblyFile.Language);
            }

            // All other isolation levels share one domain for every script.
            return "Scripting domain";
        }

        private AppDomainSetup GetScriptDomainSetup(ScriptAssemblyFile assemblyFile, IScriptController controller, ScriptingServicesSystem.DomainSetupCallback domainSetupCallback)
        {
            // Create the domain
            AppDomainSetup setup = null;
            // A callback may supply its own setup; when it is absent or returns null the default
            // setup built from server options is used.
            if (domainSetupCallback != null)
            {
                setup = domainSetupCallback(assemblyFile, controller);
            }

            if (setup == null)
            {
                setup = this.CreateScriptDomainSetup(assemblyFile);
            }

            return setup;
        }

        private ScriptAppDomain CreateScriptAppDomain(ScriptAssemblyFile assemblyFile, IScriptController controller, ScriptingServicesSystem.DomainSetupCallback domainSetupCallback, string domainName, int scriptingLevel)
        {
            AppDomainSetup setup = this.GetScriptDomainSetup(assemblyFile, controller, domainSetupCallback);
            AppDomain domain = this.CreateAppDomain(domainName, setup);

            // Prime the domain creation with a GAC call so that the
            // domain security level does not penalize the domain for not
            // resolving any GAC assemblies.
            domain.CreateInstance("mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", typeof(System.Byte).FullName);

            ScriptAppDomain scriptDomain = new ScriptAppDomain(domain, domainName, scriptingLevel);
            scriptDomain.Initialize();

            // Only shareable domains are tracked; per-instance domains are owned solely by the
            // caller.
            if (scriptingLevel != (int)ScriptIsolationLevel.AllScriptsIndividually)
            {
                // Add the domain to the collection
                using (new WriteLock(this.activeDomainLock))
                {
                    this.activeScriptDomains[domainName] = scriptDomain;
                }
            }

            return scriptDomain;
        }

        private AppDomain CreateAppDomain(string domainName, AppDomainSetup domainSetup)
        {
            return AppDomain.CreateDomain(domainName, null, domainSetup);
        }

        internal delegate AppDomainSetup DomainSetupCallback(ScriptAssemblyFile assemblyFile, IScriptController controller);
        #endregion Private Methods
    }
    #endregion class ScriptingServicesSystem
}
