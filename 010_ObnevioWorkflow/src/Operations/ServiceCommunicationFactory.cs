/*
 * Serves the server's diagnostic and administrative requests. The two Can methods report which
 * transfer types and operations are handled here, and the two Create methods switch on that same
 * value to pick a builder. Each download builder pulls live data from a server subsystem, the
 * persistence database, the loaded assemblies or the error log folder, and wraps it as an
 * in-memory list or a binary file. Persisted instance data and failed instance contexts are
 * filtered by per-workflow permission checks. Unlisted operations go to the base factory, while
 * unlisted download types throw in CreateDownload.
 */
namespace Obnevio.Workflow.Operations
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Threading;
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;
    using Obnevio.Workflow.Configuration;
    using Obnevio.Workflow.Connection;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.ComponentModel.DataContracts.Diagnostics;
    using Obnevio.Workflow.Database;
    using Obnevio.Workflow.Operations.Diagnostics;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.Operations.Subscriber;
    using Obnevio.Workflow.Runtime.Services;

    internal sealed class ServiceCommunicationFactory : CommunicationServiceFactory
    {
        /// <summary>
        /// This list has to match the cases in CreateDownload, because a type that CreateDownload
        /// does not match throws there instead of reaching the base factory.
        /// </summary>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            switch (transferType)
            {
                case KnownTransfer.SessionData:
                case KnownTransfer.LoadedAssembliesInformation:
                case KnownTransfer.WorkflowAssembliesInformation:
                case KnownTransfer.PersistedInstanceData:
                case KnownTransfer.ErrorLogData:
                case KnownTransfer.ErrorLog:
                case KnownTransfer.SessionCallTrace:
                case KnownTransfer.CreationQueueAddressData:
                case KnownTransfer.NotificationQueueAddressData:
                case KnownTransfer.SubscriberTraceQueueAddressData:
                case KnownTransfer.ServerInformation:
                case KnownTransfer.WorkflowServerTimerData:
                case KnownTransfer.RunningProcessInfo:
                case KnownTransfer.FailedInstanceContexts:
                    return true;
                default:
                    return base.CanCreateDownload(transferType);
            }
        }

        /// <summary>
        /// Kept in step with CreateOperation, and both methods pass unlisted operations to the base
        /// factory.
        /// </summary>
        public override bool CanCreateOperation(KnownOperation operation)
        {
            switch (operation)
            {
                case KnownOperation.KillProcess:
                case KnownOperation.UpdateWorkflowServerTimer:
                case KnownOperation.ExecuteShellCommand:
                case KnownOperation.TriggerTimer:
                    return true;
                default:
                    return base.CanCreateOperation(operation);
            }
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            // Builders differ in which parameters they read from data. Several ignore it, while
            // SessionCallTrace, ErrorLog and PersistedInstanceData reject a request that lacks
            // their required parameter.
            switch (data.ItemType)
            {
                case KnownTransfer.SessionData:
                    return CreateSessionDownload(data);

                case KnownTransfer.WorkflowAssembliesInformation:
                    return CreateWorkflowAssembliesDownload();

                case KnownTransfer.LoadedAssembliesInformation:
                    return CreateLoadedAssembliesDownload();

                case KnownTransfer.PersistedInstanceData:
                    return CreatePersistedInstanceDownload(data);

                case KnownTransfer.CreationQueueAddressData:
                    return CreateCreationQueueAddressDowload();

                case KnownTransfer.NotificationQueueAddressData:
                    return CreateNotificationQueueAddressDownload();

                case KnownTransfer.SubscriberTraceQueueAddressData:
                    return CreateSubscriberTraceQueueAddressDownload(); 
                    
                case KnownTransfer.ErrorLogData:
                    return CreateErrorLogDownload(data);

                case KnownTransfer.ErrorLog:
                    return CreateErrorLogFileDownload(data);

                case KnownTransfer.SessionCallTrace:
                    return CreateConnectionSessionTrace(data);

                case KnownTransfer.RunningProcessInfo:
                    return CreateRunningProcessInfoDownload(data);

                case KnownTransfer.ServerInformation:
                    return CreateServerInformationDownload(data);

                case KnownTransfer.WorkflowServerTimerData:
                    return CreateTimerDownload(data);

                case KnownTransfer.FailedInstanceContexts:
                    return CreateFailedInstanceContextsDownload(data);

                default:
                    // Unlisted types throw here rather than being passed to the base factory.
                    throw WER.NewNotSupportedException();
            }
        }

        /// <summary>
        /// Resolves in three steps. A Type filter returns the first timer of that type. A missing
        /// Id returns every timer for the session's client version. Otherwise the single timer with
        /// that Id is returned.
        /// </summary>
        private ItemDownloadBase CreateTimerDownload(ItemData data)
        {
            var id = data.GetIdParameter<int>();
            var type = data.GetNullableParameter<int>("Type");
            var ts = ServerApplication.GetSystem<TimerSystem>();
            if (ts != null)
            {
                // If no timer matches the requested Type, control falls through to the Id checks
                // below instead of returning an empty download.
                if (type.HasValue)
                {
                    // The raw integer is cast to the enum without a range check, so a value that
                    // no timer has simply matches nothing.
                    var tType = (WorkflowServerTimerType)type.Value;
                    foreach (var td in ts.GetAllTimers())
                    {
                        if (td.TimerType == tType)
                        {
                            return new MemoryDownload<WorkflowServerTimerData>(td);
                        }
                    }
                }
                if (!id.HasValue)
                {
                    var lst = new List<WorkflowServerTimerData>();
                    // The full list depends on the connected client's version as passed here.
                    lst.AddRange(ts.GetAllTimers(WcfSubsystem.CurrentSessionClientVersion));
                    return new MemoryDownload<WorkflowServerTimerData>(lst);
                }
                // When both Id and Type are given, Type takes precedence whenever a timer of that
                // type exists.
                return new MemoryDownload<WorkflowServerTimerData>(ts.GetTimer(id.Value));
            }
            // Without a timer subsystem the caller receives an empty download, not an error.
            return new MemoryDownload<WorkflowServerTimerData>();
        }

        private ItemDownloadBase CreateServerInformationDownload(ItemData data)
        {
            // Builds one snapshot of process and host facts. IsX64 reflects the process, while the
            // suffix on OperatingSystem reflects the OS. For example, a 32-bit process on a 64-bit
            // OS reports IsX64 false with an " x64" suffix. ConnectionString is the
            // credential-free form, and the account fields come from the identity the process runs
            // under.
            return new MemoryDownload<WorkflowServerInfoData>(new WorkflowServerInfoData
            {
                IsMSMQConfigured = ServerApplication.Instance.AreServerQueuesConfigured,
                ProductFileVersion = "10.4.2.246",
                ProductVersion = "8.3.0.0",
                DBMSType = CommandBuilder.UsingOracleDb ? "Oracle" : "MSSQL",
                ConnectionString = DbHelper.ConnectionStringWithoutCred,
                ServiceName = ServerApplication.Instance.ServiceName,
                NodeId = ServerApplication.Instance.NodeId,
                DisplayName = "Obnevio Workflow Server 10.4",
                IsX64 = Environment.Is64BitProcess,
                OperatingSystem = Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " x64" : " x86"),
                ProcessorCount = Environment.ProcessorCount,
                MachineName = Environment.MachineName,
                ServiceAccountName = Environment.UserName,
                ServiceDomainName = Environment.UserDomainName,
            });
        }

        /// <summary>
        /// Each call returns a new operation object. The command is read here only for its
        /// Operation value, and it is passed on only to the base factory.
        /// </summary>
        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            switch (data.Operation)
            {
                case KnownOperation.KillProcess:
                    return new KillProcessOperation();

                case KnownOperation.UpdateWorkflowServerTimer:
                    return new UpdateWorkflowServerTimerOperation();

                case KnownOperation.ExecuteShellCommand:
                    return new ShellOperation();

                case KnownOperation.TriggerTimer:
                    return new TriggerTimerOperation();

                default:
                    return base.CreateOperation(data);
            }
        }

        /// <summary>
        /// A null or empty Id is rejected with an argument-null error before the WCF subsystem is
        /// touched.
        /// </summary>
        private ItemDownloadBase CreateConnectionSessionTrace(ItemData data)
        {
            string id = data.GetParameter<string>("Id");
            if (string.IsNullOrEmpty(id))
            {
                throw WER.NewArgumentNullException("Id");
            }
            var wcf = ServerApplication.GetSystem<WcfSubsystem>();
            var traceItems = wcf.RetrieveSessionCallTrace(id);
            // The trace items are serialized into a binary file download rather than returned as a
            // typed list.
            var download = new BinaryFileDownload();
            download.SerializeItems(traceItems);
            return download;
        }

        private ItemDownloadBase CreateRunningProcessInfoDownload(ItemData data)
        {
            // Returns whatever the external process system reports as running; data is not read.
            var processSystem = ServerApplication.GetSystem<ExternalProcessSystem>();
            return new MemoryDownload<ExternalProcessData>(processSystem.GetAllRunningProcesses());
        }

        /// <summary>
        /// Lists pending-completion records across all workflows. Only records the caller may view
        /// are kept, and each kept record gets its workflow display name before it is serialized.
        /// </summary>
        private ItemDownloadBase CreateFailedInstanceContextsDownload(ItemData data)
        {
            using (PersistenceDBHelper helper = new PersistenceDBHelper())
            {
                var download = new BinaryFileDownload() { IsSerializedItems = true };
                // Both the current thread principal and the principal recovered from the request
                // are captured once and handed to every per-workflow check.
                IPrincipal currentThreadPrincipal = Thread.CurrentPrincipal;
                IPrincipal principal = PermissionChecker.GetPrincipalFromItemData(data);
                // Records are read inside the using block, so the helper stays open until the loop
                // finishes and the download is complete.
                foreach (var pendingCompletionInfo in helper.RetrievePendingCompletionData())
                {
                    if (PermissionChecker.IsAuthorizedToViewWorkflow(pendingCompletionInfo.WorkflowID, currentThreadPrincipal, principal))
                    {
                        // The display name is looked up per record, so a workflow with several
                        // failed instances is looked up once for each of them.
                        pendingCompletionInfo.WorkflowName = ServerApplication.Instance.GetWorkflowDisplayName(pendingCompletionInfo.WorkflowID);
                        download.SerializeItem(pendingCompletionInfo);
                    }
                }
                return download;
            }
        }

        /// <summary>
        /// WorkflowId is required and zero counts as missing. With an instance Id the raw instance
        /// state is returned as a binary file; without one the list of instances for the workflow
        /// is returned. An unauthorized caller gets an empty download of the matching kind, not an
        /// error, and so does an instance Id of another workflow's instance.
        /// </summary>
        private ItemDownloadBase CreatePersistedInstanceDownload(ItemData data)
        {
            // "Value" carries the instance id as a string. An empty or absent value selects the
            // list mode below.
            string instanceId = data.GetParameter<string>("Value");
            var workflowId = data.GetNullableParameter<int>("WorkflowId");
            // Zero is treated like absence, so WorkflowId 0 fails with the same argument-null
            // error.
            if (workflowId == null || workflowId == 0)
            {
                throw WER.NewArgumentNullException("WorkflowId");
            }

            using (PersistenceDBHelper helper = new PersistenceDBHelper(false))
            {
                if (!string.IsNullOrEmpty(instanceId))
                {
                    Guid id;
                    // A string that does not parse as a Guid is reported as out of range, and this
                    // happens before any permission check.
                    if (!GuidConverter.TryParseGuid(instanceId, out id))
                    {
                        throw WER.NewArgumentOutOfRangeException("Value", instanceId);
                    }

                    // For WorkflowId 5 and an instance that belongs to workflow 7, the Any check
                    // finds no match and an empty binary download is returned.
                    if (!PermissionChecker.IsAuthorizedToViewWorkflow(workflowId.Value, data)
                        || !helper.GetAllInstanceData(workflowId.Value).Any(instance => instance.InstanceId == id.ToString()))
                    {
                        return new BinaryFileDownload();
                    }

                    // Reached only when both checks pass. The state is then fetched by instance id
                    // alone.
                    return new BinaryFileDownload(helper.GetInstanceStateForDownload(id));
                }
                else if (!PermissionChecker.IsAuthorizedToViewWorkflow(workflowId.Value, data))
                {
                    return new MemoryDownload<PersistedInstanceData>(new List<PersistedInstanceData>());
                }
                else
                {
                    // An authorized list request returns every instance the helper reports for the
                    // workflow.
                    return new MemoryDownload<PersistedInstanceData>(helper.GetAllInstanceData(workflowId.Value));
                }
            }
        }

        /// <summary>
        /// Describes every assembly in the current application domain, in the order the domain
        /// reports them.
        /// </summary>
        private ItemDownloadBase CreateLoadedAssembliesDownload()
        {
            List<AssemblyFileData> assemblies = new List<AssemblyFileData>();

            Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly asm in allAssemblies)
            {
                AssemblyFileData asmData = CreateAssemblyFileData(asm);
                if (asmData != null)
                {
                    assemblies.Add(asmData);
                }
            }

            return new MemoryDownload<AssemblyFileData>(assemblies);
        }

        /// <summary>
        /// Fills an entry in stages. FullName is set before the try, so any later failure still
        /// yields an entry carrying the name; the exception is traced and the partly filled entry
        /// is returned.
        /// </summary>
        private static AssemblyFileData CreateAssemblyFileData(Assembly asm)
        {
            AssemblyFileData data = new AssemblyFileData();
            data.AssemblyQualifiedName = asm.FullName;

            try
            {
                data.FrameworkVersion = asm.ImageRuntimeVersion;

                AssemblyName asmName = asm.GetName();
                data.AssemblyName = asmName.Name;
                if (asmName.Version != null)
                {
                    data.AssemblyVersion = asmName.Version.ToString();
                }

                // CodeBase shows a label for in-memory and GAC assemblies and the file path
                // otherwise.
                if (asm.IsDynamic)
                {
                    data.CodeBase = CommonWorkflowStrings.ComputerMemory;
                }
                else if (asm.GlobalAssemblyCache)
                {
                    data.CodeBase = CommonWorkflowStrings.GAC;
                }
                else
                {
                    data.CodeBase = asm.Location;
                }

                // File details need a real file on disk. Dynamic assemblies and those with an
                // empty Location therefore get no FileData or version-resource fields.
                if (!asm.IsDynamic && !string.IsNullOrEmpty(asm.Location))
                {
                    FileInfo fileInfo = new FileInfo(asm.Location);
                    if (fileInfo.Exists)
                    {
                        FileSystemItemData fsItem = new FileSystemItemData();
                        // Every described file is flagged as compressed and as a file, and GAC
                        // files are also flagged Hidden.
                        fsItem.SetFlag(FileSystemItemFlags.Compressed | FileSystemItemFlags.File, true);
                        fsItem.SetFlag(FileSystemItemFlags.Hidden, asm.GlobalAssemblyCache);
                        fsItem.CreationDate = fileInfo.CreationTimeUtc;
                        fsItem.Label = fileInfo.Name;
                        fsItem.ModifiedDate = fileInfo.LastWriteTimeUtc;
                        fsItem.Name = fileInfo.Name;
                        fsItem.Size = fileInfo.Length;
                        data.FileData = fsItem;

                        FileVersionInfo info = FileVersionInfo.GetVersionInfo(asm.Location);
                        data.Version = info.FileVersion;
                        data.Company = info.CompanyName;
                        data.Copyright = info.LegalCopyright;
                    }
                }

                if (!asm.ReflectionOnly)
                {
                    AssemblyCompanyAttribute[] companyAttributes = (AssemblyCompanyAttribute[])asm.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                    if (companyAttributes.Length > 0)
                    {
                        data.Company = companyAttributes[0].Company;
                    }
                    AssemblyFileVersionAttribute[] fileVersionAttributes = (AssemblyFileVersionAttribute[])asm.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                    if (fileVersionAttributes.Length > 0)
                    {
                        data.Version = fileVersionAttributes[0].Version;
                    }
                    AssemblyCopyrightAttribute[] copyrightAttributes = (AssemblyCopyrightAttribute[])asm.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                    if (copyrightAttributes .Length> 0)
                    {
                        data.Copyright = copyrightAttributes[0].Copyright;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only traced, and the caller still receives the entry.
                WfLog.Trace(ex);
            }
            return data;
        }  

        /// <summary>
        /// Describes each assembly named in the workflow configuration. It prefers the loaded copy,
        /// then a reflection-only load, then bare facts taken from the name and file. Every
        /// configured name yields exactly one entry, even when that entry fails.
        /// </summary>
        private ItemDownloadBase CreateWorkflowAssembliesDownload()
        {
            List<AssemblyFileData> assemblies = new List<AssemblyFileData>();
            Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Keyed by full display name. Duplicates overwrite each other, so the last loaded
                // copy with a given name is the one kept.
                loadedAssemblies[asm.FullName] = asm;
            }

            foreach (string assemblyName in WorkflowConfigurationFileManager.RetrieveWorkflowAssemblies())
            {
                try
                {
                    string actualName;
                    // Expansion is triggered only by a leading placeholder, but Replace then
                    // substitutes every occurrence with the common program files folder path.
                    if (assemblyName.StartsWith("<COMMONFILES>"))
                    {
                        actualName = assemblyName.Replace(
                            "<COMMONFILES>",
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
                    }
                    else
                    {
                        actualName = assemblyName;
                    }

                    AssemblyFileData data = null;
                    Assembly loadedAssembly = null;
                    AssemblyName asmName = null;
                    // An existing path is opened to read its identity. Otherwise the configured
                    // string is parsed as an assembly display name, and if it is not one the parse
                    // throws and the entry goes to the catch below.
                    if (File.Exists(actualName))
                    {
                        asmName = AssemblyName.GetAssemblyName(actualName);
                    }
                    else
                    {
                        asmName = new AssemblyName(actualName);
                    }

                    // The match is on the full name, so a configured assembly whose version
                    // differs from the loaded one is not treated as loaded.
                    if (loadedAssemblies.TryGetValue(asmName.FullName, out loadedAssembly))
                    {
                        data = CreateAssemblyFileData(loadedAssembly);
                    }
                    else
                    {
                        try
                        {
                            // A failed reflection-only load is swallowed. data stays null and the
                            // fallback below builds the entry.
                            data = CreateAssemblyFileData(Assembly.ReflectionOnlyLoad(actualName));
                        }
                        catch
                        {
                        }

                        if (data == null)
                        {
                            data = new AssemblyFileData();
                            data.AssemblyName = asmName.Name;
                            data.AssemblyQualifiedName = asmName.FullName;
                            data.AssemblyVersion = asmName.Version.ToString();

                            // Without a load, CodeBase is the expanded configured string, whether
                            // it is a path or a display name.
                            data.CodeBase = actualName;

                            if (File.Exists(actualName))
                            {
                                FileInfo fileInfo = new FileInfo(actualName);
                                data.FileData = new FileSystemItemData();
                                data.FileData.CreationDate = fileInfo.CreationTimeUtc;
                                data.FileData.ModifiedDate = fileInfo.LastWriteTimeUtc;
                                data.FileData.Size = fileInfo.Length;
                                data.FileData.Name = fileInfo.Name;
                                data.FileData.Label = fileInfo.Name;
                                data.FileData.SetFlag(FileSystemItemFlags.Compressed | FileSystemItemFlags.File, true);

                                FileVersionInfo info = FileVersionInfo.GetVersionInfo(fileInfo.FullName);
                                data.Version = info.FileVersion;
                                data.Company = info.CompanyName;
                                data.Copyright = info.LegalCopyright;
                            }
                        }
                    }

                    assemblies.Add(data);
                }
                catch (Exception ex)
                {
                    // The error entry carries the configured name as given and puts the exception
                    // message in the qualified-name field, so the client still sees one row per
                    // configured assembly.
                    AssemblyFileData data = new AssemblyFileData();
                    data.AssemblyName = assemblyName;
                    data.AssemblyQualifiedName = ex.Message;
                    ExceptionHandler.DiagnosticException(ex);
                    assemblies.Add(data);
                }
            }

            return new MemoryDownload<AssemblyFileData>(assemblies);
        }

        private ItemDownloadBase CreateSessionDownload(ItemData data)
        {
            // Flag defaults to true when the request omits it.
            bool flag = data.GetNullableParameter<bool>("Flag") ?? true;
            // Unlike the other builders, which use ServerApplication.GetSystem, this one fetches
            // the subsystem through the workflow manager's subsystem manager and casts it.
            WcfSubsystem wcfSubsystem = (WcfSubsystem)WorkflowManager.Instance.GetSubsystemManager().GetSubsystem<WcfSubsystem>();
            return new MemoryDownload<ConnectionSessionData>(wcfSubsystem.RetrieveSessions(flag));
        }

        /// <summary>
        /// Returns a single entry holding the creation host's address and transport security
        /// setting. The notification and subscriber trace builders below follow the same shape with
        /// their own hosts.
        /// </summary>
        private ItemDownloadBase CreateCreationQueueAddressDowload()
        {
            return new MemoryDownload<MessageQueueData>(new MessageQueueData
            {
                Address = CreationServiceHost.Address,
                UseTransportSecurity = CreationServiceHost.UseTransportSecurity
            });
        }

        private ItemDownloadBase CreateNotificationQueueAddressDownload()
        {
            return new MemoryDownload<MessageQueueData>(new MessageQueueData
            {
                Address = NotificationServiceHost.Address,
                UseTransportSecurity = NotificationServiceHost.UseTransportSecurity
            });
        }

        private ItemDownloadBase CreateSubscriberTraceQueueAddressDownload()
        {
            return new MemoryDownload<MessageQueueData>(new MessageQueueData
            {
                Address = SubscriberTracingServiceHost.Address,
                UseTransportSecurity = SubscriberTracingServiceHost.UseTransportSecurity
            });
        }

        /// <summary>
        /// With a Name parameter it returns that one log or fails. Without one it lists the Errors
        /// folder under the application base, and Type chooses both the file pattern and a category
        /// filter.
        /// </summary>
        private ItemDownloadBase CreateErrorLogDownload(ItemData data)
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\Logs\Errors");
            string name;
            FileInfo file;
            if (data.TryGetNameParameter(out name))
            {
                // Only the final component of the requested name is kept, so "sub\a.log" resolves
                // to a.log directly in the Errors folder.
                name = Path.GetFileName(name);
                file = new FileInfo(Path.Combine(dir.FullName, name));
                if (file.Exists)
                {
                    return new MemoryDownload<ErrorLogData>(GetErrorLogItem(file, GetErrorType(file)));
                }
                else
                {
                    // A named file that is absent is reported as an invalid argument rather than
                    // as an empty list.
                    throw WER.NewException(WFErr.ArgumentInvalid, "Name");
                }
            }

            List<ErrorLogData> errorlogData = new List<ErrorLogData>();
            FileInfo[] files = null;
            int? type = data.GetNullableParameter<int>("Type");
            try
            {
                // Type 0 restricts the listing to .log files. An absent type or any other value
                // lists every file, including .zip archives.
                if (type == null || type != 0)
                {
                    files = dir.GetFiles();
                }
                else
                {
                    files = dir.GetFiles(string.Format("*{0}", ".log"));
                }
            }
            catch (Exception)
            {
                // A missing or unreadable folder yields an empty list instead of an error.
                files = new FileInfo[0];
            }

            // A positive type keeps only files whose name-derived category equals it; for example,
            // the Communication value keeps a file whose name contains "communication". A
            // negative, zero or absent type keeps all files.
            if (type != null && type > 0)
            {
                foreach (FileInfo errorLog in files)
                {
                    if (GetErrorType(errorLog) == type.Value)
                    {
                        try
                        {
                            errorlogData.Add(GetErrorLogItem(errorLog, type.Value));
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be opened is traced and omitted rather than
                            // failing the whole listing.
                            WfLog.Trace(ex);
                        }
                    }
                }
            }
            else
            {
                foreach (FileInfo errorLog in files)
                {
                    try
                    {
                        errorlogData.Add(GetErrorLogItem(errorLog, GetErrorType(errorLog)));
                    }
                    catch (Exception ex)
                    {
                        // Same per-file handling as the filtered loop: a failure drops that one
                        // file and the listing continues.
                        WfLog.Trace(ex);
                    }
                }
            }

            return new MemoryDownload<ErrorLogData>(errorlogData);
        }

        /// <summary>
        /// Returns the named log file's raw content. When only a zip with the same base name
        /// exists, it extracts the zip to the temp folder and returns the extracted .log.
        /// </summary>
        private ItemDownloadBase CreateErrorLogFileDownload(ItemData data)
        {
            string name = data.GetParameter<string>("Name");
            // Only null is rejected here. The name is then reduced to its final component, as in
            // the listing.
            if (name == null)
            {
                throw WER.NewArgumentNullException("Name");
            }
            name = Path.GetFileName(name);

            FileInfo file = new FileInfo(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\Logs\Errors\" + name);
            if (file.Exists)
            {
                return new BinaryFileDownload(file);
            }
            else
            {
                // path is built from the requested name before file is replaced, so a request for
                // "a.log" gives the temp folder plus "a.log".
                string path = Path.GetTempPath() + file.Name;
                file = new FileInfo(Path.ChangeExtension(file.FullName, "zip"));
                if (file.Exists)
                {
                    string source = file.FullName;
                    // For a request of "a.log" with only a.zip present, the extractor gets the zip
                    // path, "a.log" and the temp folder, and the download points at the temp
                    // folder plus "a.log".
                    string dest = Path.ChangeExtension(file.Name, "log");
                    string tempPath = Path.GetTempPath();
                    LogFileProcessor.RunLogProcessorTask(string.Format(@"""ErrorLogExtract:{0}"" ""{1}"" ""{2}""", source, dest, tempPath), true);
                    BinaryFileDownload downloadData = new BinaryFileDownload(new FileInfo(Path.GetTempPath() + Path.ChangeExtension(file.Name, "log")));
                    try
                    {
                        // A failed removal is ignored, so the download is still returned.
                        File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                    return downloadData;
                }
            }

            // Reached when neither the log nor its zip exists.
            throw WER.NewException(WFErr.ArgumentInvalid, "Name");
        }

        /// <summary>
        /// A name ending in "zip" is reported with a .log extension. CreateErrorLogFileDownload
        /// resolves that name back to the zip when no such log exists.
        /// </summary>
        private ErrorLogData GetErrorLogItem(FileInfo file, int errorTypeValue)
        {
            string logName = file.Name;
            if (file.Name.EndsWith("zip"))
            {
                logName = Path.ChangeExtension(logName, "log");
            }

            // Opening with shared read, write and delete access throws if the file cannot be
            // opened, and the listing loops catch that. Refresh then reloads the cached times and
            // length so the returned values are current.
            file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete).Close();
            file.Refresh();

            return new ErrorLogData(errorTypeValue, file.CreationTimeUtc, file.LastWriteTimeUtc, logName, file.Length);
        }

        /// <summary>
        /// Classifies a file by lowercase substrings of its name, and the first match wins. For
        /// example, "Subscriber_Error.log" is NotificationService because that test comes before
        /// the plain "error" test. "Database Errors.log" is Error because "error" is tested before
        /// "database".
        /// </summary>
        private int GetErrorType(FileInfo file)
        {
            int type = KnownEventType.Error;
            string name = file.Name.ToLowerInvariant();
            if (name.Contains("activity errors"))
            {
                type = KnownEventType.Activity;
            }
            else if (name.Contains("communication"))
            {
                type = KnownEventType.Communication;
            }
            else if (name.Contains("subscriber_error"))
            {
                type = KnownEventType.NotificationService;
            }
            else if (name.Contains("error"))
            {
                type = KnownEventType.Error;
            }
            else if (name.Contains("database"))
            {
                type = KnownEventType.Database;
                // For clients whose session version is at or below 8310, a database file is
                // reported as a plain Error.
                if ((int)ServerApplication.CurrentSessionClientVersion <= 8310)
                {
                    type = KnownEventType.Error;
                }
            }
            else
            {
                // A name that matches none of the patterns is classed as Information.
                type = KnownEventType.Information;
            }

            return type;
        }
    }
}
