/*
 * Loads selected per-workflow options from the server, lets the caller change them locally and
 * sends the changed ones back on Update. Each derived class passes its option types to the base
 * constructor, which makes one transfer request per option. Its typed properties then go through
 * Get and Set. Values stay local until Update, which sends one command per changed option and then
 * forgets the changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects
{
    /// <summary>
    /// Options the workflow server keeps for one published workflow, read when made; Update writes
    /// back those that were changed.
    /// </summary>
    public abstract class WorkflowOptions
    {
        private readonly WorkflowConnection connection;
        private readonly int workflowId;
        /// <summary>
        /// Holds each option as the string the server returned, or as whatever value Set last
        /// stored.
        /// </summary>
        private readonly Dictionary<WorkflowServerOptionType, object> values = new Dictionary<WorkflowServerOptionType, object>();
        /// <summary>
        /// Lists the options changed since the last Update, in order of first change and without
        /// duplicates.
        /// </summary>
        private readonly List<WorkflowServerOptionType> changed = new List<WorkflowServerOptionType>();

        protected WorkflowOptions(WorkflowConnection connection, int workflowId, params WorkflowServerOptionType[] options)
        {
            this.connection = connection;
            this.workflowId = workflowId;
            // One server round trip per option, all made while the object is being built. An empty
            // result stores null for that option.
            foreach (WorkflowServerOptionType option in options)
            {
                var data = new ItemData(KnownTransfer.WorkflowOptions);
                data.SetParameter(ParameterSet.IdParameter, workflowId);
                data.SetParameter("Option", option);
                List<string> value = connection.TransferItems<string>(data);
                this.values[option] = value.Count > 0 ? value[0] : null;
            }
        }

        protected T Get<T>(WorkflowServerOptionType option)
        {
            // Converts the stored value with the invariant culture, so "True" becomes true
            // whatever the local culture. A null value converts to null for string, and
            // Convert.ChangeType throws for a value type.
            return (T)Convert.ChangeType(this.values[option], typeof(T), CultureInfo.InvariantCulture);
        }

        protected void Set(WorkflowServerOptionType option, object value)
        {
            // Changes only the local copy. Nothing reaches the server until Update.
            this.values[option] = value;
            if (!this.changed.Contains(option))
                this.changed.Add(option);
        }

        /// <summary>Writes the changed options to the server.</summary>
        public void Update()
        {
            // Sends the options in the order they were first changed, one command each, with the
            // locally stored value.
            foreach (WorkflowServerOptionType option in this.changed)
            {
                var command = new OperationCommand(KnownOperation.SetWorkflowOptions);
                command.SetParameter(ParameterSet.IdParameter, this.workflowId);
                command.SetParameter("Option", option);
                command.SetParameter("Value", this.values[option]);
                this.connection.ExecuteCommand(command);
            }
            // The list is cleared only after every command has run. If a command throws, all
            // changes stay pending and a later Update sends them again.
            this.changed.Clear();
        }
    }

    /// <summary>Whether, and to whom, the server mails about the workflow's terminated instances.</summary>
    public class TerminationOptions : WorkflowOptions
    {
        /// <summary>
        /// Reading these options costs three requests to the server, one per option type passed
        /// here.
        /// </summary>
        internal TerminationOptions(WorkflowConnection connection, int workflowId)
            : base(connection, workflowId, WorkflowServerOptionType.SendEmailOnTermination, WorkflowServerOptionType.WorkflowAdminEmails, WorkflowServerOptionType.ShowDiagnosticsInTerminationEmail)
        {
        }

        public bool SendEmailOnTermination
        {
            get { return this.Get<bool>(WorkflowServerOptionType.SendEmailOnTermination); }
            set { this.Set(WorkflowServerOptionType.SendEmailOnTermination, value); }
        }

        /// <summary>The addresses (comma-separated) mailed for this workflow besides the administrators.</summary>
        public string ProcessEmails
        {
            // Stored and sent under the WorkflowAdminEmails option.
            get { return this.Get<string>(WorkflowServerOptionType.WorkflowAdminEmails); }
            set { this.Set(WorkflowServerOptionType.WorkflowAdminEmails, value); }
        }

        public bool ShowDiagnostics
        {
            get { return this.Get<bool>(WorkflowServerOptionType.ShowDiagnosticsInTerminationEmail); }
            set { this.Set(WorkflowServerOptionType.ShowDiagnosticsInTerminationEmail, value); }
        }
    }

    /// <summary>Whether the server tracks the workflow's performance.</summary>
    public class PerformanceOptions : WorkflowOptions
    {
        /// <summary>
        /// Reading this option costs one request to the server.
        /// </summary>
        internal PerformanceOptions(WorkflowConnection connection, int workflowId)
            : base(connection, workflowId, WorkflowServerOptionType.WorkflowPerformanceTracking)
        {
        }

        public bool PerformanceTracking
        {
            get { return this.Get<bool>(WorkflowServerOptionType.WorkflowPerformanceTracking); }
            set { this.Set(WorkflowServerOptionType.WorkflowPerformanceTracking, value); }
        }
    }
}
