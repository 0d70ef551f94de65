/*
 * Holds the settings of an invoke-workflow activity: the target server, the target workflow by id
 * or name, the sync mode, the entry refresh choice and the invoking rule name. It is marked for
 * memberwise, primitive and standard serialization. InvokeWorkflowModule reads these values, and
 * its newer Invoke writes a default server name back into WorkflowServerName when that is blank.
 */
using System;

using Obnevio.ComponentModel;
using Obnevio.Workflow;

using Lf = Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    [Obnevio.ComponentModel.MemberwiseSerializable]
    [Obnevio.ComponentModel.PrimitiveSerializable]
    [Serializable]
    public class InvokeWorkflowOptions 
    {
        private string workflowServerName;
        private int workflowId;
        private string workflowName;
        private SyncModeOptions syncMode;
        private EntryRefreshOption entryRefreshOption;
        private string invokingRuleName;

        public InvokeWorkflowOptions()
        {
        }

        /// <summary>
        /// Leaves the entry refresh option at its enum default and the invoking rule name null.
        /// </summary>
        public InvokeWorkflowOptions(String workflowServerName, int workflowId, String workflowName, SyncModeOptions syncMode)
        {
            this.workflowServerName = workflowServerName;
            this.workflowName = workflowName;
            this.workflowId = workflowId;
            this.syncMode = syncMode;
        }

        public InvokeWorkflowOptions(String workflowServerName, int workflowId, String workflowName, SyncModeOptions syncMode, EntryRefreshOption entryRefresh)
        {
            this.workflowServerName = workflowServerName;
            this.workflowName = workflowName;
            this.workflowId = workflowId;
            this.syncMode = syncMode;
            this.entryRefreshOption = entryRefresh;
        }

        public String WorkflowServerName
        {
            get
            {
                return workflowServerName;
            }
            set
            {
                workflowServerName = value;
            }
        }

        /// <summary>
        /// A value above zero makes the module look the workflow up by id; otherwise WorkflowName
        /// is used.
        /// </summary>
        public Int32 WorkflowId
        {
            get
            {
                return workflowId;
            }
            set
            {
                workflowId = value;
            }
        }

        public SyncModeOptions SyncMode
        {
            get
            {
                return syncMode;
            }
            set
            {
                syncMode = value;
            }
        }

        public string WorkflowName
        {
            get
            {
                return workflowName;
            }
            set
            {
                workflowName = value;
            }
        }

        /// <summary>
        /// Decides in LfInvokeWorkflowActivity whether the starting entry is looked up again before
        /// the invoke.
        /// </summary>
        public EntryRefreshOption EntryRefreshOptions
        {
            get
            {
                return entryRefreshOption;
            }
            set
            {
                entryRefreshOption = value;
            }
        }

        /// <summary>
        /// Passed to the queued workflow as the $Audit_InvokeActivity parameter.
        /// </summary>
        public string InvokingRuleName
        {
            get { return invokingRuleName; }
            set { invokingRuleName = value; }
        }
    }
}
