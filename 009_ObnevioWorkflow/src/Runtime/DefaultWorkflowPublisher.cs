using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Xml;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// The steps around compiling and storing a published workflow: the designer source is checked
    /// and its name read, the publish's transaction opened with the workflow's id (a new workflow
    /// is added under its name) and next version, and the workflow's name recorded for the reports.
    /// </summary>
    public class DefaultWorkflowPublisher : IDisposable
    {
        private readonly WorkflowPublisherContext context;
        private string name;
        private string description;

        protected DefaultWorkflowPublisher(WorkflowPublisherContext context)
        {
            this.context = context;
        }

        public static DefaultWorkflowPublisher CreatePublisher(WorkflowPublisherContext context)
        {
            return new DefaultWorkflowPublisher(context);
        }

        /// <summary>
        /// Reads the name and description of the root proxy (SequentialWorkflowActivityProxy);
        /// a source that is no workflow, or one without a name, is refused.
        /// </summary>
        public void ValidateWfx()
        {
            try
            {
                using (TextReader text = context.SourceIsFile ? new StreamReader(context.Source) : (TextReader)new StringReader(context.Source))
                using (XmlReader reader = XmlReader.Create(text, new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true }))
                {
                    if (reader.ReadToFollowing("SequentialWorkflowActivityProxy") && reader.ReadToDescendant("Name"))
                    {
                        name = reader.ReadString();
                        description = reader.ReadToFollowing("Description") ? reader.ReadString() : string.Empty;
                    }
                }
            }
            catch (XmlException ex)
            {
                throw WER.NewMiteNixException(WFErr.XmlReadError, ex);
            }
            if (string.IsNullOrEmpty(name))
            {
                throw WER.NewMiteNixException(WFErr.XmlReadError);
            }
        }

        /// <summary>
        /// Opens the publish's connection and transaction; a new workflow is added (or found) by its
        /// name, and the version is the workflow's latest plus one.
        /// </summary>
        public void BeginPublishingActions()
        {
            context.Connection = new DbHelper().CreateSqlConnection();
            context.Connection.Open();
            context.Transaction = context.Connection.BeginTransaction();
            if (context.IsNewWorkflow || context.WorkflowId <= 0)
            {
                context.WorkflowId = Convert.ToInt32(Execute(CommandBuilder.PublishedWorkflows.BuildAddWorkflowCommand, true, "workflow_name", name, "standard_name", Obnevio.Workflow.Utilities.WorkflowUtil.StandardizeWorkflowName(name), "description", description));
            }
            context.WorkflowVersion = Convert.ToInt32(Execute(CommandBuilder.PublishedWorkflows.BuildGetLatestWorkflowVersionNumberCommand, true, "workflow_id", context.WorkflowId)) + 1;
            context.AssemblyVersion = string.Format("{0}.0.0.0", context.WorkflowVersion);
        }

        public void FinishPublishingActions()
        {
            Execute(CommandBuilder.PublishedWorkflows.BuildIndexWorkflowNameCommand, false, "workflow_id", context.WorkflowId, "workflow_name", name);
        }

        public void HandleCompilingFailed(IList<Exception> errors, IList<Exception> warnings)
        {
            foreach (Exception error in errors)
            {
                WfLog.Log(string.Format("Publishing {0} failed: {1}", name, error.Message), true);
            }
            foreach (Exception warning in warnings)
            {
                WfLog.Log(string.Format("Publishing {0}: {1}", name, warning.Message));
            }
        }

        public void Dispose()
        {
        }

        private object Execute(Action<DbCommand> build, bool scalar, params object[] parameters)
        {
            using (DbCommand command = context.Connection.CreateCommand())
            {
                command.Transaction = context.Transaction;
                build(command);
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    CommandBuilder.AddParameterValue(command, (string)parameters[i], parameters[i + 1]);
                }
                return scalar ? command.ExecuteScalar() : command.ExecuteNonQuery();
            }
        }
    }
}
