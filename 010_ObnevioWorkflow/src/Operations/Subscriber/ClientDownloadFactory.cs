using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// The downloads the subscriber and the designer ask for beside the other factories' ones: a
    /// server option's value (by its id), the subscribers' starting rules (those reacting to
    /// repository events, active, with their conditions; a name limits them to that workflow),
    /// when the rules last changed (the latest publish, or the server's last change of a rule), and a workflow's own option (Id, Option).
    /// </summary>
    internal sealed class ClientDownloadFactory : CommunicationServiceFactory
    {
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            return transferType == KnownTransfer.ServerOption || transferType == KnownTransfer.SubscriberRules || transferType == KnownTransfer.PublishingStats
                || transferType == KnownTransfer.WebService || transferType == KnownTransfer.EmailServer
                || transferType == KnownTransfer.DataSource || transferType == KnownTransfer.WorkflowOptions || transferType == KnownTransfer.DistributedProcessingServer
                || transferType == KnownTransfer.ServerFileListing || transferType == KnownTransfer.StartingRules;
        }

        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            switch (data.ItemType)
            {
                case KnownTransfer.ServerOption:
                    int? id = data.GetIdParameter<int>();
                    if (!id.HasValue)
                    {
                        throw WER.NewArgumentNullException("Id");
                    }
                    // A text option (such as the framework key tokens) as text, the others as a flag.
                    object value = ServerApplication.GetOptions().GetServerOption((WorkflowServerOptionType)id.Value);
                    return value is string ? (ItemDownloadBase)new MemoryDownload<string>((string)value) : new MemoryDownload<bool>(Convert.ToBoolean(value));

                case KnownTransfer.ServerFileListing:
                    return new MemoryDownload<string>(ListServerFolder(data.GetNameParameter()));

                case KnownTransfer.WorkflowOptions:
                    int workflowId = data.GetIdParameter<int>() ?? throw WER.NewArgumentNullException("Id");
                    WorkflowServerOptionType option = data.GetNullableParameter<WorkflowServerOptionType>("Option") ?? throw WER.NewArgumentNullException("Option");
                    return new MemoryDownload<string>(Convert.ToString(ServerApplication.GetOptions().GetWorkflowOption(workflowId, option, true), System.Globalization.CultureInfo.InvariantCulture));

                case KnownTransfer.SubscriberRules:
                    string name = data.GetNameParameter();
                    List<WorkflowStartingRuleInfo> rules = StartingRuleHelper.Instance.GetAllStartingRules(WorkflowStartType.EventedActivity, true, true);
                    return new MemoryDownload<WorkflowStartingRuleInfo>(name == null ? rules : rules.FindAll(r => string.Equals(r.WorkflowName, name, StringComparison.OrdinalIgnoreCase)));

                case KnownTransfer.StartingRules:
                    // Every rule the designer lists (of all start types, with their XML); a name gives that rule only.
                    string ruleName = data.GetNameParameter();
                    List<WorkflowStartingRuleInfo> allRules = StartingRuleHelper.Instance.GetAllStartingRules(true);
                    return new MemoryDownload<WorkflowStartingRuleInfo>(ruleName == null ? allRules : allRules.FindAll(r => string.Equals(r.Name, ruleName, StringComparison.OrdinalIgnoreCase)));

                case KnownTransfer.PublishingStats:
                    using (DbHelper helper = new DbHelper())
                    using (DbConnection connection = helper.CreateSqlConnection())
                    {
                        DbCommand command = connection.CreateCommand();
                        command.CommandText = "select max(last_update) from workflow_code";
                        object last = CommandExecutor.ExecuteScalar(command, true);
                        // A rule saved or deleted since (the server's RulesLastUpdated) counts as a change too.
                        DateTime rulesUpdated = ServerApplication.Instance.RulesLastUpdated;
                        return new MemoryDownload<DateTime>(last is DateTime && (DateTime)last > rulesUpdated ? (DateTime)last : rulesUpdated);
                    }

                case KnownTransfer.WebService:
                    // With a name, that web service with its settings (or none); else every web service's id and name.
                    if (data.GetNameParameter() == null)
                        return new MemoryDownload<ExternalObjectData>(Array.ConvertAll(ServerApplication.GetOptions().GetAllExternalObjects(WorkflowExternalObjectType.ServiceReference), e => new ExternalObjectData { Id = e.Id, Name = e.Name }));
                    ExternalObjectData service = ServerApplication.GetOptions().GetExternalObject(data.GetNameParameter(), WorkflowExternalObjectType.ServiceReference, true);
                    return service == null ? new MemoryDownload<ExternalObjectData>() : new MemoryDownload<ExternalObjectData>(new ExternalObjectData { Id = service.Id, Name = service.Name, Value = service.Value });

                case KnownTransfer.EmailServer:
                    // The names of the email servers; with Flag, the one the server options name as default.
                    var options = ServerApplication.GetOptions();
                    if (data.GetNullableParameter<bool>("Flag") != true)
                        return new MemoryDownload<string>(Array.ConvertAll(options.GetAllExternalObjects(WorkflowExternalObjectType.EmailServer), e => e.Name));
                    int defaultId = options.GetServerOption<int>(WorkflowServerOptionType.DefaultEmailServerId);
                    ExternalObjectData mailServer = defaultId > 0 ? options.GetExternalObject(defaultId, false, false) : null;
                    return mailServer == null || mailServer.Type != WorkflowExternalObjectType.EmailServer ? new MemoryDownload<string>() : new MemoryDownload<string>(mailServer.Name);

                case KnownTransfer.DataSource:
                case KnownTransfer.DistributedProcessingServer:
                    // With a name, that data source (distributed-processing server) with its connection information (or none); with
                    // Flag, the distributed-processing server the server options name as default; else every one's id and name.
                    WorkflowExternalObjectType sourceType = data.ItemType == KnownTransfer.DataSource ? WorkflowExternalObjectType.DataSource : WorkflowExternalObjectType.DistributedProcessingServer;
                    string sourceName = data.GetNameParameter();
                    if (data.GetNullableParameter<bool>("Flag") == true)
                    {
                        int defaultDps = ServerApplication.GetOptions().GetServerOption<int>(WorkflowServerOptionType.DefaultDistributedProcessingServer);
                        ExternalObjectData dps = defaultDps > 0 ? ServerApplication.GetOptions().GetExternalObject(defaultDps, false, false) : null;
                        return dps == null || dps.Type != sourceType ? new MemoryDownload<ExternalObjectData>() : new MemoryDownload<ExternalObjectData>(new ExternalObjectData { Id = dps.Id, Name = dps.Name });
                    }
                    if (sourceName == null)
                        return new MemoryDownload<ExternalObjectData>(Array.ConvertAll(ServerApplication.GetOptions().GetAllExternalObjects(sourceType), e => new ExternalObjectData { Id = e.Id, Name = e.Name }));
                    ExternalObjectData source = ServerApplication.GetOptions().GetExternalObject(sourceName, sourceType, true);
                    return source == null ? new MemoryDownload<ExternalObjectData>() : new MemoryDownload<ExternalObjectData>(new ExternalObjectData { Id = source.Id, Name = source.Name, Value = source.Value });

                default:
                    return base.CreateDownload(data);
            }
        }

        /// <summary>
        /// The folders (ending with the separator) and the files the file browser allows in a folder of the server; without a
        /// folder, the roots. Nothing when the server's file browser is off.
        /// </summary>
        private static List<string> ListServerFolder(string folder)
        {
            List<string> entries = new List<string>();
            Runtime.FileSystemBrowserSystem browser = ServerApplication.GetSystem<Runtime.FileSystemBrowserSystem>();
            if (browser == null || !(bool)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.FileBrowserEnabled))
                return entries;
            if (string.IsNullOrEmpty(folder))
            {
                entries.AddRange(Directory.GetLogicalDrives());
                return entries;
            }
            DirectoryInfo directory = new DirectoryInfo(folder);
            entries.AddRange(directory.GetDirectories().Select(d => d.FullName + Path.DirectorySeparatorChar));
            entries.AddRange(directory.GetFiles().Where(browser.IsFileAuthorized).Select(f => f.FullName));
            return entries;
        }
    }
}
