using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// The workflow database of a server as a client reads it over a connection.
    /// </summary>
    public class WorkflowDatabase
    {
        internal WorkflowDatabase(WorkflowConnection connection)
        {
            Connection = connection;
        }

        public WorkflowConnection Connection { get; private set; }

        /// <summary>When the published workflows' starting rules last changed.</summary>
        public PublishingStats PublishingStats
        {
            get
            {
                List<DateTime> times = Connection.TransferItems<DateTime>(new ItemData(KnownTransfer.PublishingStats));
                return times.Count == 0 ? null : new PublishingStats(times[0]);
            }
        }

        /// <summary>The workflows published on the server that the connection's user may see.</summary>
        public List<PublishedWorkflow> GetPublishedWorkflows()
        {
            return Connection.TransferItems<WorkflowInformation>(new ItemData(KnownTransfer.Workflow))
                .ConvertAll(information => new PublishedWorkflow(Connection, information));
        }

        /// <summary>The published workflow with the id, whatever the connection's user may see of it; null for none.</summary>
        public PublishedWorkflow GetPublishedWorkflowBypassSecurity(int workflowId)
        {
            return GetPublishedWorkflows().Find(workflow => workflow.Id == workflowId);
        }

        public PublishedWorkflow GetPublishedWorkflowBypassSecurity(string workflowName)
        {
            return GetPublishedWorkflows().Find(workflow => workflow.Name == workflowName);
        }

        /// <summary>The published workflow of the name that the connection's user may see; null for none.</summary>
        public PublishedWorkflow GetPublishedWorkflow(string workflowName)
        {
            return GetPublishedWorkflow(workflowName, false);
        }

        /// <summary>The published workflow with the id that the connection's user may see; null for none.</summary>
        public PublishedWorkflow GetPublishedWorkflow(int workflowId)
        {
            return GetPublishedWorkflows().Find(workflow => workflow.Id == workflowId);
        }

        /// <summary>The published workflow of the name that the connection's user may see; null for none, unless it must exist.</summary>
        public PublishedWorkflow GetPublishedWorkflow(string workflowName, bool mustExist)
        {
            PublishedWorkflow found = GetPublishedWorkflows().Find(workflow => workflow.Name == workflowName);
            if (found == null && mustExist)
                throw WER.NewInvalidOperationException(WFErr.ObjectNotFound, KnownTransfer.Workflow, workflowName);
            return found;
        }

        /// <summary>The template with the id.</summary>
        public TemplateWorkflow GetTemplateWorkflow(int templateId)
        {
            TemplateWorkflow found = GetTemplateWorkflows().Find(template => template.Id == templateId);
            if (found == null)
                throw WER.NewInvalidOperationException(WFErr.ObjectNotFound, KnownTransfer.Template, templateId);
            return found;
        }

        /// <summary>The template of the name; null for none, unless it must exist.</summary>
        public TemplateWorkflow GetTemplateWorkflow(string templateName, bool mustExist)
        {
            TemplateWorkflow found = GetTemplateWorkflows().Find(template => template.Name == templateName);
            if (found == null && mustExist)
                throw WER.NewInvalidOperationException(WFErr.ObjectNotFound, KnownTransfer.Template, templateName);
            return found;
        }

        /// <summary>A workflow (or template) the server does not have yet; <see cref="WorkflowObject.Create"/> publishes it.</summary>
        public WorkflowObject ConstructNewWorkflow(bool isTemplate)
        {
            var information = new WorkflowInformation { WorkflowId = -1 };
            if (isTemplate)
                return new TemplateWorkflow(Connection, information);
            return new PublishedWorkflow(Connection, information);
        }

        /// <summary>The starting rule of the name (names are unique whatever their case); null for none.</summary>
        public StartingRule GetStartingRule(string ruleName)
        {
            var data = new ItemData(KnownTransfer.StartingRules);
            data.SetParameter(ParameterSet.NameParameter, ruleName);
            List<WorkflowStartingRuleInfo> rules = Connection.TransferItems<WorkflowStartingRuleInfo>(data);
            return rules.Count == 0 ? null : StartingRule.FromInfo(rules[0]);
        }

        /// <summary>The starting rules of all published workflows.</summary>
        public StartingRule[] GetAllStartingRules()
        {
            return Connection.TransferItems<WorkflowStartingRuleInfo>(new ItemData(KnownTransfer.StartingRules)).ConvertAll(StartingRule.FromInfo).ToArray();
        }

        /// <summary>The workflow templates kept on the server.</summary>
        public List<TemplateWorkflow> GetTemplateWorkflows()
        {
            return Connection.TransferItems<WorkflowInformation>(new ItemData(KnownTransfer.Template))
                .ConvertAll(information => new TemplateWorkflow(Connection, information));
        }

        /// <summary>The server's tracking of instances and saved searches.</summary>
        public WorkflowTracking Tracking
        {
            get { return new WorkflowTracking(Connection); }
        }

        /// <summary>The server's reports over its tracking.</summary>
        public WorkflowReporting Reporting
        {
            get { return new WorkflowReporting(Connection); }
        }
    }

    public class PublishingStats
    {
        public PublishingStats(DateTime rulesLastModifiedUtc)
        {
            RulesLastModifedUTC = rulesLastModifiedUtc;
        }

        public DateTime RulesLastModifedUTC { get; private set; }
    }
}
