using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Obnevio.Workflow.Connection;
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

        /// <summary>The parameters the workflow takes, as the server reads them from its published source.</summary>
        public List<PublishedWorkflowParameter> GetAllParameters()
        {
            var data = new ItemData(KnownTransfer.WorkflowParameters);
            data.SetParameter(ParameterSet.IdParameter, this.Id);
            return this.Connection.TransferItems<WorkflowParameterData>(data).ConvertAll(parameter => new PublishedWorkflowParameter(parameter));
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
}
