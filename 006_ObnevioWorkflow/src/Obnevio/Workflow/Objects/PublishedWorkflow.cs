using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.ComponentModel.DataContracts.Creation;
using Obnevio.Workflow.Objects.Subscriber;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Objects.Instances;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// A workflow published on the workflow server, as the server lists it to a client
    /// (<see cref="WorkflowDatabase.GetPublishedWorkflows"/>).
    /// </summary>
    public class PublishedWorkflow : WorkflowObject
    {
        internal PublishedWorkflow(WorkflowConnection connection, WorkflowInformation information)
            : base(connection, information)
        {
        }

        public DateTime LastUpdated
        {
            get { return this.Information.LastUpdated; }
        }

        /// <summary>When the server last published the workflow (the server keeps UTC times).</summary>
        public DateTime LastUpdatedUTC
        {
            get { return DateTime.SpecifyKind(this.Information.LastUpdated, DateTimeKind.Utc); }
        }

        /// <summary>Whether any version of the workflow has instances still running, as the server's version list tells.</summary>
        public bool HasRunningInstances
        {
            get
            {
                var data = new ItemData(KnownTransfer.Version);
                data.SetParameter(ParameterSet.IdParameter, this.Id);
                return this.Connection.TransferItems<WorkflowInformation>(data).Exists(version => version.HasActiveInstances);
            }
        }

        /// <summary>Moves the workflow's running instances on to its current version (the server's Version action on the workflow).</summary>
        public void UpdateRunningInstances()
        {
            var command = new OperationCommand(KnownOperation.ExecuteWorkflow);
            command.SetParameter("WorkflowId", this.Id);
            command.SetParameter("Action", WorkflowInstanceControlAction.Version);
            command.SetParameter("Version", this.Version);
            this.Connection.ExecuteCommand(command);
        }

        /// <summary>The workflow's published version of the number (its definition is downloaded by <see cref="DownloadXml"/>).</summary>
        public PublishedWorkflow GetVersion(int version)
        {
            return new PublishedWorkflow(this.Connection, new WorkflowInformation(this.Id, this.Name, this.Description, version) { LastUpdated = this.LastUpdated });
        }

        /// <summary>The definition of this version of the workflow, downloaded from the server.</summary>
        public override StreamWrapper DownloadXml()
        {
            var data = new ItemData(KnownTransfer.DefinitionXml);
            data.SetParameter(ParameterSet.IdParameter, this.Id);
            data.SetParameter("Version", this.Version);
            return new StreamWrapper(new MemoryStream(this.Connection.Transfer(data).Content, false));
        }

        /// <summary>Starts the workflow named on the entry for the initiator, through the server's creation queue; the rule name says what started it.</summary>
        public static void StartWorkflow(WorkflowConnection connection, string workflowName, string ruleName, StartingEntry startingEntry, Obnevio.Workflow.ComponentModel.Initiator initiator, WorkflowCreationOptions options)
        {
            QueueWorkflowWithMappedParameters(connection, workflowName, ruleName, startingEntry, initiator, options, null);
        }

        public void StartWorkflow(string ruleName, StartingEntry startingEntry, Obnevio.Workflow.ComponentModel.Initiator initiator, WorkflowCreationOptions options)
        {
            StartWorkflow(this.Connection, this.Name, ruleName, startingEntry, initiator, options);
        }

        /// <summary>As <see cref="StartWorkflow(WorkflowConnection, string, string, StartingEntry, Obnevio.Workflow.ComponentModel.Initiator, WorkflowCreationOptions)"/>, the instance also starting with the given parameters.</summary>
        public static void QueueWorkflowWithMappedParameters(WorkflowConnection connection, string workflowName, string ruleName, StartingEntry startingEntry, Obnevio.Workflow.ComponentModel.Initiator initiator, WorkflowCreationOptions options, Dictionary<string, object> inputParameters)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (IDictionary<string, object> given in new IDictionary<string, object>[] { options?.AdditionalParameters, inputParameters })
            {
                if (given != null)
                    foreach (KeyValuePair<string, object> parameter in given)
                        parameters[parameter.Key] = parameter.Value;
            }
            startingEntry?.AddTo(parameters);
            if (initiator != null)
            {
                parameters["LfUser"] = initiator.Name;
                parameters["LfUserSID"] = initiator.SID;
            }
            WorkflowCreationDetails details = new WorkflowCreationDetails(workflowName, ruleName, parameters) { OriginMachineName = Environment.MachineName };
            QueuedServices.Send<ICreationService>(connection.ConnectionResults.CreationQueueAddress, service => service.CreateWorkflow(details));
        }

        public void QueueWorkflowWithMappedParameters(string ruleName, StartingEntry startingEntry, Obnevio.Workflow.ComponentModel.Initiator initiator, WorkflowCreationOptions options, Dictionary<string, object> inputParameters)
        {
            QueueWorkflowWithMappedParameters(this.Connection, this.Name, ruleName, startingEntry, initiator, options, inputParameters);
        }

        /// <summary>A business process when one of its starting rules is a business process's (client) rule.</summary>
        public PublishedWorkflowType WorkflowType
        {
            get { return this.StartingRules.Any(rule => rule.RuleType == StartingRuleType.BusinessProcess) ? PublishedWorkflowType.BusinessProcess : PublishedWorkflowType.Standard; }
        }

        /// <summary>The parameters the workflow takes, as the server reads them from its published source.</summary>
        public List<PublishedWorkflowParameter> GetAllParameters()
        {
            var data = new ItemData(KnownTransfer.WorkflowParameters);
            data.SetParameter(ParameterSet.IdParameter, this.Id);
            return this.Connection.TransferItems<WorkflowParameterData>(data).ConvertAll(parameter => new PublishedWorkflowParameter(parameter));
        }

        /// <summary>The workflow's starting rules as the server keeps them.</summary>
        public IEnumerable<StartingRule> StartingRules
        {
            get { return this.Connection.Database.GetAllStartingRules().Where(rule => rule.WorkflowId == this.Id).ToArray(); }
        }

        /// <summary>A new starting rule of the kind for this workflow, active; it is on the server once created.</summary>
        public StartingRule ConstructNewStartingRule(StartingRuleType ruleType)
        {
            return StartingRule.FromInfo(new WorkflowStartingRuleInfo { WorkflowId = this.Id, WorkflowName = this.Name, RuleType = (WorkflowStartType)ruleType, IsActive = true });
        }

        /// <summary>
        /// Starts an instance at once on the server (its direct start operation, which checks the licence and the
        /// caller's rights), with the options' instance id and the parameters by token name; the server's answer says
        /// which instance started or why none did.
        /// </summary>
        public StartWorkflowResultData StartWorkflowDirectly(string ruleName, StartingEntry startingEntry, Obnevio.Workflow.ComponentModel.Initiator initiator, WorkflowCreationOptions options, IEnumerable<InstanceParameter> instanceParameters)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (instanceParameters != null)
                foreach (InstanceParameter parameter in instanceParameters)
                    parameters[parameter.TokenName] = parameter.Value;
            if (options != null)
                foreach (KeyValuePair<string, object> parameter in options.AdditionalParameters)
                    parameters[parameter.Key] = parameter.Value;
            startingEntry?.AddTo(parameters);
            if (initiator != null)
            {
                parameters["LfUser"] = initiator.Name;
                parameters["LfUserSID"] = initiator.SID;
            }
            var command = new OperationCommand(KnownOperation.StartWorkflowDirectly);
            command.SetParameter("CreationDetails", new WorkflowCreationDetails(this.Id, ruleName, parameters) { WorkflowName = this.Name, OriginMachineName = Environment.MachineName });
            if (options != null && options.WorkflowInstanceId != Guid.Empty)
                command.SetParameter(ParameterSet.IdParameter, options.WorkflowInstanceId);
            return (StartWorkflowResultData)this.Connection.ExecuteCommand(command).Value;
        }

        /// <summary>What the connected user may do with the workflow, as the server answers.</summary>
        public EffectiveRights GetEffectiveRights()
        {
            var command = new OperationCommand(KnownOperation.GetEffectiveRights);
            command.SetParameter(ParameterSet.IdParameter, this.Id);
            command.SetParameter("Type", (int)AuditObjectType.Workflow);
            return new EffectiveRights((Obnevio.Workflow.Runtime.Configuration.ObjectAccess.WorkflowServerAccessRightTypes)System.Convert.ToUInt32(this.Connection.ExecuteCommand(command).Value));
        }

        /// <summary>The server's options for the workflow's terminated instances.</summary>
        public TerminationOptions GetTerminationOptions()
        {
            return new TerminationOptions(this.Connection, this.Id);
        }

        public PerformanceOptions GetPerformanceOptions()
        {
            return new PerformanceOptions(this.Connection, this.Id);
        }

        /// <summary>How GetFormattedWorkflow writes the definition: indented for reading, or as the server keeps it.</summary>
        public enum WorkflowFormatType
        {
            Formatted,
            Unformatted,
        }

        /// <summary>The published definition (its XML, downloaded from the server) in the form asked for.</summary>
        public StreamWrapper GetFormattedWorkflow(WorkflowFormatType formatType)
        {
            var data = new ItemData(KnownTransfer.DefinitionXml);
            data.SetParameter(ParameterSet.IdParameter, this.Id);
            var stream = new MemoryStream(this.Connection.Transfer(data).Content);
            if (formatType == WorkflowFormatType.Formatted)
            {
                XDocument document = XDocument.Load(stream);
                stream = new MemoryStream();
                document.Save(stream);
                stream.Position = 0;
            }
            return new StreamWrapper(stream);
        }

        /// <summary>An instance as the server tracks it, over the connection that listed this workflow (see <see cref="WorkflowTracking.RetrieveWorkflowInstance"/>).</summary>
        public WorkflowInstance GetWorkflowInstance(Guid instanceId, bool mustExist)
        {
            return this.Connection.Database.Tracking.RetrieveWorkflowInstance(instanceId, mustExist);
        }
    }

    /// <summary>What a published workflow is started as: by its rules and users, or as a repository business process.</summary>
    public enum PublishedWorkflowType
    {
        Standard,
        BusinessProcess,
    }
}
