/*
 * Holds a WorkflowConnection together with the server name, application name and service it came
 * from, so that disposing the reference hands it back to that service.
 */
using System;

using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    public class WorkflowConnectionRef : IDisposable
    {
        internal WorkflowConnectionRef(string workflowServerName, string applicationName, WorkflowConnection connection, IWorkflowConnectionService service)
        {
            this.WorkflowServerName = workflowServerName;
            this.ApplicationName = applicationName;
            this.Service = service;
            this.Connection = connection;
            this.Released = false;
        }

        public WorkflowConnection Connection { get; internal set; }

        internal string WorkflowServerName { get; set; }

        internal string ApplicationName { get; set; }

        internal IWorkflowConnectionService Service { get; set; }

        internal bool Released { get; set; }

        public void Dispose()
        {
            // With no service there is nothing to release to; this method does not set Released
            // itself.
            if (this.Service != null)
            {
                this.Service.ReleaseConnection(this);
            }
        }
    }
}
